/*
 * Singleton that keeps the player's own society and member record. Init registers a handler for
 * the player-info event, which refreshes the society data and the player's duty. It also registers
 * handlers for new-lord and impeached messages; these show a tip at once in MainScene, or are
 * cached for ShowMsg to show later. Panels call NetInit, SetSocietyInfo and SetMyMemberInfo to
 * keep mSocietyInfo and mMyMember current, and read or write applyCount to track applications.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class SocietyManager : BaseManager, IBaseManager
{
    public static new SocietyManager GetInstance()
    {
        if (instance == null)
        {
            instance = new SocietyManager();
        }
        return instance;
    }

    public override void Clear()
    {

    }

    public override void ClearData()
    {
        if (mSocietyInfo != null)
        {
            mSocietyInfo.societyId = string.Empty;
        }
    }

    public override IEnumerator Init()
    {
        // Removing each handler before adding it keeps a single registration when Init runs more
        // than once.
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", Init);
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", Init);

        MessageManager.Instance.RemoveListener(ChatType.NewLord, OnNewLordMessage);
        MessageManager.Instance.AddListener(ChatType.NewLord, OnNewLordMessage);

        MessageManager.Instance.RemoveListener(ChatType.BeImpeached, BeImpeached);
        MessageManager.Instance.AddListener(ChatType.BeImpeached, BeImpeached);

        yield return 0;
    }

    void OnNewLordMessage(JsonValue json)
    {
        if (SceneManager.GetActiveScene().name == "MainScene")
        {
            TipNewLordMsg(json);
        }
        else
        {
            // Outside MainScene only the latest message is kept; a second one replaces the first.
            newLordMsgCache = json;
        }
    }

    void BeImpeached(JsonValue json)
    {
        if (SceneManager.GetActiveScene().name == "MainScene")
        {

            TipBeImpeached();
        }
        else
        {
            beImpeachedCache = json;
        }
    }

    void TipNewLordMsg(JsonValue json)
    {
        if (json == null)
        {
            return;
        }
        string name = json.Get(JsonFieldDefine.name).GetString();
        WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("impeach_success"), name));
        newLordMsgCache = null;
    }

    void TipBeImpeached()
    {
        WeakTip.CreateTip(LanguageManager.GetInstance().GetText("be_impeached_tip"));
        beImpeachedCache = null;
    }

    /// <summary>
    /// Shows at most one cached message per call, new-lord first; if both are cached, the impeached
    /// tip waits for a later call.
    /// </summary>
    public void ShowMsg()
    {
        if (newLordMsgCache != null)
        {
            TipNewLordMsg(newLordMsgCache);
        }
        else if (beImpeachedCache != null)
        {
            TipBeImpeached();
        }
    }

    public void Init(JsonValue js)
    {
        NetInit(js);
        InitMyMember();
    }

    /// <summary>
    /// Whenever a society id is set, this builds a fresh MemberInfo carrying only the derived duty;
    /// with no society, mMyMember is left as it was.
    /// </summary>
    public void InitMyMember()
    {
        string gpId = PlayerInfo.GetInstance().GetGpId();
        if (HasSociety())
        {
            mMyMember = new MemberInfo(mSocietyInfo.LordGpid == gpId ? SocietyDuty.lord
                : (mSocietyInfo.ViceLordsGpid.Contains(gpId) ? SocietyDuty.vice_lord
                    : SocietyDuty.member));
        }
    }

    /// <summary>
    /// mSocietyInfo is created on first use; without a societyDetail object, the existing data
    /// stays unchanged.
    /// </summary>
    public void NetInit(JsonValue js)
    {
        if (mSocietyInfo == null)
        {
            mSocietyInfo = new SocietyInfo();
        }
        if (!js.Get(JsonFieldDefine.societyDetail).IsNull())
        {
            mSocietyInfo.RefreshInfo(js.Get(JsonFieldDefine.societyDetail));
        }
    }

    /// <summary>
    /// 刷新工会信息
    /// </summary>
    public void SetSocietyInfo(JsonValue json)
    {
        if (mSocietyInfo == null)
        {
            mSocietyInfo = new SocietyInfo();
        }
        mSocietyInfo.RefreshInfo(json);
        InitMyMember();
    }

    /// <summary>
    /// 公会最小任务分数
    /// </summary>
    public void SetSocietyMinTaskScore(int minScore)
    {
        if (mSocietyInfo != null) {
            mSocietyInfo.SetMinTaskScore(minScore);
        }
    }

    /// <summary>
    /// 是否有工会
    /// </summary>
    public static bool HasSociety()
    {
        // Dereferences the static instance and its mSocietyInfo, so both must exist before this is
        // called.
        return !string.IsNullOrEmpty(instance.mSocietyInfo.societyId);
    }

    /// <summary>
    /// 获取我的工会信息
    /// </summary>
    public SocietyInfo GetSocietyInfo()
    {
        return mSocietyInfo;
    }

    public void CallExist(long coldTime)
    {
        mSocietyInfo.CallExist();
    }

    public bool InCold()
    {
        return false;
    }

    public bool IsApplyMax()
    {
        // True once applyCount reaches the configured maximum; with a maximum of 5, a count of 5
        // already returns true.
        return GlobalConfig.GetInstance().maxSocietyApplyCount <= applyCount;
    }

    /// <summary>
    /// The first record is kept by reference; later ones are copied into it with CopyInfo, so
    /// holders of the earlier object see the update.
    /// </summary>
    public void SetMyMemberInfo(MemberInfo member)
    {
        if (mMyMember == null)
        {
            mMyMember = member;
        }
        else
        {
            mMyMember.CopyInfo(member);
        }
    }

    public MemberInfo GetMyMemberInfo()
    {
        return mMyMember;
    }

    public void CallOtherLord()
    {
        mMyMember.CallMember();
    }

    public int impeachCdTime
    {
        get
        {
            return mSocietyInfo == null ? 0 : mSocietyInfo.impeachCdTime;
        }
    }

    /// <summary>
    /// A null or empty id leaves the field out of the request, which is how S_MainPanelController
    /// asks for the player's own society.
    /// </summary>
    public void SearchSociety(string societyId, SystemDelegate.NetDelegate onSuccess, SystemDelegate.NetDelegate onFail)
    {
        SocketNetCommand command = new SocketNetCommand((short)SocietyDefins.getSocietyDetail, onSuccess, onFail);
        if (!string.IsNullOrEmpty(societyId))
        {
            command.AddField(JsonFieldDefine.societyId, societyId);
        }
        SocketDelayManager.Instance.SendDelay(command);
    }

    protected static SocietyManager instance;

    SocietyInfo mSocietyInfo;

    public MemberInfo mMyMember;

    /// <summary>
    /// 申请计数
    /// </summary>
    public int applyCount;

    JsonValue newLordMsgCache;

    JsonValue beImpeachedCache;
}
