/*
 * Sends commands to the server and routes status codes to global reactions. Send splits by command
 * code: 20000 and above go to SocketDelayManager for batching. Lower codes are filtered, queued
 * and sent one at a time, and Update sends the next one only after the head's isDone is set.
 * SendWithoutFilter turns a command into a NetRequest for the blocking or the asynchronous
 * executor. InitGlobalStatusHandler fills a NetStatusHandler, whose handlers GlobalHandle and
 * MustGlobalHandle run for a reply's sc.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;

using Executors;

/// <summary>
/// 至少二个线程
/// </summary>
public class SocketManager : MonoBehaviour
{
    private static SocketManager instance_;

    public const short ZIP_SIGN_COMMAND = 0; //压缩通信
    
    public const int ASSIST_COLLECT_COIN = 100;
    
    public const short PROTOCAL_FOR_GAMESERVER = 20000;
    
    public int sc = 0;
    public bool isFakeSc = false;
    public int channel;

    //IP::
    private string ipAddress_;
    private int    port_;
    private string slbIPAddress_;
    private int    slbPort_;
    // 是否是配置解析请求
    private bool isConfigRequest_ = false;

    /// <summary>
    /// Holds the handlers registered by InitGlobalStatusHandler; GlobalHandle and MustGlobalHandle
    /// look codes up here.
    /// </summary>
    private NetStatusHandler globalHandler_ = new NetStatusHandler();

    /// <summary>
    /// Sign strings keyed by command code; GetSign returns an empty string for a code that has
    /// none.
    /// </summary>
    private Dictionary<short, string> signBucket_ = new Dictionary<short, string>();

    /// <summary>
    /// day_ stays -1 until SetDay is called, and while it is -1 IsRequireSyncDayData returns false.
    /// </summary>
    private int day_ = -1; // -1 不用请求同步
    
    /// <summary>
    /// Serial queue for commands below 20000; its head is the one in flight.
    /// </summary>
    private Queue<SocketNetCommand> commands = new Queue<SocketNetCommand>();

    /// <summary>
    /// Maps status codes to language keys for the codes that log out; InitGlobalStatusHandler turns
    /// each entry into a handler.
    /// </summary>
    public Dictionary<int, LanguageErrorKey> globalHandlerList = new Dictionary<int, LanguageErrorKey>();

    void Awake()
    {
        if(instance_)
        {
            Debug.LogError("Constructor twice!!!");
        }
        instance_ = this;
    }

    void Start()
    {
        instance_.Init();
    }

    void Update()
    {
        // The head leaves the queue only once its isDone flag is set, so later commands wait
        // behind it.
        if (commands.Count == 0 || !commands.Peek().isDone)
        {
            return ;
        }
        var delCmd = commands.Dequeue();
        // Matches the LoadingMaskAdd done in Send for the same command, so the mask count drops
        // once per masked command.
        if ( delCmd.IsBlockAndMask() ) LoadingMaskLayerController.LoadingMaskReduce();
        if (commands.Count>0)
        {
            // The next command is sent only here, or in Send when the queue was empty, so only one
            // queued command is in flight at a time.
            SendWithoutFilter(commands.Peek());
        }
    }

    /// <summary>
    /// 获取单实例
    /// </summary>
    /// <returns>The instance.</returns>
    //-----------------------------------------------
    public static SocketManager GetInstance()
    {
        return instance_;
    }
    
    /// <summary>
    /// 从服务器初始化config表
    /// </summary>
    public void InitConfig()
    {
        TimeSpan ts1 = new TimeSpan(DateTime.Now.Ticks);

        Init();

         TimeSpan ts2 = new TimeSpan(DateTime.Now.Ticks);
        // Duration keeps the measured time non-negative; the seconds are logged only in debug
        // mode.
        TimeSpan ts = ts2.Subtract(ts1).Duration();

        string sts = ts.TotalSeconds.ToString();
        if(PlatformMetaData.Instance.isDebugMode)
            Debug.Log(this.GetType().Name + " : " + sts);
    }

    /// <summary>
    /// 设置服务器配置IP表
    /// </summary>
    /// <param name="ipAddress">IP地址</param>
    /// <param name="port">端口.</param>
    public void SetIPAddress(string ipAddress, int port)
    {
        ipAddress_ = ipAddress;
        port_      = port;
    }
    
    public void SetSLBIPAddress(string ipAddress, int port)
    {
        slbIPAddress_ = ipAddress;
        slbPort_ = port;
    }

    /// <summary>
    /// 无任何过滤的socket操作
    /// </summary>
    /// <param name="command"></param>
    public void SendWithoutFilter(SocketNetCommand command)
    {
        // isDone is reset so that Update does not dequeue this command before its new callback
        // arrives.
        command.isDone = false;
        NetRequest request = new NetRequest();
        request.Code        = command.GetCommandCode();
        request.Codes       = command.Codes;
        isConfigRequest_    = command.IsConfigRequest();

        request.SetDevelop(PlatformMetaData.Instance.isDebugMode);
        // A command with its own host skips time sync and overrides the address set by
        // SetIPAddress.
        if (command.IsAssignHost())
        {
            command.UnSyncTime();
            request.IP = command.GetHost();
            request.Port = command.GetPort();
        }
        else
        {
            request.IP          = ipAddress_;
            request.Port        = port_;
        }

        // Codes of 0 and up send the signed content with compression both ways; negative codes
        // send plain content uncompressed.
        if (request.Code >= 0)
        {
            request.Body = command.GetSignContent();
            request.SetRequestZip(true);
            request.SetResponseZip(true);
        }
        else
        {
            request.Body = command.GetContent();
            request.SetRequestZip(false);
            request.SetResponseZip(false);
        }
        
        if (command.IsBlock())
        {
            ExecutionManager.GetInstance().SubmitAndManage(new NetCallable(request), new BlockCallableHandler(command));
        }
        else
        {
            // Async commands turn off global status handling and use SimpleCallableHandler, whose
            // FinalCallback sets isDone.
            command.SetDoGlobalHandle(false);
            request.IsAsync = true;
            AsyncExecutionManager.GetInstance().SubmitAndManage(new NetCallable(request), new SimpleCallableHandler(command));
        }
    }

    /// <summary>
    /// 发送socket消息 
    /// </summary>
    /// <param name="command"></param>
    public void Send(SocketNetCommand command)
    {
        // Codes of 20000 and above bypass the serial queue and are batched by SocketDelayManager.
        if (command.GetCommandCode() >= PROTOCAL_FOR_GAMESERVER)
        {
            SocketDelayManager.Instance.SendDelay(command);
        }
        else
        {
            // 加服务器禁用遮罩
            if(command.IsBlockAndMask()) LoadingMaskLayerController.LoadingMaskAdd();
            
            command.isDone = false;
            FilterCommand(command);
       
            commands.Enqueue(command);

            // Sent here only when it is the sole queued command; otherwise it waits for Update to
            // move the head along.
            if(commands.Count == 1)
            {
                SendWithoutFilter(commands.Peek());
            }

            // Runs Update at once in case the head is already done, so the queue can advance
            // without waiting a frame.
            Update();
        }
    }

    /// <summary>
    /// 发送异步的命令，不会排队
    /// </summary>
    /// <param name="command"></param>
    public void SendAsyncCMD(SocketNetCommand command)
    {
        // Skips the queue and the loading mask, so the command is sent even while a queued command
        // is in flight.
        FilterCommand(command);
        SendWithoutFilter(command);
    }

    public bool SendDelayCheck(SocketNetCommand command)
    {
        if (command.GetCommandCode() < PROTOCAL_FOR_GAMESERVER) return false;
        return command.IsSendDelay();
    }

    /// <summary>
    /// 过滤命令
    /// </summary>
    /// <param name="command"></param>
    public void FilterCommand(SocketNetCommand command)
    {   
        if (command.IsAddGID())
            command.AddField("gpId", PlayerInfo.GetInstance().GetGpId());

        if (command.IsAddMac())
            command.AddField("mac", SessionManager.GetInstance().GetMacAddr());

        if (command.IsAddToken())
        {

        }
        
        // Each call adds a fresh GUID as opId, plus the store value and the current language.
        String opId = PlatformUtility.GenerateGUID();
        command.AddField("opId", opId);
        command.AddField("p", GamePlatform.GetInstance().GetStoreValue());
        command.AddField("lang", LanguageManager.GetInstance().GetLanguage());
    }
    
    /// <summary>
    /// Uses the top-level sc of the reply and returns false when no handler is registered for it.
    /// </summary>
    public bool GlobalHandle(JsonValue json)
    {
        var sc = json.Get("sc").GetInt();
        var commandCode = json.Get("command").GetInt();

        NetStatusItemHandler handler = globalHandler_.GetItemHandler(sc);

        if (handler != null)
        {
            handler.Execute(json);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 强制进行服务器状态码的处理 
    /// </summary>
    public bool MustGlobalHandle(JsonValue json, SocketNetCommand cmd)
    {
        int sc;
        if (json.Get("rsp").GetLength() != 0)
        {
            // A batched reply is judged by its first rsp entry, unlike NetStatusHandler.Response,
            // which uses the last.
            sc = json.Get("rsp").Get(0).Get("sc").GetInt();
        }
        else
        {
            sc = json.Get("sc").GetInt();
        }
        
        // Only -5 to -1, ACCOUNT_IS_BAN and BASIC_DATA_NOT_SYNC are forced. For example, sc -3
        // runs the login-elsewhere handler, while sc -6 falls outside and returns false. A forced
        // code with no registered handler also returns false.
        if ( (sc >= NetStatusCode.SERVER_MAINTAIN && sc <= NetStatusCode.UNKNOW_ERROR)
            || sc == NetStatusCode.ACCOUNT_IS_BAN
            || sc == NetStatusCode.BASIC_DATA_NOT_SYNC
           )
        {
            NetStatusItemHandler handler = globalHandler_.GetItemHandler(sc);
            
            if (handler != null)
            {
                handler.Execute(json);
                return true;
            }
        }

        return false;
    }

    public void Init()
    {
        // The executor is initialised before the status handlers are registered.
        ExecutionManager.GetInstance().Init();

        InitGlobalStatusHandler();
    }

    public void ClearCommands()
    {
        commands.Clear();
    }

    public void Clear()
    {
        // Drops signs and executor state but leaves the command queue, which ClearCommands
        // empties.
        signBucket_.Clear();
        ExecutionManager.GetInstance().Clear();
    }

    public void OnEnterBackground()
    {

    }

    public void OnRecoveryFromBackground()
    {

    }

    public string GetSign(short command)
    {
        string result;
        // TryGetValue leaves result null for a missing code, and that null is turned into an empty
        // string below.
        signBucket_.TryGetValue(command, out result);
        if (result == null)
        {
            result = string.Empty;
        }
        
        return result;
    }

    public void AddSign(short command, string sign)
    {
        signBucket_[command] = sign;
    }

    public void SetDay(int day)
    {
        day_ = day;
    }
   
    public bool IsRequireSyncDayData(int day)
    {
        // Example: after SetDay(5), day 5 returns false and day 6 returns true.
        if (day_ == -1) return false;
        return day_ != day;
    }

    #region API

    /// <summary>
    /// Init calls this, and Start and InitConfig both call Init, so it may run more than once;
    /// the error keys are assigned by index so a second call does not throw.
    /// </summary>
    private void InitGlobalStatusHandler()
    {
        //---绑定数值与枚举对象
        //-Error---------------------------------------------------------------
        globalHandlerList[NetStatusCode.PARAM_ERROR] = LanguageErrorKey.net_param_error;
        globalHandlerList[NetStatusCode.LOGIN_IN_OTHER_PLACE] = LanguageErrorKey.login_in_other_place;
        globalHandlerList[NetStatusCode.FORCE_RELOGIN] = LanguageErrorKey.force_relogin;
        globalHandlerList[NetStatusCode.SERVER_MAINTAIN] = LanguageErrorKey.dialog_server_maintain;

        //将满足int\LanguageErrorKey条件的加入
        foreach (KeyValuePair<int, LanguageErrorKey> kv in globalHandlerList)
        {
            // Every code in globalHandlerList gets the same pair: StopHeartBeatAndAI runs before
            // the dialog and Logout after it closes.
            globalHandler_.AddItemHandler(new NetStatusItemHandler(kv.Key, kv.Value.ToString(), Logout, StopHeartBeatAndAI));
        }

        // UNKNOW_ERROR stops only the heartbeat before its dialog, then runs ServerBreak after it.
        globalHandler_.AddItemHandler(new NetStatusItemHandler(NetStatusCode.UNKNOW_ERROR, LanguageErrorKey.net_unknow_error.ToString(), ServerBreak, StopHeartBeat));

        // A time sync failure logs out with IsAutoLogin set.
        globalHandler_.AddItemHandler(new NetStatusItemHandler(NetStatusCode.TIME_SYNC_ERROR, LanguageErrorKey.time_sync_error.ToString(), LogoutAndAutoLogin, StopHeartBeatAndAI));
        //Command
        globalHandler_.AddItemHandler(new NetStatusItemHandler(NetStatusCode.COMMAND_SIGN_ERROR, LanguageErrorKey.command_sign_error.ToString(), null));
        
        // These codes only show their dialog; with a null callback nothing runs after it closes.
        globalHandler_.AddItemHandler(new NetStatusItemHandler(NetStatusCode.NOT_ENOUGH_MONEY, LanguageErrorKey.no_enough_money.ToString(), null));
        globalHandler_.AddItemHandler(new NetStatusItemHandler(NetStatusCode.NOT_ENOUGH_COIN, LanguageErrorKey.no_enough_coin.ToString(), null));
        globalHandler_.AddItemHandler(new NetStatusItemHandler(NetStatusCode.NOT_ENOUGH_EXP, LanguageErrorKey.no_enough_exp.ToString(), null));
    }

    /// <summary>
    /// 关闭所有系统，退出游戏
    /// </summary>
    private void Logout(JsonValue json)
    {
        HTSceneManager.GetInstance().Logout();
    }

    private void LogoutAndAutoLogin(JsonValue json)
    {
        // The flag is set before Logout is called, so it is already in place during the logout.
        SessionManager.GetInstance().IsAutoLogin = true;
        HTSceneManager.GetInstance().Logout();
    }

    private void StopHeartBeat(JsonValue json)
    {
        NetHeartBeatManager.Instance.StopHeartBeat();
    }
    
    private void StopHeartBeatAndAI(JsonValue json)
    {
        //停止住院AI
        if (VirtualHospitalManagerSystem.HospitalManagerSystem.instance != null)
            VirtualHospitalManagerSystem.HospitalManagerSystem.instance.StopAllAI();

        // The heartbeat stops whether or not the hospital system exists.
        StopHeartBeat(json);
    }
    
    public void BacktoNormalLogin(JsonValue json)
    {
    }

    private string GetLocalText(string text)
    {
        return LanguageManager.GetInstance().GetText(text);
    }

    private void ServerBreak(JsonValue json)
    {
        // Debug mode shows one more dialog before the logout; outside it the logout follows at once.
        if (PlatformMetaData.Instance.isDebugMode)
        {
            BasicWidgetFactory.GetInstance().CreateInfoDlg(OnClick_Back, LanguageManager.GetInstance().GetText(LanguageErrorKey.dialog_server_unusual.ToString()));
        }
        else
        {
            Logout(json);
        }
        // A local function capturing json, so the dialog callback logs out with the same reply.
        void OnClick_Back(GameObject gameObject)
        {
            Logout(json);
        }
    }

    public void SyncDayData(int day)
    {
        if (IsRequireSyncDayData(day))
        {
            if (PlayerInfo.GetInstance().GetGpId() == null || PlayerInfo.GetInstance().GetGpId() == string.Empty)
            {
                return;
            }
        }
    }

    #endregion
    
    public string GetIPAddress()
    {
        return ipAddress_;
    }
    
    public int GetPort()
    {
        return port_;
    }

    public bool HasSLBIPAddress()
    {
        // true only for a non-null, non-empty SLB address.
        return string.IsNullOrEmpty(slbIPAddress_) == false;
    }
    
    public string GetSLBIPAddress()
    {
        return slbIPAddress_;
    }
    
    public int GetSLBPort()
    {
        return slbPort_;
    }

    public int GetFakeSc()
    {
        return sc;
    }

    public bool IsUseFakeSc()
    {
        return isFakeSc;
    }
}
