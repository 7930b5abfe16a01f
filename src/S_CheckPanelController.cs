/*
 * Shows another society's details and member list and lets the player apply to join or cancel an
 * application. One Init overload fetches the data through SocietyManager.SearchSociety; the other
 * takes a reply that has already been received. Both then build the SocietyInfo and member list,
 * redraw the rows, store the application count, fill the header and set the buttons. Apply, cancel
 * and load requests share one NetEvening flag, so only one can be outstanding at a time, and every
 * reply handler clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class S_CheckPanelController : MonoBehaviour {
    public UIScrollView mScrollView;
    public UIGrid mParent;
    public GameObject mChild;
    public SocietyItemController mSocietyItem;
    //加入按钮
    public GameObject mApplyBtn;
    public UILabel mAppLab;
    //取消申请按钮
    public GameObject mCancelBtn;
    public UILabel mCancelLab;

    //返回按钮，取消申请时候显示
    public GameObject mBackBtn;
    //打开关闭按钮
    public GameObject mCloseBtn;
    
    private string mSocietyId;

    private bool NetEvening = false;
    private SocietyInfo mInfo;
    private List<MemberInfo> mMemberList = new List<MemberInfo>();

    /// <summary>
    /// When true, the close button is shown and the back button is hidden; when false, the reverse.
    /// </summary>
    private bool mBackClose;
    private GameObject mBackObj;

    /// <summary>
    /// 社团控制器
    /// </summary>
    public SocietyPanelController mControl;

    //初始化，用于查找
    public void Init(string societyId, GameObject backObj, bool backClose = false) {
        // backObj is the view this panel covers. It is hidden here and shown again by OnBack, and
        // it may be null.
        mBackObj = backObj;
        mBackClose = backClose;
        if (mBackObj != null)
            mBackObj.SetActive(false);
        EventNotificationCenter.GetInstance().Broadcast("hide_society_info_by_visit", true);
        mCloseBtn.SetActive(mBackClose);
        gameObject.SetActive(true);
        mBackBtn.SetActive(!mBackClose);
        mSocietyId = societyId;
        mAppLab.text = GetText("apply_lab");
        mCancelLab.text = GetText("cancel_lab");
        UIEventListener.Get(mApplyBtn).onClick = OnApply;
        UIEventListener.Get(mCancelBtn).onClick = OnCancel;
        UIEventListener.Get(mBackBtn).onClick = OnBack;
        CallMain();
    }

    //初始化，用于扫投
    public void Init(JsonValue json, string societyId) {
        // This overload leaves mBackObj as it was, which is null unless the other overload set it.
        // It always shows the close button instead of the back button.
        mBackClose = true;
        if (mBackObj != null)
            mBackObj.SetActive(false);
        EventNotificationCenter.GetInstance().Broadcast("hide_society_info_by_visit", true);
        mCloseBtn.SetActive(mBackClose);
        gameObject.SetActive(true);
        mBackBtn.SetActive(!mBackClose);
        mSocietyId = societyId;
        mAppLab.text = GetText("apply_lab");
        mCancelLab.text = GetText("cancel_lab");
        UIEventListener.Get(mApplyBtn).onClick = OnApply;
        UIEventListener.Get(mCancelBtn).onClick = OnCancel;
        UIEventListener.Get(mBackBtn).onClick = OnBack;

        mInfo = new SocietyInfo(json.Get("societyDetail"));
        mMemberList.Clear();
        for (int i = 0; i < json.Get("memberInfo").GetLength(); i++) {
            JsonValue member = json.Get("memberInfo").Get(i);
            MemberInfo mInfo = new MemberInfo(member);
            mMemberList.Add(mInfo);
        }

        RefreshList();

        // Cached on SocietyManager; every reply that carries the count updates it.
        SocietyManager.GetInstance().applyCount = json.Get("applySocietyCount").GetInt();

        mSocietyItem.Init(mInfo, mMemberList.Count, false);
        RefreshBtn();
    }

    private void OnBack(GameObject go) {
        if (mBackObj) {
            mBackObj.SetActive(true);
        }
        mCloseBtn.SetActive(true);
        gameObject.SetActive(false);
        mBackBtn.SetActive(false);
    }

    private void OnApply(GameObject go) {
        // Client-side checks run before any request, in this order: cooldown, join level,
        // application limit, member capacity. The first check that fails shows a tip, and nothing
        // is sent.
        if (SocietyManager.GetInstance().InCold()) {
            WeakTip.CreateTip(GetText("server_sc_1206"));
            return;
        }

        if (mInfo.joinLevel > PlayerInfo.GetInstance().GetLevel()) {
            WeakTip.CreateTip(GetText("server_sc_1209"));
            return;
        }

        if (SocietyManager.GetInstance().IsApplyMax()) {
            WeakTip.CreateTip(GetText("server_sc_1209"));
            return;
        }

        // Example: with a configured cap of 30, a society that already has 30 members is refused
        // here.
        if (mInfo.memberCount >= GlobalConfig.GetInstance().maxSocietyMemberCount) {
            WeakTip.CreateTip(GetText("server_sc_1212"));
            return;
        }

        CallApply();
    }

    private void OnCancel(GameObject go) {
        CallCancel();
    }

    private void CallApply() {
        if (NetEvening)
            return;

        NetEvening = true;
        SocketNetCommand command = new SocketNetCommand((short)(NetProtocol.SOCIETY_APPLY_JOIN), ApplySuccess, Fail);
        command.AddField("societyId", mSocietyId);
        SocketDelayManager.Instance.SendDelay(command, true);
    }

    private void CallCancel() {
        if (NetEvening)
            return;

        NetEvening = true;
        SocketNetCommand command = new SocketNetCommand((short)(NetProtocol.CANCEL_APPLY), CancelSuccess, Fail);
        command.AddField("societyId", mSocietyId);
        SocketDelayManager.Instance.SendDelay(command, true);
    }

    private void ApplySuccess(JsonValue json) {
        NetEvening = false;
        mInfo.CallApply();
        // The count is updated only when the reply carries it.
        if (!json.Get("applySocietyCount").IsNull()) {
            SocietyManager.GetInstance().applyCount = json.Get("applySocietyCount").GetInt();
        }
        RefreshBtn();
        // For an Open society, or a type value of 0, the application joins at once: the player's
        // own society id is set, CallBackJoin is invoked, and a tip confirms the join.
        if (mInfo.societyType == SocietyType.Open || mInfo.societyType == 0) {//公会公开，自动加入
            SocietyManager.GetInstance().GetSocietyInfo().societyId = mSocietyId;
            SocietyPanelController.Instance.CallBackJoin();
            WeakTip.CreateTip(TipOffset.Center, LanguageManager.GetInstance().GetText("you_join_societyed"));
        }
    }

    private void RefreshBtn() {
        // Cancel is visible exactly while an application is pending. Apply is visible for Open and
        // NeedAuditing societies only while none is pending, and hidden for Self. For other types
        // it is left as it was. It is hidden in every case once the player belongs to a society.
        mCancelBtn.SetActive(mInfo.isApply);
        switch (mInfo.societyType) {
            case SocietyType.Open: {
                    mApplyBtn.SetActive(!mInfo.isApply);
                }
                break;
            case SocietyType.NeedAuditing: {
                    mApplyBtn.SetActive(!mInfo.isApply);
                }
                break;
            case SocietyType.Self: {
                    mApplyBtn.SetActive(false);
                }
                break;
        }
        if (SocietyManager.HasSociety()) {
            mApplyBtn.SetActive(false);
        }
    }

    private void CancelSuccess(JsonValue json) {
        NetEvening = false;
        mInfo.CallCancel();
        SocietyManager.GetInstance().applyCount = json.Get("applySocietyCount").GetInt();
        RefreshBtn();
    }

    private void CallMain() {
        if (NetEvening)
            return;

        NetEvening = true;
        SocietyManager.GetInstance().SearchSociety(mSocietyId, MainSuccess, Fail);
    }

    private void MainSuccess(JsonValue json) {
        NetEvening = false;
        mInfo = new SocietyInfo(json.Get("societyDetail"));
        mMemberList.Clear();
        for (int i = 0; i < json.Get("memberInfo").GetLength(); i++) {
            JsonValue member = json.Get("memberInfo").Get(i);
            MemberInfo mInfo = new MemberInfo(member);
            mMemberList.Add(mInfo);
        }

        RefreshList();

        SocietyManager.GetInstance().applyCount = json.Get("applySocietyCount").GetInt();

        mSocietyItem.Init(mInfo, mMemberList.Count, false);
        RefreshBtn();
    }

    private void Fail(JsonValue json) {
        NetEvening = false;
        int sc = json.Get("sc").GetInt();
        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc), null, null, string.Empty, string.Empty, false);
        // Error code 1210 leaves this panel open; every other failure closes the whole society
        // panel after the dialog.
        if (sc == 1210) {
            return;
        }
        mControl.ClosePanel();
    }

    //刷新列表
    public void RefreshList() {
        // Sorts first, then clears the grid, so repeated calls never duplicate rows.
        SortByDutyAndGrade();
        NGUIUtility.ClearChildren(mParent.gameObject, 0);
        for (int i = 0; i < mMemberList.Count; i++) {
            GameObject socialChild = NGUITools.AddChild(mParent.gameObject, mChild);
            S_MainChild child = socialChild.GetComponent<S_MainChild>();
            child.Init(mMemberList[i], this);
        }
        mParent.Reposition();
        // The scroll view is reset one frame later, after the repositioned grid is in place;
        // yielding a plain value waits one frame.
        StartCoroutine(DelayResetScrollView());
    }

    private IEnumerator DelayResetScrollView() {
        yield return 1;
        mScrollView.ResetPosition();
    }

    private void SortByDutyAndGrade() {
        mMemberList.Sort(
            (x, y) => {
                // Sorts by duty ascending, then by level descending within the same duty. Example:
                // (duty 1, lv 30), (duty 2, lv 90), (duty 1, lv 50) sorts to (1, 50), (1, 30), (2,
                // 90).
                int result = x.duty_.CompareTo(y.duty_);
                if (result == 0) {
                    //职务相同，该排等级
                    result = y.level_.CompareTo(x.level_);
                }
                return result;
            }
        );
    }

    private string GetText(string key) {
        return LanguageManager.GetInstance().GetText(key);
    }
}
