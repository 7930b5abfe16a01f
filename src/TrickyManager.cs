/*
 * Singleton manager for the thief and security feature. It holds the rat king state, the records
 * of the player being stolen from and the security statistics, all filled from the
 * "fetch_player_info" event in _NetInit. Public methods send socket commands whose success
 * handlers update currencies and cached state before the caller's callback, and all share one
 * failure handler that shows a tip or dialog. Incoming Tricky messages become thief alerts unless
 * the player is visiting; during the new-map guide they are only stored. BaseInit must run for
 * both listeners to be registered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

public class TrickyManager : BaseManager, IBaseManager
{
    public TrickyManager()
    {
    }
    //大盗信息
    public RatKingInfo ratKingInfo { get; private set; }
    public int mischiefCount { get; private set; }
                                                            
    /// <summary>
    /// True while the cooldown time is at or after the current time. It needs ratKingInfo, which is
    /// set only by _NetInit.
    /// </summary>
    public bool isThiefCDing { get { return ratKingInfo.cdTime >= GameManager.GetInstance().GetCurrentTime(); } }
    public Dictionary<string, ThiefAttackInfo>.ValueCollection GetBeAttackList()
    {
        return _beAttackDic.Values;
    }
    /// <summary>
    /// Replays every stored attack record as an alert; records already handled are skipped by
    /// MsgThiefCreate.
    /// </summary>
    public void InitMsgThief()
    {
        foreach (ThiefAttackInfo info in _beAttackDic.Values)
        {
            MsgThiefCreate(info);
        }
    }
    public void MsgThiefCreate(ThiefAttackInfo info)
    {
        // The alert needs the main UI and an unseen uid. The loss is first reported with
        // OperateLost, and only on that reply is MsgThief shown and the uid recorded.
        if (MainUIController.instance != null && !_operatedLog.Contains(info.uId))
        {
            OperateLost(info.uId, (JsonValue json)=>
            {
                MsgThief.Create(info, false);
                _operatedLog.Add(info.uId);
            });
        }
    }
    public ThiefAttackInfo GetBeAttackDataByUid(string uId)
    {
        // Throws KeyNotFoundException for a uid not in the dictionary.
        return _beAttackDic[uId];
    }
    public List<string> GetBeAttackUid()
    {
        // Returns the live list in the order _NetInit read it; OnTrickyMessage adds records to the
        // dictionary only.
        return _beAttackUidList;
    }

    //保安
    private TrickySecurityInfo _securityInfo;

    public string catchSuccessRate { get; private set; }
    public string redeemLossRate { get; private set; }
    public int stolenCount { get; private set; }
    public int onDutyCount { get; private set; }
    public int catchCount { get; private set; }
    public int securityCdTime { get; set; }

    //被偷信息
    private Dictionary<string, ThiefAttackInfo> _beAttackDic = new Dictionary<string, ThiefAttackInfo>();
    /// <summary>
    /// Uids whose alerts have been shown, so MsgThiefCreate shows each at most once while the uid
    /// stays recorded.
    /// </summary>
    private HashSet<string> _operatedLog = new HashSet<string>();
    private List<string> _beAttackUidList = new List<string>();
    /// <summary>
    /// 大盗信息
    /// </summary>
    public class RatKingInfo
    {
        public RatKingInfo(JsonValue json)
        {
            Refresh(json);
        }
        public int cdTime { get; private set; }
        public RewardInfo rewardInfo { get; private set; }
        public void Refresh(JsonValue json)
        {
            cdTime = json.Get("cdTime").GetInt();
            rewardInfo = new RewardInfo();
            rewardInfo.InitRewardInfo(json.Get("rewardInfo"));
        }
    }

    public TrickySecurityInfo GetSecurityInfo()
    {
        return _securityInfo;
    }

    public void SendThief(string targetGpId, SystemDelegate.NetDelegate onNetBack = null)
    {
        SocketNetCommand cmd = new SocketNetCommand(25500,
            _OnSendSuccess + onNetBack, _OnNetFailed);
        cmd.AddField("targetGpId", targetGpId);
        cmd.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
        SocketManager.GetInstance().Send(cmd);
    }

    public void BackThief(SystemDelegate.NetDelegate onNetBack = null)
    {
        SocketNetCommand cmd = new SocketNetCommand(25501,
            _OnBackThiefSuccess + onNetBack, _OnNetFailed);
        SocketManager.GetInstance().Send(cmd);
    }

    public void OperateLost(string logId, SystemDelegate.NetDelegate onNetBack = null)
    {
        SocketNetCommand cmd = new SocketNetCommand(25502,
            _onOperateLostSuccess + onNetBack, _OnNetFailed);
        cmd.AddField("logId", logId);
        SocketManager.GetInstance().Send(cmd);
    }

    public void CreateSendThiefPanel(string gpId="")
    {
        if (isThiefCDing)
        {
            // While cooling down, the cooling panel opens with the cooldown time, and the send
            // panel opens only from its callback.
            ThiefCoolingPanelController.Create(ratKingInfo.cdTime, () =>
            {
                SendThiefPanelController.Create(gpId);
            });
        } else
        {
            SendThiefPanelController.Create(gpId);
        }
    }


    public void AwakenPolice(SystemDelegate.NetDelegate onNetBack = null)
    {
        SocketNetCommand cmd = new SocketNetCommand(25503,
            _OnAwakenSuccess + onNetBack, _OnNetFailed);
        cmd.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
        SocketManager.GetInstance().Send(cmd);
    }


    public void SpeedThiefCooling(SystemDelegate.NetDelegate onNetBack = null)
    {
        SocketNetCommand cmd = new SocketNetCommand(25507,
            _OnSpeedSuccess + onNetBack, _OnNetFailed);
        cmd.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
        // Unlike the other commands here, this goes through SocketDelayManager.SendDelay rather
        // than SocketManager.Send.
        SocketDelayManager.Instance.SendDelay(cmd, true);
    }

    private static TrickyManager _instance;

    public static TrickyManager GetInstance()
    {
        if (_instance == null)
        {
            // Created on first call and reused afterwards.
            _instance = new TrickyManager();
        }
        return _instance;
    }

    public override void BaseInit()
    {
        // Removing before adding keeps repeated BaseInit calls from registering the handlers
        // twice.
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", _NetInit);
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", _NetInit);
        MessageManager.Instance.RemoveListener(ChatType.Tricky, OnTrickyMessage);
        MessageManager.Instance.AddListener(ChatType.Tricky, OnTrickyMessage);
    }

    public override IEnumerator Init()
    {
        yield return 1;
    }

    public override void Clear()
    {
    }

    public override void ClearData()
    {
        _beAttackDic.Clear();
    }

    private void _NetInit(JsonValue json)
    {
        ratKingInfo = new RatKingInfo(json.Get("ratKingInfo"));
        mischiefCount = json.Get("mischiefCount").GetInt();
        // Both collections are rebuilt from scratch. A duplicate uid appears twice in the list,
        // but the dictionary keeps the last record.
        _beAttackDic.Clear();
        _beAttackUidList.Clear();
        JsonValue jsonList = json.Get("mischiefStolenInfo");
        for (int i = 0; i < jsonList.GetLength(); i++)
        {
            JsonValue subJson = jsonList.Get(i);
            ThiefAttackInfo info = new ThiefAttackInfo(subJson);
            _beAttackUidList.Add(info.uId);
            _beAttackDic[info.uId] = info;
        }

        //保安信息
        JsonValue jsonSecurity = json.Get("securityData");
        catchSuccessRate = jsonSecurity.Get("catchSuccessRate").GetString();
        redeemLossRate = jsonSecurity.Get("redeemLossRate").GetString();
        stolenCount = jsonSecurity.Get("stolenCount").GetInt();
        onDutyCount = jsonSecurity.Get("onDutyCount").GetInt();
        catchCount = jsonSecurity.Get("catchCount").GetInt();

        // The same "securityData" object that filled the statistics above also builds the
        // TrickySecurityInfo.
        JsonValue jsonSecurityInfo = json.Get("securityData");
        _securityInfo = new TrickySecurityInfo(jsonSecurityInfo);
        // securityCdTime is read from the top level, not from securityData.
        securityCdTime = json.Get("securityCdTime").GetInt();
    }

    private void OnTrickyMessage(JsonValue json)
    {
        // Messages that arrive while visiting are dropped entirely.
        if (!QuavaNix.FriendManager.instance.IsVisiting())
        {
            ThiefAttackInfo info = new ThiefAttackInfo(json);
            // During the new-map guide the record is only stored, so it can be shown later through
            // InitMsgThief.
            if (GameManager.GetInstance().isPlayNewMapGuide)
            {
                _beAttackDic[info.uId] = info;
            }
            else
            {
                MsgThiefCreate(info);
            }
        }
    }

    private void _OnSendSuccess(JsonValue json)
    {
        KnapsackManager.GetInstance().ProcessCurrency(json, true);
        ratKingInfo.Refresh(json.Get("ratKingInfo"));
        mischiefCount = json.Get("mischiefCount").GetInt();
    }

    private void _OnBackThiefSuccess(JsonValue json)
    {
        KnapsackManager.GetInstance().ProcessCurrency(json, true);
    }

    private void _onOperateLostSuccess(JsonValue json)
    {
        KnapsackManager.GetInstance().ProcessCurrency(json, true);
    }

    private void _OnAwakenSuccess(JsonValue json)
    {
        securityCdTime =  json.Get("securityCdTime").GetInt();
        // Once woken, the police object is sent a TO_WORK behaviour message, with the new cooldown
        // already stored.
        BehaviorTree.BehaviorMessageCenter.instance.SendMessage(QuavaNix.Police.instance, new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.TO_WORK), false);
    }

    private void  _OnSpeedSuccess(JsonValue json)
    {
        KnapsackManager.GetInstance().ProcessCurrency(json, true);
        ratKingInfo.Refresh(json.Get("ratKingInfo"));
    }

    private void _OnNetFailed(JsonValue json)
    {
        int sc = json.Get("sc").GetInt();
        // These three codes show a brief tip; any other code opens a titled error dialog. Both
        // look up their text under "server_sc_" plus the code.
        if (sc == 2402 || sc == 2405 || sc == 2403)
        {
            WeakTip.CreateTip(LanguageManager.GetInstance().GetText("server_sc_" + sc));
        }
        else
        {
            ConfirmDlg.CreateTitleDlg(LanguageManager.GetInstance().GetText("wrong_lab"), LanguageManager.GetInstance().GetText("server_sc_" + sc));
        }
    }
}
