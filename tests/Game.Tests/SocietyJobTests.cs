using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 11, society and chat: SocietyManager with the society panels' controllers (search, detail,
/// apply, members), ChatManager (world and society chat, the translation link).
/// </summary>
public class SocietyJobTests : IDisposable
{
    // What the society, friend and medical ship tests share: the game started with its configs, the
    // server stand-in on 127.0.0.1 with the player "p1" on it, the player's data given as the login
    // gives it, and panels authored as their prefabs hold them.

    /// <summary>
    /// Starts the game and the server, points the game at the server as the login does after the
    /// server choice, and broadcasts the player's profile (after setUp, which may add players and
    /// fields) as LoginOver does.
    /// </summary>
    internal static GameServer.Server Login(out GameServer.Player me, Action<GameServer.Server, GameServer.Player, JObject> setUp = null)
    {
        GameServer.Player player = me = new GameServer.Player { gpId = "p1", loginId = "lp1", areaId = 1, name = "Doctorp1" };
        player.Add(GameServer.Player.COIN, 50000);
        var extra = new JObject();
        return GameHost.LogIn(player, extra, server =>
        {
            if (setUp != null)
            {
                setUp(server, player, extra);
            }
        });
    }

    internal static GameServer.Player AddPlayer(GameServer.Server server, string gpId)
    {
        var player = new GameServer.Player { gpId = gpId, loginId = "l" + gpId, areaId = 1, name = "Doctor" + gpId };
        player.Add(GameServer.Player.COIN, 50000);
        server.players[gpId] = player;
        return player;
    }

    /// <summary>A command of another player, as the server gets it.</summary>
    internal static JObject Command(GameServer.Server server, int code, GameServer.Player player, JObject request)
    {
        return server.handlers[code](player, request);
    }

    /// <summary>
    /// A panel as its prefab holds it: the component with each widget, object and sub-controller
    /// field filled by a child of its own (sub-controllers authored the same way, three levels down)
    /// before it wakes.
    /// </summary>
    internal static T Author<T>(GameObject parent = null) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform);
        }
        T component = go.AddComponent<T>();
        GameHost.Fill(component, 3);
        go.SetActive(true);
        return component;
    }

    GameServer.Server server;
    GameServer.Player me;

    public void Dispose()
    {
        if (server != null)
        {
            server.Stop();
        }
    }

    /// <summary>Another player founds a society on the server; its id.</summary>
    string Found(string gpId, string name, int type, int joinLevel)
    {
        GameServer.Player lord = AddPlayer(server, gpId);
        JObject reply = Command(server, NetProtocol.SOCIETY_FOUND, lord, new JObject { ["name"] = name, ["desc"] = "d", ["type"] = type, ["joinLevel"] = joinLevel });
        return (string)reply["societyId"];
    }

    /// <summary>The society window as its prefab holds it, with its detail and member panels.</summary>
    static S_CheckPanelController SocietyWindow(out SocietyPanelController window)
    {
        window = Author<SocietyPanelController>();
        SocietyPanelController.Instance = window;
        S_MainPanelController main = Author<S_MainPanelController>(window.gameObject);
        main.mChild = Author<S_MainChild>().gameObject;
        window.MainPanel = main.gameObject;
        S_CheckPanelController check = Author<S_CheckPanelController>(window.gameObject);
        check.mChild = Author<S_MainChild>().gameObject;
        check.mControl = window;
        window.CheckPanel = check.gameObject;
        return check;
    }

    static void Click(GameObject button)
    {
        UIEventListener.Get(button).onClick(button);
    }

    [Fact]
    public void PlayerAppliesToAnOpenSocietyFromItsDetailAndSeesItsMembers()
    {
        server = Login(out me);
        string id = Found("p2", "Healers", (int)SocietyType.Open, 1);
        Assert.False(SocietyManager.HasSociety());

        SocietyPanelController window;
        S_CheckPanelController check = SocietyWindow(out window);
        check.Init(id, null);
        GameHost.Await(() => check.mParent.transform.childCount == 1);
        Assert.True(check.mApplyBtn.activeSelf);

        Click(check.mApplyBtn);
        S_MainPanelController main = window.MainPanel.GetComponent<S_MainPanelController>();
        GameHost.Await(() => main.mParent.transform.childCount == 2);
        Assert.True(SocietyManager.HasSociety());
        Assert.Equal("Healers", SocietyManager.GetInstance().GetSocietyInfo().societyName);
        Assert.Equal("p2", SocietyManager.GetInstance().GetSocietyInfo().LordGpid);
        Assert.Equal(SocietyDuty.member, SocietyManager.GetInstance().GetMyMemberInfo().duty_);
        Assert.Equal("p1", SocietyManager.GetInstance().GetMyMemberInfo().gpid_);
    }

    int Members(string gpId)
    {
        return ((JArray)Command(server, NetProtocol.LOAD_MEMBER_SCOCIETY, server.players[gpId], new JObject())["memberInfo"]).Count;
    }

    [Fact]
    public void ApplyingBelowTheJoinLevelSendsNothingAndAnAuditedApplicationWaitsUntilCancelled()
    {
        server = Login(out me);
        string high = Found("p2", "Seniors", (int)SocietyType.Open, 99);
        string audited = Found("p3", "Audited", (int)SocietyType.NeedAuditing, 1);
        SocietyPanelController window;
        S_CheckPanelController check = SocietyWindow(out window);

        check.Init(high, null);
        GameHost.Await(() => check.mParent.transform.childCount == 1);
        Click(check.mApplyBtn);
        EngineLoop.RunFrames(20);
        Assert.Equal(1, Members("p2"));
        Assert.False(SocietyManager.HasSociety());

        check.Init(audited, null);
        GameHost.Await(() => check.mSocietyItem.mName.text == "Audited");
        Click(check.mApplyBtn);
        GameHost.Await(() => check.mCancelBtn.activeSelf);
        Assert.False(check.mApplyBtn.activeSelf);
        Assert.Equal(1, SocietyManager.GetInstance().applyCount);
        Assert.False(SocietyManager.HasSociety());
        Assert.Equal(1, Members("p3"));

        Click(check.mCancelBtn);
        GameHost.Await(() => !check.mCancelBtn.activeSelf);
        Assert.Equal(0, SocietyManager.GetInstance().applyCount);
        Assert.True(check.mApplyBtn.activeSelf);
    }

    [Fact]
    public void WorldAndSocietyChatAreListedAndKeptAndEachSocietyNoticeIsHandledOnce()
    {
        server = Login(out me);
        string id = Found("p2", "Healers", (int)SocietyType.NeedAuditing, 1);
        GameServer.Player lord = server.players["p2"];
        GameServer.Player other = AddPlayer(server, "p3");
        Command(server, NetProtocol.SOCIETY_APPLY_JOIN, me, new JObject { ["societyId"] = id });
        Command(server, NetProtocol.AUDIT_MEMBER, lord, new JObject { ["memberId"] = "p1", ["type"] = 2 });
        Command(server, NetProtocol.ON_SEND_SOCIETY_CHAT, lord, new JObject { ["msg"] = BJUtility.EncodeBase64("welcome") });
        Command(server, NetProtocol.ON_SEND_WORLD_CHAT, other, new JObject { ["msg"] = BJUtility.EncodeBase64("hello all") });
        Command(server, NetProtocol.SOCIETY_EXPEL, lord, new JObject { ["memberId"] = "p1" });
        int notices = 0;
        bool joined = false;
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("system_message", json => notices++);
        MessageManager.Instance.AddListener(ChatType.SocietyJoin, json => joined |= !json.Get("societyDetail").IsNull());

        ChatManager chat = ChatManager.GetInstance();
        chat.CallRevChat();
        // Each notice may come with its own reply; a notice handled twice would show past the two.
        GameHost.Await(() => notices >= 2);
        EngineLoop.RunFrames(5);
        Assert.True(joined);
        Assert.Equal(2, notices);
        Assert.False(SocietyManager.HasSociety());
        Assert.Equal("hello all", Assert.Single(chat.GetWorldChatList()).message_);
        Assert.Equal("welcome", Assert.Single(chat.GetSocietyChatList()).message_);

        // The next login reads the lists back from the saved record.
        EventNotificationCenter.GetInstance().Broadcast("fetch_player_info", JsonValue.Parse(me.Profile().ToString()));
        Assert.Equal("p3", Assert.Single(chat.GetWorldChatList()).gpId_);
        Assert.Equal("Healers", Assert.Single(chat.GetSocietyChatList()).societyInfo_.societyName);
    }

    [Fact]
    public void TranslatingAMessageFailsPlainlyWithoutReachingOutAndCanBeTriedAgain()
    {
        server = Login(out me);
        var message = JsonValue.Parse(new JObject { ["gpId"] = "p3", ["name"] = "Other", ["level"] = 3, ["time"] = 0, ["type"] = 2, ["message"] = BJUtility.EncodeBase64("bonjour") }.ToString());
        var info = new ChatInfo(message, "en");
        ChatItem item = Author<ChatItem>(new GameObject("Table"));
        item.transform.parent.gameObject.AddComponent<UITable>();
        BoxCollider collider = item.mTSBtn.AddComponent<BoxCollider>();
        item.Init(info);
        Assert.Equal("bonjour", item.mContent.text);

        // Each request asks the translator's outside address; the stand-in reaches this machine only.
        var requests = new List<string>();
        Application.logMessageReceived += (text, trace, type) =>
        {
            if (text.StartsWith("showWWW urlEncode"))
            {
                requests.Add(text);
            }
        };
        Click(item.mTSBtn);
        GameHost.Await(() => requests.Count == 1 && collider.enabled);
        EngineLoop.RunFrames(2);
        Assert.False(info.isTranslated);
        Assert.Equal("bonjour", item.mContent.text);
        Click(item.mTSBtn);
        GameHost.Await(() => requests.Count == 2 && collider.enabled);
        Assert.Contains("api.microsofttranslator.com", requests[1]);
        Assert.False(info.isTranslated);
    }

    [Fact]
    public void AChatSentenceIsSentToTheWorldChat()
    {
        server = Login(out me);
        ChatSendController send = Author<ChatSendController>();
        send.Init(null, ChatType.WorldChat);
        send.mInputBtn.value = "Is anyone hiring a nurse today?";
        Click(send.mSendBtn);
        ChatManager chat = ChatManager.GetInstance();
        GameHost.Await(() => chat.GetWorldChatList().Count > 0);
        Assert.Equal("Is anyone hiring a nurse today?", Assert.Single(chat.GetWorldChatList()).message_);
    }
    /// <summary>
    /// From a member's menu the lord makes them a vice lord, then hands them the lordship (asked
    /// first); the server's society changes with the client's.
    /// </summary>
    [Fact]
    public void TheLordMakesAMemberViceLordThenHandsThemTheLordship()
    {
        server = Login(out me, (s, p, extra) =>
        {
            string id = (string)Command(s, NetProtocol.SOCIETY_FOUND, p, new JObject { ["name"] = "Healers", ["type"] = (int)SocietyType.Open, ["joinLevel"] = 1 })["societyId"];
            Command(s, NetProtocol.SOCIETY_APPLY_JOIN, AddPlayer(s, "p2"), new JObject { ["societyId"] = id });
            extra["societyDetail"] = Command(s, NetProtocol.LOAD_MEMBER_SCOCIETY, p, new JObject())["societyDetail"];
        });
        SocietyPanelController window;
        SocietyWindow(out window);
        SceneContent.AuthorDialogPrefab();
        BtnGridPanel menu = GameHost.AuthorPrefab<BtnGridPanel>("GuiPrefab/BtnGrid/BtnGridPanel");
        if (menu.mGrid == null)
        {
            GameHost.Fill(menu, 1);
            menu.mChild.AddComponent<UILabel>();
            menu.mTitlePanel.AddComponent<UILabel>();
        }
        // The UI camera the menu is placed by (scene content).
        UICamera.currentCamera = UIManager.GetInstance().camera2D = new GameObject("Camera2D").AddComponent<Camera>();
        var member = new MemberInfo(JsonValue.Parse("{\"gpId\":\"p2\",\"name\":\"Doctorp2\",\"duty\":3}"));
        Func<JArray> duties = () => (JArray)Command(server, NetProtocol.LOAD_MEMBER_SCOCIETY, me, new JObject())["memberInfo"];

        // A member's menu: lordship, vice lord, ...
        SocietyMemberBtnGrid.Create(member, Vector3.zero, (lord, impeach) => { });
        Click(SocietyMemberBtnGrid.btnPanel.mGrid.transform.GetChild(1).gameObject);
        GameHost.Await(() => member.duty_ == SocietyDuty.vice_lord);
        Assert.Equal(2, (int)duties()[1]["duty"]);

        // A vice lord's menu: lordship first.
        SocietyMemberBtnGrid.Create(member, Vector3.zero, (lord, impeach) => { });
        Click(SocietyMemberBtnGrid.btnPanel.mGrid.transform.GetChild(0).gameObject);
        Click(UIManager.GetInstance().GetUIAnchor().GetComponentInChildren<ConfirmDlg>().mConfirmBtn);
        GameHost.Await(() => member.duty_ == SocietyDuty.lord);
        Assert.Equal(SocietyDuty.member, SocietyManager.GetInstance().GetMyMemberInfo().duty_);
        Assert.Equal(new[] { 3, 1 }, duties().Select(m => (int)m["duty"]));
    }
}
