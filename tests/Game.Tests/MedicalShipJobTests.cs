using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 15, the medical ship: MedicalShipManager (the championship from the player's data, the current
/// task and its progress from the game's events, the task list, the match ranking).
/// </summary>
public class MedicalShipJobTests : IDisposable
{
    /// <summary>
    /// Set by each test's login and stopped in Dispose; xUnit builds a new instance per test, so
    /// each Dispose stops only its own test's server.
    /// </summary>
    GameServer.Server server;
    /// <summary>
    /// Filled through the login's out parameter; the last test sends commands as this player and
    /// checks its diamonds on the server side.
    /// </summary>
    GameServer.Player me;

    public void Dispose()
    {
        // A test that throws before its login leaves server null, so Dispose skips the stop.
        if (server != null)
        {
            server.Stop();
        }
    }

    /// <summary>The championship running for a day, with the current task (a task of the table) and two stages, the second claimed.</summary>
    static Action<GameServer.Server, GameServer.Player, JObject> Championship(int taskId)
    {
        return (s, p, profile) =>
        {
            // Times are relative to the wall clock so the championship is open: it began 60 s ago
            // and ends in 86400 s, and the current task ends in 7200 s. The visitCount of 2
            // matches the patient count the first test expects.
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            profile["championshipInfo"] = new JObject
            {
                ["status"] = 1, ["beginTime"] = now - 60, ["endTime"] = now + 86400, ["maxTaskCount"] = 3,
                ["currentSocietyTask"] = new JObject { ["uid"] = "t1", ["taskId"] = taskId, ["value"] = 0, ["visitCount"] = 2, ["endTime"] = now + 7200 },
            };
            // Two stages at 100 and 300 points; the first test expects stage index 1 (the entry
            // with type 1) to read as claimed and index 0 not.
            profile["championshipStageRewardList"] = new JArray(new JObject { ["points"] = 100, ["type"] = 0 }, new JObject { ["points"] = 300, ["type"] = 1 });
        };
    }

    [Fact]
    public void TheCurrentTaskFromThePlayersDataCountsOnlyTheProgressItAsksFor()
    {
        server = SocietyJobTests.Login(out me, Championship(1));
        MedicalShipManager ship = MedicalShipManager.GetInstance();
        bool shown = false;
        // Registered before MainUIShow so that the show event it raises is caught.
        EventNotificationCenter.GetInstance().AddListener<bool>("medical_task_show", show => shown = show);
        ship.MainUIShow();
        Assert.True(shown);
        Assert.False(ship.IsClose());
        Assert.Equal(2, ship.GetMedicalPatientNum());
        Assert.True(ship.isGotRewardValue(1));
        Assert.False(ship.isGotRewardValue(0));

        // Task 1 of the table: diagnose patients of kind 31001.
        ship.AddMedicalShipTask(MedicalShipTaskAllType.patient, 31001);
        // Neither this patient of kind 31002 nor the coins below match task 1, so the value stays
        // at the single 31001 diagnosis.
        ship.AddMedicalShipTask(MedicalShipTaskAllType.patient, 31002);
        KnapsackManager.GetInstance().AddItem(new KnapsackItem(KnapsackType.Coin, 300));
        Assert.Equal(1, ship.GetMedicakShipTaskInfoNowOne().mValue);
    }

    [Fact]
    public void CoinsEarnedCountForACoinTaskAndTheTaskListSortsByCooldownAndLevel()
    {
        server = SocietyJobTests.Login(out me, Championship(2));
        MedicalShipManager ship = MedicalShipManager.GetInstance();
        KnapsackManager.GetInstance().AddItem(new KnapsackItem(KnapsackType.Coin, 300));
        // With task 2 current, the expected value of 300 is the coin amount added above; this
        // patient entry with id 0 does not add to it.
        ship.AddMedicalShipTask(MedicalShipTaskAllType.patient, 0);
        Assert.Equal(300, ship.GetMedicakShipTaskInfoNowOne().mValue);

        // Cooldowns are measured against the game's clock: now - 1 has passed, and now + 600 still
        // has ten minutes to run.
        long now = GameManager.GetInstance().GetCurrentTime();
        var list = new JObject
        {
            ["taskInfo"] = new JArray(
                new JObject { ["uid"] = "ready", ["taskId"] = 1, ["cdTime"] = now - 1 },
                new JObject { ["uid"] = "locked", ["taskId"] = 3, ["cdTime"] = now - 1 },
                new JObject { ["uid"] = "cooling", ["taskId"] = 2, ["cdTime"] = now + 600 }),
        };
        // The JObject is turned into text and parsed again because the setter takes a JsonValue.
        ship.SetMedicakShipTaskInfo(JsonValue.Parse(list.ToString()));
        // Both entries whose cooldown has passed are split by task: id 1 is gettable and id 3
        // lands in the locked list, while the entry whose cdTime is still ahead is listed as
        // cooling.
        Assert.Equal("ready", Assert.Single(ship.GetMedicakShipTaskInfoCanGet().Keys));
        Assert.Equal("locked", Assert.Single(ship.GetMedicakShipTaskInfoUnLock().Keys));
        Assert.Equal("cooling", Assert.Single(ship.GetMedicakShipTaskInfoCd().Keys));
    }

    [Fact]
    public void TheMatchRankingFollowsEachRefreshInRankOrder()
    {
        server = SocietyJobTests.Login(out me);
        GameServer.Player lordA = SocietyJobTests.AddPlayer(server, "p2");
        GameServer.Player lordB = SocietyJobTests.AddPlayer(server, "p3");
        string a = (string)SocietyJobTests.Command(server, NetProtocol.SOCIETY_FOUND, lordA, new JObject { ["name"] = "Alpha" })["societyId"];
        string b = (string)SocietyJobTests.Command(server, NetProtocol.SOCIETY_FOUND, lordB, new JObject { ["name"] = "Bravo" })["societyId"];
        // Set before complete runs for lordB, the only lord who takes task 3.
        lordB.bag[GameServer.Player.EXP] = 300;
        Action<GameServer.Player, int> complete = (lord, taskId) =>
        {
            // A task of the society's board, named by its table id and creation time.
            JObject board = SocietyJobTests.Command(server, NetProtocol.ON_GET_MEDICAL_TASK, lord, new JObject());
            // The start command names a board task by both its id and its createTime; First throws
            // if the board lacks the id.
            JToken task = board["taskInfo"].First(t => (int)t["taskId"] == taskId);
            SocietyJobTests.Command(server, NetProtocol.ON_START_MEDICAL_TASK, lord, new JObject { ["taskId"] = taskId, ["createTime"] = task["createTime"] });
            SocietyJobTests.Command(server, NetProtocol.ON_COMPELETE_MEDICAL_TASK, lord, new JObject { ["status"] = 2 });
        };
        MedicalShipManager ship = MedicalShipManager.GetInstance();
        // Fetched once and read after every refresh, so the asserts expect each refresh to refill
        // this same dictionary instance.
        Dictionary<string, MedicakShipMatckInfo> match = ship.GetMatchInfoDic();
        int refreshed = 0;

        complete(lordA, 1);
        ship.RefreshMatchInfo(() => refreshed++);
        // The counter rises in the refresh callback, so the wait ends only once the reply has been
        // applied.
        GameHost.Await(() => refreshed == 1);
        Assert.Equal(new[] { a, b }, match.Keys);

        complete(lordB, 3);
        ship.RefreshMatchInfo(() => refreshed++);
        GameHost.Await(() => refreshed == 2);
        // Task 1 brings 100 points and lordB's task 3 brings 200, so Bravo now outranks Alpha; its
        // lastScore of 0 is the score from before the refresh.
        Assert.Equal(new[] { b, a }, match.Keys);
        Assert.Equal(0, match[b].lastScore);
        Assert.Equal(200, match[b].score);
    }

    /// <summary>The player founds a society and takes task 1 of its board; completed, it brings the society 100 points.</summary>
    static void TakeTask(GameServer.Server s, GameServer.Player p, bool complete)
    {
        SocietyJobTests.Command(s, NetProtocol.SOCIETY_FOUND, p, new JObject { ["name"] = "Alpha" });
        JToken task = SocietyJobTests.Command(s, NetProtocol.ON_GET_MEDICAL_TASK, p, new JObject())["taskInfo"].First(t => (int)t["taskId"] == 1);
        SocietyJobTests.Command(s, NetProtocol.ON_START_MEDICAL_TASK, p, new JObject { ["taskId"] = 1, ["createTime"] = task["createTime"] });
        // Passing false only adds a patient, which leaves the task running: the returning-member
        // test expects one patient and one log entry.
        SocietyJobTests.Command(s, complete ? NetProtocol.ON_COMPELETE_MEDICAL_TASK : NetProtocol.ON_ADD_MEDICAL_TASK_PATIENT, p, new JObject { ["status"] = 2 });
    }

    [Fact]
    public void AReturningMembersShipComesBackThroughTheLogin()
    {
        server = SocietyJobTests.Login(out me, (s, p, profile) =>
        {
            // Runs before the login data is built, so FromLogin copies the server's fresh
            // championship fields into the profile.
            TakeTask(s, p, false);
            FriendJobTests.FromLogin(s, p, profile, "championshipInfo", "championshipStageRewardList");
        });
        MedicalShipManager ship = MedicalShipManager.GetInstance();
        bool shown = false;
        EventNotificationCenter.GetInstance().AddListener<bool>("medical_task_show", show => shown = show);
        ship.MainUIShow();
        Assert.True(shown);
        Assert.Equal(3, ship.GetStatus());
        Assert.False(ship.IsClose());
        Assert.Equal(1, ship.GetMedicakShipTaskInfoNowOne().mTaskId);
        Assert.Equal(1, ship.GetMedicalPatientNum());
        Assert.Single(ship.GetTaskLogsInfo());
        // The three stage thresholds; the completed task's 100 points reach the first of them.
        Assert.Equal(new[] { 100, 300, 600 }, ship.GetProcessScore());
    }

    [Fact]
    public void AStageTheSocietyReachedIsClaimedForTheRewardChosen()
    {
        server = SocietyJobTests.Login(out me, (s, p, profile) =>
        {
            TakeTask(s, p, true);
            FriendJobTests.FromLogin(s, p, profile, "championshipInfo", "championshipStageRewardList");
        });
        MedicalShipManager ship = MedicalShipManager.GetInstance();
        // The society's score, as the task panel's list (25200) gives it.
        ship.SetScore((int)SocietyJobTests.Command(server, NetProtocol.ON_GET_MEDICAL_TASK, me, new JObject())["score"]);
        // The reward panel as its prefab holds it: a row of two rewards to choose from for each stage.
        MedicalShipRewardInfo row = SocietyJobTests.Author<MedicalShipRewardInfo>();
        row.rewardOne.AddComponent<BoxCollider>();
        row.rewardTwo.AddComponent<BoxCollider>();
        MedicalShipRewardPanelController panel = SocietyJobTests.Author<MedicalShipRewardPanelController>();
        panel.rewardItem = row.gameObject;
        panel.Refresh(3);

        MedicalShipRewardInfo first = panel.rewardItemGird.GetComponentsInChildren<MedicalShipRewardInfo>()[0];
        UIEventListener.Get(first.rewardTwo).OnClick();
        UIEventListener.Get(panel.getRewardBtn).OnClick();
        // The test waits for the client's diamonds to reach 5 before it checks the server, so both
        // sides are read after the reply.
        GameHost.Await(() => KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond) == 5);
        Assert.True(ship.isGotRewardValue(0));
        Assert.Equal(5, me.Count(GameServer.Player.DIAMOND));
    }
}
