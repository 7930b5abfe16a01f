/// <summary>
/// Fetches the server list from the top SLB, using the last saved top SLB address when there is one
/// and the platform default otherwise. On success it stores server time, the empty-area tip, the
/// notice, the area list and day time in the session. It then either moves to ServerMaintain when
/// no server exists, or selects the last-login server, refreshes the view and moves to
/// AccountLogin. A timeout switches the top SLB and retries; any other failure goes to
/// ServerMaintain.
/// </summary>
public class LoadServerStateAction : StateAction
{
    private const short CSS_SLBGetGMConfig = 200;
    /// <summary>
    /// Status code in the response's sc field that GetServerFail treats as a timeout.
    /// </summary>
    private const int REQUEST_TIMEOUT = -2000;

    public LoadServerStateAction()
    {

    }

    public override void OnEnter()
    {
        BJDebug.LogCG("[Dorberio][State] LoadServer");

        GetServerList();
    }

    /// <summary>
    /// 获取服务器列表
    /// </summary>
    private void GetServerList()
    {
        SocketNetCommand cmd = new SocketNetCommand(
            CSS_SLBGetGMConfig,
            GetServerSuccess,
            GetServerFail
        );

        if (ApplicationManager.GetInstance().HasLastTopServer())
        {
            cmd.SetHost(ApplicationManager.GetInstance().GetLastTopSLBHost());
            cmd.SetPort(ApplicationManager.GetInstance().GetLastTopSLBPort());
        }
        else
        {
            cmd.SetHost(PlatformMetaData.Instance.topSLBHost);
            cmd.SetPort(PlatformMetaData.Instance.topSLBPort);
        }

        cmd.UnAddGID();
        cmd.AddField("areaId", SessionManager.GetInstance().GetLastAreaId());
        cmd.AddField("lang", LanguageManager.GetInstance().GetLanguage());
        cmd.AddField("versionCode", PlatformMetaData.Instance.versionCode);
        cmd.AddField("channelName", PlatformMetaData.Instance.buildConfig.channelName);

        // loginId is added only when the session already holds one; otherwise the field is left
        // out.
        if (SessionManager.GetInstance().HasLoginId())
        {
            cmd.AddField("loginId", SessionManager.GetInstance().GetLoginId());
        }

        SocketManager.GetInstance().Send(cmd);
    }

    /// <summary>
    /// 获取服务器列表成功回调
    /// </summary>
    /// <param name="jsonData"></param>
    private void GetServerSuccess(JsonValue jsonData)
    {
        // The last top SLB is saved only after a request to it has succeeded, so a switched
        // address is kept only once it has answered.
        if (ApplicationManager.GetInstance().HasLastTopServer())
        {
            ApplicationManager.GetInstance().Save();
        }

        if (jsonData.HasKey("tc"))
        {
            GameManager.GetInstance().SetCurrentTime(jsonData.Get("tc").GetLong());
        }

        if (!jsonData.Get("emptyAreaTip").IsNull())
        {
            LoginManager.GetInstance().SetEmptyAreaTip(jsonData.Get("emptyAreaTip").GetString());
        }

        if (!jsonData.Get("notice").IsNull())
        {
            SessionManager.GetInstance().SetNotice(jsonData.Get("notice").GetString());
        }

        //获取服务器列表
        SessionManager.GetInstance().SetServers(jsonData.Get("areaList"));

        SessionManager.GetInstance().SetDayTime(jsonData, false);
        //获取上次选择的服务器
        AreaServerInfo lastServerInfo = SessionManager.GetInstance().GetLastLoginServer();


        // 无可用的服务器
        if (SessionManager.GetInstance().GetFirstServer() == null)
        {
            // Only an empty server list ends here. The check uses GetFirstServer, not
            // lastServerInfo, so a missing last-login server still reaches SetCurrentServer.
            LoginManager.GetInstance().UpdateState(LoginState.ServerMaintain);
            return;
        }


        SessionManager.GetInstance().SetCurrentServer(lastServerInfo);

        RefreshView();

        //可以登录
        LoginManager.GetInstance().UpdateState(LoginState.AccountLogin);

        LoginManager.GetInstance().OpenNotice();
    }

    private void RefreshView()
    {
        LoginManager.GetInstance().RefreshServerName();
        LoginManager.GetInstance().RefreshNotice();
    }

	private void GetServerFail(JsonValue jsonData)
	{
		int code = jsonData.Get("sc").GetInt();

		// Each timeout switches the top SLB and sends the whole request again to the new address.
		if (code == REQUEST_TIMEOUT)
		{
            ApplicationManager.GetInstance().SwitchTopSLB();
			GetServerList();
		}
		else
		{
			LoginManager.GetInstance().UpdateState(LoginState.ServerMaintain);
		}
	}
}
