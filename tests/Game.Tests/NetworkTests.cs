using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 4, talking to the server: commands go through SocketManager to the server stand-in and the
/// answers come back through the commands' handlers.
/// </summary>
public class NetworkTests
{
    [Fact]
    public void GameServerCommandsGoAsOneBatchAnsweredByTheLastEntry()
    {
        GameServer.Server server = SceneContent.StartServer();
        List<int> seen = new List<int>();
        server.handlers[29001] = (p, request) => { seen.Add(29001); return null; };
        server.handlers[29002] = (p, request) => { seen.Add(29002); return GameServer.Handlers.Status(1203); };
        try
        {
            LogIn(server);
            List<int> batchSizes = new List<int>();
            EventNotificationCenter.GetInstance().AddListener<JsonValue>("RESPONSE_EVENT", json =>
            {
                int last = json.Get("rsp").Get(json.Get("rsp").GetLength() - 1).Get("command").GetInt();
                if (last == 29002 || last == 22308)
                {
                    batchSizes.Add(json.Get("rsp").GetLength());
                }
            });
            JsonValue firstAnswer = null, lastFailure = null, handledAnswer = null;

            // A queued command and the one that pushes: one packet; the last entry failed, so the last command's fail handler gets it.
            SocketDelayManager.Instance.SendDelay(new SocketNetCommand(29001, json => firstAnswer = json), false);
            SocketDelayManager.Instance.SendDelay(new SocketNetCommand(29002, null, json => lastFailure = json), true);
            GameHost.RunUntil(() => lastFailure != null);
            Assert.Equal(new[] { 29001, 29002 }, seen);
            Assert.Equal(new[] { 2 }, batchSizes);
            Assert.Null(firstAnswer);
            Assert.Equal(1203, lastFailure.Get("sc").GetInt());
            Assert.Equal(29002, lastFailure.Get("command").GetInt());

            // A command that ServerManager lists is only checked by the batch; its own handler is not called.
            SocketDelayManager.Instance.SendDelay(new SocketNetCommand(22308, json => handledAnswer = json), true);
            GameHost.RunUntil(() => batchSizes.Count == 2);
            Assert.Null(handledAnswer);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void ANetworkErrorOnAQueuedCommandDoesNotHoldUpTheQueue()
    {
        GameServer.Server server = SceneContent.StartServer();
        GameServer.Server down = SceneContent.StartServer();
        down.Stop();
        try
        {
            SceneContent.StartToLogin(server);
            int failure = 0;
            bool answered = false;
            // A non-blocking command to a server that is down fails with -2000 and no retry ...
            SocketNetCommand lost = new SocketNetCommand(470, null, json => failure = json.Get("sc").GetInt());
            lost.SetNoBlock();
            lost.SetHost("127.0.0.1");
            lost.SetPort(down.Port);
            SocketManager.GetInstance().Send(lost);
            // ... and the command queued behind it is still sent.
            SocketNetCommand next = new SocketNetCommand(470, json => answered = true);
            next.SetHost("127.0.0.1");
            next.SetPort(server.Port);
            SocketManager.GetInstance().Send(next);

            GameHost.RunUntil(() => answered);
            Assert.Equal(NetStatusCode.NET_ERROR, failure);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void ABlockingCommandRetriesAfterANetworkErrorThenAsksToSendAgain()
    {
        GameServer.Server server = SceneContent.StartServer();
        int port = server.Port;
        server.Stop();
        try
        {
            SceneContent.StartToLogin(server);
            SceneContent.AuthorDialogPrefab();
            bool answered = false, failed = false;
            SocketNetCommand command = new SocketNetCommand(470, json => answered = true, json => failed = true);
            command.SetHost("127.0.0.1");
            command.SetPort(port);

            // The server is down: the tries are used up without the command failing, and a dialog offers to send again.
            SocketManager.GetInstance().Send(command);
            GameHost.RunUntil(() => Dialog() != null);
            Assert.False(failed);

            server = new GameServer.Server(port);
            server.Start();
            SceneContent.Click(Dialog().mConfirmBtn);
            GameHost.RunUntil(() => answered);
            Assert.False(failed);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void AGlobalStatusIsShownAndTheCallerUnwindsThroughItsFailHandler()
    {
        GameServer.Server server = SceneContent.StartServer();
        server.handlers[399] = (p, request) => GameServer.Handlers.Status(NetStatusCode.NOT_ENOUGH_COIN);
        try
        {
            LogIn(server);
            SceneContent.AuthorDialogPrefab();
            JsonValue failure = null;
            bool answered = false;
            SocketManager.GetInstance().Send(new SocketNetCommand(399, json => answered = true, json => failure = json));

            GameHost.RunUntil(() => failure != null);
            Assert.False(answered);
            Assert.NotNull(Dialog());
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void AnUnknownServerErrorIsShownAndClosingItLogsOut()
    {
        GameServer.Server server = SceneContent.StartServer();
        server.handlers[399] = (p, request) => GameServer.Handlers.Status(NetStatusCode.UNKNOW_ERROR);
        bool loggedOut = false;
        EventNotificationCenter.Callback onLogout = () => loggedOut = true;
        try
        {
            LogIn(server);
            SceneContent.AuthorDialogPrefab();
            // The main scene's heartbeat, which the error stops.
            new GameObject("HospitalSystem").AddComponent<NetHeartBeatManager>();
            EngineLoop.RunFrame();
            EventNotificationCenter.GetInstance().AddListener("logout", onLogout);
            SocketManager.GetInstance().Send(new SocketNetCommand(399, json => { }, json => { }));

            GameHost.RunUntil(() => Dialog() != null);
            SceneContent.Click(Dialog().mConfirmBtn);
            GameHost.RunUntil(() => loggedOut, 30);
        }
        finally
        {
            EventNotificationCenter.GetInstance().RemoveListener("logout", onLogout);
            server.Stop();
        }
    }

    private static ConfirmDlg Dialog()
    {
        GameObject dialog = GameObject.Find("panel_ConfirmDlg(Clone)");
        return dialog == null ? null : dialog.GetComponent<ConfirmDlg>();
    }

    /// <summary>
    /// A player on the server, and the client holding the player's data and game-server address as
    /// the login leaves them.
    /// </summary>
    private static void LogIn(GameServer.Server server)
    {
        server.handlers[20003](null, new Newtonsoft.Json.Linq.JObject { ["loginId"] = "u1", ["areaId"] = GameServer.Handlers.AREA_ID });
        GameServer.Player player = server.FindByLogin("u1", GameServer.Handlers.AREA_ID);
        SceneContent.StartToLogin(server);
        SocketManager.GetInstance().SetIPAddress("127.0.0.1", server.Port);
        EventNotificationCenter.GetInstance().Broadcast("fetch_player_info", JsonValue.Parse(player.Profile().ToString()));
    }
}
