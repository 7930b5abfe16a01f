using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 12, friends and visits: FriendPanelManager (friends, requests, gifts), TrickyManager (the thief)
/// and the ranking, against the server stand-in.
/// </summary>
public class FriendJobTests : IDisposable
{
    /// <summary>
    /// Set by each test's login and stopped by Dispose once the test ends.
    /// </summary>
    GameServer.Server server;
    GameServer.Player me;

    /// <summary>
    /// Only the server is stopped here; the managers are cleared by the next login's fresh start.
    /// </summary>
    public void Dispose()
    {
        if (server != null)
        {
            server.Stop();
        }
    }

    /// <summary>p2 is a friend already (in the profile); p3 has asked to be one.</summary>
    static void TwoFriendsToBe(GameServer.Server server, GameServer.Player me, JObject profile)
    {
        GameServer.Player p2 = SocietyJobTests.AddPlayer(server, "p2");
        GameServer.Player p3 = SocietyJobTests.AddPlayer(server, "p3");
        // p2 asks first, so when p1 then adds p2 the request is answered and the two become
        // friends; that reply's friendInfo is written into the profile. p3's request is left
        // pending.
        SocietyJobTests.Command(server, NetProtocol.ON_ADD_FRIEND, p2, new JObject { ["friendId"] = "p1" });
        JObject friend = SocietyJobTests.Command(server, NetProtocol.ON_ADD_FRIEND, me, new JObject { ["friendId"] = "p2" });
        SocietyJobTests.Command(server, NetProtocol.ON_ADD_FRIEND, p3, new JObject { ["friendId"] = "p1" });
        profile["friendInfo"] = new JArray(friend["friendInfo"]);
    }

    [Fact]
    public void FriendsComeWithTheProfileARequestIsAnsweredAndAGiftIsSent()
    {
        // The friend comes with the profile, so it counts at once; the pending request has to be
        // fetched from the server, so that count is awaited.
        server = SocietyJobTests.Login(out me, TwoFriendsToBe);
        FriendPanelManager friends = FriendPanelManager.GetInstance();
        Assert.Equal(1, friends.GetFriendCount());
        GameHost.Await(() => friends.GetRequestCount() == 1);

        // Adding someone who has already asked accepts the request: the friend count goes up and
        // the request list empties.
        friends.AddFriend("p3");
        GameHost.Await(() => friends.GetFriendCount() == 2);
        Assert.Equal(0, friends.GetRequestCount());

        bool sent = false;
        friends.SendGift("p2", string.Empty, false, () => sent = true);
        GameHost.Await(() => sent);
        Assert.Equal(1, friends.SendGiftCount);
        Assert.Equal((int)FriendInfoState.Complete, friends.GetFriendDicByType(FriendType.friend)["p2"].SendGift);
        // p2 collects the gift on the server, which shows that the gift sent by p1 reached p2.
        JObject received = SocietyJobTests.Command(server, NetProtocol.ON_GET_FRIEND_GIFT, server.players["p2"], new JObject { ["friendId"] = "p1" });
        Assert.Equal(1, (int)received["recvFriendGiftCount"]);
    }

    [Fact]
    public void AskingWaitsForTheOtherAndGiftsAndRecommendationsAreHeldBackAtTheirLimits()
    {
        server = SocietyJobTests.Login(out me, (s, p, profile) =>
        {
            TwoFriendsToBe(s, p, profile);
            SocietyJobTests.AddPlayer(s, "p4");
            SocietyJobTests.AddPlayer(s, "p5");
            // With the day's gift count already at the maximum, the gift sent below never reaches
            // the server.
            profile["sentGiftCount"] = GlobalConfig.GetInstance().dailyGiftMaxCount;
        });
        FriendPanelManager friends = FriendPanelManager.GetInstance();
        bool added = false;
        // p4 has not asked, so adding p4 only sends a request: p1 is waiting on p4 and is not yet
        // p4's friend.
        friends.AddFriend("p4", () => added = true);
        GameHost.Await(() => added);
        Assert.True(friends.IsSendQuest("p4"));
        Assert.False(friends.IsFriend("p4"));
        // On the server, p4's request list shows p1.
        JObject asked = SocietyJobTests.Command(server, NetProtocol.ON_GET_EQUEST_LIST, server.players["p4"], new JObject());
        Assert.Equal("p1", (string)asked["friendInfo"][0]["gpId"]);

        friends.SendGift("p2", string.Empty);
        EngineLoop.RunFrames(30);
        JObject received = SocietyJobTests.Command(server, NetProtocol.ON_GET_FRIEND_GIFT, server.players["p2"], new JObject { ["friendId"] = "p1" });
        // p2 finds no gift to collect, so the server answers with status 2306 instead of a count.
        Assert.Equal(2306, (int)received["sc"]);

        int answers = 0;
        friends.GetRecommendFriend(() => answers++);
        GameHost.Await(() => answers == 1);
        // p2 is a friend, p3 has asked and p4 has been asked, so p5 is the only player left to
        // recommend.
        Assert.Equal("p5", Assert.Single(friends.GetRecommend().Keys));
        // A second request right after the first gets no answer within 30 frames, and the
        // recommendation list stays as it was.
        friends.GetRecommendFriend(() => answers++);
        EngineLoop.RunFrames(30);
        Assert.Equal(1, answers);
        Assert.Equal("p5", Assert.Single(friends.GetRecommend().Keys));
    }

    [Fact]
    public void TheThiefBringsBackCoinsCoolsDownAndItsCooldownCanBeBoughtOff()
    {
        server = SocietyJobTests.Login(out me, (s, p, profile) =>
        {
            // p2 is given extra coins so that the thief has something to bring back.
            SocietyJobTests.AddPlayer(s, "p2").Add(GameServer.Player.COIN, 40000);
            p.Add(GameServer.Player.DIAMOND, 50);
            // A cooldown time of 0 means the thief is free at login; the 50 diamonds pay for
            // ending the cooldown early.
            profile["ratKingInfo"] = new JObject { ["cdTime"] = 0 };
            profile["securityData"] = new JObject();
        });
        TrickyManager tricky = TrickyManager.GetInstance();
        long coins = KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin);
        Assert.False(tricky.isThiefCDing);

        bool back = false;
        tricky.SendThief("p2", json => back = true);
        GameHost.Await(() => back);
        Assert.True(tricky.isThiefCDing);
        Assert.Equal(1, tricky.mischiefCount);
        // The thief's return adds 900 coins to p1's count, raises the mischief count and starts
        // the cooldown.
        Assert.Equal(coins + 900, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));

        back = false;
        // Buying off the cooldown ends it at once and costs some diamonds.
        tricky.SpeedThiefCooling(json => back = true);
        GameHost.Await(() => back);
        Assert.False(tricky.isThiefCDing);
        Assert.True(KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond) < 50);
    }

    /// <summary>The ranking panel as its prefab holds it: its tabs and the list of ranking rows.</summary>
    internal static void AuthorRankingPrefab()
    {
        RankingController prefab = GameHost.AuthorPrefab<RankingController>("GuiPrefab/Panel_Ranking");
        // The prefab object persists between tests, so its parts are made only the first time.
        if (prefab.mEndLess != null)
        {
            return;
        }
        GameHost.Fill(prefab, 3);
        // All three tabs share one toggle group, so turning one on turns the others off, as tabs
        // do.
        prefab.tab1.group = prefab.tab2.group = prefab.tab3.group = 1;
        UIEndlessList list = prefab.mEndLess;
        // Ten rows of 100 units each are built from the row template; the scroll view needs its
        // own UIPanel.
        list.buildCount = 10;
        list.itemSize = 100;
        list.scrollView.gameObject.AddComponent<UIPanel>();
        list.preBuildObj = SocietyJobTests.Author<RankingItem>().gameObject;
    }

    /// <summary>
    /// The players' names in the ranking's rows, top row first.
    /// </summary>
    static List<string> Rows(RankingController ranking)
    {
        var names = new List<string>();
        foreach (RankingItem item in ranking.mEndLess.moreContainer.GetComponentsInChildren<RankingItem>())
        {
            names.Add(item.roleNameLab.text);
        }
        return names;
    }

    [Fact]
    public void EachRankingTabKeepsItsOwnListWhenTabsChangeBeforeTheReplies()
    {
        server = SocietyJobTests.Login(out me, (s, p, profile) =>
        {
            // p2 gets extra coins and p1 more exp, so p2 leads the coin ranking and p1 leads the
            // level ranking.
            SocietyJobTests.AddPlayer(s, "p2").Add(GameServer.Player.COIN, 40000);
            p.bag[GameServer.Player.EXP] = 500;
        });
        AuthorRankingPrefab();
        RankingController ranking = RankingController.Create();
        GameHost.Await(() => Rows(ranking).Count == 2);

        // The level tab, back to the first and to the level tab again, then the coin tab, all
        // before either answer arrives.
        ranking.tab2.value = true;
        ranking.tab1.value = true;
        ranking.tab2.value = true;
        ranking.tab3.value = true;
        // The coin tab, the last one chosen, has to show its own list with p2 first, even though
        // the level tab's reply may come after it.
        GameHost.Await(() => Rows(ranking).IndexOf("Doctorp2") == 0);
        Assert.Equal(new[] { "Doctorp2", "Doctorp1" }, Rows(ranking));
        // The level tab shows its list at once, with no wait, because the list from its earlier
        // reply was kept.
        ranking.tab2.value = true;
        Assert.Equal(new[] { "Doctorp1", "Doctorp2" }, Rows(ranking));
    }

    /// <summary>The fields of an area as the stand-in's real login gives them, for the returning player.</summary>
    internal static void FromLogin(GameServer.Server server, GameServer.Player player, JObject profile, params string[] keys)
    {
        JObject login = (JObject)server.handlers[NetProtocol.ON_LOGIN](null, new JObject { ["loginId"] = player.loginId, ["areaId"] = 1 })["gameProfile"];
        foreach (string key in keys)
        {
            profile[key] = login[key];
        }
    }

    [Fact]
    public void AReturningPlayersFriendsGiftsAndThiefComeBackThroughTheLogin()
    {
        server = SocietyJobTests.Login(out me, (s, p, profile) =>
        {
            SocietyJobTests.AddPlayer(s, "p2");
            // p2 asks and p1 accepts, so they are friends. p1 then sends a gift and a thief to p2,
            // and p2 sends a thief to p1, so the login brings back a sent gift, a cooldown and one
            // theft.
            SocietyJobTests.Command(s, NetProtocol.ON_ADD_FRIEND, s.players["p2"], new JObject { ["friendId"] = "p1" });
            SocietyJobTests.Command(s, NetProtocol.ON_ADD_FRIEND, p, new JObject { ["friendId"] = "p2" });
            SocietyJobTests.Command(s, NetProtocol.ON_SEND_FRIEND_GIFT, p, new JObject { ["friendId"] = "p2" });
            SocietyJobTests.Command(s, NetProtocol.ON_SEND_THIEF, p, new JObject { ["targetGpId"] = "p2" });
            SocietyJobTests.Command(s, NetProtocol.ON_SEND_THIEF, s.players["p2"], new JObject { ["targetGpId"] = "p1" });
            FromLogin(s, p, profile, "friendInfo", "sentGiftCount", "recvFriendGiftCount", "ratKingInfo", "mischiefCount", "mischiefStolenInfo");
        });
        FriendPanelManager friends = FriendPanelManager.GetInstance();
        Assert.Equal(1, friends.GetFriendCount());
        Assert.Equal(1, friends.SendGiftCount);
        Assert.Equal((int)FriendInfoState.Complete, friends.GetFriendDicByType(FriendType.friend)["p2"].SendGift);
        Assert.True(TrickyManager.GetInstance().isThiefCDing);
        Assert.Equal(1, TrickyManager.GetInstance().mischiefCount);
        ThiefAttackInfo theft = Assert.Single(TrickyManager.GetInstance().GetBeAttackList());
        Assert.Equal("Doctorp2", theft.name);
        Assert.Equal(505, theft.money);
    }

    [Fact]
    public void AVisitOpensTheHostsHospital()
    {
        server = SocietyJobTests.Login(out me, (s, p, profile) =>
        {
            // Exp 300 puts p2 at level 3, which the asserts below read as the host's level and
            // score 15; p1 likes p2's hospital before logging in, so both like counts are 1.
            SocietyJobTests.AddPlayer(s, "p2").bag[GameServer.Player.EXP] = 300;
            SocietyJobTests.Command(s, NetProtocol.ON_LIKE_HOSPITAL, p, new JObject { ["targetGpId"] = "p2" });
        });
        // The cloud transition's prefab (an engine asset) before the visit scene loads.
        GameHost.AuthorPrefab<LoadCloudController>("GUI/Base/CloudAnimation");
        QuavaNix.FriendManager.Visit("p2", 2);
        GameHost.Await(() => QuavaNix.FriendManager.instance.IsVisiting());
        QuavaNix.FriendManager host = QuavaNix.FriendManager.instance;
        // The visit is stopped before the checks; the host's fields stay on the instance and are
        // read after it.
        host.StopVisit();
        Assert.Equal("p2", host.gpId);
        Assert.Equal("Doctorp2", host.name);
        Assert.Equal(3, host.level);
        Assert.Equal(50000, host.moneyTotal);
        Assert.Equal(15, host.score);
        Assert.Equal(1, host.likeCount);
        Assert.Equal(1, host.myLikedCount);
    }

    /// <summary>
    /// In a visited hospital, a worker who is studying trains the mastery its study names: the
    /// clerk's study index is that mastery's place in the worker's list.
    /// </summary>
    [Fact]
    public void AVisitedFriendsStudyingWorkerTrainsTheMasteryItsStudyNames()
    {
        // Real time, since the study's start and end must put the worker in mid-study when the
        // visit begins.
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        server = SocietyJobTests.Login(out me, (s, p, profile) =>
        {
            // Both hospitals on the map's plots 1 and 3.
            GameServer.Player host = SocietyJobTests.AddPlayer(s, "p2");
            // Both players hold plots 1 and 3; Merge copies p1's plots into the host's list.
            p.plots.Add(1);
            p.plots.Add(3);
            host.plots.Merge(p.plots);
            host.workers.Add(new JObject
            {
                ["workerId"] = "w1", ["configId"] = 21001, ["name"] = 1, ["exp"] = 0, ["equipInfo"] = new JArray(),
                ["skillInfo"] = JArray.Parse("[{buildId:11001,exp:0},{buildId:11002,exp:0}]"),
                ["studyInfo"] = new JObject { ["skillId"] = 11002, ["studyBeginTime"] = now - 600, ["studyEndTime"] = now + 3000 },
            });
        });
        GameHost.AuthorPrefab<LoadCloudController>("GUI/Base/CloudAnimation");
        WorldTests.ClerkPrefab<QuavaNix.QuavaNixClerk>(21001);
        GameHost.AuthorPrefab<QuavaNix.ClosedSign>(QuavaNix.QuavaNixUtility.MY_RESOURCE_PATH + "ClosedSign");
        QuavaNix.FriendManager.Visit("p2", 2);
        // The wait lasts until the visit is set and the scene has finished loading, so that the
        // map has placed the host's staff.
        GameHost.Await(() => QuavaNix.FriendManager.instance.IsVisiting() && !HTSceneManager.GetInstance().IsLoadingScene());
        // The visit scene's map, which places the host's staff as it starts.
        QuavaNix.QuavaNixObjManager map = WorldTests.MainSceneContent();
        QuavaNix.FriendManager.instance.StopVisit();

        QuavaNix.QuavaNixClerk clerk = Assert.Single(map.objParent.GetComponentsInChildren<QuavaNix.QuavaNixClerk>());
        Assert.Equal("w1", clerk.data.uId);
        Assert.Equal(1, clerk.data.GetStudyIndex());
    }

    /// <summary>The thief panel's prefab: its parts, with a row for each player.</summary>
    static void AuthorThiefPanel()
    {
        SendThiefPanelController prefab = GameHost.AuthorPrefab<SendThiefPanelController>(SendThiefPanelController.GUI_PATH);
        if (prefab.grid == null)
        {
            GameHost.Fill(prefab, 3);
            prefab.descLab = new UILabel[0];
            prefab.preItem = SocietyJobTests.Author<SendThiefItem>().gameObject;
        }
    }

    /// <summary>
    /// With no other player to rob, the thief panel lists nobody and its send button, pressed all the
    /// same, sends no thief and raises nothing.
    /// </summary>
    [Fact]
    public void WithNoOtherPlayersTheThiefPanelSendsNothing()
    {
        // The thief's office opens at level 7.
        server = SocietyJobTests.Login(out me, (s, p, profile) => p.bag[GameServer.Player.EXP] = 2100);
        AuthorThiefPanel();
        // The game clock is set to real time, as the login would set it; the panel depends on this
        // clock.
        GameManager.GetInstance().SetCurrentTime(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        SendThiefPanelController panel = SendThiefPanelController.Create();
        StaffJobTests.Settle();
        Assert.Empty(panel.grid.GetComponentsInChildren<SendThiefItem>());

        // Pressing send with no row picked must throw nothing, and the mischief count stays 0.
        Assert.Null(Record.Exception(() => UIEventListener.Get(panel.sendBtn).OnClick()));
        StaffJobTests.Settle();
        Assert.Equal(0, TrickyManager.GetInstance().mischiefCount);
    }

    [Fact]
    public void TheScoreRankingPutsTheBestHospitalFirst()
    {
        server = SocietyJobTests.Login(out me, (s, p, profile) => SocietyJobTests.AddPlayer(s, "p2").bag[GameServer.Player.EXP] = 300);
        AuthorRankingPrefab();
        // The first tab is the hospitals' score: level 3 gives p2 15, level 1 gives p1 5.
        RankingController ranking = RankingController.Create();
        // Both players' rows are awaited before their order is checked.
        GameHost.Await(() => Rows(ranking).Count == 2);
        Assert.Equal(new[] { "Doctorp2", "Doctorp1" }, Rows(ranking));
        Assert.Equal("15", ranking.mEndLess.moreContainer.GetComponentsInChildren<RankingItem>()[0].gradeNumLab.text);
    }

    [Fact]
    public void TheThiefPanelListsTheOtherPlayersWithThePickedOneFirstAndSendsToIt()
    {
        server = SocietyJobTests.Login(out me, (s, p, profile) =>
        {
            // The thief's office opens at level 7.
            p.bag[GameServer.Player.EXP] = 2100;
            // Players who uploaded no picture.
            SocietyJobTests.AddPlayer(s, "p2").icon = string.Empty;
            SocietyJobTests.AddPlayer(s, "p3").icon = string.Empty;
        });
        AuthorThiefPanel();
        // The game's clock, as the login sets it from the server's.
        GameManager.GetInstance().SetCurrentTime(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        // The panel opens with p3 picked, so p3's row comes first, ahead of p2.
        SendThiefPanelController panel = SendThiefPanelController.Create("p3");
        GameHost.Await(() => panel.grid.GetComponentsInChildren<SendThiefItem>().Length == 2);
        SendThiefItem[] items = panel.grid.GetComponentsInChildren<SendThiefItem>();
        Assert.Equal("p3", items[0].mInfo.gpId);
        Assert.Equal("p2", items[1].mInfo.gpId);

        UIEventListener.Get(panel.sendBtn).OnClick();
        GameHost.Await(() => TrickyManager.GetInstance().mischiefCount == 1);
        // p3 keeps 49500 coins, which is 1 percent, or 500, less than the 50000 a freshly added
        // player holds in the visit test.
        Assert.Equal(49500, server.players["p3"].Count(GameServer.Player.COIN));
    }
    /// <summary>
    /// The thief office's panel lists the thefts at the hospital and the thieves' ranking; guards
    /// called from it are on duty on both sides, and the next thief brings off less.
    /// </summary>
    [Fact]
    public void TheThiefOfficeListsTheTheftsAndItsGuardsCutTheNextOnesLoot()
    {
        server = SocietyJobTests.Login(out me, (s, p, profile) =>
        {
            // The thief's office opens at level 7.
            p.bag[GameServer.Player.EXP] = 2100;
            foreach (string thief in new[] { "p2", "p3", "p4" })
            {
                SocietyJobTests.AddPlayer(s, thief);
            }
            // p2 and p3 each send command 25500 against p1, which gives the office's record two
            // thefts; p4 is kept for the theft after the guards come.
            foreach (string thief in new[] { "p2", "p3" })
            {
                SocietyJobTests.Command(s, 25500, s.players[thief], new JObject { ["targetGpId"] = "p1" });
            }
            profile["securityData"] = new JObject();
        });
        TrickyPanelController prefab = GameHost.AuthorPrefab<TrickyPanelController>("GuiPrefab/Panel_Tricky");
        if (prefab.mRecordGrid == null)
        {
            // The same prefab object also gets a UIComponent before its parts are made.
            GameHost.AuthorPrefab<UIComponent>("GuiPrefab/Panel_Tricky");
            GameHost.Fill(prefab, 3);
            prefab.mRecordItem = SocietyJobTests.Author<TrickyRecordItem>().gameObject;
            prefab.mTrickyRankItem = SocietyJobTests.Author<TrickyRankItem>().gameObject;
        }
        GameManager.GetInstance().SetCurrentTime(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        TrickyPanelController panel = TrickyPanelController.Create();
        // The thefts list and the thieves' ranking arrive separately, so the wait is for both
        // grids to have their two rows; the first record is p2's theft.
        GameHost.Await(() => panel.mRecordGrid.GetComponentsInChildren<TrickyRecordItem>().Length == 2
            && panel.mTrickyRankGrid.GetComponentsInChildren<TrickyRankItem>().Length == 2);
        Assert.Equal("p2", panel.mRecordGrid.GetComponentsInChildren<TrickyRecordItem>()[0].gpId);

        UIEventListener.Get(panel.mCallSecurityBtn).OnClick();
        // Calling the guards shows on the client as a security cooldown ending later than the game
        // clock.
        GameHost.Await(() => TrickyManager.GetInstance().securityCdTime > GameManager.GetInstance().GetCurrentTime());
        // Unguarded, a thief brings off a hundredth of the coins.
        long unguarded = server.players["p1"].Count(GameServer.Player.COIN) / 100;
        JObject theft = SocietyJobTests.Command(server, 25500, server.players["p4"], new JObject { ["targetGpId"] = "p1" });
        // p4's theft happens on the server with the guards on duty, and it must bring off less
        // than 1 percent of p1's coins.
        Assert.True((long)theft["rewardInfo"][0]["num"] < unguarded);
    }
}
