using System;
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
            GameHost.StartToLogin(true);
            SceneContent.Prepare(server);
            VideoController video = GameHost.AuthorPrefab<VideoController>(VideoController.SOURCE_PATH);
            video.player = video.gameObject.AddComponent<UnityEngine.Video.VideoPlayer>();
            video.loadingBg = new GameObject("loadingBg");
            video.skipSpr = new GameObject("skipSpr");
            video.skipBtn = new GameObject("skipBtn");
            LoginManager login = SceneContent.Build<LoginManager>();
            GameHost.RunUntil(() => login.IsIdleState());
            login.OnStartGame(null);

            GameHost.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == HTSceneManager.sceneMain, 3000);
            Assert.True(GameManager.GetInstance().isPlayNewMapGuide);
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
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        foreach (Type type in requires)
        {
            go.AddComponent(type);
        }
        T script = go.AddComponent<T>();
        GameHost.Fill(script, go, 0);
        go.SetActive(true);
        return script;
    }
}
