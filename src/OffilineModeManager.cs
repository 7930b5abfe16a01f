using System.Collections;

/// <summary>
/// Offline mode (离线模式): while it is on, the hospital keeps earning with the player away. The
/// login reply's "offlineInfo" (time away in seconds, earned rewards) is kept until the player
/// collects it, once or doubled after an ad; "isOfflineMode" in the player data says whether the
/// mode is on.
/// </summary>
public class OffilineModeManager : BaseManager, IBaseManager
{
    protected static OffilineModeManager instance;

    private bool mIsOpen;
    private bool mIsShow;
    private long mOfflineTime;
    private RewardInfo mReward = new RewardInfo();

    public static OffilineModeManager GetInstance()
    {
        if (null == instance)
        {
            instance = new OffilineModeManager();
        }
        return instance;
    }

    public override IEnumerator Init()
    {
        EventNotificationCenter.GetInstance().AddListener<JsonValue>(SceneEvent.OFF_LINEI_NFO, NetOfflineInfo);
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", NetLoadInfo);
        yield return 1;
    }

    public override void Clear()
    {
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>(SceneEvent.OFF_LINEI_NFO, NetOfflineInfo);
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", NetLoadInfo);
    }

    public override void ClearData()
    {
        mIsOpen = false;
        mIsShow = false;
        mOfflineTime = 0;
        mReward = new RewardInfo();
    }

    private void NetLoadInfo(JsonValue userJson)
    {
        if (!userJson.Get("isOfflineMode").IsNull())
        {
            mIsOpen = userJson.Get("isOfflineMode").GetInt() == 1;
        }
    }

    /// <summary>
    /// The earnings are shown only when there is something to collect.
    /// </summary>
    private void NetOfflineInfo(JsonValue offlineInfo)
    {
        mOfflineTime = offlineInfo.Get("offlineTime").GetLong();
        mReward = new RewardInfo();
        mReward.InitRewardInfo(offlineInfo.Get("rewardInfo"));
        mIsShow = mReward.GetItems().Count > 0;
    }

    public bool GetIsShow()
    {
        return mIsShow;
    }

    public bool IsOpen()
    {
        return mIsOpen;
    }

    public long GetOfflineTime()
    {
        return mOfflineTime;
    }

    public RewardInfo GetReward()
    {
        return mReward;
    }

    /// <summary>
    /// Turns the mode on or off on the server; the local flag follows the reply.
    /// </summary>
    public void SetOpen(bool isOpen, SystemDelegate.VoidDelegate onSuccess)
    {
        SocketNetCommand command = new SocketNetCommand(NetProtocol.ON_OFFLINE_MODE, delegate (JsonValue json)
        {
            mIsOpen = isOpen;
            if (onSuccess != null)
            {
                onSuccess();
            }
        }, null);
        command.AddField("isOfflineMode", isOpen ? 1 : 0);
        SocketDelayManager.Instance.SendDelay(command, true);
    }

    /// <summary>
    /// Collects the earnings, doubled when isDouble (after an ad); they are shown once only.
    /// </summary>
    public void Receive(bool isDouble, SystemDelegate.VoidDelegate onSuccess)
    {
        SocketNetCommand command = new SocketNetCommand(isDouble ? NetProtocol.ON_OFFLINE_DOUBLE : NetProtocol.ON_OFFLINE_RECV, delegate (JsonValue json)
        {
            KnapsackManager.GetInstance().ProcessCurrency(json, true);
            mIsShow = false;
            mReward = new RewardInfo();
            if (onSuccess != null)
            {
                onSuccess();
            }
        }, null);
        SocketDelayManager.Instance.SendDelay(command, true);
    }
}
