using System;
using System.Collections.Generic;
using System.Linq;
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
        // The server reads the game's clock, so the box fills by game time on both sides.
        GameServer.Server.Clock = () => GameManager.GetInstance().GetCurrentTime();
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

    /// <summary>
    /// The daily panel, once closed, no longer follows the hospital's cures: a cure after the panel
    /// was opened and closed raises nothing from the closed panel and counts for the cure task.
    /// </summary>
    [Fact]
    public void ACureAfterTheDailyPanelIsClosedStillCountsForTheCureTask()
    {
        // Level 2 opens the daily tasks; the money and visitor tasks are claimed, no cure is counted yet.
        Login("'bagInfo':[{'type':100003,'num':150}],'dailyTaskInfo':{'hasRecv':0,'rewardInfo':[{'type':102,'num':5}],"
            + "'taskInfo':[{'id':1,'curValue':100,'targetValue':100,'hasRecv':1},{'id':2,'curValue':5,'targetValue':5,'hasRecv':1},"
            + "{'id':3,'curValue':0,'targetValue':5,'hasRecv':0}]}");
        new GameObject("BuildingFuncTip").AddComponent<BuildingFuncTipController>();
        // The panel's prefab holds a row for each task and one for the day's total.
        DailyPanelController prefab = GameHost.AuthorPanel<DailyPanelController>("GuiPrefab/Daily/DailyPanel");
        if (prefab.mDailyItems == null)
        {
            prefab.mDailyItems = new List<DailyItemController>();
            foreach (DailyType type in Enum.GetValues(typeof(DailyType)))
            {
                DailyItemController row = GameHost.Fill(GameHost.Child(prefab.gameObject, type.ToString()).AddComponent<DailyItemController>());
                row.mType = type;
                row.gameObject.AddComponent<BoxCollider>();
                prefab.mDailyItems.Add(row);
            }
        }
        DailyPanelController panel = DailyPanelController.Create();
        panel.GetComponent<UIComponent>().End();
        GameHost.RunUntil(() => panel == null);

        EventNotificationCenter.GetInstance().Broadcast<QuavaNixPatient>("overview_cure_success", null);
        Assert.Equal(1, DailyManager.GetDailyTaskInfo().mTaskInfos[DailyType.cure].mCurValue);
    }

    [Fact]
    public void ADaySignsInOnlyAsTheNextDayAndOnlyOnceADay()
    {
        GameServer.Player player = TaskScene.Enter();
        GameServer.TaskHandlers.State(player)["signInCount"] = 3;
        TaskScene.GiveProfile("'isSigned':0,'signInCount':3");
        // The server's calendar month, on a clock that stands still for the test.
        long now = GameServer.Server.Now();
        GameServer.Server.Clock = () => now;
        List<DailySignConfig> month = DailySignManager.GetInstance().GetDailySignConfigByMonth(DateTimeOffset.FromUnixTimeSeconds(now).Month);
        DailySignItem day4 = SceneContent.Build<DailySignItem>(typeof(SphereCollider));
        day4.Init(month[3]);
        DailySignItem day5 = SceneContent.Build<DailySignItem>(typeof(SphereCollider));
        day5.Init(month[4]);

        SceneContent.Click(day5.gameObject);
        SceneContent.Click(day4.gameObject);
        GameHost.RunUntil(() => DailySignManager.GetInstance().isSigned);
        Assert.Equal(4, DailySignManager.GetInstance().signInCount);
        Assert.Equal(month[3].rewardInfo.GetItems()[0].num, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));

        // Day 5 waits for tomorrow.
        day5.Init(month[4]);
        Assert.False(day5.selected.activeSelf);
    }

    [Fact]
    public void AReachedMainTaskIsClaimedForItsRewardAndADailySkipMovesOnWithout()
    {
        // Task 1 (upgrade rooms twice, 500 coins) is done; one skip a day.
        Login("'mainlineId':1,'mainlineValue':2,'skipTimes':0");
        SceneContent.AuthorDialogPrefab();
        GameHost.AuthorPanel<MainLinePanelController>("GuiPrefab/MainLine/Panel_MainLine");
        MainLinePanelController panel = MainLinePanelController.Create();

        SceneContent.Click(panel.mConfimBtn);
        GameHost.RunUntil(() => MainLineManager.GetCurMainline() == 2);
        Assert.Equal(500, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        Assert.True(panel.mConfimGrayBtn.activeSelf);

        // Task 2 (5 diamonds) is skipped after a confirmation, with no reward; the day's skip is used up.
        SceneContent.Click(panel.mSkipAbleBtn);
        SceneContent.Click(UIManager.GetInstance().GetUIAnchor().GetComponentInChildren<ConfirmDlg>().mConfirmBtn);
        GameHost.RunUntil(() => MainLineManager.GetCurMainline() == 3);
        Assert.Equal(0, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));
        Assert.False(panel.mSkipAbleBtn.activeSelf);
        Assert.Equal(0, MainLineManager.GetSkipTimes());
    }

    [Fact]
    public void AnInvalidRedeemCodeIsToldAndStaysToBeCorrected()
    {
        Login("'bagInfo':[]");
        GameHost.AuthorTipLine();
        GameHost.AuthorPanel<RedeemCodePanelCtrl>("GuiPrefab/Panel_RedeemCode");
        RedeemCodePanelCtrl panel = RedeemCodePanelCtrl.Create();
        panel.input.value = " NOPE1 ";

        SceneContent.Click(panel.confirmBtn);
        string invalid = LanguageManager.GetInstance().GetText("dialog_cd_key_invalid");
        GameHost.RunUntil(() => WeakTip.instance != null && WeakTip.instance.mOffsetBottom.GetComponentInChildren<TipChildController>() != null);
        Assert.Equal(invalid, WeakTip.instance.mOffsetBottom.GetComponentInChildren<TipChildController>().mContent.text);
        Assert.Equal(" NOPE1 ", panel.input.value);
    }

    [Fact]
    public void OnlyAnOpenUpdateGiftIsOfferedAndClaimingTheLastClosesThePanel()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        GameServer.Player player = TaskScene.Enter();
        GameServer.TaskHandlers.State(player)["gifts"] = new JArray(Gift("v1", now - 200, now - 100, 50), Gift("v2", now - 100, now + 3600, 5));
        TaskScene.GiveProfile("'bagInfo':[]");
        GameManager.GetInstance().SetCurrentTime(now);
        GameHost.RunUntil(() => ShopManager.GetInstance().IsHaveGift());
        GameHost.AuthorPanel<UpdateGiftController>("GuiPrefab/Panel_UpdateGift");

        UpdateGiftController panel = UpdateGiftController.Create();
        Assert.Equal("v2", panel.tips.text);
        EventDelegate.Execute(panel.GetBtn.onClick);
        GameHost.RunUntil(() => KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond) > 0);
        Assert.Equal(5, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));
        Assert.False(ShopManager.GetInstance().IsHaveGift());
        EngineLoop.RunFrames(2);
        Assert.Null(UpdateGiftController.instance);
    }

    static JObject Gift(string id, long begin, long end, int diamonds)
    {
        return new JObject { ["id"] = id, ["title"] = id, ["desc"] = "", ["begin"] = begin, ["end"] = end,
            ["rewardInfo"] = new JArray(new JObject { ["type"] = 102, ["num"] = diamonds }) };
    }

    [Fact]
    public void TheExpBoxGivesItsExpToAWorkerWithinItsLevel()
    {
        // A level-3 worker (300 exp to level 3) with 350; the box holds 30. The server counts the
        // worker's exp in all, the client within its level.
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        GameServer.Player player = TaskScene.Enter();
        JObject worker = new JObject { ["workerId"] = "xb1", ["configId"] = 21001, ["name"] = 1, ["exp"] = 350, ["equipInfo"] = new JArray() };
        player.workers.Add(worker);
        JObject box = new JObject { ["level"] = 1, ["produceExp"] = 30, ["lastProduceExpTime"] = now };
        GameServer.TaskHandlers.State(player)["donateExpBoxInfo"] = box;
        TaskScene.GiveProfile("'donateExpBoxInfo':" + box.ToString(Formatting.None));
        GameManager.GetInstance().SetCurrentTime(now);
        GameServer.Server.Clock = () => GameManager.GetInstance().GetCurrentTime();
        ClerkInfo info = new ClerkInfo(JsonValue.Parse(worker.ToString()));
        // The map's build (ClerkManager.InitNetInfo) groups the clerk types before it adds the clerks.
        typeof(ClerkManager).GetMethod("InitTypeGroupClerk", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .Invoke(ClerkManager.GetInstance(), null);
        ClerkManager.GetInstance().CreateAClerk(info);
        GameObject template = new GameObject("ExpBoxItem");
        GameHost.Fill(template.AddComponent<ExpBoxItemController>(), 0, true);
        template.GetComponent<ExpBoxItemController>().addBt.AddComponent<BoxCollider>();

        ExpBoxItemController row = ExpBoxItemController.Create(template, new GameObject("Grid"), info);
        SceneContent.Click(row.addBt);
        GameHost.RunUntil(() => DonateExpManager.GetInstance().GetCurExpBoxExps() == 0);
        Assert.Equal(380, (int)worker["exp"]);
        Assert.Equal(3, ClerkManager.GetInstance().GetClerkInfo("xb1").level);
        Assert.Equal(80, ClerkManager.GetInstance().GetClerkInfo("xb1").exp);
        Assert.StartsWith("80/", row.expLab.text);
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

    [Fact]
    public void ANewPlayerStartsFromTheTablesAndAReturningOneGetsItsTasksBackAtLogin()
    {
        GameServer.Server server = ChallengeJobTests.Login();
        DonateExpManager boxes = DonateExpManager.GetInstance();
        Assert.Equal(1, MainLineManager.GetCurConfig().mId);
        Assert.NotNull(boxes.GetDonateBoxConfig(boxes.GetCurDonateLevel()));
        Assert.NotNull(boxes.GetExpBoxConfig(boxes.GetCurExpBoxLevel()));
        Assert.Equal(3, DailyManager.GetDailyTaskInfo().mTaskInfos.Count);
        Assert.Equal(8, LotteryManager.GetLotteryItems().Count);
        ChallengeJobTests.Logout(server);

        // What a first session left: main task 2, the day's skip and sign-in (day 4), the cure task
        // claimed, a lottery slot won in two spins, an event running.
        server = ChallengeJobTests.Login(player =>
        {
            JObject tasks = GameServer.TaskHandlers.State(player);
            tasks["mainlineId"] = 2;
            tasks["skipTimes"] = 1;
            tasks["isSigned"] = 1;
            tasks["signInCount"] = 4;
            tasks["dailyTaskInfo"]["taskInfo"][2]["curValue"] = 5;
            tasks["dailyTaskInfo"]["taskInfo"][2]["hasRecv"] = 1;
            tasks["eventInfo"] = new JArray(new JObject { ["eventId"] = 1000, ["beginTime"] = 0, ["endTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600 });
            JObject lottery = GameServer.LotteryHandlers.State(player);
            lottery["lotteryInfo"][0]["num"] = 4000;
            lottery["lotteryCount"] = 2;
            lottery["remainLotteryResetCount"] = 2;
        });
        try
        {
            Assert.Equal(2, MainLineManager.GetCurConfig().mId);
            Assert.Equal(GlobalConfig.GetInstance().maxSkipTaskCountPerDay - 1, MainLineManager.GetSkipTimes());
            Assert.True(DailySignManager.GetInstance().isSigned);
            Assert.Equal(4, DailySignManager.GetInstance().signInCount);
            Assert.True(DailyManager.GetDailyTaskInfo().mTaskInfos[DailyType.cure].mHasRecv);
            Assert.Equal(1, DailyManager.GetDailyTaskInfo().mCurValue);
            Assert.NotNull(ActivityManager.GetInstance().GetEffect(ActivityEffectType.MoneyIncrease));
            Assert.Equal(4000, LotteryManager.GetLotteryItems()["1"].num);
            Assert.Equal(2, LotteryManager.GetLotteryCount());
            Assert.True(LotteryManager.CanReset());
        }
        finally
        {
            ChallengeJobTests.Logout(server);
        }
    }

    [Fact]
    public void ADailyTaskIsPaidOnlyOnceTheServerHasCountedItDone()
    {
        // Level 2 (exp 150) opens the daily tasks; 4 of the 5 cures are counted; patient x1 comes to the map before its cure.
        GameServer.Server server = ChallengeJobTests.Login(player =>
        {
            player.bag[GameServer.Player.EXP] = 150;
            GameServer.TaskHandlers.State(player)["dailyTaskInfo"]["taskInfo"][2]["curValue"] = 4;
        });
        try
        {
            SceneContent.AuthorDialogPrefab();
            DailyItemController row = SceneContent.Build<DailyItemController>(typeof(BoxCollider));
            row.mType = DailyType.cure;
            row.Init(DailyManager.GetDailyTaskInfo());
            EventNotificationCenter.GetInstance().Broadcast<QuavaNixPatient>("overview_cure_success", null);

            // The client counts a cure the server has not heard of: refused, nothing paid.
            SceneContent.Click(row.gameObject);
            GameHost.RunUntil(() => UIManager.GetInstance().GetUIAnchor().GetComponentInChildren<ConfirmDlg>() != null);
            Assert.Equal(1000, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));

            // The cure's end reaches the server (as PatientInfo reports it): the task is done and paid.
            GameServer.Player me = server.players["p1"];
            server.handlers[22300](me, new JObject { ["patientId"] = "x1", ["configId"] = 31001 });
            server.handlers[22320](me, new JObject { ["patientId"] = "x1", ["status"] = 3 });
            SceneContent.Click(row.gameObject);
            GameHost.RunUntil(() => KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin) == 1200);
            Assert.True(DailyManager.GetDailyTaskInfo().mTaskInfos[DailyType.cure].mHasRecv);
            Assert.Equal(170, me.Count(GameServer.Player.EXP));
            Assert.Equal(1, (int)GameServer.TaskHandlers.State(me)["dailyTaskInfo"]["taskInfo"][2]["hasRecv"]);
        }
        finally
        {
            ChallengeJobTests.Logout(server);
        }
    }

    [Fact]
    public void TheWheelPaysADrawnPrizeThenChargesDiamondsAndAResetRestoresIt()
    {
        // Level 3 (exp 350) opens the wheel. One free spin a day (the default), then 7 diamonds and 1 more
        // each spin; the server holds 7.
        GameServer.Server server = ChallengeJobTests.Login(player =>
        {
            player.bag[GameServer.Player.EXP] = 350;
            player.Add(GameServer.Player.DIAMOND, 7);
        });
        GameServer.Player me = server.players["p1"];
        try
        {
            SceneContent.AuthorDialogPrefab();
            LotteryPanelController panel = AuthorLottery();
            foreach (int spin in new[] { 1, 2 })
            {
                SceneContent.Click(panel.mStartBtn);
                // The won slot holds the replacement prize (4000 coins) on both sides once the wheel stops
                // (a slot already won may be drawn again: the count is the server's).
                GameHost.RunUntil(() => LotteryManager.GetLotteryCount() == spin
                    && LotteryManager.GetLotteryItems().Values.Count(item => item.num == 4000 && item.type == KnapsackType.Coin)
                        == ((JArray)GameServer.LotteryHandlers.State(me)["lotteryInfo"]).Count(slot => (int)slot["num"] == 4000), 6000);
                // The prize, taken from the reward item once it has flown in, leaves both bags the same.
                GameHost.RunUntil(() =>
                {
                    SceneContent.Click(panel.mRewardItem.gameObject);
                    return new[] { KnapsackType.Coin, KnapsackType.Diamond, KnapsackType.Exp }.All(type => me.Count((int)type) == KnapsackManager.GetInstance().GetItemNum(type))
                        && EquipManager.GetEquipInfos().Count == GameServer.EquipHandlers.Bag(me).Count;
                });
            }

            // The third spin (8 diamonds) with diamonds only the client counts: refused, the wheel as it was.
            me.Add(GameServer.Player.DIAMOND, -me.Count(GameServer.Player.DIAMOND));
            KnapsackManager.GetInstance().AddItem(new KnapsackItem(KnapsackType.Diamond, 8));
            SceneContent.Click(panel.mStartBtn);
            GameHost.RunUntil(() => UIManager.GetInstance().GetUIAnchor().GetComponentInChildren<ConfirmDlg>() != null);
            Assert.Equal(2, (int)GameServer.LotteryHandlers.State(me)["lotteryCount"]);

            SceneContent.Click(panel.mResetBtn);
            GameHost.RunUntil(() => !LotteryManager.CanReset());
            Assert.Equal(0, LotteryManager.GetLotteryItems().Values.Count(item => item.num == 4000));
            Assert.Equal(8, panel.mListParent.transform.childCount);
        }
        finally
        {
            ChallengeJobTests.Logout(server);
        }
    }

    [Fact]
    public void TheDonateBoxsLogGivesEachEmptyingOnce()
    {
        // Level 2 (exp 150) opens the box, which holds 20 coins.
        GameServer.Server server = ChallengeJobTests.Login(player =>
        {
            player.bag[GameServer.Player.EXP] = 150;
            GameServer.TaskHandlers.State(player)["donateCoinBoxInfo"]["produceCoin"] = 20;
        });
        try
        {
            ExpBoxTimerManager bars = BuildBars();
            bars.donateProgressBar.onClick();
            GameHost.RunUntil(() => KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin) > 1000);
            int emptied = KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin) - 1000;

            MsgRecordDonate log = MsgRecordDonate.GetInstance();
            log.ResetUser();
            foreach (int fetch in new[] { 1, 2 })
            {
                bool fetched = false;
                log.isRequestNewLog(() => fetched = true);
                GameHost.RunUntil(() => fetched);
                Assert.Single(log.mDonateRecord);
            }
            Assert.Equal("Doctor", log.mDonateRecord[0].stealInfo.name);
            Assert.Equal(emptied, log.mDonateRecord[0].stealInfo.rewardInfo.GetItems()[0].num);
        }
        finally
        {
            ChallengeJobTests.Logout(server);
        }
    }

    [Fact]
    public void ANewDayGivesBackTheDaysTasksAndSpins()
    {
        GameServer.Server server = ChallengeJobTests.Login(player =>
        {
            GameServer.TaskHandlers.State(player)["dailyTaskInfo"]["taskInfo"][2]["hasRecv"] = 1;
            GameServer.LotteryHandlers.State(player)["lotteryCount"] = 2;
        });
        try
        {
            Assert.Equal(2, LotteryManager.GetLotteryCount());
            // Past midnight on both clocks: the game asks for the new day's data (20015).
            long tomorrow = GameManager.GetInstance().nextResetTime + 10;
            GameServer.Server.Clock = () => tomorrow;
            GameManager.GetInstance().SetCurrentTime(tomorrow);
            GameHost.RunUntil(() => LotteryManager.GetLotteryCount() == 0);
            Assert.False(DailyManager.GetDailyTaskInfo().mTaskInfos[DailyType.cure].mHasRecv);
            Assert.True(GameManager.GetInstance().nextResetTime > tomorrow);
        }
        finally
        {
            ChallengeJobTests.Logout(server);
        }
    }

    /// <summary>The lottery panel's prefab with its parts (slot template, twinkles, lights, reward fly-in).</summary>
    static LotteryPanelController AuthorLottery()
    {
        if (BuildingFuncTipController.instance == null)
        {
            new GameObject("BuildingFuncTip").AddComponent<BuildingFuncTipController>();
        }
        LotteryPanelController panel = GameHost.AuthorPanel<LotteryPanelController>("GuiPrefab/Lottery/Panel_Lottery");
        if (panel.mStartLab[0] == null)
        {
            Func<string, GameObject> part = name => GameHost.Child(panel.gameObject, name);
            panel.mStartLab = new[] { part("s0").AddComponent<UILabel>(), part("s1").AddComponent<UILabel>() };
            panel.mResetLab = new[] { part("r0").AddComponent<UILabel>(), part("r1").AddComponent<UILabel>() };
            panel.mStartCost = new[] { part("c0").AddComponent<KnapsackItemController>(), part("c1").AddComponent<KnapsackItemController>() };
            panel.mScrollingLabs = new[] { part("l0").AddComponent<UILabel>(), part("l1").AddComponent<UILabel>(), part("l2").AddComponent<UILabel>() };
            panel.mTwinkle = new[] { part("t0"), part("t1") };
            for (int i = 0; i < 3; i++) GameHost.Child(panel.mTwinkle[0], "light" + i).AddComponent<UISprite>();
            panel.mLigiht = new[] { part("g0"), part("g1"), part("g2") };
            panel.mKnapChild.AddComponent<KnapsackItemController>();
            panel.mKnapChild.AddComponent<UIToggle>();
            panel.mKnapChild.AddComponent<UIToggledObjects>().activate.Add(GameHost.Child(panel.mKnapChild, "on"));
            panel.mListParent.AddComponent<UIGrid>();
            panel.mRewardItem.gameObject.AddComponent<TweenPosition>();
            panel.energyFillSprite.AddComponent<TweenFillAmount>();
            panel.resetButton.AddComponent<BoxCollider>();
        }
        return LotteryPanelController.Create();
    }
    /// <summary>
    /// The upgrade tab raises the donate box a level for its cost on both sides; an upgrade the
    /// server finds unaffordable leaves the exp box where it was.
    /// </summary>
    [Fact]
    public void ABoxIsUpgradedForItsCostAndAnUnaffordableUpgradeIsRefused()
    {
        // Level 8 (exp 2800) opens both boxes' second levels, for 5000 and 8000 coins.
        GameServer.Server server = ChallengeJobTests.Login(p =>
        {
            p.bag[GameServer.Player.EXP] = 2800;
            p.Add(GameServer.Player.COIN, 12000);
        });
        try
        {
            GameServer.Player player = server.players["p1"];
            UpgradeItem tab = SceneContent.Build<UpgradeItem>();
            tab.Refresh(1);
            SceneContent.Click(tab.upgradeBt);
            GameHost.RunUntil(() => DonateExpManager.GetInstance().GetCurDonateLevel() == 2, 20000);
            Assert.Equal(8000, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
            Assert.Equal(8000, player.Count(GameServer.Player.COIN));

            // A coin spent elsewhere: the server refuses the exp box's 8000.
            player.Add(GameServer.Player.COIN, -1);
            tab.Refresh(2);
            SceneContent.Click(tab.upgradeBt);
            StaffJobTests.Settle();
            Assert.Equal(1, DonateExpManager.GetInstance().GetCurExpBoxLevel());
            Assert.Equal(8000, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
            Assert.Equal(7999, player.Count(GameServer.Player.COIN));
        }
        finally
        {
            ChallengeJobTests.Logout(server);
        }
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
        GameHost.LoadConfigs();
        server = new GameServer.Server(0);
        server.Start();
        GameHost.Scene(server);
        var player = new GameServer.Player { gpId = "p1", name = "Dr" };
        server.players[player.gpId] = player;
        SocketManager.GetInstance().SetIPAddress("127.0.0.1", server.Port);
        return player;
    }

    /// <summary>The next day's reset time, as the server gives it.</summary>
    static long Tomorrow()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 24 * 3600;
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
