using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 2, login and server choice: the login states run against the server stand-in.
/// </summary>
public class LoginTests
{
    [Fact]
    public void LoginRunsFromVersionCheckToThePlayersData()
    {
        GameServer.Server server = SceneContent.StartServer();
        try
        {
            FirstLogin(server);

            GameServer.Player player = server.FindByLogin(SessionManager.GetInstance().GetLoginId(), GameServer.Handlers.AREA_ID);
            Assert.Equal(player.gpId, PlayerInfo.GetInstance().GetGpId());
            Assert.Equal(GameServer.Handlers.START_COIN, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void ASecondLaunchLogsTheSavedAccountIntoTheLastServer()
    {
        GameServer.Server server = SceneContent.StartServer();
        try
        {
            FirstLogin(server);
            string gpId = PlayerInfo.GetInstance().GetGpId();

            // The saved account and server: no account panel, no server choice, no new player.
            GameHost.StartToLogin(true);
            SceneContent.Prepare(server);
            LoginManager login = SceneContent.Build<LoginManager>();
            GameHost.RunUntil(() => login.IsIdleState());
            Assert.Equal(GameServer.Handlers.AREA_ID, SessionManager.GetInstance().GetCurrentServerId());
            login.OnStartGame(null);

            GameHost.RunUntil(() => !string.IsNullOrEmpty(PlayerInfo.GetInstance().GetGpId()), 3000);
            Assert.Equal(gpId, PlayerInfo.GetInstance().GetGpId());
            Assert.Single(server.players);
        }
        finally
        {
            server.Stop();
        }
    }

    /// <summary>The intro video's prefab, which the stand-in's player ends at once.</summary>
    static void AuthorVideo()
    {
        VideoController video = GameHost.AuthorPrefab<VideoController>(VideoController.SOURCE_PATH);
        video.player = video.gameObject.AddComponent<UnityEngine.Video.VideoPlayer>();
        video.loadingBg = new GameObject("loadingBg");
        video.skipSpr = new GameObject("skipSpr");
        video.skipBtn = new GameObject("skipBtn");
    }

    /// <summary>
    /// A first launch: the login states from the start to the new player's data loaded.
    /// </summary>
    internal static void FirstLogin(GameServer.Server server)
    {
        SceneContent.StartToLogin(server);
        LoginManager login = SceneContent.Build<LoginManager>();

        // Init -> VersionCheck (304) -> LoadServer (200) -> AccountLogin, waiting for the account.
        GameHost.RunUntil(() => SessionManager.GetInstance().GetFirstServer() != null);
        Assert.Equal(server.Port, SessionManager.GetInstance().GetFirstServer().GetPort());

        // The account panel's quick login, then the player picks the listed server and starts.
        UserLoginController panel = SceneContent.Build<UserLoginController>(typeof(UIPanel), typeof(UIComponent));
        SceneContent.Click(panel.quickLoginBtn);
        Assert.True(login.IsIdleState());
        SessionManager.GetInstance().SetCurrentServer(SessionManager.GetInstance().GetFirstServer());
        login.OnStartGame(null);

        // DorberioLogin (450) -> SyncConfig (20006, the shipped tables loaded) -> PlayerLogin (20002,
        // then 20003 for a new player) -> the data is loaded.
        GameHost.RunUntil(() => !string.IsNullOrEmpty(PlayerInfo.GetInstance().GetGpId()), 3000);
    }

    /// <summary>
    /// A launch with the saved account: the login's states to the main scene, reached after the video.
    /// </summary>
    static void LaunchToMainScene(GameServer.Server server)
    {
        GameHost.StartToLogin(true);
        SceneContent.Prepare(server);
        AuthorVideo();
        GameHost.AuthorPrefab<QuavaNix.ClosedSign>(QuavaNix.QuavaNixUtility.MY_RESOURCE_PATH + "ClosedSign");
        LoginManager login = SceneContent.Build<LoginManager>();
        GameHost.RunUntil(() => login.IsIdleState());
        login.OnStartGame(null);
        GameHost.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == HTSceneManager.sceneMain, 3000);
    }

    /// <summary>
    /// The second launch of the player the first login made: the saved account logged in and the main
    /// scene reached after the video, with its content as the scene and its prefabs hold it (the map,
    /// a doctor's, the person HUD's and the building tip's prefabs, the main UI with its message
    /// centre's entry).
    /// </summary>
    internal static MainUIController SecondLaunch(GameServer.Server server)
    {
        LaunchToMainScene(server);
        WorldTests.ClerkPrefab<QuavaNix.QuavaNixClerk>(21001);
        GameHost.AuthorPrefab("QuavaNixObj/Others/PersonHud", typeof(QuavaNix.PersonHudController));
        WorldTests.FuncTipPrefab();
        WorldTests.MainSceneContent();
        SceneContent.Build<TechnologyTipController>(1);
        MainUIController ui = SceneContent.Build<MainUIController>(1);
        ui.taskBt.AddComponent<DailyAnim>();
        GameHost.Fill(ui.msgCenter.mChild.AddComponent<MsgItemControl>());
        EngineLoop.RunFrame();
        return ui;
    }

    /// <summary>The exceptions the game logs from now on whose stack passes through the given code.</summary>
    internal static List<string> Thrown(string through)
    {
        var thrown = new List<string>();
        Application.logMessageReceived += (message, stack, type) =>
        {
            if (type == LogType.Exception && stack.Contains(through)) thrown.Add(message + stack);
        };
        return thrown;
    }

    [Fact]
    public void APlayerWhoseOldProfileHasEveryBuildingCollectedReachesTheMainSceneAfterTheVideo()
    {
        GameServer.Server server = SceneContent.StartServer();
        try
        {
            FirstLogin(server);
            // The server holds the player's profile at version 1, no building uncollected: the login
            // brings it up to date (20004) and plays the new-map video, which the stand-in ends at once.
            server.players[PlayerInfo.GetInstance().GetGpId()].profileVersion = 1;
            LaunchToMainScene(server);
            Assert.True(GameManager.GetInstance().isPlayNewMapGuide);
        }
        finally
        {
            server.Stop();
        }
    }

    /// <summary>
    /// A returning player's state, changed on the server by its own commands after the first login (a
    /// friend made, a patient cured, a science unlocked, the first main-line task claimed), comes back
    /// through the second launch's login: the main scene is reached, its main UI starts without an
    /// exception, and each area's manager shows what the server kept.
    /// </summary>
    [Fact]
    public void AReturningPlayersStateInEachAreaComesBackThroughTheLogin()
    {
        GameServer.Server server = SceneContent.StartServer();
        try
        {
            FirstLogin(server);
            GameServer.Player me = server.players[PlayerInfo.GetInstance().GetGpId()];
            string friendId = (string)server.handlers[20003](null, new JObject { ["loginId"] = "friend", ["areaId"] = me.areaId }).SelectToken("gameProfile.gpId");
            server.handlers[25404](me, new JObject { ["friendId"] = friendId });
            server.handlers[25404](server.players[friendId], new JObject { ["friendId"] = me.gpId });
            server.handlers[22300](me, new JObject { ["patientId"] = "x1", ["configId"] = 31001 });
            server.handlers[22320](me, new JObject { ["patientId"] = "x1", ["status"] = 3 });
            server.handlers[22400](me, new JObject { ["configId"] = 1 });
            server.handlers[21303](me, new JObject { ["id"] = 1 });

            var thrown = Thrown("MainUIController");
            MainUIController ui = SecondLaunch(server);
            Assert.Same(ui, MainUIController.instance);
            Assert.Empty(thrown);

            Assert.True(FriendPanelManager.GetInstance().GetFriendDicByType(FriendType.friend).ContainsKey(friendId));
            Assert.Equal(1, OverviewManager.GetInstance().GetOverviewInfo().totalCureCount_);
            Assert.Equal(1, OverviewManager.GetInstance().GetPatientCureCount(31001));
            Assert.True(TechnologyManager.GetInstance().mTechInfo.configDic.ContainsKey((ScienceType)1));
            Assert.Equal(31001, PatientManager.GetInstance().emergencyInfo.listInfo[0].patientId);
            Assert.Equal(8, LotteryManager.GetLotteryItems().Count);
            Assert.Equal(2, MainLineManager.GetCurConfig().mId);
        }
        finally
        {
            server.Stop();
        }
    }
}

/// <summary>
/// What a scene or prefab holds, built in code: a script on its object with its widget fields set.
/// </summary>
public static class SceneContent
{
    public static GameServer.Server StartServer()
    {
        GameServer.Server server = new GameServer.Server(0);
        server.Start();
        return server;
    }

    /// <summary>
    /// The program's start to the login scene, with the game's server address pointing at the stand-in.
    /// </summary>
    public static void StartToLogin(GameServer.Server server)
    {
        GameHost.StartToLogin();
        Prepare(server);
    }

    /// <summary>
    /// First-scene content and prefabs the network path needs, and the game's server address
    /// pointing at the stand-in.
    /// </summary>
    public static void Prepare(GameServer.Server server)
    {
        GameHost.Scene(server);
        // The login's config sync panel.
        GameHost.AuthorPrefab<GameModuleLoadController>("Base/GameModuleLoadPanel");
    }

    /// <summary>
    /// The game's dialog prefab, as the network's status handlers open it: a panel with its widgets.
    /// </summary>
    public static void AuthorDialogPrefab()
    {
        GameHost.AuthorPrefab("GuiPrefab/panel_ConfirmDlg", typeof(UIPanel), typeof(UIComponent), typeof(MaskLayerProducer), typeof(ConfirmDlg));
    }

    /// <summary>
    /// A tap on a widget, as NGUI's event camera delivers it: an exception in the handler is logged
    /// and play goes on (closing the login panel here asks for the daily report panel, a missing prefab).
    /// </summary>
    public static void Click(GameObject widget)
    {
        try
        {
            UIEventListener.Get(widget).OnClick();
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }

    /// <summary>
    /// Adds T (after the components it requires) to a new object and fills its empty engine and
    /// widget fields, as the scene's references would be, before Awake runs.
    /// </summary>
    public static T Build<T>(params Type[] requires) where T : MonoBehaviour
    {
        return Build<T>(0, requires);
    }

    /// <summary>Build, with the game's own scripts in its fields made and filled depth levels down.</summary>
    public static T Build<T>(int depth, params Type[] requires) where T : MonoBehaviour
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        foreach (Type type in requires)
        {
            go.AddComponent(type);
        }
        T script = go.AddComponent<T>();
        GameHost.Fill(script, go, depth);
        go.SetActive(true);
        return script;
    }
}
