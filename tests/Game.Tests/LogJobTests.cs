/*
 * Tests for the overview and daily-report bookkeeping. Each test loads the configs and then
 * broadcasts a login profile as "fetch_player_info". It then feeds cures, deaths, income or new
 * patient types into the OverviewManager singleton and checks the counts and rates that come back.
 * The last test instead replays commands against an in-process GameServer and logs in again, so
 * the overview, emergency wave and thanks letter are rebuilt from what the server kept. JobScene
 * keeps one static server for every test that calls GiveProfile.
 */
using Newtonsoft.Json.Linq;
using QuavaNix;
using UnityEngine;
using Xunit;

public class LogJobTests
{
    /// <summary>
    /// Used as the patient's object type and as the statistics' patientId, so profile entries and
    /// cured patients land in the same per-type record.
    /// </summary>
    const int PatientType = 31001;

    /// <summary>
    /// Configs must be loaded before the profile is broadcast, because the broadcast's listeners
    /// read them.
    /// </summary>
    static void Login(string profile)
    {
        GameHost.StartAndLoadConfigs();
        JobScene.GiveProfile(profile);
    }

    static QuavaNixPatient Patient()
    {
        var patient = new GameObject("Patient").AddComponent<QuavaNixPatient>();
        // The type is set before InitMyInfo, which runs on the type already assigned.
        patient.objType = (QuavaNixObjType)PatientType;
        patient.InitMyInfo(new IsOtherPatient { level = 1 }, null);
        return patient;
    }

    [Fact]
    public void PlayerDataFillsTheOverviewAndTheDailyReportFollowsCures()
    {
        Login("{\"overviewInfo\":{\"departmentCount\":2,\"workerCount\":3,\"patientVisitCount\":4,\"totalCureCount\":3,\"income\":500},"
            + "\"todayTreatInfo\":{\"income\":100,\"visitCount\":4,\"cureCount\":3},\"staffChangeInfo\":[],"
            + "\"patientStatistics\":[{\"patientId\":" + PatientType + ",\"visitCount\":2,\"cureCount\":1,\"income\":40}]}");
        OverviewManager overview = OverviewManager.GetInstance();
        Assert.Equal(3, overview.GetOverviewInfo().workerCount_);
        // One cure in two visits gives a cure rate of 50.
        Assert.Equal(50, overview.GetPatientCureRate(PatientType));
        DailyReportInfo today = overview.GetDailyReportInfo();
        // Three cures in four visits today gives 0.75.
        Assert.Equal(GlobalFormat.GetRate(0.75f), today.GetCurePercent());

        EventNotificationCenter.GetInstance().Broadcast("cure_income", 60);
        // The broadcast of 60 and this call together must leave income 60 higher, not 120, as the
        // checks after CallCure show.
        Assert.False(overview.CallIncome(60, PatientType));
        overview.CallCure(PatientState.Cure, Patient(), false);
        Assert.Equal(160, today.income_);
        Assert.Equal(560, overview.GetOverviewInfo().income_);
        Assert.Equal(4, today.totalCureCount_);
        // A cure also counts as a visit: 4 cures in 5 visits gives 0.8.
        Assert.Equal(GlobalFormat.GetRate(0.8f), today.GetCurePercent());
        // Two cures in three visits gives 200 / 3, which truncates to 66.
        Assert.Equal(66, overview.GetPatientCureRate(PatientType));
    }

    [Fact]
    public void TheFirstVisitOfAPatientTypeCountsOnce()
    {
        // The empty sections give every count a starting value of zero.
        Login("{\"overviewInfo\":{},\"todayTreatInfo\":{}}");
        OverviewManager overview = OverviewManager.GetInstance();
        overview.CallCure(PatientState.Dead, Patient(), false);
        // The profile has no statistics, so this record is created by the death itself.
        PatientStatistics stats = overview.GetPatientStatisticsInfo().Find(s => s.patientId_ == PatientType);
        Assert.Equal(1, stats.visitCount_);
        Assert.Equal(1, stats.deathCount_);
        Assert.Equal(1, overview.GetOverviewInfo().deadCount_);
    }

    [Fact]
    public void ANewPatientTypeIsShownOnlyTheFirstTimeAndRemembered()
    {
        Login("{\"overviewInfo\":{},\"todayTreatInfo\":{},\"patientStatistics\":[{\"patientId\":" + PatientType + "}]}");
        OverviewManager overview = OverviewManager.GetInstance();
        // Clearing first means only patient types from the profile's statistics count as already
        // seen.
        overview.ClearNewPatientInfo();
        Assert.False(overview.isShowNewPatient(PatientType));
        Assert.True(overview.isShowNewPatient(31002));
        Assert.False(overview.isShowNewPatient(31002));
        JsonValue saved = BJUtility.ReadJsonFromFile(OverviewManager.DataFileName);
        // The first new type shown is stored as the first element of the saved file.
        Assert.Equal(31002, saved.Get(0).GetInt());
    }

    /// <summary>
    /// What the server kept of a player's last session (a patient cured in a room with a letter, a
    /// worker hired, an ambulance wave started) comes back with the next login: the overview, the
    /// daily report, the type's statistics and the staff record, the running wave and the unread letter.
    /// </summary>
    [Fact]
    public void AReturningPlayersOverviewWaveAndLetterComeBackWithTheLogin()
    {
        GameServer.Server server = ChallengeJobTests.Login();
        GameServer.Player player = server.players["p1"];
        player.buildings.Add(new JObject { ["buildId"] = "b1", ["configId"] = 11002, ["info"] = new JObject { ["level"] = 0 } });
        player.workers.Add(new JObject { ["workerId"] = "w1", ["configId"] = 21001, ["name"] = 1, ["exp"] = 0, ["equipInfo"] = new JArray() });
        // The last session's commands, as the client sent them.
        foreach (JObject command in new[]
        {
            new JObject { ["command"] = 22300, ["patientId"] = "a", ["configId"] = PatientType, ["level"] = 1 },
            new JObject { ["command"] = 22319, ["patientId"] = "a", ["buildId"] = "b1", ["value"] = 100 },
            new JObject { ["command"] = 22320, ["patientId"] = "a", ["status"] = 3, ["letterId"] = "L1" },
            new JObject { ["command"] = 22304, ["patientId"] = PatientType },
        })
        {
            // Each handler's reply must carry no "sc" field, so a rejected command fails here and
            // not in a later check.
            Assert.Null(server.handlers[(int)command["command"]](player, command)["sc"]);
        }

        // The next run of the game, logging in to the same server.
        GameHost.StartAndLoadConfigs();
        SceneContent.Prepare(server);
        SocketManager.GetInstance().SetIPAddress("127.0.0.1", server.Port);
        JObject login = server.handlers[20002](null, new JObject { ["loginId"] = "jc", ["areaId"] = 0 });
        EventNotificationCenter.GetInstance().Broadcast("fetch_player_info", JsonValue.Parse(login["gameProfile"].ToString()));
        OverviewManager overview = OverviewManager.GetInstance();
        // Evaluates to 80 under integer arithmetic.
        Assert.Equal(50 * 60 / 100 + 50, overview.GetOverviewInfo().income_);
        Assert.Equal(1, overview.GetOverviewInfo().workerCount_);
        Assert.Equal(1, overview.GetDailyReportInfo().totalCureCount_);
        Assert.Equal(100, overview.GetPatientCureRate(PatientType));
        Assert.Equal("w1", overview.GetStaffChangeInfo()[0].workerId_);
        EmergencyInfo.CurrentInfo wave = PatientManager.GetInstance().emergencyInfo.currentInfo;
        Assert.Equal(PatientType, wave.patientId);
        // The wave started by the last command comes back with three patients left.
        Assert.Equal(3, wave.restCount);
        var letters = new System.Collections.Generic.List<ThanksLetterInfo>();
        EventNotificationCenter.Callback<ThanksLetterInfo> onLetter = letter => letters.Add(letter);
        // The listener is attached only for CallSaveThanks and removed right after, so later
        // broadcasts don't add to this list.
        EventNotificationCenter.GetInstance().AddListener(MsgEvent.LetterOfThans, onLetter);
        MsgCenter.GetInstance().CallSaveThanks();
        EventNotificationCenter.GetInstance().RemoveListener(MsgEvent.LetterOfThans, onLetter);
        Assert.Equal("L1", letters[0].id);
        Assert.Equal(50, letters[0].rewardInfo.GetItems()[0].num);
        ChallengeJobTests.Logout(server);
    }
}

/// <summary>
/// Scene content the jobs of helper "jl" need, and the player's data given as the login gives it.
/// </summary>
public static class JobScene
{
    /// <summary>
    /// Created and started on the first GiveProfile and then reused by every later call. It is not
    /// stopped here.
    /// </summary>
    public static GameServer.Server server;

    /// <summary>
    /// What the scenes hold for commands and rewards (GameHost.Scene), the game pointed at the server
    /// stand-in, then the login's gameProfile broadcast as "fetch_player_info".
    /// </summary>
    public static void GiveProfile(string profile)
    {
        if (server == null)
        {
            server = new GameServer.Server(0);
            server.Start();
        }
        GameHost.Scene(server);
        // The address uses server.Port, read after Start, so the game reaches the port the server
        // actually holds.
        SocketManager.GetInstance().SetIPAddress("127.0.0.1", server.Port);
        EventNotificationCenter.GetInstance().Broadcast("fetch_player_info", JsonValue.Parse(profile));
    }
}
