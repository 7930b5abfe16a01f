using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 15, the medical ship: MedicalShipManager (the championship from the player's data, the current
/// task and its progress from the game's events, the task list, the match ranking).
/// </summary>
public class MedicalShipJobTests : IDisposable
{
    GameServer.Server server;
    GameServer.Player me;

    public void Dispose()
    {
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
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            profile["championshipInfo"] = new JObject
            {
                ["status"] = 1, ["beginTime"] = now - 60, ["endTime"] = now + 86400, ["maxTaskCount"] = 3,
                ["currentSocietyTask"] = new JObject { ["uid"] = "t1", ["taskId"] = taskId, ["value"] = 0, ["visitCount"] = 2, ["endTime"] = now + 7200 },
            };
            profile["championshipStageRewardList"] = new JArray(new JObject { ["points"] = 100, ["type"] = 0 }, new JObject { ["points"] = 300, ["type"] = 1 });
        };
    }

    [Fact]
    public void TheCurrentTaskFromThePlayersDataCountsOnlyTheProgressItAsksFor()
    {
        server = SocietyJobTests.Login(out me, Championship(1));
        MedicalShipManager ship = MedicalShipManager.GetInstance();
        bool shown = false;
        EventNotificationCenter.GetInstance().AddListener<bool>("medical_task_show", show => shown = show);
        ship.MainUIShow();
        Assert.True(shown);
        Assert.False(ship.IsClose());
        Assert.Equal(2, ship.GetMedicalPatientNum());
        Assert.True(ship.isGotRewardValue(1));
        Assert.False(ship.isGotRewardValue(0));

        // Task 1 of the table: diagnose patients of kind 31001.
        ship.AddMedicalShipTask(MedicalShipTaskAllType.patient, 31001);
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
        ship.AddMedicalShipTask(MedicalShipTaskAllType.patient, 0);
        Assert.Equal(300, ship.GetMedicakShipTaskInfoNowOne().mValue);

        long now = GameManager.GetInstance().GetCurrentTime();
        var list = new JObject
        {
            ["taskInfo"] = new JArray(
                new JObject { ["uid"] = "ready", ["taskId"] = 1, ["cdTime"] = now - 1 },
                new JObject { ["uid"] = "locked", ["taskId"] = 3, ["cdTime"] = now - 1 },
                new JObject { ["uid"] = "cooling", ["taskId"] = 2, ["cdTime"] = now + 600 }),
        };
        ship.SetMedicakShipTaskInfo(JsonValue.Parse(list.ToString()));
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
        Action<GameServer.Player, int> complete = (lord, taskId) =>
        {
            SocietyJobTests.Command(server, NetProtocol.ON_START_MEDICAL_TASK, lord, new JObject { ["taskId"] = taskId });
            SocietyJobTests.Command(server, NetProtocol.ON_COMPELETE_MEDICAL_TASK, lord, new JObject { ["status"] = 2 });
        };
        MedicalShipManager ship = MedicalShipManager.GetInstance();
        Dictionary<string, MedicakShipMatckInfo> match = ship.GetMatchInfoDic();
        int refreshed = 0;

        complete(lordA, 1);
        ship.RefreshMatchInfo(() => refreshed++);
        GameHost.Await(() => refreshed == 1);
        Assert.Equal(new[] { a, b }, match.Keys);

        complete(lordB, 3);
        ship.RefreshMatchInfo(() => refreshed++);
        GameHost.Await(() => refreshed == 2);
        Assert.Equal(new[] { b, a }, match.Keys);
        Assert.Equal(0, match[b].lastScore);
        Assert.Equal(200, match[b].score);

        SocietyJobTests.Command(server, NetProtocol.SOCIETY_OUT, lordB, new JObject());
        ship.RefreshMatchInfo(() => refreshed++);
        GameHost.Await(() => refreshed == 3);
        Assert.Equal(new[] { a }, match.Keys);
    }
}
