using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuavaNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 10, tasks and rewards: the main line, daily tasks, activities, the lottery and the donate
/// and exp boxes, filled from the player's data as the login gives it.
/// </summary>
public class TaskJobTests
{
    static void Login(string profile)
    {
        TaskScene.Enter();
        TaskScene.GiveProfile(profile);
    }

    [Fact]
    public void ALevelUpCompletesTheHospitalLevelTaskAndOffersItsReward()
    {
        // Task 2 of the main line: the hospital at level 3. Exp 150 is level 2.
        Login("'mainlineId':2,'mainlineValue':2,'bagInfo':[{'type':100003,'num':150}]");
        bool offered = false;
        EventNotificationCenter.Callback<bool> onOffer = ready => offered = ready;
        EventNotificationCenter.GetInstance().AddListener("main_line_get_reward", onOffer);
        try
        {
            KnapsackManager.GetInstance().ProcessCurrency(JsonValue.Parse("{\"rewardInfo\":[{\"type\":100003,\"num\":200}]}"));

            Assert.Equal(3, PlayerInfo.GetInstance().GetLevel());
            Assert.Equal(3, MainLineManager.GetCurMainlineTarget());
            Assert.True(offered);
            Assert.Equal(3, MainLineManager.GetNextConfig().mId);
        }
        finally
        {
            EventNotificationCenter.GetInstance().RemoveListener("main_line_get_reward", onOffer);
        }
    }

    [Fact]
    public void OnlyTheCurrentTasksEventsCount()
    {
        // Task 1: upgrade rooms twice.
        Login("'mainlineId':1,'mainlineValue':0");
        MainLineManager mainLine = MainLineManager.GetInstance();
        mainLine.AddMainLineValue((int)MainLineKind.PatientCure);
        mainLine.AddMainLineValue((int)MainLineKind.UpBuilding);
        Assert.Equal(1, MainLineManager.GetCurMainlineTarget());
        mainLine.AddMainLineValue((int)MainLineKind.UpBuilding);
        Assert.Equal(2, MainLineManager.GetCurMainlineTarget());
    }

    [Fact]
    public void AnEndedActivityIsGoneAndComesBackWithItsNextPeriod()
    {
        Login("'eventInfo':[{'eventId':1000,'beginTime':0,'endTime':100}]");
        GameManager.GetInstance().SetCurrentTime(50);
        ActivityManager activity = ActivityManager.GetInstance();
        Assert.Equal(1.5f, activity.GetEffect(ActivityEffectType.MoneyIncrease).effectValue);
        GameManager.GetInstance().SetCurrentTime(100);
        Assert.Null(activity.GetEffect(ActivityEffectType.MoneyIncrease));

        // The next period arrives with the player's data on the return from a visit.
        EventNotificationCenter.GetInstance().Broadcast("fetch_player_info",
            JsonValue.Parse("{\"eventInfo\":[{\"eventId\":1000,\"beginTime\":100,\"endTime\":200}]}"));
        try
        {
            Assert.Equal(1.5f, activity.GetEffect(ActivityEffectType.MoneyIncrease).effectValue);
        }
        finally
        {
            // The logout's clearing: no event of this player stays running for the next test.
            activity.ClearData();
        }
    }

    [Fact]
    public void LotterySpinsAreFreeThenCostMoreAndAResetNeedsASpin()
    {
        Login("'lotteryCount':0,'remainLotteryResetCount':0,'lotteryInfo':[{'id':'1','type':101,'num':100}]");
        GlobalConfig config = GlobalConfig.GetInstance();
        Assert.False(LotteryManager.CanReset());
        for (int i = 0; i < config.lotteryFreeCount; i++)
        {
            Assert.Equal(0, LotteryManager.GetDiamondCost);
            LotteryManager.AddLotteryCount();
        }
        Assert.Equal(config.lotteryBaseCostMoney, LotteryManager.GetDiamondCost);
        LotteryManager.AddLotteryCount();
        Assert.Equal(config.lotteryBaseCostMoney + config.lotteryEveryCostMoney, LotteryManager.GetDiamondCost);

        // A won prize's slot takes the replacement reward; a reset uses up the spins counted.
        LotteryManager.CallStart("1");
        Assert.Equal(LotteryManager.GetLotteryItem().num, LotteryManager.GetLotteryItems()["1"].num);
        Assert.True(LotteryManager.CanReset());
        LotteryManager.ResetLotteryCount();
        Assert.False(LotteryManager.CanReset());
    }

    [Fact]
    public void TheDonateBoxFillsByTimeAndEmptiesIntoTheBag()
    {
        // Level 1 box: 5 coins a minute up to 300; 10 coins were in it 125 s ago. Level 2 (exp 150)
        // is past the box's open level (1).
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        GameServer.Player player = TaskScene.Enter();
        JObject box = new JObject { ["level"] = 1, ["produceCoin"] = 10, ["lastProduceCoinTime"] = now - 125, ["nextStealTime"] = 0 };
        GameServer.TaskHandlers.State(player)["donateCoinBoxInfo"] = box;
        TaskScene.GiveProfile("'bagInfo':[{'type':100003,'num':150}],'donateCoinBoxInfo':" + box.ToString(Formatting.None)
            + ",'donateExpBoxInfo':{'level':1,'produceExp':0,'lastProduceExpTime':" + now + "}");
        GameManager.GetInstance().SetCurrentTime(now);
        ExpBoxTimerManager bars = BuildBars();

        EngineLoop.RunFrames(40);
        Assert.Equal(20, DonateExpManager.GetInstance().GetCurDonateExps());
        Assert.Equal(20f / 300, bars.donateImage.fillAmount, 3);

        bars.donateProgressBar.onClick();
        GameHost.RunUntil(() => KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin) > 0);
        Assert.Equal(20, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        Assert.Equal(0, DonateExpManager.GetInstance().GetCurDonateExps());
    }

    [Fact]
    public void ADailyTaskCountsOnceReachedAndClaimed()
    {
        // Level 2 opens the daily tasks; the money task needs 100 of cure income.
        Login("'bagInfo':[{'type':100003,'num':150}],'dailyTaskInfo':{'hasRecv':0,'rewardInfo':[{'type':102,'num':5}],"
            + "'taskInfo':[{'id':1,'curValue':90,'targetValue':100,'hasRecv':0},{'id':2,'curValue':5,'targetValue':5,'hasRecv':1},"
            + "{'id':3,'curValue':1,'targetValue':5,'hasRecv':0}]}");
        DailyTaskInfo daily = DailyManager.GetDailyTaskInfo();
        int completions = 0;
        EventNotificationCenter.Callback onComplete = () => completions++;
        EventNotificationCenter.GetInstance().AddListener("overview_complete", onComplete);
        try
        {
            EventNotificationCenter.GetInstance().Broadcast("cure_income", 30);
            EventNotificationCenter.GetInstance().Broadcast("cure_income", 30);
            Assert.Equal(1, completions);
            Assert.Equal(1, daily.mCurValue);

            daily.mTaskInfos[DailyType.money].CallRecv();
            EventNotificationCenter.GetInstance().Broadcast("overview_complete");
            Assert.Equal(2, daily.mCurValue);
            Assert.False(daily.mCompelete);
        }
        finally
        {
            EventNotificationCenter.GetInstance().RemoveListener("overview_complete", onComplete);
        }
    }

    [Fact]
    public void ADaySignsInOnlyAsTheNextDayAndOnlyOnceADay()
    {
        GameServer.Player player = TaskScene.Enter();
        GameServer.TaskHandlers.State(player)["signInCount"] = 3;
        TaskScene.GiveProfile("'isSigned':0,'signInCount':3");
        List<DailySignConfig> month = DailySignManager.GetInstance().GetDailySignConfigByMonth(DateTime.UtcNow.Month);
        DailySignItem day4 = SceneContent.Build<DailySignItem>(typeof(SphereCollider));
        day4.Init(month[3]);
        DailySignItem day5 = SceneContent.Build<DailySignItem>(typeof(SphereCollider));
        day5.Init(month[4]);

        SceneContent.Click(day5.gameObject);
        SceneContent.Click(day4.gameObject);
        SceneContent.RunUntil(() => DailySignManager.GetInstance().isSigned);
        Assert.Equal(4, DailySignManager.GetInstance().signInCount);
        Assert.Equal(month[3].rewardInfo.GetItems()[0].num, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));

        // Day 5 waits for tomorrow.
        day5.Init(month[4]);
        Assert.False(day5.selected.activeSelf);
    }

    /// <summary>The main scene's box bars (ExpBoxTimerManager with its two bars and fill images).</summary>
    static ExpBoxTimerManager BuildBars()
    {
        GameObject go = new GameObject("ExpBoxTimer");
        go.SetActive(false);
        ExpBoxTimerManager bars = go.AddComponent<ExpBoxTimerManager>();
        bars.donateProgressBar = new GameObject("DonateBar").AddComponent<QuavaNixCustomClick>();
        bars.donateImage = new GameObject("DonateFill").AddComponent<Image>();
        bars.expBoxProgressBar = new GameObject("ExpBar").AddComponent<QuavaNixCustomClick>();
        bars.expExpImage = new GameObject("ExpFill").AddComponent<Image>();
        go.SetActive(true);
        return bars;
    }
}

/// <summary>
/// What the task and message tests share: the configs loaded, the loading mask and reward tip prefabs
/// that blocking commands and rewards show, the scene's signing settings, tip manager and item groups, the game pointed at
/// the server stand-in holding the player "p1", and the login's gameProfile.
/// </summary>
public static class TaskScene
{
    static GameServer.Server server;

    public static GameServer.Player Enter()
    {
        // A fresh server for each run of the game; the last run's is gone before this one starts.
        if (server != null)
        {
            server.Stop();
        }
        // Tests share one process: the last run's player is logged out as the game does it
        // (GameModuleManager.Clear), then this run's configs load as the login's config sync does.
        GameHost.StartToLogin();
        GameModuleManager modules = GameModuleManager.GetInstance();
        modules.Clear(true);
        // The same player as the last run, known before this run's first request goes out.
        PlayerInfo.GetInstance().RefreshData(JsonValue.Parse("{\"gpId\":\"p1\",\"name\":\"Dr\",\"nextResetTime\":" + Tomorrow() + "}"));
        var mask = (GameObject)Resources.Load("Prefab/LoadingMaskLayer");
        if (mask.GetComponent<LoadingMaskLayerController>() == null)
        {
            mask.AddComponent<UIPanel>();
            mask.AddComponent<LoadingMaskLayerController>();
        }
        if (SeekletManager.GetInstance() == null)
        {
            var seeklets = new GameObject("SeekletManager");
            seeklets.SetActive(false);
            seeklets.AddComponent<SeekletManager>().ysArray = new[] { new SeekletManager.SeekletPair { keyName = "cryptSign", value = "test" } };
            seeklets.SetActive(true);
        }
        var tips = (GameObject)Resources.Load("GuiPrefab/Tip/TipPanel");
        if (tips.GetComponent<WeakTip>() == null)
        {
            // The reward tip panel a server reward shows.
            tips.AddComponent<UIPanel>();
            WeakTip tip = tips.AddComponent<WeakTip>();
            tip.mOffsetTop = Part(tips, "Top");
            tip.mOffsetTop.AddComponent<UIGrid>();
            tip.mOffsetBottom = Part(tips, "Bottom");
            tip.mOffsetCenter = Part(tips, "Center");
            tip.mRewardParent = Part(tips, "Reward");
        }
        if (TipManager.GetInstance() == null)
        {
            new GameObject("TipManager").AddComponent<TipManager>();
        }
        if (GameObject.Find("KnapsackTools") == null)
        {
            // The main scene's item-group ranges (inspector data): equipment ids 5xxxx as in GameConfigEquip.
            var tools = new GameObject("KnapsackTools");
            tools.SetActive(false);
            tools.AddComponent<KnapsackTools>().Group = new List<KnapsackGroup>
            {
                new KnapsackGroup { type = KnapGroup.Equip, id = 50000, maxId = 59999 },
            };
            tools.SetActive(true);
        }
        GameHost.LoadConfigs();
        server = new GameServer.Server(0);
        server.Start();
        var player = new GameServer.Player { gpId = "p1", name = "Dr" };
        server.players[player.gpId] = player;
        PlatformMetaData.Instance.topSLBPort = server.Port;
        SocketManager.GetInstance().SetIPAddress("127.0.0.1", server.Port);
        return player;
    }

    /// <summary>The next day's reset time, as the server gives it.</summary>
    static long Tomorrow()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 24 * 3600;
    }


    static GameObject Part(GameObject parent, string name)
    {
        var part = new GameObject(name);
        part.transform.SetParent(parent.transform);
        return part;
    }

    /// <summary>The player's data as "fetch_player_info" carries the gameProfile (quotes written as ').</summary>
    public static void GiveProfile(string profile)
    {
        JsonValue json = JsonValue.Parse(("{'gpId':'p1','name':'Dr','nextResetTime':" + Tomorrow() + "," + profile + "}").Replace('\'', '"'));
        // In one run of the game the player's info is the first to hear of the profile (its listener
        // is the first scene's); tests share one process, where earlier runs' managers listen first
        // and may send requests at once, so the player is named before them.
        PlayerInfo.GetInstance().RefreshData(json);
        EventNotificationCenter.GetInstance().Broadcast("fetch_player_info", json);
    }
}
