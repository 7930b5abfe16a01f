/// <summary>
/// Logs the player into the chosen area server and creates a game profile when none exists. OnEnter
/// sends CSS_AreaLogin through SocketDelayManager and, without waiting, a push-token subscription
/// to the SLB. LoginOver broadcasts the profile, then either upgrades an old profile through
/// CSS_UpdateData or enters the main scene. With no profile it sends CSS_CreateGame, and that
/// success broadcasts the new profile, reports the role to the SLB and enters the main scene. Login
/// or update failures return to Idle, with a ban tip for code -9.
/// </summary>
public class PlayerLoginStateAction : StateAction
{
    private const string CreateRole = "CreateRole";

    private const short CSS_AreaLogin = 20002;
    private const short CSS_CreateGame = 20003;
    private const short CSS_UpdateData = 20004;
    private const short S_CreateRole = 453;
    private const short CSS_LubanSubscribe = 308;
    private const int PLAYER_BAN = -9;

	public PlayerLoginStateAction()
    {

    }

    public override void OnEnter()
    {
        BJDebug.LogCG("[Dorberio][State] PlayerLogin");

        SocketNetCommand cmd = new SocketNetCommand(
            CSS_AreaLogin,
            LoginOver,
            LoginFail
        );
        cmd.UnAddGID();
        cmd.AddField("accountType", SessionManager.GetInstance().GetAccountType());
        cmd.AddField("loginId", SessionManager.GetInstance().GetLoginId());
        cmd.AddField("areaId", SessionManager.GetInstance().GetCurrentServerId());
        // The command goes to GamePlatform.BeforeLogin only after all shared fields are added,
        // just before it is sent.
        cmd.AddField("isUpdateMac", 1);

        GamePlatform.GetInstance().BeforeLogin(cmd);

        SocketDelayManager.Instance.SendDelay(cmd, true);

        // SubscribeNotify runs right after the login request is queued and does not wait for its
        // reply.
        SubscribeNotify();
    }

    private void LoginOver(JsonValue jsonData)
    {
        BJDebug.Log("loginover------------------");
            // Only an exist value of 1 counts as an existing profile; any other value goes to
            // OnProfileCreated to create one.
            int returnCode = JsonUtility.GetInt(jsonData, "exist", 1);

            if (returnCode == 1)
            {
                if (jsonData.HasKey("offlineInfo"))
                {
                    EventNotificationCenter.GetInstance().Broadcast("off_linei_nfo", jsonData.Get("offlineInfo"));
                }
                EventNotificationCenter.GetInstance().Broadcast("fetch_player_info", jsonData.Get("gameProfile"));
                EventNotificationCenter.GetInstance().Broadcast("Activity_Manager_First_pay", jsonData);
                EventNotificationCenter.GetInstance().Broadcast("login_over", jsonData);
                
                JsonValue player = jsonData.Get("gameProfile");
                // A profile with profileVersion below 2 is upgraded first; for example, version 1
                // sends currVersion 1 in CSS_UpdateData. A missing key, or version 2 and above,
                // goes straight to EnterMainScene.
                if (player.HasKey("profileVersion") && player.Get("profileVersion").GetInt() < 2)
                {
                    OnUpdateBuildingData(player.Get("profileVersion").GetInt());
                }
                else
                {
                    EnterMainScene();
                }
            }
            else
                OnProfileCreated();
    }

    private void OnUpdateBuildingData(int oldVersion)
    {
        SocketNetCommand cmd = new SocketNetCommand(
            CSS_UpdateData,
            UpdateOver,
            LoginFail
        );
        cmd.AddField("currVersion", oldVersion);
        SocketDelayManager.Instance.SendDelay(cmd, true);
    }

    private void UpdateOver(JsonValue json)
    {
        BuildingManager.GetInstance().ResetBuildingInfoJson(json.Get("buildingInfo"), json.Get("tempWarehouse"));
        ClerkManager.GetInstance().ResetWorkerJson(json.Get("workerInfo"));
        JsonValue builds = json.Get("buildingInfo");
        // temp stays true only when every building has a non-zero isCollect; the first 0 clears it
        // and stops the loop. An empty building list also leaves it true.
        bool temp = true;
        for (int i = 0; i < builds.GetLength(); i++)
        {
            JsonValue value = builds.Get(i);
            if (value.Get("isCollect").GetInt() == 0)
            {
                temp = false;
                break;
            }
        }
        // When all buildings are collected, the new-map guide flag is set and the video plays
        // before _EnterMainScene. Otherwise EnterMainScene decides on the video itself.
        if (temp) 
        {
            GameManager.GetInstance().isPlayNewMapGuide = true;
            VideoController.Play(_EnterMainScene);
        }
        else
            EnterMainScene();
    }

    public void OnProfileCreated()
    {
        SocketNetCommand cmd = new SocketNetCommand(
            CSS_CreateGame,
            OnCreatedSuccess
        );
        cmd.UnAddGID();
        cmd.AddField("loginId", SessionManager.GetInstance().GetLoginId());
        cmd.AddField("accountType", SessionManager.GetInstance().GetAccountType());
        cmd.AddField("areaId", SessionManager.GetInstance().GetCurrentServerId());
        cmd.AddField("icon", 0);
        // New profiles are created at profileVersion 2, the lowest version LoginOver accepts
        // without an upgrade.
        cmd.AddField("profileVersion", 2);
        GamePlatform.GetInstance().BeforeLogin(cmd);

        SocketDelayManager.Instance.SendDelay(cmd, true);
    }

    public void OnCreatedSuccess(JsonValue json)
    {
        SessionManager.GetInstance().SetCreateTime(json.Get("createdAt").GetLong());
        PlayerInfo.GetInstance().SetCreateTime(json.Get("createdAt").GetLong());
        EventNotificationCenter.GetInstance().Broadcast("fetch_player_info", json.Get("gameProfile"));
        EventNotificationCenter.GetInstance().Broadcast("Guide_Manager_Init2");
        EventNotificationCenter.GetInstance().Broadcast("Activity_Manager_First_pay", json);
        // The role report goes out with SendAsyncCMD, and its reply handler does nothing, so
        // EnterMainScene runs right after it is sent.
        SendCreateRoleToServer();
        EnterMainScene();
    }

    private void SendCreateRoleToServer()
    {
        SocketNetCommand cmd = new SocketNetCommand(
            S_CreateRole,
            CreateSuccess
        );
        cmd.SetHost(SocketManager.GetInstance().GetSLBIPAddress());
        cmd.SetPort(SocketManager.GetInstance().GetSLBPort());
        cmd.SetNoBlock();
        cmd.SetDoGlobalHandle(false);
        cmd.UnAddGID();
        cmd.AddField("uid", SessionManager.GetInstance().GetLoginId());
        cmd.AddField("areaId", SessionManager.GetInstance().GetCurrentServerId());
        SocketManager.GetInstance().SendAsyncCMD(cmd);
    }

    void CreateSuccess(JsonValue json)
    { 
    }

    private void ServerIsFull()
    {

        LoginManager.GetInstance().UpdateState(LoginState.Idle);
    }

	private void LoginFail(JsonValue jsonData)
	{
		int code = jsonData.Get("sc").GetInt();

		// Ban code -9 shows a weak tip before the state returns to Idle; other codes skip the tip
		// and only return to Idle.
		if (code == PLAYER_BAN)
		{
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText(LanguageLoginFailKey.account_is_ban.ToString()), true);
		}

		LoginManager.GetInstance().UpdateState(LoginState.Idle);
	}
    
    private void SubscribeNotify()
    {
        string token = GamePlatform.GetInstance().GetPushToken();
        BJDebug.Log("[PlayerLoginStateAction] Push Token:" + token);
        // Nothing is sent without a push token; the subscription goes to the SLB address held in
        // SocketManager.
        if (!string.IsNullOrEmpty(token))
        {
            SocketNetCommand cmd = new SocketNetCommand(
                CSS_LubanSubscribe,
                SendTokenSuccess
            );
            cmd.UnAddGID();
            cmd.SetNoBlock();
            cmd.SetDoGlobalHandle(false);
            cmd.SetHost(SocketManager.GetInstance().GetSLBIPAddress());
            cmd.SetPort(SocketManager.GetInstance().GetSLBPort());
            cmd.UnAddGID();
            cmd.AddField("loginId", SessionManager.GetInstance().GetLoginId());
            cmd.AddField("areaId", SessionManager.GetInstance().GetCurrentServerId());
            cmd.AddField("deviceToken", token);
            cmd.AddField("device", GamePlatform.GetInstance().GetDevice());
            SocketManager.GetInstance().SendAsyncCMD(cmd);
        }
    }

    void SendTokenSuccess(JsonValue jsonData)
    { 

    }
    private void EnterMainScene()
    {
        // The intro video plays only when the guide's end list is empty and the session is not in
        // QA mode; otherwise the scene loads at once.
        if (GuideManager.GetInstance().GetEndListCount() == 0 && !SessionManager.GetInstance().IsForQA())
        {
            VideoController.Play(_EnterMainScene);
        }
        else
        {
            _EnterMainScene();
        }
    }

    private void _EnterMainScene()
    {
        // 切换到主场景前
        if (DorberioAccountManager.GetInstance().IsSocialSDKType() && DorberioAccountManager.GetInstance().HasThirdId())
        {
            // Only for a social SDK account with a third id are the avatar URL and the social id
            // handed to SocialManager, before the scene loads.
            SocialManager.GetInstance().SetImage(DorberioAccountManager.GetInstance().GetImageURL());
            SocialManager.GetInstance().SetSocialId(DorberioAccountManager.GetInstance().GetThirdId(), null);
        }

        // The main scene is built and loaded first, and the three stats after it are reported on
        // every call of this method.
        MainScene mainScene = new MainScene(true);
        mainScene.Init();
        HTSceneManager.GetInstance().LoadScene(mainScene);
        //统计开始登录游戏
        StatManager.GetInstance().OnStat(StatType.LoginServer);
        //统计第一次登录游戏
        StatManager.GetInstance().OnStat(StatType.LoginGame);
        //统计游戏注册角色等级
        StatManager.GetInstance().OnStat(StatType.RoleLevelUp);
    }
}
