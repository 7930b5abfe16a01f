/*
 * Shows the current main-line task from MainLineManager: a title and progress line formatted by
 * the task's mCount kind, a description, up to two reward items, and claim and skip buttons.
 * Create instantiates the prefab, parents it under the UI anchor and calls _Init. _Init wires the
 * skip button and subscribes Init to main_line_compelete, so the view redraws when progress
 * reaches the target. Claiming and skipping both send ON_MAINLINE_RECV with an isSkip flag, and
 * the success handlers copy the returned task id and value into the manager and redraw. When the
 * current id exceeds the number of loaded task rows, ShowBig replaces the task view with the
 * all-done view.
 */
using UnityEngine;
using SystemDelegate;
public class MainLinePanelController : MonoBehaviour
{
    //数量为 0
    private const int COUNT_ZERO = 0;
    //数量为 1
    private const int COUNT_ONE = 1;
    //数量为 2
    private const int COUNT_TWO = 2;

    //预制路径
    private const string PREFAB_PATH = "GuiPrefab/MainLine/Panel_MainLine";

    //夜间巡查界面
    private bool NetEvening = false;

    /// <summary>
    /// Grid holding the two reward slots; it is repositioned after their visibility changes.
    /// </summary>
    public UIGrid mRewardParent;

    //奖励图片
    public KnapsackItemController mReward0;
    /// <summary>
    /// Only two reward slots exist. InitInfo fills them from the first two reward items.
    /// </summary>
    public KnapsackItemController mReward1;

    //module标题文本
    public UILabel mTitle;
    public UILabel mMTitle;
    public UILabel mMTitleTwo;
    public UILabel mRTitle;

    //conten文本
    public UILabel mContent;

    //领取文本
    public UILabel mConfimLab;
    /// <summary>
    /// The gray and active claim labels get the same text; progress decides which button shows.
    /// </summary>
    public UILabel mConfimGrayLab;
    public UILabel mMainLineAll1Lab;
    public UILabel mMainLineAll2Lab;
    public UILabel mMainLineAllConLab;

    //领取按钮
    public GameObject mConfimBtn;
    public GameObject mConfimGrayBtn;
    public GameObject mMainLineAllBtn;

    //关闭按钮
    public GameObject mCloseBtn;

    //主线全完成
    public GameObject mMainLineAll;
    /// <summary>
    /// mMainLineAll is shown in the all-done state, mMainLineLineAll in the normal task view.
    /// </summary>
    public GameObject mMainLineLineAll;

    /// <summary>
    /// Container hidden in the all-done view.
    /// </summary>
    public GameObject mSkipBtns;

    public GameObject mSkipAbleBtn;
    /// <summary>
    /// The able and disable labels hold the same skip text. InitInfo toggles mSkipAbleBtn by the
    /// remaining skips.
    /// </summary>
    public UILabel mSkipAbleLabel;

    public UILabel mSkipDisableLabel;

    public UILabel mSkipTimeAbleLabel;

    public UILabel mSkipTimeDisableLabel;
    //标记现在的主线id
    private int mLineId;

    //标记现在的主线值
    private int mLineValue;

    //标记现在的主线的目标值
    private int mLineTargetValue;

    //标记现在的主线配置
    private MainlineConfig mConfig;

    /// <summary>
    /// Reads the manager on each access, unlike the cached mLineId and mLineValue.
    /// </summary>
    private int mId
    {
        get { return MainLineManager.GetCurMainline(); }
    }

    private int mTarget
    {
        get { return MainLineManager.GetCurMainlineTarget(); }
    }

    //创建mainLine界面
    public static MainLinePanelController Create()
    {
        // Loads the prefab from Resources on each call, and _Init runs before the controller is
        // returned.
        GameObject obj = GameObject.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
        MainLinePanelController controller = obj.GetComponent<MainLinePanelController>();
        controller._Init();
        return controller;
    }

    //主线界面
    private void _Init()
    {
        // Subscribed once here and removed in OnDestroy. Each completion broadcast reruns Init.
        EventNotificationCenter.GetInstance().AddListener("main_line_compelete", Init);
        mSkipAbleLabel.text = LanguageManager.GetInstance().GetText("skip_label");
        mSkipDisableLabel.text = LanguageManager.GetInstance().GetText("skip_label");
        // The skip handler is set once. Claim and close handlers are assigned in Init, replacing
        // rather than adding on each rerun.
        UIEventListener.Get(mSkipAbleBtn).onClick = OnSkip;
        Init();
    }
    private void Init()
    {
        // Caches the id and value from the manager for InitInfo and the network replies.
        mLineId = MainLineManager.GetCurMainline();
        mLineValue = MainLineManager.GetCurMainlineTarget();
        // An id above the row count means every task is done, e.g. with 40 rows an id of 41 shows
        // the all-done view.
        if (mLineId > MainLineManager.GetInstance().GetMainlineMaxNum())
        {
            ShowBig();
        }
        else
        {
            mMainLineAllBtn.gameObject.SetActive(false);
            mMainLineAll.gameObject.SetActive(false);
            mMainLineLineAll.gameObject.SetActive(true);
            mConfig = MainLineManager.GetConfigById(MainLineManager.GetCurMainline());
            // Requires a config row for the current id, since mConfig is used directly.
            mLineTargetValue = mConfig.mTargetValue;
            int nTaskId = MainLineManager.GetConfigById(MainLineManager.GetCurMainline()).mTaskId; //任务标志值
            mTitle.text = LanguageManager.GetInstance().GetText("main_line_title");
            mConfimLab.text = LanguageManager.GetInstance().GetText("confirm_rev_lab");
            mConfimGrayLab.text = LanguageManager.GetInstance().GetText("confirm_rev_lab");
            mRTitle.text = GlobalFormat.GetColon(LanguageManager.GetInstance().GetText("reward_title"));
            UIEventListener.Get(mConfimBtn).onClick = OnClick;
            InitInfo();
        }
        // Close handlers are wired in both states.
        UIEventListener.Get(mCloseBtn).onClick = OnClickClose;
        UIEventListener.Get(mMainLineAllBtn).onClick = OnClickClose;
    }
    private void ShowBig()
    {
        // Hides every task-view element, so only the all-done message and its button remain.
        mSkipBtns.SetActive(false);
        mConfimBtn.SetActive(false);
        mConfimGrayBtn.SetActive(false);
        mMTitle.gameObject.SetActive(false);
        mMTitleTwo.gameObject.SetActive(false);
        mRTitle.gameObject.SetActive(false);
        mRewardParent.gameObject.SetActive(false);
        mContent.gameObject.SetActive(false);
        mMainLineAllBtn.gameObject.SetActive(true);
        mMainLineAll.gameObject.SetActive(true);
        mMainLineLineAll.gameObject.SetActive(false);
        mMainLineAll1Lab.text = LanguageManager.GetInstance().GetText("main_line_all_one_lab");
        mMainLineAll2Lab.text = LanguageManager.GetInstance().GetText("main_line_all_two_lab");
        mMainLineAllConLab.text = LanguageManager.GetInstance().GetText("main_line_all_confim_lab");
    }
    private void InitInfo()
    {
        // The skip button appears only while at least one skip remains; the remaining count is
        // appended to the label text.
        if (MainLineManager.GetSkipTimes() > 0)
        {
            mSkipAbleBtn.SetActive(true);
            mSkipTimeAbleLabel.text = LanguageManager.GetInstance().GetText("skip_remain_time") + MainLineManager.GetSkipTimes();
        }
        else
        {
            mSkipTimeDisableLabel.text = LanguageManager.GetInstance().GetText("skip_remain_time") + MainLineManager.GetSkipTimes();
            mSkipAbleBtn.SetActive(false);
        }
        // The gray button shows while progress is below target, the active claim button otherwise.
        if (mLineValue < mLineTargetValue)
        {
            mConfimBtn.SetActive(false);
            mConfimGrayBtn.SetActive(true);
        }
        else
        {
            mConfimBtn.SetActive(true);
            mConfimGrayBtn.SetActive(false);
        }
        // mCount picks what fills the title format: 0 nothing, 1 the target, 2 a name and the
        // target in an order set per range.
        if (mConfig.mCount == COUNT_ZERO)
        {
            mMTitle.text = MainLineManager.GetCurConfig().GetTitle();
            // NGUI color tags wrap the prefix and the value/target numbers.
            mMTitleTwo.text = "[3A71BB]" + GetText("main_line_mtitle_two") + "[717171]" + mLineValue + "/" + mLineTargetValue;
        }
        else if (mConfig.mCount == COUNT_ONE)
        {
            // Task 12 gets percent signs on both numbers of the progress text.
            if (mConfig.mTaskId == 12)//电站生产率需要写%
            {
                mMTitle.text = string.Format((MainLineManager.GetCurConfig().GetTitle()), mConfig.mTargetValue);
                mMTitleTwo.text = "[3A71BB]" + GetText("main_line_mtitle_two") + "[717171]" + mLineValue + "%/" + mLineTargetValue + "%";
            }
            else
            {
                mMTitle.text = string.Format((MainLineManager.GetCurConfig().GetTitle()), mConfig.mTargetValue);
                mMTitleTwo.text = "[3A71BB]" + GetText("main_line_mtitle_two") + "[717171]" + mLineValue + "/" + mLineTargetValue;
            }
        }
        else if (mConfig.mCount == COUNT_TWO)
        {
            if (mConfig.mTaskId >= MainLineManager.mNumTwo1 && mConfig.mTaskId <= MainLineManager.mNumTwo2)//新建
            {
                // New-building tasks pass the target first, then the building name.
                mMTitle.text = string.Format((MainLineManager.GetCurConfig().GetTitle()), mConfig.mTargetValue, BuildingManager.GetInstance().GetBuildingConfig(mConfig.mTaskId).name);
                mMTitleTwo.text = "[3A71BB]" + GetText("main_line_mtitle_two") + "[717171]" + mLineValue + "/" + mLineTargetValue;
            }
            else if (mConfig.mTaskId >= MainLineManager.mNumThree1 && mConfig.mTaskId <= MainLineManager.mNumThree2)//解锁床位数
            {
                // Unlock tasks use the patient type mTaskId - 100000, e.g. 131001 gives 31001.
                mMTitle.text = string.Format((MainLineManager.GetCurConfig().GetTitle()), mConfig.mTargetValue, PatientManager.GetInstance().GetPatientConfig((QuavaNixObjType)mConfig.mTaskId - MainLineManager.mNumThreeCount, 1).name);
                mMTitleTwo.text = "[3A71BB]" + GetText("main_line_mtitle_two") + "[717171]" + mLineValue + "/" + mLineTargetValue;
            }
            else if (mConfig.mTaskId >= MainLineManager.mNumFour1 && mConfig.mTaskId <= MainLineManager.mNumFour2)//治疗率
            {
                // Treatment-rate tasks reverse the order, patient name first and then the target,
                // and show progress in percent.
                mMTitle.text = string.Format((MainLineManager.GetCurConfig().GetTitle()), PatientManager.GetInstance().GetPatientConfig((QuavaNixObjType)mConfig.mTaskId - MainLineManager.mNumFourCount, 1).name, mConfig.mTargetValue);
                mMTitleTwo.text = "[3A71BB]" + GetText("main_line_mtitle_two") + "[717171]" + mLineValue + "%/" + mLineTargetValue + "%";
            }
            else if (mConfig.mTaskId >= MainLineManager.mNumFive1 && mConfig.mTaskId <= MainLineManager.mNumFive2)//科技
            {
                // The tech index is mTaskId - 1001 + 1, e.g. 1004 gives the key science_type_4.
                mMTitle.text = string.Format((MainLineManager.GetCurConfig().GetTitle()), LanguageManager.GetInstance().GetText(string.Format("science_type_{0}", mConfig.mTaskId - MainLineManager.mNumFive1 + 1)), mConfig.mTargetValue);
                mMTitleTwo.text = "[3A71BB]" + GetText("main_line_mtitle_two") + "[717171]" + mLineValue + "/" + mLineTargetValue;
            }
        }
        if (mConfig.mTaskId >= MainLineManager.mNumFive1 && mConfig.mTaskId <= MainLineManager.mNumFive2)
        {
            // Builds a comma-separated list of patient names, with no trailing comma, for the tech
            // level equal to current progress.
            TechnologyConfig tConfig = TechnologyManager.GetInstance().GetTechConfig((ScienceType)(mConfig.mTaskId - MainLineManager.mNumFive1 + 1), mLineValue);
            string p = string.Empty;
            if (tConfig != null)
            {
                System.Collections.Generic.List<int> _patients = tConfig.patientIds;
                for (int i = 0; i < _patients.Count; i++)
                {
                    p += PatientManager.GetInstance().GetPatientConfig((QuavaNixObjType)_patients[i], 1).name;
                    if (i < _patients.Count - 1)
                    {
                        p += ",";
                    }
                }
            }
            // The content format gets the target, the tech name and the patient list; the list is
            // empty when no tech config is found.
            mContent.text = string.Format(MainLineManager.GetCurConfig().GetContent(), mConfig.mTargetValue, LanguageManager.GetInstance().GetText(string.Format("science_type_{0}", mConfig.mTaskId - MainLineManager.mNumFive1 + 1)), p);
        }
        else
        {
            mContent.text = MainLineManager.GetCurConfig().GetContent();
        }
        var items = MainLineManager.GetCurConfig().mReward.GetItems();
        // Each slot shows only when its item exists. More than two items logs a warning, and the
        // extra items are not shown.
        if (items.Count >= 1)
        {
            mReward0.gameObject.SetActive(true);
            mReward0.Refresh(MainLineManager.GetCurConfig().mReward.GetItems()[0], 0, false, KnapsackItemController.NumMod.None, false);
        }
        else
        {
            mReward0.gameObject.SetActive(false);
        }
        if (items.Count >= 2)
        {
            if (items.Count > 2) BJDebug.LogWarning("奖励超过两个");
            mReward1.gameObject.SetActive(true);
            mReward1.Refresh(MainLineManager.GetCurConfig().mReward.GetItems()[1], 0, false, KnapsackItemController.NumMod.None, false);
        }
        else
        {
            mReward1.gameObject.SetActive(false);
        }
        mRewardParent.Reposition();
    }

    /// <summary>
    /// Skip path: CheckCanSkip, then a confirm dialog whose confirm callback is ToSkip.
    /// </summary>
    private void OnSkip(GameObject go)
    {
        if (CheckCanSkip())
        {
            BasicWidgetFactory.GetInstance().
                CreateConfirmDlg(ToSkip, null, LanguageManager.GetInstance().GetText("skip_confirm"));
        }
    }
    private void ToSkip(GameObject go)
    {
        // Uses the same protocol as claiming; isSkip 1 marks a skip.
        SocketNetCommand cmd = new SocketNetCommand((short)NetProtocol.ON_MAINLINE_RECV, SkipSuccess, Fail);
        cmd.AddField("id", mLineId);
        cmd.AddField("isSkip", 1);
        SocketDelayManager.Instance.SendDelay(cmd);
    }
    private void SkipSuccess(JsonValue json)
    {
        // Applies the returned currency first, then copies the new task id, value and skip count
        // into the manager.
        KnapsackManager.GetInstance().ProcessCurrency(json);
        MainLineManager.SetCurMainline(json.Get("mainlineId").GetInt());
        mLineId = MainLineManager.GetCurMainline();
        MainLineManager.SetCurMainlineTarget(json.Get("mainlineValue").GetInt());
        mLineValue = MainLineManager.GetCurMainlineTarget();
        MainLineManager.SetSkipTimes(json.Get("skipTimes").GetInt());
        // Same all-done test as Init.
        if (mLineId > MainLineManager.GetInstance().GetMainlineMaxNum())
        {
            ShowBig();
        }
        else
        {
            mConfig = MainLineManager.GetConfigById(MainLineManager.GetCurMainline());
            mLineTargetValue = MainLineManager.GetConfigById(MainLineManager.GetCurMainline()).mTargetValue;
            InitInfo();
        }
        if (MainUIController.instance != null)
        {
            // ShowIsMainLineCompelete is deferred to the callback given to ShowBtCompelete, while
            // the tip below is refreshed at once.
            MainUIController.instance.ShowBtCompelete(() =>
            {
                MainLineManager.GetInstance().ShowIsMainLineCompelete();
            });
        }
        MainLineManager.GetInstance().RefrashMainLineTip();
        // Re-arms the completion sound for the newly set task.
        MainLineManager.GetInstance().SetNextCompleteAudioCanPlay(true);
    }
    private bool CheckCanSkip()
    {
        // Tasks listed in cantSkipMainTask are rejected before the remaining count is checked.
        if (GlobalConfig.GetInstance().cantSkipMainTask.Contains(mConfig.mTaskId))
        {
            WeakTip.CreateTip(TipOffset.Center, LanguageManager.GetInstance().GetText("cant_skip_this_mainLine"));
            return false;
        }
        if (MainLineManager.GetSkipTimes() <= 0)
        {
            WeakTip.CreateTip(TipOffset.Center, LanguageManager.GetInstance().GetText("skip_time_no_enough"));
            return false;
        }
        return true;
    }
    private void OnClick(GameObject go)
    {
        // Claims the reward for the cached task id, with isSkip 0.
        SocketNetCommand cmd = new SocketNetCommand((short)NetProtocol.ON_MAINLINE_RECV, RevSuccess, Fail);
        cmd.AddField("id", mLineId);
        cmd.AddField("isSkip", 0);
        SocketDelayManager.Instance.SendDelay(cmd);
    }


    private void OnClickClose(GameObject go)
    {
        // Closing goes through UIComponent.End; the listener is removed in OnDestroy.
        GetComponent<UIComponent>().End();
    }

    private void RevSuccess(JsonValue json)
    {
        KnapsackManager.GetInstance().ProcessCurrency(json);
        MainLineManager.SetCurMainline(json.Get("mainlineId").GetInt());
        mLineId = MainLineManager.GetCurMainline();
        MainLineManager.SetCurMainlineTarget(json.Get("mainlineValue").GetInt());
        // Unlike SkipSuccess, the skip count is not read from this reply.
        mLineValue = MainLineManager.GetCurMainlineTarget();
        //主线任务全部完成
        if (mLineId > MainLineManager.GetInstance().GetMainlineMaxNum())
        {
            ShowBig();
        }
        else
        {
            mConfig = MainLineManager.GetConfigById(MainLineManager.GetCurMainline());
            mLineTargetValue = MainLineManager.GetConfigById(MainLineManager.GetCurMainline()).mTargetValue;
            InitInfo();
        }
        if (MainUIController.instance != null)
        {
            MainUIController.instance.ShowBtCompelete(() =>
            {
                MainLineManager.GetInstance().ShowIsMainLineCompelete();
            });
        }
        MainLineManager.GetInstance().RefrashMainLineTip();
        MainLineManager.GetInstance().SetNextCompleteAudioCanPlay(true);
    }
    private void Fail(JsonValue json)
    {
        // The error code selects the text key, e.g. sc 3 reads server_sc_3.
        int sc = json.Get("sc").GetInt();
        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab")
                               , GetText("server_sc_" + sc)
                               , null
                               , null
                               , string.Empty
                               , string.Empty
                               , false);
    }

    public string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }

    private void OnDestroy()
    {
        // Removes the Init listener so a destroyed panel is not redrawn.
        EventNotificationCenter.GetInstance().RemoveListener("main_line_compelete", Init);
    }
}
