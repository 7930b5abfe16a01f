/// <summary>
/// Entered as a login state, it copies the current server's SLB and game addresses into
/// SocketManager, then sends an SLB authentication request carrying the third-party account. On
/// success it stores the returned uid as both login id and login name and keeps the full response
/// as the user account. It then records this server as the last area, saves the session and moves
/// to DorberioLoginFinish. On failure it drops back to Idle.
/// </summary>
public class DorberioLoginStateAction : StateAction
{
    private const short CSS_SLBAuthenGame = 450;

    public DorberioLoginStateAction()
    {

    }

    public override void OnEnter()
    {
        BJDebug.LogCG("[Dorberio][State] DorberioLogin");

        // The SLB address must be set before LoginAccountHandler runs, because the command reads
        // its host and port back from SocketManager.
        AreaServerInfo serverInfo = SessionManager.GetInstance().GetCurrentServer();
        SocketManager.GetInstance().SetSLBIPAddress(serverInfo.GetSLBHost(), serverInfo.GetSLBPort());
        SocketManager.GetInstance().SetIPAddress(serverInfo.GetHost(), serverInfo.GetPort());


        LoginAccountHandler();
    }

    private void LoginAccountHandler()
    {
        BJDebug.Log("[LoginStateAction] LoginAccountHandler");

        SocketNetCommand cmd = new SocketNetCommand(
            CSS_SLBAuthenGame,
            SendLoginRequestSeccuss,
            SendLoginRequestFail
        );
        cmd.UnAddGID();
        cmd.SetHost(SocketManager.GetInstance().GetSLBIPAddress());
        cmd.SetPort(SocketManager.GetInstance().GetSLBPort());
        cmd.AddField("account", SessionManager.GetInstance().GetThirdId()); // third account
        cmd.AddField("accountType", SessionManager.GetInstance().GetAccountType()); // third account type
        cmd.AddField("channelVersion", string.Empty);
        if (GamePlatform.GetInstance().IsAnzhi())
        {
            // All three values are read from anzhiParam by key, and they are added only when the
            // platform check above is true.
            cmd.AddField("cptoken", DorberioAccountManager.GetInstance().anzhiParam["cptoken"]);
            cmd.AddField("deviceId", DorberioAccountManager.GetInstance().anzhiParam["deviceId"]);
            cmd.AddField("exurl", DorberioAccountManager.GetInstance().anzhiParam["exurl"]);
        }
        SocketManager.GetInstance().Send(cmd);
    }

    private void NextState()
    {
        LoginManager.GetInstance().UpdateState(LoginState.DorberioLoginFinish);
    }

    private void SendLoginRequestSeccuss(JsonValue json)
    {
        // The stored game config is removed and ConfigFileManager re-initialised only in debug
        // mode, and only when the chosen server differs from the last one; this runs before the
        // session is updated.
        if (SessionManager.GetInstance().GetLastAreaId() != SessionManager.GetInstance().GetCurrentServerId() && PlatformMetaData.Instance.isDebugMode)
        {
            BJDebug.Log("remove it configs");
            BJUtility.RemoveConfig("GameConfigConfigFile");
            ConfigFileManager.GetInstance().Init();
        }
        SessionManager.GetInstance().SetLoginId(json.Get("uid").GetString());
        SessionManager.GetInstance().SetLoginName(json.Get("uid").GetString());
        SessionManager.GetInstance().SetUserAccount(json);
        SessionManager.GetInstance().SetLastAreaId(SessionManager.GetInstance().GetCurrentServerId());
        SessionManager.GetInstance().Save();

        NextState();
    }

    private void SendLoginRequestFail(JsonValue json)
    {
        LoginManager.GetInstance().UpdateState(LoginState.Idle);
    }
}
