using System;
using GameServer;
using QuavaNix;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 7, staff: a worker's level, exp and powers as the server's worker data gives them, the
/// equipment the workers wear, and the clerks on the map: their states, hire, bonus and study.
/// </summary>
public class StaffJobTests : IDisposable
{
    Server server;
    /// <summary>The time the game and the server start from on the map (they share the game's clock there).</summary>
    readonly long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    /// <summary>The player's data with the given worker and equipment rows, as the login gives it.</summary>
    void Login(JArray workers, JArray equips, long exp = 0)
    {
        var player = new Player { gpId = "p1", name = "Doctor" };
        player.Add(Player.COIN, 5000);
        if (exp > 0)
        {
            player.bag[Player.EXP] = exp;
        }
        foreach (JToken worker in workers)
        {
            player.workers.Add(worker);
        }
        server = GameHost.LogIn(player, new JObject { ["equipInfo"] = equips });
    }

    /// <summary>A worker as the profile's "workerInfo" and the recruit list give it.</summary>
    static JObject Worker(string id, int configId, int exp, JArray equips = null)
    {
        return new JObject { ["workerId"] = id, ["configId"] = configId, ["name"] = 1, ["exp"] = exp, ["equipInfo"] = equips ?? new JArray() };
    }

    static JObject Equip(string id, int configId, int ability)
    {
        return new JObject { ["equipId"] = id, ["configId"] = configId, ["attrInfo"] = new JArray(new JObject { ["attrType"] = 1, ["attrValue"] = ability }) };
    }

    /// <summary>
    /// Runs frames until the server has answered everything sent so far: the connection answers
    /// in order, so a last command's answer comes after theirs.
    /// </summary>
    internal static void Settle()
    {
        bool answered = false;
        SocketDelayManager.Instance.SendDelay(new SocketNetCommand(20007, json => answered = true, json => answered = true));
        GameHost.Await(() => answered);
    }

    public void Dispose()
    {
        if (server != null)
        {
            server.Stop();
        }
    }

    [Fact]
    public void AWorkerTakesItsLevelFromTheServersExpAndLevelsUpWithWork()
    {
        Login(new JArray(Worker("w1", 21001, 350)), new JArray());
        // What the clerk on the map builds from its row (QuavaNixClerk.InitMyInfo).
        var info = new ClerkInfo(JsonValue.Parse(server.players["p1"].Profile()["workerInfo"][0].ToString()));
        Assert.Equal(3, info.level);
        Assert.Equal(50, info.exp);
        int ability = info.ability;

        // Work adds exp within the level; 300 more reaches level 4 (total 600 of the level table).
        info.exp += 300;
        Assert.Equal(4, info.level);
        Assert.Equal(50, info.exp);
        Assert.Equal(ability + GlobalConfig.GetInstance().medicalAdditionPerLevel, info.ability);
    }

    [Fact]
    public void ExpPastTheLastLevelKeepsTheLastLevel()
    {
        Login(new JArray(), new JArray());
        var top = new ClerkInfo(JsonValue.Parse(Worker("w1", 21001, 1200).ToString()));
        Assert.Equal(5, top.level);

        // A level-4 worker crossing into the last level parks its exp at -1 (nothing more to gain).
        var info = new ClerkInfo(JsonValue.Parse(Worker("w2", 21001, 900).ToString()));
        info.exp += 500;
        Assert.Equal(5, info.level);
        Assert.Equal(-1, info.exp);
    }

    [Fact]
    public void EquipmentBonusesFollowWhatIsWorn()
    {
        Login(new JArray(), new JArray(Equip("e1", 50001, 3), Equip("e2", 50001, 4), Equip("e3", 50002, 2)));
        var info = new ClerkInfo(JsonValue.Parse(Worker("w1", 21001, 0, new JArray(Equip("e0", 50001, 5))).ToString()));
        Assert.Equal(5, info.extraAbility);

        // One item a wear position: a second one there is refused, and taking it off drops its bonus.
        info.addEquip(WearPos.Neck, EquipManager.GetEquipInfo("e1"));
        Assert.Equal(5, info.extraAbility);
        info.removeEquip(info.equipments[0]);
        Assert.Equal(0, info.extraAbility);
    }

    [Fact]
    public void AnEliteWorkersOfferOpensAfterEnoughDeathsUnlessTheEliteIsOwned()
    {
        Login(new JArray(), new JArray(), 300);
        Assert.False(WorkerSaleManager.GetInstance().CheckLevel());
        // The cash shop's packs, loaded at login from the store server.
        SocketManager.GetInstance().SetSLBIPAddress("127.0.0.1", server.Port);
        ShopManager.GetInstance().LoadAppShopPrice();
        GameHost.Await(() => ShopManager.GetInstance().GetCashGoodByType(22016) != null);
        GameHost.AuthorPrefab("GuiPrefab/Panel_WorkerAct", typeof(UIPanel), typeof(WorkerSaleController));
        WorkerSaleManager sale = WorkerSaleManager.GetInstance();
        int deaths = GlobalConfig.GetInstance().deadPromoteCount;

        // An update gift holding the elite's pack counts as owning the elite: deaths offer nothing.
        ShopManager.GetInstance().OnGetUpdateGift(JsonValue.Parse("{\"gifts\":[{\"id\":\"g1\",\"begin\":0,\"end\":9999999999,"
            + "\"rewardInfo\":[{\"type\":422016,\"num\":1}]}]}"));
        for (int i = 0; i < deaths; i++)
        {
            sale.CallDead();
        }
        Settle();
        Assert.False(sale.IsHavePromote());

        // Without it, the offer opens on the configured death count and no sooner.
        ShopManager.GetInstance().RemoveGift("g1");
        for (int i = 0; i < deaths - 1; i++)
        {
            sale.CallDead();
        }
        Settle();
        Assert.False(sale.IsHavePromote());
        sale.CallDead();
        Settle();
        Assert.True(sale.IsHavePromote());
        Assert.NotNull(WorkerSaleController.instance);
        Assert.Equal(22016, sale.GetPromoteInfo().goodType);
        Assert.Equal(22016, (int)sale.GetPromoteInfo().GetReward().GetItems()[0].type);
    }

    /// <summary>
    /// The main map as WorldTests enters it, logged in to the server stand-in with the given workers;
    /// the clerks are put on the map by ClerkManager.InitNetInfo as the main scene's start does.
    /// </summary>
    Player EnterMapWith(params JObject[] workers)
    {
        return EnterMapWith(new JObject(), workers);
    }

    Player EnterMapWith(JObject profile, JObject[] workers)
    {
        var player = new Player { gpId = "p1", name = "Doctor" };
        player.Add(Player.COIN, 5000);
        foreach (JObject worker in workers)
        {
            player.workers.Add(worker);
        }
        WorldTests.EnterMap(() =>
        {
            server = new Server(0);
            server.Start();
            server.players[player.gpId] = player;
            SocketManager.GetInstance().SetIPAddress("127.0.0.1", server.Port);
            GameManager.GetInstance().SetCurrentTime(now);
            Server.Clock = () => GameManager.GetInstance().GetCurrentTime();
        });
        // The player's own profile (the map's plots 1 and 3 open), after the managers are cleared
        // as the logout clears them.
        GameModuleManager.GetInstance().ClearData();
        player.plots.Add(1);
        player.plots.Add(3);
        profile.Merge(player.Profile());
        EventNotificationCenter.GetInstance().Broadcast("fetch_player_info", JsonValue.Parse(profile.ToString()));
        foreach (int id in new[] { 21001, 22001, 23001 })
        {
            WorldTests.ClerkPrefab<QuavaNixClerk>(id);
        }
        // The person HUD prefab (state icons over a clerk's head), the tip panel a server's cost or
        // reward shows, and a tip's line.
        GameHost.AuthorPrefab("QuavaNixObj/Others/PersonHud", typeof(PersonHudController));
        GameHost.AuthorTipPanel();
        GameHost.AuthorTipLine();
        ClerkManager.GetInstance().InitNetInfo();
        EngineLoop.RunFrames(2);
        return player;
    }

    /// <summary>A worker row as the server keeps it, with its state fields.</summary>
    JObject OnDuty(string id, int configId)
    {
        JObject worker = Worker(id, configId, 0);
        worker["status"] = 1;
        worker["energy"] = 100;
        worker["mood"] = 100;
        worker["lastAddTime"] = 0;
        worker["lastMinusTime"] = now;
        return worker;
    }

    /// <summary>
    /// A worker the server keeps with more energy than its table's maximum, the surplus held up by
    /// the max-energy bonus of an item it wears, comes to the map with that energy.
    /// </summary>
    [Fact]
    public void AStoredWorkersEnergyAboveItsTableMaximumIsKeptWhileItsEquipmentRaisesTheMaximum()
    {
        JObject worker = OnDuty("w1", 21001);
        worker["energy"] = 120;
        worker["equipInfo"] = new JArray(new JObject
        {
            ["equipId"] = "e1", ["configId"] = 50001,
            ["attrInfo"] = new JArray(new JObject { ["attrType"] = (int)AttType.enum_max_energy, ["attrValue"] = 30 }),
        });
        EnterMapWith(worker);

        ClerkInfo info = ClerkManager.GetInstance().GetClerkInfo("w1");
        Assert.Equal(130, info.config.maxEnergy + info.extraEnergy);
        Assert.Equal(120, info.energy);
    }

    /// <summary>
    /// On the map, a working clerk's energy falls a point a drain period until it is under the rest
    /// level and must rest; one whose mood falls under the strike threshold strikes (the server told)
    /// until a bonus, charged as the server says, lifts its mood and sends it back to its duties.
    /// </summary>
    [Fact]
    public void AWorkingClerkTiresUntilItMustRestAndOneOutOfMoodStrikesUntilABonus()
    {
        Player player = EnterMapWith(OnDuty("w1", 21001), OnDuty("w2", 22001));
        ClerkInfo tired = ClerkManager.GetInstance().GetClerkInfo("w1");
        ClerkInfo moody = ClerkManager.GetInstance().GetClerkInfo("w2");
        int rest = (int)OverviewManager.GetInstance().GetRestLv();
        tired.energy = rest + 1;
        moody.mood.current = GlobalConfig.GetInstance().moodScarceThreshold + 2;
        // What a department does with the clerks put in it.
        tired.UpdateState(QuavaNixObjState.Work);
        moody.UpdateState(QuavaNixObjState.Work);

        GameHost.RunGameTimeUntil(() => tired.currentState != QuavaNixObjState.Work);
        Assert.Equal(QuavaNixObjState.Tied, tired.currentState);
        Assert.Equal(rest - 1, tired.energy);
        Assert.Equal(QuavaNixObjState.Work, moody.currentState);

        GameHost.RunGameTimeUntil(() => moody.currentState != QuavaNixObjState.Work);
        Assert.Equal(QuavaNixObjState.Strike, moody.currentState);
        Assert.True(moody.isStrike);
        GameHost.Await(() => (int)player.workers[1]["status"] == 4);

        Assert.True(ClerkManager.GetInstance().PrizeClerk(moody));
        GameHost.Await(() => moody.currentState == QuavaNixObjState.Normal);
        Assert.False(moody.isStrike);
        Assert.Equal(moody.config.maxMood, moody.mood.current);
        Assert.Equal(5000 - PlayerInfo.GetInstance().GetCurrentWorkerReward(), KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
    }

    /// <summary>
    /// A clerk asked to stop work drops only its own messages pending then; other clerks' messages in
    /// the queue do not make it drop the ones sent to it afterwards.
    /// </summary>
    [Fact]
    public void AClerkStoppedWhileOthersHaveMessagesQueuedTakesItsNextMessage()
    {
        EnterMapWith(OnDuty("w1", 21001), OnDuty("w2", 22001));
        QuavaNixClerk stopped = ClerkManager.GetInstance().GetClerkInfo("w1").clerk;
        QuavaNixClerk other = ClerkManager.GetInstance().GetClerkInfo("w2").clerk;
        BehaviorTree.BehaviorMessageCenter center = BehaviorTree.BehaviorMessageCenter.instance;
        center.SendMessage(other, new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.DO_NOTHING));
        center.SendMessage(other, new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.DO_NOTHING));
        VirtualHospitalManagerSystem.HospitalManagerSystem.instance.AskClerkStopWork(stopped);
        EngineLoop.RunFrame();

        center.SendMessage(stopped, new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.DO_NOTHING));
        EngineLoop.RunFrame();
        Assert.Equal(BehaviorTree.BehaviorType.NullBehavior, ((BehaviorTree.BehaviorComposite)stopped.mainAI).currentState);
    }

    /// <summary>
    /// A clerk taken out of its building to go to another stops working and walks (Move); the server
    /// is told it left that building, and it belongs to none until it is put in the next.
    /// </summary>
    [Fact]
    public void AClerkTakenFromItsBuildingWalksAndTheServerFreesIt()
    {
        Player player = EnterMapWith(OnDuty("w1", 21001));
        ClerkInfo info = ClerkManager.GetInstance().GetClerkInfo("w1");
        player.workers[0]["buildId"] = info.myBuildId = "b1";
        info.UpdateState(QuavaNixObjState.Work);

        ClerkManager.GetInstance().StopWork(info.clerk);
        Assert.Equal(QuavaNixObjState.Move, info.currentState);
        Assert.Equal(string.Empty, info.myBuildId);
        GameHost.Await(() => (string)player.workers[0]["buildId"] == "");
    }

    /// <summary>
    /// Hiring an offered clerk from the recruit list charges the price of its GameConfigWorker row
    /// and puts the clerk on the map.
    /// </summary>
    [Fact]
    public void HiringAnOfferedClerkChargesItsTablePriceAndPutsItOnTheMap()
    {
        Player player = EnterMapWith();
        JObject offer = Worker("w9", 23001, 0);
        ClerkHandlers.Offers(player).Add(offer);
        // The recruit panel and its row template (prefab parts).
        var panel = new GameObject("Panel_Recruit");
        panel.AddComponent<UIComponent>();
        var template = new GameObject("Item");
        GameHost.Fill(template.AddComponent<RecruitItemController>());
        RecruitItemController item = RecruitItemController.Create(template, panel, panel.AddComponent<PanelRecruitController>(),
            new PanelRecruitController.RecruitData(JsonValue.Parse(offer.ToString())));

        item.OnRecruitClick(null);
        GameHost.Await(() => ClerkManager.GetInstance().GetMyTotalClerkNum() == 1);
        ClerkInfo info = ClerkManager.GetInstance().GetClerkInfo("w9");
        Assert.NotNull(info.clerk);
        Assert.Equal(5000 - 300, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        Assert.Equal(5000 - 300, player.Count(Player.COIN));
        Assert.Single(player.workers);
    }

    /// <summary>
    /// A study under way comes back from the server's begin and end times: its length, the time
    /// studied so far (no more than its length once past the end) and the skill it trains.
    /// </summary>
    [Fact]
    public void AStudyComesBackFromTheServersTimesCappedAtItsLength()
    {
        JArray skills = JArray.Parse("[{buildId:11001,exp:0},{buildId:11002,exp:0}]");
        JObject running = OnDuty("w1", 21001), over = OnDuty("w2", 21001);
        running["skillInfo"] = skills;
        running["studyInfo"] = new JObject { ["skillId"] = 11002, ["studyBeginTime"] = now - 600, ["studyEndTime"] = now + 3000 };
        over["skillInfo"] = skills.DeepClone();
        over["studyInfo"] = new JObject { ["skillId"] = 11001, ["studyBeginTime"] = now - 5000, ["studyEndTime"] = now - 1400 };
        EnterMapWith(running, over);

        ClerkInfo studying = ClerkManager.GetInstance().GetClerkInfo("w1");
        Assert.Equal(3600, studying.GetStudyTime());
        Assert.InRange(studying.GetTimeCounter(), 600, 602);
        Assert.Equal(1, studying.GetStudyIndex());
        ClerkInfo done = ClerkManager.GetInstance().GetClerkInfo("w2");
        Assert.Equal(3600, done.GetTimeCounter());
        Assert.Equal(0, done.GetStudyIndex());
    }

    /// <summary>A rune the player has running at login (its shop row 43001) is in force until it ends.</summary>
    [Fact]
    public void ARuneRunningAtLoginIsInForceUntilItEnds()
    {
        long end = now + 120;
        EnterMapWith(new JObject { ["runeInfo"] = new JArray(new JObject { ["id"] = 43001, ["expireAt"] = end }) }, new JObject[0]);
        Assert.True(RuneManager.instance.HasRune(GoodsEffectType.CureCoinAdd));

        GameHost.RunGameTimeUntil(() => !RuneManager.instance.HasRune(GoodsEffectType.CureCoinAdd));
        Assert.True(GameManager.GetInstance().GetCurrentTime() >= end);
    }
    static void Click(GameObject button)
    {
        UIEventListener.Get(button).onClick(button);
    }

    /// <summary>The player's diamonds on the server and in the client's bag.</summary>
    static void GiveDiamonds(Player player, int num)
    {
        player.Add(Player.DIAMOND, num);
        KnapsackManager.GetInstance().AddItem(KnapsackType.Diamond, num);
    }

    static GameObject Prefab(string path, params Type[] scripts)
    {
        var prefab = Resources.Load<GameObject>(path);
        return Array.Exists(prefab.GetComponents<Component>(), c => c.GetType() == scripts[scripts.Length - 1]) ? prefab : GameHost.AuthorPrefab(path, scripts);
    }

    /// <summary>
    /// The recruit panel lists the server's offers drawn from the worker table, three of a kind, and
    /// asks no more until their refresh time; a refresh draws new ones for its diamonds, and one the
    /// player can't afford is refused without asking the server.
    /// </summary>
    [Fact]
    public void TheRecruitListComesFromTheTableAndARefreshIsPaidInDiamonds()
    {
        Player player = EnterMapWith();
        GiveDiamonds(player, 40);
        GameObject prefab = Prefab(PanelRecruitController.OBJ_PATH, typeof(UIPanel), typeof(UIComponent), typeof(PanelRecruitController));
        if (prefab.GetComponent<PanelRecruitController>().preItem.GetComponent<RecruitItemController>() == null)
        {
            GameHost.Fill(prefab.GetComponent<PanelRecruitController>().preItem.AddComponent<RecruitItemController>());
        }
        Prefab("GuiPrefab/panel_ConfirmDlg", typeof(UIPanel), typeof(UIComponent), typeof(MaskLayerProducer), typeof(ConfirmDlg));

        PanelRecruitController panel = PanelRecruitController.Create();
        GameHost.Await(() => panel.itemGrid.GetComponentsInChildren<RecruitItemController>().Length == 3);
        Assert.All(panel.itemGrid.GetComponentsInChildren<RecruitItemController>(), row => Assert.Equal("500", row.priceLab.text));
        Assert.Equal(9, ClerkHandlers.Offers(player).Count);
        string first = (string)ClerkHandlers.Offers(player)[0]["workerId"];

        Click(panel.RefreshBtn);
        Click(UIManager.GetInstance().GetUIAnchor().GetComponentInChildren<ConfirmDlg>().mConfirmBtn);
        GameHost.Await(() => KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond) == 10);
        Assert.Equal(10, player.Count(Player.DIAMOND));
        Assert.NotEqual(first, (string)ClerkHandlers.Offers(player)[0]["workerId"]);

        first = (string)ClerkHandlers.Offers(player)[0]["workerId"];
        Click(panel.RefreshBtn);
        Settle();
        Assert.Equal(10, player.Count(Player.DIAMOND));
        Assert.Equal(first, (string)ClerkHandlers.Offers(player)[0]["workerId"]);
    }

    /// <summary>
    /// A famous doctor of the worker table waits on the map and is hired from the famous-clerk panel
    /// for his row's diamonds: he is his own kind (the street doctor), whose mood holds at work while
    /// his energy goes.
    /// </summary>
    [Fact]
    public void AFamousDoctorHiredFromTheTableIsHisOwnKindAndKeepsHisMoodAtWork()
    {
        Player player = EnterMapWith();
        GiveDiamonds(player, 350);
        var marker = new GameObject("Assist");
        marker.transform.SetParent(QuavaNixObjManager.instance.objParent);
        QuavaNixObjManager.instance.assistObj = marker.AddComponent<QuavaNixObj>();
        Prefab("GuiPrefab/Panel_SuperClerk", typeof(UIPanel), typeof(UIComponent), typeof(SuperClerkController));

        Click(SuperClerkController.Create().hireBt);
        GameHost.Await(() => ClerkManager.GetInstance().GetMyTotalClerkNum() == 1);
        Assert.Equal(50, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));
        Assert.Equal(50, player.Count(Player.DIAMOND));
        Assert.Equal(21013, (int)player.workers[0]["configId"]);
        ClerkInfo chopper = ClerkManager.GetInstance().GetClerkInfo((string)player.workers[0]["workerId"]);
        Assert.IsType<Chopper>(chopper.clerk);

        float mood = chopper.mood.current, energy = chopper.energy;
        chopper.UpdateState(QuavaNixObjState.Work);
        GameHost.RunGameTimeUntil(() => chopper.energy < energy);
        Assert.Equal(mood, chopper.mood.current);
    }

    /// <summary>
    /// After a real login, a doctor at work tires on the client (the scene-held RuneManager read at each
    /// drain, no exception) as the server counts it: the item his empty slot then wears from the bag
    /// (the server moves it onto the worker) leaves his energy and mood as they were. The rest of the
    /// bag is sold by quality for the table's price on both sides.
    /// </summary>
    [Fact]
    public void AfterTheLoginATiredDoctorWearsAnItemWithHisEnergyAndMoodAndTheRestIsSoldByQuality()
    {
        server = SceneContent.StartServer();
        LoginTests.FirstLogin(server);
        Player player = server.players[PlayerInfo.GetInstance().GetGpId()];
        JObject doctor = OnDuty("w1", 21001);
        doctor["lastMinusTime"] = Server.Now();
        player.workers.Add(doctor);
        EquipHandlers.Bag(player).Merge(new JArray(Equip("e1", 50001, 3), Equip("e2", 50001, 4)));
        long coins = player.Count(Player.COIN);
        var thrown = LoginTests.Thrown("ClerkInfo");
        LoginTests.SecondLaunch(server);
        ClerkInfo info = ClerkManager.GetInstance().GetClerkInfo("w1");
        info.UpdateState(QuavaNixObjState.Work);
        GameHost.RunGameTimeUntil(() => info.energy <= 97);
        Assert.Empty(thrown);
        float energy = info.energy, mood = info.mood.current;
        Assert.True(mood < 100);
        var slot = new GameObject("Slot").AddComponent<ClerkEquipEnter>();
        GameHost.Fill(slot);
        slot.Refresh(WearPos.Neck, info);

        Click(slot.gameObject);
        GameHost.Await(() => info.equipments.Count == 1);
        string worn = info.equipments[0].equipId;
        Assert.Equal(worn, (string)player.workers[0]["equipInfo"][0]["equipId"]);
        Assert.Null(EquipManager.GetEquipInfo(worn));
        Assert.Single(EquipHandlers.Bag(player));
        Assert.Equal(energy, info.energy);
        Assert.Equal(mood, info.mood.current);
        // The next login's profile brings the bag as the server keeps it.
        EquipManager.GetInstance().ClearData();
        HTSceneManager.GetInstance().SyncBasicData();
        GameHost.Await(() => EquipManager.GetEquipInfos().Count == 1);
        Assert.Null(EquipManager.GetEquipInfo(worn));

        Prefab("GuiPrefab/Bag/Panel_Sale", typeof(UIPanel), typeof(UIComponent), typeof(SalePanelController));
        SalePanelController sale = SalePanelController.Create();
        sale.mNormalTick.SetActive(false);
        Click(sale.mNormal);
        Click(sale.mConfirmBtn);
        GameHost.Await(() => KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin) == coins + 100);
        Assert.Equal(coins + 100, player.Count(Player.COIN));
        Assert.Empty(EquipHandlers.Bag(player));
        Assert.Empty(EquipManager.GetEquipInfos());
    }
    /// <summary>
    /// An energy drink of the bag, used from the set-up panel's goods row, is taken from the bag on
    /// both sides and fills the clerks' energy and mood; with none left, buying one the player
    /// can't afford is refused before the server is asked.
    /// </summary>
    [Fact]
    public void AnEnergyDrinkUsedFromTheBagFillsTheClerksAndOneNotAffordedIsRefused()
    {
        Player player = EnterMapWith(OnDuty("w1", 21001));
        player.Add(43003, 1);
        KnapsackManager.GetInstance().AddItem((KnapsackType)43003, 1);
        player.workers[0]["energy"] = 20;
        ClerkInfo info = ClerkManager.GetInstance().GetClerkInfo("w1");
        info.energy = 20;
        Prefab("GuiPrefab/panel_ConfirmDlg", typeof(UIPanel), typeof(UIComponent), typeof(MaskLayerProducer), typeof(ConfirmDlg));
        Prefab(UseEnergyDrinkController.GUI_PATH, typeof(UIPanel), typeof(UIComponent), typeof(UseEnergyDrinkController));
        // The set-up panel (not opened) and its goods row template (prefab parts).
        var panel = new GameObject("Panel_SetUp");
        panel.SetActive(false);
        panel.AddComponent<UIComponent>();
        var template = new GameObject("Item");
        GameHost.Fill(template.AddComponent<SetUpItemController>());
        template.GetComponent<SetUpItemController>().anim = new AnimationClip();
        GoodsConfig drink = GoodsManager.GetInstance().GetGoodsConfigOfId(43003);

        SetUpItemController row = SetUpItemController.Create(template, panel.AddComponent<SetUpPanelController>(), new GameObject("Grid"), drink);
        Click(row.gameObject);
        EngineLoop.RunFrames(2);
        Click(UIManager.GetInstance().GetUIAnchor().GetComponentInChildren<ConfirmDlg>().mConfirmBtn);
        GameHost.Await(() => KnapsackManager.GetInstance().GetItemNum(43003) == 0 && info.energy == 100);
        Assert.Equal(0, player.Count(43003));
        Assert.Equal(100, (int)player.workers[0]["energy"]);

        row = SetUpItemController.Create(template, panel.GetComponent<SetUpPanelController>(), new GameObject("Grid"), drink);
        Click(row.gameObject);
        EngineLoop.RunFrames(2);
        Click(UIManager.GetInstance().GetUIAnchor().GetComponentInChildren<ConfirmDlg>().mConfirmBtn);
        Settle();
        Assert.Equal(0, player.Count(43003));
        Assert.Equal(0, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));
    }

    [Fact]
    public void TheSalePanelSellsEveryItemOfATickedQuality()
    {
        Login(new JArray(), new JArray(Equip("e1", 50001, 3), Equip("e2", 50001, 4), Equip("e3", 50001, 2)));
        GameHost.AuthorPrefab("GuiPrefab/Bag/Panel_Sale", typeof(UIPanel), typeof(UIComponent), typeof(SalePanelController));
        SalePanelController panel = SalePanelController.Create();
        panel.mNormalTick.SetActive(false);
        SceneContent.Click(panel.mNormal);
        SceneContent.Click(panel.mConfirmBtn);
        Settle();

        Assert.Empty(EquipManager.GetEquipInfosByQuality(Quality.D));
        Assert.All(new[] { "e1", "e2", "e3" }, id => Assert.Null(EquipManager.GetEquipInfo(id)));
    }
    /// <summary>
    /// A mastery removed from its panel (a second tap confirms) is gone from the worker on both sides.
    /// </summary>
    [Fact]
    public void AMasteryRemovedFromItsPanelIsGoneOnTheServerToo()
    {
        JObject worker = Worker("w1", 21001, 0);
        worker["skillInfo"] = new JArray(new JObject { ["buildId"] = 13001, ["exp"] = 150 }, new JObject { ["buildId"] = 13004, ["exp"] = 0 });
        Login(new JArray(worker), new JArray());
        var info = new ClerkInfo(JsonValue.Parse(worker.ToString()));
        // The first tap's tip: the tip panel and its line.
        if (Resources.Load<GameObject>("GuiPrefab/Tip/TipPanel").GetComponent<WeakTip>() == null)
        {
            GameHost.AuthorPrefab("GuiPrefab/Tip/TipPanel", typeof(UIPanel), typeof(WeakTip)).GetComponent<WeakTip>().mOffsetTop.AddComponent<UIGrid>();
        }
        GameHost.AuthorPrefab<UIPanel>("GuiPrefab/Tip/TipChild");
        GameHost.AuthorPrefab<TipOpenAnim>("GuiPrefab/Tip/TipChild");
        TipChildController line = GameHost.AuthorPrefab<TipChildController>("GuiPrefab/Tip/TipChild");
        if (line.mContent == null)
        {
            GameHost.Fill(line);
        }
        Prefab("GuiPrefab/Panel_MasteryInfo", typeof(UIPanel), typeof(UIComponent), typeof(MasteryInfoController));
        bool removed = false;
        MasteryInfoController panel = MasteryInfoController.Create(0, info, () => removed = true);
        Click(panel.buttonGo);
        Click(panel.buttonGo);
        GameHost.Await(() => removed);

        Assert.Equal(13004, (int)Assert.Single(info.skillInfo.GetMasteryInfoIsArr()).buildId);
        Assert.Equal(13004, (int)Assert.Single((JArray)server.players["p1"].workers[0]["skillInfo"])["buildId"]);
    }
}
