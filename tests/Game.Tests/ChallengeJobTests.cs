using System;
using System.Linq;
using GameServer;
using Hospital;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 14, challenge mode and gates: a challenge level started and finished against the server stand-in,
/// its record, stars and reward, and the hospital gates whose tasks the challenge and the hospital advance.
/// </summary>
public class ChallengeJobTests : IDisposable
{
    Server server;

    /// <summary>
    /// Configs loaded, a player on the server stand-in, the game pointed at it, and the login reply of the
    /// server given to the managers as the login does (offline info, then "fetch_player_info").
    /// </summary>
    internal static Server Login(Action<Player> setUp = null)
    {
        GameHost.StartAndLoadConfigs();
        var server = new Server(0);
        server.Start();
        SceneContent.Prepare(server);
        var player = new Player { gpId = "p1", loginId = "jc", name = "Doctor" };
        player.Add(Player.COIN, 1000);
        server.players[player.gpId] = player;
        if (setUp != null)
        {
            setUp(player);
        }
        SocketManager.GetInstance().SetIPAddress("127.0.0.1", server.Port);
        JObject reply = server.handlers[20002](null, new JObject { ["loginId"] = "jc", ["areaId"] = 0 });
        if (reply["offlineInfo"] != null)
        {
            EventNotificationCenter.GetInstance().Broadcast("off_linei_nfo", JsonValue.Parse(reply["offlineInfo"].ToString()));
        }
        EventNotificationCenter.GetInstance().Broadcast("fetch_player_info", JsonValue.Parse(reply["gameProfile"].ToString()));
        return server;
    }

    /// <summary>
    /// Ends the session as the game's logout does (GameModuleManager.Clear), so the managers, which live
    /// for the process, start the next login empty; then stops the server.
    /// </summary>
    internal static void Logout(Server server)
    {
        GameModuleManager.GetInstance().Clear(true);
        if (server != null)
        {
            server.Stop();
        }
    }

    public void Dispose()
    {
        Logout(server);
    }

    static void Finish(ChallengeManager challenge)
    {
        bool done = false;
        challenge.CompleteChallenge(false, () => done = true);
        GameHost.RunUntil(() => done, 3000);
    }

    /// <summary>The level started, then finished cleared (cure 5, no deaths) the given seconds after its start.</summary>
    void Clear(ChallengeManager challenge, int id, int seconds)
    {
        bool started = false;
        challenge.StartChallenge(challenge.GetChallengeConfigById(id), () => started = true);
        GameHost.Await(() => started);
        GameManager.GetInstance().SetCurrentTime((long)ChallengeHandlers.challenges.GetOrCreateValue(server.players["p1"])["current"]["begin"] + seconds);
        challenge.patientTotalCureCount = 5;
        challenge.patientTotalDeathCount = 0;
        Finish(challenge);
    }

    [Fact]
    public void AQuickClearRecordsThreeStarsPaysTheirRewardAndAdvancesTheGate()
    {
        server = Login();
        ChallengeManager challenge = ChallengeManager.GetInstance();
        Assert.Equal(4, challenge.GetCurFreeTimes());
        Assert.False(challenge.IsClearPreviousGate(2));

        bool started = false;
        challenge.StartChallenge(challenge.GetChallengeConfigById(1), () => started = true);
        GameHost.RunUntil(() => started, 3000);
        // Level 1: cure 5, at most 2 deaths.
        challenge.patientTotalCureCount = 5;
        challenge.patientTotalDeathCount = 1;
        Finish(challenge);

        Assert.True(challenge.IsClearPreviousGate(2));
        Assert.Equal(3, challenge.GetChallengeLevelById(1).star);
        Assert.Equal(5, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));
        // Gate 1's task 102 is three stars on challenge level 1 (task id 2000 + level).
        Assert.Equal(1, GateManager.GetInstance().GetGateItemValue(102));
    }

    [Fact]
    public void AFailedRunRecordsNothingAndStarsFollowTheBestRecord()
    {
        server = Login(player => ChallengeHandlers.challenges.GetOrCreateValue(player).Merge(JObject.Parse(
            "{\"count\":1,\"levels\":[{\"id\":1,\"clearTime\":250,\"rank\":3}]}")));
        ChallengeManager challenge = ChallengeManager.GetInstance();
        Assert.Equal(3, challenge.GetCurFreeTimes());
        ChallengeLevelInfo level = challenge.GetChallengeLevelById(1);
        Assert.Equal(1, level.star);

        challenge.StartChallenge(challenge.GetChallengeConfigById(2));
        GameHost.RunUntil(() => ChallengeHandlers.challenges.GetOrCreateValue(server.players["p1"])["current"] != null, 3000);
        // Level 2 allows at most 2 deaths.
        challenge.patientTotalCureCount = 10;
        challenge.patientTotalDeathCount = 3;
        Finish(challenge);
        Assert.Null(challenge.GetChallengeLevelById(2));
        Assert.False(challenge.IsClearPreviousGate(3));
        Assert.Equal(0, GateManager.GetInstance().GetGateItemValue(102));

        // Level 1 again: a faster clear raises the stars; a slower one keeps the best.
        Clear(challenge, 1, 150);
        Clear(challenge, 1, 280);
        Assert.Equal(150, level.bestRecord);
        Assert.Equal(2, level.star);
    }

    /// <summary>
    /// Gate 1 of a level-8 hospital with four rooms: the login brings the hospital's score as the client
    /// counts it (50) and task 101 (score 50) at it; the gate is claimed only once the server has seen a
    /// three-star clear of challenge level 1 (task 102), for its 500 coins on both sides; then the next
    /// gate comes, and the score ranking shows the same 50.
    /// </summary>
    [Fact]
    public void AGateIsClaimedOnlyOnceTheServerHasSeenItsTasksDoneThenTheNextGateComes()
    {
        server = Login(player =>
        {
            player.bag[Player.EXP] = 2800;
            foreach (string id in new[] { "b1", "b2", "b3", "b4" })
            {
                player.buildings.Add(new JObject { ["buildId"] = id, ["configId"] = 11002, ["isCollect"] = 0, ["isCompleted"] = 1, ["info"] = new JObject { ["level"] = 0 } });
            }
        });
        GateManager gates = GateManager.GetInstance();
        Assert.Equal(new[] { 101, 102 }, gates.GetGateItemIds().OrderBy(id => id));
        Assert.Equal(50, OverviewManager.GetInstance().GetOverviewInfo().score_);
        Assert.Equal(50, gates.GetGateItemValue(101));
        // Task 101 is cumulative: it keeps the best score seen.
        gates.AddGateValue(GateType.BuildingScore, 40);
        Assert.Equal(50, gates.GetGateItemValue(101));

        // Task 102 (three stars on challenge level 1) counted by the client alone: the server refuses.
        int asked = 0;
        CommandHandler claim = server.handlers[NetProtocol.ON_GET_GATE_REV];
        server.handlers[NetProtocol.ON_GET_GATE_REV] = (p, r) => { JObject reply = claim(p, r); asked++; return reply; };
        bool claimed = false;
        gates.AddGateValue(2001);
        gates.GetGateReward(() => claimed = true);
        GameHost.RunUntil(() => asked == 1, 3000);
        EngineLoop.RunFrames(10);
        Assert.False(claimed);
        Assert.Equal(1000, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));

        // A real three-star clear counts on the server too.
        ChallengeManager challenge = ChallengeManager.GetInstance();
        bool started = false;
        challenge.StartChallenge(challenge.GetChallengeConfigById(1), () => started = true);
        GameHost.RunUntil(() => started, 3000);
        challenge.patientTotalCureCount = 5;
        Finish(challenge);
        gates.GetGateReward(() => claimed = true);
        GameHost.RunUntil(() => claimed, 3000);

        Assert.Equal(1500, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        Assert.Equal(1500, server.players["p1"].Count(Player.COIN));
        Assert.Equal(2, gates.GetGateId());
        Assert.Equal(new[] { 201, 202 }, gates.GetGateItemIds().OrderBy(id => id));
        Assert.False(gates.IsGateComplete());

        FriendJobTests.AuthorRankingPrefab();
        RankingController ranking = RankingController.Create();
        GameHost.Await(() => ranking.mEndLess.moreContainer.GetComponentsInChildren<RankingItem>().Length == 1);
        Assert.Equal("50", ranking.mEndLess.moreContainer.GetComponentsInChildren<RankingItem>()[0].gradeNumLab.text);
    }

    [Fact]
    public void GateTasksCountTheHospitalButNotAChallengeRun()
    {
        server = Login(player => ChallengeHandlers.gates.GetOrCreateValue(player).Merge(JObject.Parse(
            "{\"id\":2,\"info\":[{\"id\":201,\"value\":19},{\"id\":202,\"value\":0}]}")));
        GateManager gates = GateManager.GetInstance();
        OverviewInfo overview = OverviewManager.GetInstance().GetOverviewInfo();

        // Task 201, 20 cures, counts each cure outside a challenge; task 202, 5 doctors, keeps the most seen.
        overview.CallCure(PatientState.Cure, 31001);
        Assert.Equal(20, gates.GetGateItemValue(201));
        ChallengeManager.GetInstance().SetChallengeMode(true);
        overview.CallCure(PatientState.Cure, 31001);
        Assert.Equal(20, gates.GetGateItemValue(201));
        for (int i = 0; i < 5; i++)
        {
            overview.CallRecruit();
        }
        overview.CallFire();
        Assert.Equal(5, gates.GetGateItemValue(202));
        Assert.True(gates.IsGateComplete());
    }
    /// <summary>A level's panel ranks the players' best clears of it, fastest first.</summary>
    [Fact]
    public void ALevelsPanelRanksThePlayersBestClears()
    {
        server = Login(player => ChallengeHandlers.challenges.GetOrCreateValue(player).Merge(JObject.Parse(
            "{\"levels\":[{\"id\":1,\"clearTime\":250,\"rank\":2}]}")));
        var other = new Player { gpId = "p2", name = "Nurse" };
        server.players[other.gpId] = other;
        ChallengeHandlers.challenges.GetOrCreateValue(other).Merge(JObject.Parse("{\"levels\":[{\"id\":1,\"clearTime\":90,\"rank\":1}]}"));
        ChallengeInfoPanelControl prefab = GameHost.AuthorPrefab<ChallengeInfoPanelControl>("GuiPrefab/Challenge/Panel_ChallengeInfo");
        if (prefab.rankGrid == null)
        {
            GameHost.Fill(prefab, 1);
            prefab.rankItem = SocietyJobTests.Author<ChallengeRankingItem>().gameObject;
        }

        ChallengeInfoPanelControl panel = ChallengeInfoPanelControl.Create(1, null);
        GameHost.Await(() => panel.rankGrid.GetComponentsInChildren<ChallengeRankingItem>().Length == 2);
        Assert.Equal(new[] { "Nurse", "Doctor" }, panel.rankGrid.GetComponentsInChildren<ChallengeRankingItem>().Select(r => r.playerName.text));
    }
}
