using System.Collections.Generic;
using System.Reflection;
using GameServer;
using Newtonsoft.Json.Linq;
using QuavaNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BuildingJobTests
{
    /// <summary>
    /// Configs loaded, the player's profile (with its buildings) on the server stand-in and given to
    /// the managers as the login does; the game pointed at the server.
    /// </summary>
    static Player Login(JArray buildings, int warehouseCapacity)
    {
        var player = new Player { gpId = "p1", name = "Doctor", warehouseCapacity = warehouseCapacity };
        player.Add(Player.COIN, 5000);
        player.bag[Player.EXP] = 300;
        foreach (JToken building in buildings)
        {
            player.buildings.Add(building.DeepClone());
        }
        GameHost.LogIn(player, null, server =>
        {
            // What each building prefab holds for its info (prefabs are engine assets, not in the project).
            foreach (int id in new[] { 13001, 13004 })
            {
                GameHost.AuthorPrefab<QuavaNixBuilding>("QuavaNixObj/Building/" + id).objType = (QuavaNixObjType)id;
            }
            // The login's replies set the game clock to the server's time.
            GameManager.GetInstance().SetCurrentTime(GameServer.Server.Now());
        });
        return player;
    }

    static JObject Stored(string buildId, int configId, int level)
    {
        return new JObject
        {
            ["buildId"] = buildId, ["configId"] = configId, ["isCollect"] = 1, ["isCompleted"] = 1, ["buildEndTime"] = 0,
            ["position"] = new JObject { ["x"] = 0, ["y"] = 0 }, ["info"] = new JObject { ["level"] = level, ["levelUpEndTime"] = 0, ["wallpaper"] = 1 },
        };
    }

    /// <summary>
    /// The player's stored buildings come back from the login into the warehouse, stacked by type up
    /// to togetherNum, and count as built; a new stack fits only while there are fewer stacks than the
    /// warehouse size.
    /// </summary>
    [Fact]
    public void StoredBuildingsComeBackIntoTheWarehouseByStack()
    {
        Player player = Login(new JArray(Stored("b1", 13001, 1), Stored("b2", 13001, 0), Stored("b3", 13004, 0)), 3);
        BuildingManager buildings = BuildingManager.GetInstance();
        buildings.InitNetBuilding();
        buildings.InitTempWarehouse();
        buildings.RefreshCanBuildSet();

        Assert.Equal(3, buildings.warehouseBuildingCount);
        Assert.Equal(3, buildings.GetWarehouseContent().Count);
        Assert.Equal(1, buildings.GetMyBuildingInfo("b1").level);
        Assert.True(buildings.IsInWarehouse(buildings.GetMyBuildingInfo("b2")));
        Assert.True(buildings.CheckBuildHasBuild((QuavaNixObjType)13001));
        Assert.False(buildings.CheckBuildIsNew((QuavaNixObjType)13004));
        Assert.True(buildings.CantAddBuildingToWarehouse(buildings.GetMyBuildingInfo("b3")));

        // Back to the login and in again (one app run): the warehouse counts this session's buildings only.
        GameModuleManager.GetInstance().ClearData();
        EventNotificationCenter.GetInstance().Broadcast("fetch_player_info", JsonValue.Parse(player.Profile().ToString()));
        buildings.InitNetBuilding();
        Assert.Equal(3, buildings.warehouseBuildingCount);
    }

    /// <summary>
    /// The main scene's map as WorldTests builds it, with the map's HUD (its parts filled in, as the
    /// scene holds them).
    /// </summary>
    static void EnterMap()
    {
        PlayerInfo.GetInstance().UnlockId(1);
        PlayerInfo.GetInstance().UnlockId(3);
        var systems = new GameObject("HospitalSystem");
        systems.AddComponent<NetHeartBeatManager>();
        systems.AddComponent<VirtualHospitalManagerSystem.HospitalManagerSystem>();
        systems.AddComponent<BehaviorTree.BehaviorMessageCenter>();
        var hudGo = new GameObject("HUD");
        hudGo.SetActive(false);
        GameHost.Fill(hudGo.AddComponent<QuavaNixHUDManager>());
        hudGo.SetActive(true);
        EngineLoop.RunFrame();
        var canvas = new GameObject("Canvas");
        var mapGo = new GameObject("QuavaNix");
        mapGo.transform.SetParent(canvas.transform);
        var map = WorldTests.MapManager(mapGo);
        EngineLoop.RunFrames(2);
    }

    /// <summary>A first-aid room (13001) placed on the map and built, as the HUD's build button does.</summary>
    static QuavaNixBuilding PlaceAndBuild(Vector2 position)
    {
        foreach (Object prefab in new Object[] { Resources.Load("QuavaNixObj/Building/13001"), Resources.Load<GameObject>("QuavaNixObj/Building/13001") })
        {
            var go = (GameObject)prefab;
            QuavaNixBuilding b = go.GetComponent<QuavaNixBuilding>() ?? go.AddComponent<QuavaNixBuilding>();
            b.objType = (QuavaNixObjType)13001;
            GameHost.Fill(b);
        }
        var cloud = (GameObject)Resources.Load("QuavaNixObj/Others/BuildCompleteCloud");
        if (cloud.GetComponent<BuildCompleteCloud>() == null)
        {
            GameHost.Fill(cloud.AddComponent<BuildCompleteCloud>());
        }
        QuavaNixBuilding building = BuildingManager.GetInstance().CreateNewBuilding((QuavaNixObjType)13001, position);
        building.data.UpdateState(QuavaNixObjState.Build);
        return building;
    }

    /// <summary>
    /// A building placed on the map is built (charged, sent, finished by its timer), upgraded the
    /// same way and then put into the warehouse, the server keeping the same state.
    /// </summary>
    [Fact]
    public void PlacedBuildingIsBuiltUpgradedThenStoredInTheWarehouse()
    {
        Player player = Login(new JArray(), 3);
        EnterMap();
        QuavaNixBuilding building = PlaceAndBuild(new Vector2(20, 20));
        GameHost.Await(() => player.buildings.Count == 1);
        Assert.Equal(4500, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        Assert.Equal(4500, player.Count(Player.COIN));
        Assert.Equal(QuavaNixObjState.Build, building.data.currentState);

        GameHost.RunGameTimeUntil(() => building.data.currentState == QuavaNixObjState.Normal);
        GameHost.Await(() => (int)player.buildings[0]["isCompleted"] == 1);

        building.data.UpdateState(QuavaNixObjState.Upgrade);
        GameHost.Await(() => player.Count(Player.COIN) == 3500);
        Assert.Equal(3500, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        GameHost.RunGameTimeUntil(() => building.data.level == 1);
        GameHost.Await(() => (int)player.buildings[0]["info"]["level"] == 1);

        building.data.UpdateState(QuavaNixObjState.ToWarehouse);
        GameHost.Await(() => (int)player.buildings[0]["isCollect"] == 1);
        Assert.True(BuildingManager.GetInstance().IsInWarehouse(building.data));
        Assert.Equal(1, BuildingManager.GetInstance().warehouseBuildingCount);
    }

    /// <summary>
    /// A build in progress cancelled gives back the return rate of its price and leaves nothing
    /// behind; one sped up costs a diamond per started unit of time left plus one and is done at once.
    /// </summary>
    [Fact]
    public void BuildInProgressIsCancelledForPartRefundOrSpedUpForDiamonds()
    {
        Player player = Login(new JArray(), 3);
        player.Add(Player.DIAMOND, 10);
        KnapsackManager.GetInstance().AddItem(new KnapsackItem(KnapsackType.Diamond, 10));
        EnterMap();
        QuavaNixBuilding cancelled = PlaceAndBuild(new Vector2(20, 20));
        QuavaNixBuilding spedUp = PlaceAndBuild(new Vector2(24, 20));
        GameHost.Await(() => player.buildings.Count == 2);

        cancelled.data.UpdateState(QuavaNixObjState.CancelProcess);
        GameHost.Await(() => player.buildings.Count == 1);
        Assert.Equal(4000 + 350, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        Assert.Equal(4000 + 350, player.Count(Player.COIN));
        Assert.Single(BuildingManager.GetInstance().GetMyBuildingList(13001));

        spedUp.data.UpdateState(QuavaNixObjState.SpeedUp);
        GameHost.Await(() => (int)player.buildings[0]["isCompleted"] == 1);
        Assert.Equal(QuavaNixObjState.Normal, spedUp.data.currentState);
        Assert.Equal(9, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));
        Assert.Equal(9, player.Count(Player.DIAMOND));
    }

    /// <summary>
    /// A built room lifted and put down elsewhere keeps its id, frees its old cells and takes the
    /// new ones, the server moving it too; discarded, it gives back the return rate of all it cost
    /// up to its level and leaves its cells free.
    /// </summary>
    [Fact]
    public void BuildingMovedFreesItsOldCellsAndDiscardedRefundsPartOfItsCost()
    {
        Player player = Login(new JArray(), 3);
        EnterMap();
        QuavaNixBuilding building = PlaceAndBuild(new Vector2(20, 20));
        GameHost.RunGameTimeUntil(() => building.data.currentState == QuavaNixObjState.Normal);
        QuavaNixDataManager cells = QuavaNixDataManager.instance;
        Assert.True(cells.IsBuildingMapContain(new Vector2i(20, 20)));

        building.data.UpdateState(QuavaNixObjState.Up);
        GameHost.RunUntil(() => !cells.IsBuildingMapContain(new Vector2i(20, 20)), 30);
        building.minomexPos = new Vector2(26, 20);
        building.data.UpdateState(QuavaNixObjState.Down);
        GameHost.Await(() => (int)player.buildings[0]["position"]["x"] == 26);
        Assert.Equal(building.data.uid, (string)player.buildings[0]["buildId"]);
        Assert.False(cells.IsBuildingMapContain(new Vector2i(20, 20)));
        Assert.True(cells.IsBuildingMapContain(new Vector2i(26, 20)));

        building.data.UpdateState(QuavaNixObjState.Delete);
        GameHost.Await(() => player.buildings.Count == 0);
        Assert.Equal(4500 + 350, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        Assert.Equal(4500 + 350, player.Count(Player.COIN));
        Assert.False(cells.IsBuildingMapContain(new Vector2i(26, 20)));
        Assert.Empty(BuildingManager.GetInstance().GetMyBuildingList(13001));
    }

    /// <summary>The unlock panel as its prefab holds it: the script, its parts and three cost columns.</summary>
    static void AuthorUnlockPanel()
    {
        GameHost.AuthorTipLine();
        GameHost.AuthorPrefab<UIComponent>("GuiPrefab/Panel_UnlockMap");
        UnlockMapController panel = GameHost.AuthorPrefab<UnlockMapController>("GuiPrefab/Panel_UnlockMap");
        if (panel.closeBtn != null)
        {
            return;
        }
        GameHost.Fill(panel);
        GameHost.Child(panel.UpdateBtn, "Label").AddComponent<UILabel>();
        panel.BtnEnough = new GameObject[3];
        panel.enoughLabel = new UILabel[3];
        for (int i = 0; i < 3; i++)
        {
            panel.BtnEnough[i] = GameHost.Child(panel.gameObject, "Enough" + i);
            panel.enoughLabel[i] = GameHost.Child(panel.gameObject, "EnoughLabel" + i).AddComponent<UILabel>();
            panel.CostItems[i] = GameHost.Child(panel.gameObject, "Cost" + i).AddComponent<UISprite>();
            panel.CostLimit[i] = GameHost.Child(panel.gameObject, "Limit" + i).AddComponent<UILabel>();
            panel.Diamonds[i] = GameHost.Child(panel.gameObject, "Diamond" + i).AddComponent<KnapsackItemController>();
            panel.BuyBtns[i] = GameHost.Child(panel.gameObject, "Buy" + i);
            panel.BuyBtns[i].AddComponent<UISprite>();
        }
    }

    /// <summary>
    /// A locked area offers its unlock only from its level; bought for its price, it is unlocked on
    /// the client and the server, its lock hides and its cells take buildings.
    /// </summary>
    [Fact]
    public void AreaUnlocksOnlyAtItsLevelForItsPriceAndOpensItsCells()
    {
        Player player = Login(new JArray(), 3);
        player.Add(43001, 2);
        player.Add(44001, 1);
        KnapsackManager.GetInstance().AddItem(new KnapsackItem(43001, 2));
        KnapsackManager.GetInstance().AddItem(new KnapsackItem(44001, 1));
        EnterMap();
        AuthorUnlockPanel();
        var lockGo = new GameObject("Lock4");
        lockGo.SetActive(false);
        QuavaNix.LockObj lockObj = lockGo.AddComponent<QuavaNix.LockObj>();
        lockObj.areaId = 4;
        lockObj.lockImage = GameHost.Child(lockGo, "Image").AddComponent<Image>();
        lockObj.canUnlockTip = GameHost.Child(lockGo, "Tip");
        lockGo.SetActive(true);
        EngineLoop.RunFrame();
        QuavaNixDataManager cells = QuavaNixDataManager.instance;
        Assert.False(cells.CheckPosIsAble(new Vector2i(50, 90)));

        // Level 3: the lock offers nothing.
        Assert.False(lockObj.canUnlockTip.activeSelf);
        lockObj.OnEventClick(lockGo);
        Assert.Null(UIManager.GetInstance().GetUIAnchor().GetComponentInChildren<UnlockMapController>());

        player.bag[Player.EXP] += 300;
        KnapsackManager.GetInstance().AddItem(new KnapsackItem(KnapsackType.Exp, 300));
        Assert.True(lockObj.canUnlockTip.activeSelf);
        lockObj.OnEventClick(lockGo);
        UnlockMapController panel = UIManager.GetInstance().GetUIAnchor().GetComponentInChildren<UnlockMapController>();
        UIEventListener.Get(panel.UpdateBtn).onClick(panel.UpdateBtn);
        GameHost.Await(() => player.plots.Count == 1);
        GameHost.RunUntil(() => !lockGo.activeSelf, 30);
        Assert.Contains(4, PlayerInfo.GetInstance().GetUnlockArea());
        Assert.Equal(5000 - 3000, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        Assert.Equal(5000 - 3000, player.Count(Player.COIN));
        Assert.Equal(0, KnapsackManager.GetInstance().GetItemNum(43001));
        Assert.True(cells.CheckPosIsAble(new Vector2i(50, 90)));
    }

    /// <summary>
    /// The map's fixed buildings (GameConfigBuildingInit) show their tip bubble once the player
    /// reaches their tip level: at entry, ones already reached count as seen; a level-up shows the
    /// ones of the new level only, once.
    /// </summary>
    [Fact]
    public void FixedBuildingTipsShowWhenTheirLevelIsReached()
    {
        Login(new JArray(), 3);
        EnterMap();
        WorldTests.FuncTipPrefab();
        GameObject map = QuavaNixObjManager.instance.gameObject;
        GameObject tips = GameHost.Child(map, "BuildingFuncTip");
        BuildingFuncTipController controller = tips.AddComponent<BuildingFuncTipController>();
        controller.Init(false);
        Assert.Equal(0, tips.transform.childCount);

        KnapsackManager.GetInstance().AddItem(new KnapsackItem(KnapsackType.Exp, 300));
        var shown = new List<string>();
        foreach (Transform tip in tips.transform)
        {
            shown.Add(tip.name);
        }
        shown.Sort();
        Assert.Equal(new List<string> { "Ambulance_tip", "EXPCenter_tip" }, shown);
        EventNotificationCenter.GetInstance().Broadcast("upgrade_level");
        Assert.Equal(2, tips.transform.childCount);
    }

    /// <summary>
    /// In a room's wallpaper list a wallpaper not owned is bought once for its price (a second tap
    /// confirms), then put on the room for free, the server keeping both.
    /// </summary>
    [Fact]
    public void WallpaperIsBoughtOnceThenPutOnARoomForFree()
    {
        Player player = Login(new JArray(Stored("w1", 13001, 0)), 3);
        player.Add(Player.DIAMOND, 30);
        KnapsackManager.GetInstance().AddItem(new KnapsackItem(KnapsackType.Diamond, 30));
        BuildingManager.GetInstance().InitNetBuilding();
        BuildingInfo room = BuildingManager.GetInstance().GetMyBuildingInfo("w1");
        // A room as its prefab holds it: a wall building with its four (animated) doors.
        QuavaNixWallBuilding wall = new GameObject("Room").AddComponent<QuavaNixWallBuilding>();
        var doors = new QuavaNixWallBuilding.Door[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject door = GameHost.Child(wall.gameObject, "Door" + i);
            door.AddComponent<Multi2DAnimController>();
            door.AddComponent<QuavaNixObj>();
            doors[i] = new QuavaNixWallBuilding.Door(door, i, wall);
        }
        typeof(QuavaNixWallBuilding).GetField("_door", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(wall, doors);
        room.BindMapBuild(wall);
        GameHost.AuthorTipLine();
        GameHost.AuthorPrefab<UIPanel>("GuiPrefab/panel_wallpaper");
        GameHost.AuthorPrefab<UIComponent>("GuiPrefab/panel_wallpaper");
        WallpaperController panelPrefab = GameHost.AuthorPrefab<WallpaperController>("GuiPrefab/panel_wallpaper");
        if (panelPrefab.grid == null)
        {
            GameHost.Fill(panelPrefab);
            WallpaperItem itemPrefab = panelPrefab.prefabItem.AddComponent<WallpaperItem>();
            GameHost.Fill(itemPrefab);
            itemPrefab.toggle.gameObject.AddComponent<BoxCollider>();
            itemPrefab.colliderBg.AddComponent<BoxCollider>();
            itemPrefab.panel = panelPrefab;
        }
        WallpaperController panel = WallpaperController.Create(room);
        WallpaperItem second = panel.grid.transform.GetChild(1).GetComponent<WallpaperItem>();
        Assert.True(second.lockGo.activeSelf);

        UIEventListener.Get(second.unlockedBnt).onClick(second.unlockedBnt);
        UIEventListener.Get(second.unlockedBnt).onClick(second.unlockedBnt);
        GameHost.Await(() => player.wallpapers.Count == 1);
        GameHost.RunUntil(() => !second.lockGo.activeSelf, 30);
        Assert.Equal(10, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));
        Assert.Equal(10, player.Count(Player.DIAMOND));

        second.toggle.value = true;
        GameHost.Await(() => (int)player.buildings[0]["info"]["wallpaper"] == 2);
        GameHost.RunUntil(() => room.wallpaper == 2, 30);
        Assert.Equal(10, player.Count(Player.DIAMOND));
        Assert.Equal(10, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));
    }

    /// <summary>The first launch's login as LoginTests runs it: quick login, the listed server, start.</summary>
    static void FirstLogin(Server server)
    {
        SceneContent.StartToLogin(server);
        LoginManager login = SceneContent.Build<LoginManager>();
        GameHost.RunUntil(() => SessionManager.GetInstance().GetFirstServer() != null);
        SceneContent.Click(SceneContent.Build<UserLoginController>(typeof(UIPanel), typeof(UIComponent)).quickLoginBtn);
        SessionManager.GetInstance().SetCurrentServer(SessionManager.GetInstance().GetFirstServer());
        login.OnStartGame(null);
        GameHost.RunUntil(() => !string.IsNullOrEmpty(PlayerInfo.GetInstance().GetGpId()), 3000);
    }

    /// <summary>The next launch's login into the saved account and server, until done says so.</summary>
    static void NextLogin(Server server, System.Func<bool> done)
    {
        GameHost.StartToLogin(true);
        SceneContent.Prepare(server);
        LoginManager login = SceneContent.Build<LoginManager>();
        GameHost.RunUntil(() => login.IsIdleState());
        login.OnStartGame(null);
        GameHost.RunUntil(done, 3000);
    }

    /// <summary>
    /// A new player starts on the areas the plots table opens free at level 1. An old profile
    /// (version 1) logging in has its buildings taken off the old map into the temporary warehouse
    /// (20004) and the new-map guide set to play; the next login brings them back there.
    /// </summary>
    [Fact]
    public void NewPlayerStartsOnTheFreeAreasAndAnOldProfilesBuildingsGoToTheTempWarehouse()
    {
        Server server = SceneContent.StartServer();
        try
        {
            FirstLogin(server);
            Assert.Equal(new List<int> { 1, 3 }, PlayerInfo.GetInstance().GetUnlockArea());
            Player player = server.players[PlayerInfo.GetInstance().GetGpId()];
            player.profileVersion = 1;
            JObject old = Stored("old", 13001, 1);
            old["isCollect"] = 0;
            player.buildings.Add(old);

            NextLogin(server, () => GameManager.GetInstance().isPlayNewMapGuide);
            Assert.Empty(player.buildings);
            Assert.Equal("old", (string)Handlers.TempWarehouse(player)[0]["buildId"]);

            NextLogin(server, () => !string.IsNullOrEmpty(PlayerInfo.GetInstance().GetGpId()));
            GameHost.AuthorPrefab<QuavaNixBuilding>("QuavaNixObj/Building/13001").objType = (QuavaNixObjType)13001;
            BuildingManager.GetInstance().InitTempWarehouse();
            Assert.True(BuildingManager.GetInstance().hasTempBuilding);
            Assert.Equal(BuildingInfo.CollectState.TempWarehouse, BuildingManager.GetInstance().GetMyBuildingInfo("old").collect);
        }
        finally
        {
            server.Stop();
        }
    }

    /// <summary>
    /// A first-aid room's build under way and the speed-up panel's row for the given number of
    /// speed-up items (44001, 300 s each) held on the client and the server.
    /// </summary>
    static BuildSpeedUpItem SpeedUpRowOnABuild(int items, out Player player, out QuavaNixBuilding building)
    {
        player = Login(new JArray(), 3);
        player.Add(44001, items);
        KnapsackManager.GetInstance().AddItem(new KnapsackItem(44001, items));
        EnterMap();
        building = PlaceAndBuild(new Vector2(20, 20));
        Player onServer = player;
        GameHost.Await(() => onServer.buildings.Count == 1);
        BuildSpeedUpItem row = new GameObject("Row").AddComponent<BuildSpeedUpItem>();
        GameHost.Fill(row);
        row.Init(KnapsackManager.GetInstance().GetItem(44001), building.data);
        return row;
    }

    /// <summary>
    /// A speed-up item used on a build in progress (the speed-up row's use button) is taken from the
    /// bag on the client and the server, and brings the build's end forward by its effect.
    /// </summary>
    [Fact]
    public void BuildIsSpedUpWithAnItemTakenFromTheBag()
    {
        BuildSpeedUpItem row = SpeedUpRowOnABuild(1, out Player player, out QuavaNixBuilding building);
        long end = (long)player.buildings[0]["buildEndTime"];

        GameObject use = row.transform.Find("useItemBtn").gameObject;
        UIEventListener.Get(use).onClick(use);
        StaffJobTests.Settle();
        Assert.Equal(0, player.Count(44001));
        Assert.Equal(end - 300, (long)player.buildings[0]["buildEndTime"]);
        GameHost.RunUntil(() => building.data.currentState == QuavaNixObjState.Normal, 30);
        Assert.Equal(0, KnapsackManager.GetInstance().GetItemNum(44001));
        GameHost.Await(() => (int)player.buildings[0]["isCompleted"] == 1);
    }

    /// <summary>
    /// The batch-use dialog opened with less than one item's effect left on a build starts at one
    /// item; used, it takes that one item on the client and the server and finishes the build.
    /// </summary>
    [Fact]
    public void BatchUseWithUnderOneItemsTimeLeftSpendsOneItem()
    {
        BuildSpeedUpItem row = SpeedUpRowOnABuild(2, out Player player, out QuavaNixBuilding building);
        GameHost.AuthorPanel<BatchUsePanelController>("GuiPrefab/Panel_BatchUse");
        long end = (long)player.buildings[0]["buildEndTime"];

        GameObject batch = row.transform.Find("batchUseBtn").gameObject;
        UIEventListener.Get(batch).onClick(batch);
        BatchUsePanelController panel = UIManager.GetInstance().GetUIAnchor().GetComponentInChildren<BatchUsePanelController>();
        Assert.Equal("1", panel.transform.Find("numInput").GetComponent<UIInput>().value);
        GameObject use = panel.transform.Find("useBtn").gameObject;
        UIEventListener.Get(use).onClick(use);
        StaffJobTests.Settle();
        Assert.Equal(1, player.Count(44001));
        Assert.Equal(end - 300, (long)player.buildings[0]["buildEndTime"]);
        GameHost.RunUntil(() => building.data.currentState == QuavaNixObjState.Normal, 30);
        Assert.Equal(1, KnapsackManager.GetInstance().GetItemNum(44001));
    }

    /// <summary>
    /// A bath whose service time ran out, clicked, is repaired for its serviceValue: the coins go on
    /// the client and the server and both give it its service time again.
    /// </summary>
    [Fact]
    public void BrokenServerBuildingIsRepairedForItsServiceValue()
    {
        JObject bath = Stored("bath", 14301, 0);
        bath["isCollect"] = 0;
        bath["position"] = new JObject { ["x"] = 20, ["y"] = 20 };
        bath["info"]["life"] = 0;
        Player player = Login(new JArray(bath), 3);
        EnterMap();
        ServerBuilding prefab = GameHost.AuthorPrefab<ServerBuilding>(QuavaNixUtility.MY_RESOURCE_PATH + "Building/14301");
        prefab.objType = (QuavaNixObjType)14301;
        GameHost.Fill(prefab);
        GameHost.Fill(GameHost.AuthorPrefab<QuavaNixMoneyObj>("QuavaNixObj/Earn"));
        BuildingManager.GetInstance().InitNetBuilding();
        var info = (ServerBuildingInfo)BuildingManager.GetInstance().GetMyBuildingInfo("bath");
        Assert.Equal(QuavaNixObjState.Disable, info.currentState);
        EngineLoop.RunFrame();
        Assert.Equal(QuavaNixObjState.Disable, info.currentState);

        ((ServerBuilding)info.building).Repair(null);
        GameHost.Await(() => info.currentState == QuavaNixObjState.Normal);
        Assert.Equal(4900, player.Count(Player.COIN));
        Assert.Equal(4900, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        Assert.Equal(600, (int)player.buildings[0]["info"]["life"]);
        Assert.Equal(600f, info.serverTimeCd, 0);
    }

    /// <summary>
    /// The savior building takes a dying patient (22312) and is busy for its level's solveTime on the
    /// client and the server; the rescue finished now (22313) costs a diamond a started
    /// saviorSpeedUpUnitTime left plus one, charged the same on both, and frees it.
    /// </summary>
    [Fact]
    public void SaviorTakesADyingPatientAndItsRescueIsFinishedForDiamonds()
    {
        JObject savior = Stored("sav", 13003, 0);
        savior["isCollect"] = 0;
        savior["position"] = new JObject { ["x"] = 20, ["y"] = 20 };
        savior["info"]["cdTime"] = 0;
        Player player = Login(new JArray(savior), 3);
        player.Add(Player.DIAMOND, 10);
        KnapsackManager.GetInstance().AddItem(new KnapsackItem(KnapsackType.Diamond, 10));
        player.data["patients"] = new JObject { ["pat1"] = new JObject { ["configId"] = 31001, ["emergency"] = false } };
        EnterMap();
        SaveBuilding prefab = GameHost.AuthorPrefab<SaveBuilding>(QuavaNixUtility.MY_RESOURCE_PATH + "Building/13003");
        prefab.objType = QuavaNixObjType.Savior;
        if (prefab.saviorHud == null)
        {
            GameHost.Fill(prefab);
            GameHost.Fill(prefab.saviorHud.AddComponent<SaviorHudController>());
        }
        BuildingManager.GetInstance().InitNetBuilding();
        EngineLoop.RunFrame();
        var info = (SaveBuildingInfo)BuildingManager.GetInstance().GetMyBuildingInfo("sav");
        Assert.True(SaveManager.GetInstance().IsHaveSaveBuilding());

        SaveManager.GetInstance().SavePatient("pat1", "31001");
        GameHost.Await(() => ((long?)player.buildings[0]["info"]["cdTime"] ?? 0) > 0);
        Assert.Equal(info.serverTime, (long)player.buildings[0]["info"]["cdTime"]);
        Assert.Equal("31001", (string)player.buildings[0]["info"]["patientConfigId"]);
        GameHost.RunUntil(() => info.currentState == QuavaNixObjState.Disable, 30);

        SaveManager.GetInstance().SendSpeedUp("sav");
        GameHost.Await(() => player.Count(Player.DIAMOND) < 10);
        GameHost.RunUntil(() => info.currentState == QuavaNixObjState.Normal, 300);
        Assert.InRange(player.Count(Player.DIAMOND), 10 - 6, 10 - 5);
        Assert.Equal(player.Count(Player.DIAMOND), KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));
    }

    /// <summary>
    /// One more builder bought on the add-builder panel costs buyBuilderCostMoney's entry for the
    /// builders held; the server refuses it while it holds fewer diamonds than that, and nothing
    /// changes; with them, both charge it and count one more builder.
    /// </summary>
    [Fact]
    public void BuilderIsBoughtForItsPriceOnlyWithTheDiamonds()
    {
        Player player = Login(new JArray(), 3);
        KnapsackManager.GetInstance().AddItem(new KnapsackItem(KnapsackType.Diamond, 200));
        player.Add(Player.DIAMOND, 199);
        EnterMap();
        var uiGo = new GameObject("MainUI");
        uiGo.SetActive(false);
        MainUIController ui = uiGo.AddComponent<MainUIController>();
        ui.builderCounts = GameHost.Child(uiGo, "Builders").AddComponent<UILabel>();
        GameHost.AuthorPrefab<UIComponent>(BuilderAddController.OBJ_PATH);
        BuilderAddController panel = GameHost.AuthorPrefab<BuilderAddController>(BuilderAddController.OBJ_PATH);
        if (panel.bugBuilderBtn == null)
        {
            GameHost.Fill(panel);
        }

        GameObject buy = BuilderAddController.Create(ui).bugBuilderBtn;
        UIEventListener.Get(buy).onClick(buy);
        EngineLoop.RunFrames(30);
        GameHost.Await(() => LoadingMaskLayerController.Instance == null);
        Assert.Equal(2, player.builderCount);
        Assert.Equal(2, PlayerInfo.GetInstance().GetBuilderCount());
        Assert.Equal(200, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));

        player.Add(Player.DIAMOND, 1);
        buy = BuilderAddController.Create(ui).bugBuilderBtn;
        UIEventListener.Get(buy).onClick(buy);
        GameHost.Await(() => PlayerInfo.GetInstance().GetBuilderCount() == 3);
        Assert.Equal(3, player.builderCount);
        Assert.Equal(0, player.Count(Player.DIAMOND));
        Assert.Equal(0, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));
    }

    /// <summary>The store rating's panel (as its prefab holds it) asked at a first-aid room's build.</summary>
    static TapPraisePanelController RatingAskedAtABuild(out Player player, out QuavaNixBuilding building)
    {
        player = Login(new JArray(), 3);
        EnterMap();
        building = PlaceAndBuild(new Vector2(20, 20));
        Player onServer = player;
        GameHost.Await(() => onServer.buildings.Count == 1);
        var prefab = (GameObject)Resources.Load(TapPraisePanelController.GUI_PATH);
        if (prefab.GetComponent<TapPraisePanelController>() == null)
        {
            prefab.AddComponent<UIComponent>();
            GameHost.Fill(prefab.AddComponent<TapPraisePanelController>());
        }
        return TapPraisePanelController.Create(building.data);
    }

    /// <summary>
    /// A yes to the store rating asked at a build finishes that build free on the server, which
    /// keeps the answer; back in the game the build is skipped.
    /// </summary>
    [Fact]
    public void AYesToTheStoreRatingFinishesTheBuildFree()
    {
        TapPraisePanelController panel = RatingAskedAtABuild(out Player player, out QuavaNixBuilding building);
        UIEventListener.Get(panel.confirmBtn).onClick(panel.confirmBtn);
        StaffJobTests.Settle();
        Assert.Equal(1, (int)player.data["markTimes"]);
        Assert.Equal(1, (int)player.buildings[0]["isCompleted"]);
        Assert.Equal(QuavaNixObjState.Build, building.data.currentState);
        panel.OnApplicationPause(false);
        Assert.Equal(QuavaNixObjState.Normal, building.data.currentState);
        Assert.Equal(4500, player.Count(Player.COIN));
    }

    /// <summary>
    /// A no to the store rating asked at a build closes the panel once the server has the answer,
    /// and the build goes on at its own pace.
    /// </summary>
    [Fact]
    public void ANoToTheStoreRatingClosesThePanelAndLeavesTheBuild()
    {
        TapPraisePanelController panel = RatingAskedAtABuild(out Player player, out QuavaNixBuilding building);
        UIEventListener.Get(panel.refuseBtn).onClick(panel.refuseBtn);
        StaffJobTests.Settle();
        Assert.Equal(1, (int)player.data["markTimes"]);
        Assert.True(panel == null);
        Assert.Equal(0, (int)player.buildings[0]["isCompleted"]);
        Assert.Equal(QuavaNixObjState.Build, building.data.currentState);
    }
}
