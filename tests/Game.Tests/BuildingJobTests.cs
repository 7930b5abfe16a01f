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
        player.Add(Player.EXP, 300);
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
        systems.AddComponent<TipManager>();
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

        player.Add(Player.EXP, 300);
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
        BuildingFuncTipItem item = GameHost.AuthorPrefab<BuildingFuncTipItem>("QuavaNixObj/BuildingFuncTip");
        if (item.title == null)
        {
            GameHost.Fill(item);
        }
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
}
