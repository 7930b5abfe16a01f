/*
 * Shows one daily-task card, or the combined card when mType is total, from the DailyTaskInfo
 * passed to Init. Init caches the label colors and both daily atlases, subscribes Refresh to
 * overview_complete and runs Refresh. Refresh starts the countdown, disables the collider once the
 * reward is taken, fills the labels, switches sprites between normal and gray atlases, and starts
 * a pulse when the task is done but unclaimed. Clicking a done, unclaimed card sends a claim
 * request; on success the data is marked claimed and overview_complete is broadcast, so every
 * subscribed card and data object recounts and redraws. NetEvening blocks a second request while
 * one is pending.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class DailyItemController : MonoBehaviour {
    /// <summary>
    /// Atlas paths loaded through Resources; the gray variants are used while the card's task is
    /// not yet complete.
    /// </summary>
    private const string NORMAL_RESOURCE_ATLAS = "Atlas/GUI/resource/resourceAtlas";
    private const string GRAY_RESOURCE_ATLAS = "Atlas/GUI/resource/resourceGrayAtlas";
    private const string NORMAL_DAILY_ATLAS = "Atlas/GUI/DailyPanel/DailyPanelAtlas";
    private const string GRAY_DAILY_ATLAS = "Atlas/GUI/DailyPanel/DailyPanelGrayAtlas";

    /// <summary>
    /// Which task this card shows: total selects the combined fields of DailyTaskInfo, and every
    /// other value indexes mTaskInfos, so it must have an entry there.
    /// </summary>
    public DailyType mType;

    public UIButton mEventBtn;
    public UILabel mTitle;
    public UISprite mCurIcon;
    public UILabel mProgress;

    public UILabel mExpNum;
    public UILabel mCoinNum;

    public UILabel mRefreshTime;

    public UISprite mMoneyIcon;
    public UISprite mVisitorIcon;
    public UISprite mCureIcon;

    private DailyTaskInfo mInfo;

    public UISprite mExpSprite;
    public UISprite mCoinSprite;

    public GameObject mCompeleteObj;

    public UISprite mExpIconBg;
    public UISprite mCoinIconBg;

    /// <summary>
    /// Set while a claim request is in flight and cleared by both the success and failure
    /// callbacks, so repeat clicks send nothing.
    /// </summary>
    private bool NetEvening = false;

    // 当前是否已经完成，用于检测完成前后变化
    private bool curState;

    /// <summary>
    /// Created by Anim on the card itself; StopAnim treats a non-null value as a sign that a pulse
    /// was started.
    /// </summary>
    private TweenScale expScale;
    private TweenScale moneyScale;

    /// <summary>
    /// Keeps Anim from starting a second pulse each time Refresh runs.
    /// </summary>
    private bool animIsPlaying = false;

    /// <summary>
    /// Label colors read in Init and put back by InitSpr when the task is complete; grayColor
    /// replaces them otherwise.
    /// </summary>
    private Color titleEffectColor;
    private Color progressColor;
    private Color grayColor;

    private UIAtlas normalDailyAtlas;
    private UIAtlas grayDailyAtlas;

    /// <summary>
    /// Handle of the countdown coroutine; InitTime starts one only while this is null, so a card
    /// runs at most one countdown.
    /// </summary>
    private Coroutine timeCor;

    /// <summary>
    /// Plays the shake once when the card first becomes active.
    /// </summary>
    void Start() {
        ShakeAnim();
    }

    /// <summary>
    /// Must run before anything reads mInfo or the cached colors and atlases. Removing the listener
    /// before adding it keeps repeated Init calls, which the panel makes on every refresh, from
    /// registering Refresh twice; assigning onClick likewise replaces rather than stacks the click
    /// handler.
    /// </summary>
    public DailyItemController Init(DailyTaskInfo info) {
        mInfo = info;
        titleEffectColor = mTitle.effectColor;
        progressColor = mProgress.color;
        grayColor = new Color(0.44313726f, 0.44313726f, 0.44313726f, 1);
        normalDailyAtlas = Resources.Load<UIAtlas>(NORMAL_DAILY_ATLAS);
        grayDailyAtlas = Resources.Load<UIAtlas>(GRAY_DAILY_ATLAS);

        EventNotificationCenter.GetInstance().RemoveListener("overview_complete", Refresh);
        EventNotificationCenter.GetInstance().AddListener("overview_complete", Refresh);

        Refresh();
        UIEventListener.Get(gameObject).onClick = OnDailyTask;
        return this;
    }

    // 刷新界面
    void Refresh() {
        // InitSpr must run before Anim, because Anim reads the curState that InitSpr sets.
        if (mRefreshTime != null) {
            InitTime();
        }
        InitClick();
        InitLab();
        InitSpr();
        Anim();
    }

    // 判断是否可以添加点击事件
    void InitClick() {
        // Reads the manager's data rather than mInfo; the collider is only ever turned off here,
        // never back on.
        if (mType == DailyType.total) {
            if (DailyManager.GetDailyTaskInfo().mHasRecv) {
                GetComponent<BoxCollider>().enabled = false;
            }
        } else {
            if (DailyManager.GetDailyTaskInfo().mTaskInfos[mType].mHasRecv) {
                GetComponent<BoxCollider>().enabled = false;
            }
        }
    }

    // 初始化时间显示
    void InitTime() {
        // StartCoroutine cannot run on an inactive object, so an inactive card gets its countdown
        // on a later Refresh.
        if (gameObject.activeInHierarchy && timeCor == null) {
            timeCor = StartCoroutine(RefreshTime());
        }
    }

    // 刷新时间显示
    IEnumerator RefreshTime() {
        // Rewrites the text every frame with the time left until the next day; the loop has no
        // exit and ends only when the GameObject is deactivated or destroyed.
        while (true) {
            string timeStr = Timer.GetFormatTime(GameManager.GetInstance().GetTimeSpanOfNextDay(), false);
            mRefreshTime.text = GlobalFormat.GetColon(GetText("refresh"), timeStr);
            yield return 0;
        }
    }

    // 初始化图片显示以及字体颜色
    void InitSpr() {
        switch (mType) {
            case DailyType.money:
            case DailyType.visitor:
            case DailyType.cure:
                // curState is true once the task is complete, claimed or not; complete tasks use
                // the normal atlases and original colors, others the gray atlases and grayColor.
                curState = mInfo.mTaskInfos[mType].mCompelete ? true : false;
                UIAtlas normalResource = Resources.Load<UIAtlas>(curState ? NORMAL_RESOURCE_ATLAS : GRAY_RESOURCE_ATLAS);
                UIAtlas cIcon = curState ? normalDailyAtlas : grayDailyAtlas;
                mExpSprite.atlas = normalResource;
                mExpIconBg.atlas = cIcon;
                mCoinSprite.atlas = normalResource;
                mCoinIconBg.atlas = cIcon;
                mTitle.effectColor = curState ? titleEffectColor : grayColor;
                mProgress.color = curState ? progressColor : grayColor;
                if (mCurIcon != null) {
                    mCurIcon.atlas = cIcon;
                }
                // The completed mark shows only after the reward has also been claimed.
                mCompeleteObj.SetActive(mInfo.mTaskInfos[mType].mCompelete && mInfo.mTaskInfos[mType].mHasRecv);
                break;
            case DailyType.total:
                // For the combined card, mInfo.mCompelete needs all three subtasks claimed and the
                // count at its target.
                curState = mInfo.mCompelete ? true : false;
                UIAtlas normalResource1 = Resources.Load<UIAtlas>(curState ? NORMAL_RESOURCE_ATLAS : GRAY_RESOURCE_ATLAS);
                mExpSprite.atlas = normalResource1;
                mExpIconBg.atlas = curState ? normalDailyAtlas : grayDailyAtlas;
                mCoinSprite.atlas = normalResource1;
                mCoinIconBg.atlas = curState ? normalDailyAtlas : grayDailyAtlas;
                mTitle.effectColor = curState ? titleEffectColor : grayColor;
                mProgress.color = curState ? progressColor : grayColor;

                // The three small icons on the combined card each follow their own subtask's
                // completion, not the combined state.
                if (mMoneyIcon != null) {
                    mMoneyIcon.atlas = mInfo.mTaskInfos[DailyType.money].mCompelete ? normalDailyAtlas : grayDailyAtlas;
                }
                if (mVisitorIcon != null) {
                    mVisitorIcon.atlas = mInfo.mTaskInfos[DailyType.visitor].mCompelete ? normalDailyAtlas : grayDailyAtlas;
                }
                if (mCureIcon != null) {
                    mCureIcon.atlas = mInfo.mTaskInfos[DailyType.cure].mCompelete ? normalDailyAtlas : grayDailyAtlas;
                }
                mCompeleteObj.SetActive(mInfo.mCompelete && mInfo.mHasRecv);
                break;
            default:
                break;
        }
    }

    // 播放完成动画
    void Anim() {
        if (!animIsPlaying) {
            // Pulses only when complete but unclaimed: the whole card scales between 1 and 1.1
            // over one second in ping-pong, after the two reward sprites are reset to scale 1.
            bool hasRecv = (mType == DailyType.total) ? mInfo.mHasRecv : mInfo.mTaskInfos[mType].mHasRecv;
            if (curState && !hasRecv) {
                mExpSprite.transform.localScale = Vector3.one;
                mCoinSprite.transform.localScale = Vector3.one;

                expScale = TweenScale.Begin(gameObject, 1f, new Vector3(1.1f, 1.1f, 1.1f));
                expScale.style = UITweener.Style.PingPong;
                expScale.PlayForward();
                animIsPlaying = true;
            }

        }
    }

    // 停止完成动画
    void StopAnim() {
        if (expScale != null) {
            animIsPlaying = false;
            // Disabling the tween leaves the card at whatever scale it reached, so all three
            // scales are set back to 1.
            expScale.enabled = false;
            transform.localScale = Vector3.one;
            mExpSprite.transform.localScale = Vector3.one;
            mCoinSprite.transform.localScale = Vector3.one;
        }
    }

    // 初始化标签文字显示
    void InitLab() {
        // The enum name forms the key, e.g. mType money gives daily_task_money.
        mTitle.text = GetText("daily_task_" + mType);
        BJDebug.LogWarning("type:" + mType);
        if (mType != DailyType.total) {
            // Despite the names, tarValue holds the current count and preValue the target; the
            // current is capped at the target, e.g. current 7 and target 5 passes 5 and 5.
            int tarValue = mInfo.mTaskInfos[mType].mCurValue;
            int preValue = mInfo.mTaskInfos[mType].mTargetValue;
            if (tarValue > preValue) {
                tarValue = preValue;
            }
            mProgress.text = GlobalFormat.GetComparison(tarValue + string.Empty, preValue + string.Empty);
            mExpNum.text = mInfo.mTaskInfos[mType].mReward.GetItem(KnapsackType.Exp).num + string.Empty;
            mCoinNum.text = mInfo.mTaskInfos[mType].mReward.GetItem(KnapsackType.Coin).num + string.Empty;
        } else {
            // For the combined card the current is the number of subtasks complete and claimed,
            // and the target is the number of subtasks.
            mProgress.text = GlobalFormat.GetComparison(mInfo.mCurValue + string.Empty, mInfo.mTargetValue + string.Empty);
            mExpNum.text = mInfo.mReward.GetItem(KnapsackType.Exp).num + string.Empty;
            mCoinNum.text = mInfo.mReward.GetItem(KnapsackType.Coin).num + string.Empty;
        }
    }

    private string GetText(string key) {
        return LanguageManager.GetInstance().GetText(key);
    }

    private void OnDailyTask(GameObject go) {
        BJDebug.LogWarning("处理 -" + mType + "- 任务事件");
        // Clicks do nothing unless the task is complete and not yet claimed.
        if (mType == DailyType.total) {
            if (DailyManager.GetDailyTaskInfo().mCompelete && !DailyManager.GetDailyTaskInfo().mHasRecv) {
                CallRecv();
            }
        } else {
            if (DailyManager.GetDailyTaskInfo().mTaskInfos[mType].mCompelete && !DailyManager.GetDailyTaskInfo().mTaskInfos[mType].mHasRecv) {
                CallRecv();
            }
        }
    }

    public void ShakeAnim() {
        // Kills any running tween on the transform without completing it and zeroes the rotation,
        // so each shake starts level; the punch turns up to 5 degrees about z over 1.2 seconds
        // with 5 vibrations.
        DOTween.Kill(gameObject.transform, false);
        gameObject.transform.localEulerAngles = Vector3.zero;
        transform.DOPunchRotation(new Vector3(0, 0, 5), 1.2f, 5, 1);
    }

    // 领取奖励
    void CallRecv() {
        if (NetEvening)
            return;

        NetEvening = true;
        SocketNetCommand cmd = new SocketNetCommand(21302, OnRevcSuccess, Fail);
        // The request carries the task type's integer value as id.
        cmd.AddField("id", (int)mType);
        SocketDelayManager.Instance.SendDelay(cmd, true);
    }

    // 领取奖励
    void OnRevcSuccess(JsonValue json) {
        NetEvening = false;
        // Order matters: the data is marked claimed before the broadcast, so the recount in
        // DailyTaskInfo and each card's Refresh see the new claim, and Anim will not restart the
        // pulse that StopAnim then clears.
        KnapsackManager.GetInstance().ProcessCurrency(json, true);
        if (mType == DailyType.total) {
            DailyManager.GetDailyTaskInfo().CallRecv();
        } else {
            DailyManager.GetDailyTaskInfo().mTaskInfos[mType].CallRecv();
        }
        EventNotificationCenter.GetInstance().Broadcast("overview_complete");
        StopAnim();
        GetComponent<BoxCollider>().enabled = false;
    }

    // 领取奖励失败
    void Fail(JsonValue json) {
        NetEvening = false;
        // The error message key is built from the response's sc code, e.g. sc 3 gives server_sc_3.
        int sc = json.Get("sc").GetInt();
        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc), null, null, string.Empty, string.Empty, false);
    }

    void OnDestroy() {
        // Unsubscribes so the event center keeps no reference to a destroyed card.
        EventNotificationCenter.GetInstance().RemoveListener("overview_complete", Refresh);
    }
}
