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
        GameHost.StartAndLoadConfigs();
        // The managers hold the previous session's player until the return to the login clears them.
        GameModuleManager.GetInstance().ClearData();
        ResearchJobTests.PrepareSceneForReplies();
        // What each building prefab holds for its info (prefabs are engine assets, not in the project).
        foreach (int id in new[] { 13001, 13004 })
        {
            var prefab = Resources.Load<GameObject>("QuavaNixObj/Building/" + id);
            if (prefab.GetComponent<QuavaNixBuilding>() == null)
            {
                prefab.AddComponent<QuavaNixBuilding>().objType = (QuavaNixObjType)id;
            }
        }
        var server = new Server(0);
        server.Start();
        var player = new Player { gpId = "p1", name = "Doctor", warehouseCapacity = warehouseCapacity };
        player.Add(Player.COIN, 5000);
        player.Add(Player.EXP, 300);
        foreach (JToken building in buildings)
        {
            player.buildings.Add(building.DeepClone());
        }
        server.players[player.gpId] = player;
        SocketManager.GetInstance().SetIPAddress("127.0.0.1", server.Port);
        // The login's replies set the game clock to the server's time.
        GameManager.GetInstance().SetCurrentTime(System.DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        JObject profile = player.Profile();
        EventNotificationCenter.GetInstance().Broadcast("fetch_player_info", JsonValue.Parse(profile.ToString()));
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
        // The main scene's item-group ranges (inspector data, not in the project): equipment ids
        // 5xxxx as in GameConfigEquip.
        var tools = new GameObject("KnapsackTools");
        tools.SetActive(false);
        tools.AddComponent<KnapsackTools>().Group = new List<KnapsackGroup> { new KnapsackGroup { type = KnapGroup.Equip, id = 50000, maxId = 59999 } };
        tools.SetActive(true);
        var hudGo = new GameObject("HUD");
        hudGo.SetActive(false);
        Fill(hudGo.AddComponent<QuavaNixHUDManager>());
        hudGo.SetActive(true);
        EngineLoop.RunFrame();
        var canvas = new GameObject("Canvas");
        var mapGo = new GameObject("QuavaNix");
        mapGo.transform.SetParent(canvas.transform);
        var map = WorldTests.MapManager(mapGo);
        EngineLoop.RunFrames(2);
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>Gives a scene or prefab component its unset object and widget parts, as the editor holds them.</summary>
    internal static void Fill(Component component)
    {
        foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (field.FieldType == typeof(GameObject) && field.GetValue(component) as GameObject == null)
            {
                field.SetValue(component, Child(component.gameObject, field.Name));
            }
            else if (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract && field.GetValue(component) as Component == null)
            {
                field.SetValue(component, Child(component.gameObject, field.Name).AddComponent(field.FieldType));
            }
        }
    }

    /// <summary>A first-aid room (13001) placed on the map and built, as the HUD's build button does.</summary>
    static QuavaNixBuilding PlaceAndBuild(Vector2 position)
    {
        foreach (Object prefab in new Object[] { Resources.Load("QuavaNixObj/Building/13001"), Resources.Load<GameObject>("QuavaNixObj/Building/13001") })
        {
            var go = (GameObject)prefab;
            QuavaNixBuilding b = go.GetComponent<QuavaNixBuilding>() ?? go.AddComponent<QuavaNixBuilding>();
            b.objType = (QuavaNixObjType)13001;
            Fill(b);
        }
        var cloud = (GameObject)Resources.Load("QuavaNixObj/Others/BuildCompleteCloud");
        if (cloud.GetComponent<BuildCompleteCloud>() == null)
        {
            Fill(cloud.AddComponent<BuildCompleteCloud>());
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
        ResearchJobTests.Await(() => player.buildings.Count == 1);
        Assert.Equal(4500, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        Assert.Equal(4500, player.Count(Player.COIN));
        Assert.Equal(QuavaNixObjState.Build, building.data.currentState);

        ResearchJobTests.RunGameTimeUntil(() => building.data.currentState == QuavaNixObjState.Normal);
        ResearchJobTests.Await(() => (int)player.buildings[0]["isCompleted"] == 1);

        building.data.UpdateState(QuavaNixObjState.Upgrade);
        ResearchJobTests.Await(() => player.Count(Player.COIN) == 3500);
        Assert.Equal(3500, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        ResearchJobTests.RunGameTimeUntil(() => building.data.level == 1);
        ResearchJobTests.Await(() => (int)player.buildings[0]["info"]["level"] == 1);

        building.data.UpdateState(QuavaNixObjState.ToWarehouse);
        ResearchJobTests.Await(() => (int)player.buildings[0]["isCollect"] == 1);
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
        ResearchJobTests.Await(() => player.buildings.Count == 2);

        cancelled.data.UpdateState(QuavaNixObjState.CancelProcess);
        ResearchJobTests.Await(() => player.buildings.Count == 1);
        Assert.Equal(4000 + 350, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        Assert.Equal(4000 + 350, player.Count(Player.COIN));
        Assert.Single(BuildingManager.GetInstance().GetMyBuildingList(13001));

        spedUp.data.UpdateState(QuavaNixObjState.SpeedUp);
        ResearchJobTests.Await(() => (int)player.buildings[0]["isCompleted"] == 1);
        Assert.Equal(QuavaNixObjState.Normal, spedUp.data.currentState);
        Assert.Equal(9, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));
        Assert.Equal(9, player.Count(Player.DIAMOND));
    }
}
