using System;
using GameServer;
using QuavaNix;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 7, staff: a worker's level, exp and powers as the server's worker data gives them, and the
/// equipment the workers wear.
/// </summary>
public class StaffJobTests : IDisposable
{
    Server server;

    /// <summary>The player's data with the given worker and equipment rows, as the login gives it.</summary>
    void Login(JArray workers, JArray equips, long exp = 0)
    {
        var player = new Player { gpId = "p1", name = "Doctor" };
        player.Add(Player.COIN, 5000);
        if (exp > 0)
        {
            player.Add(Player.EXP, exp);
        }
        foreach (JToken worker in workers)
        {
            player.workers.Add(worker);
        }
        server = MoneyJobTests.Enter(player, new JObject { ["equipInfo"] = equips });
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
    static void Settle()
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
    public void EquipmentBonusesFollowWhatIsWornAndSoldEquipmentLeavesOnlyItself()
    {
        Login(new JArray(), new JArray(Equip("e1", 50001, 3), Equip("e2", 50001, 4), Equip("e3", 50002, 2)));
        var info = new ClerkInfo(JsonValue.Parse(Worker("w1", 21001, 0, new JArray(Equip("e0", 50001, 5))).ToString()));
        Assert.Equal(5, info.extraAbility);

        // One item a wear position: a second one there is refused, and taking it off drops its bonus.
        info.addEquip(WearPos.Neck, EquipManager.GetEquipInfo("e1"));
        Assert.Equal(5, info.extraAbility);
        info.removeEquip(info.equipments[0]);
        Assert.Equal(0, info.extraAbility);

        // Selling one item of a quality keeps the others of that quality in the bag's quality list.
        EquipManager.GetInstance().SaleQualityEquip(new System.Collections.Generic.List<EquipInfo> { EquipManager.GetEquipInfo("e1") });
        Assert.Null(EquipManager.GetEquipInfo("e1"));
        Assert.Equal(new[] { "e2" }, EquipManager.GetEquipInfosByQuality(Quality.D).ConvertAll(e => e.equipId).ToArray());
    }

    [Fact]
    public void AnEliteWorkersOfferOpensAfterEnoughDeathsUnlessTheEliteIsOwned()
    {
        Login(new JArray(), new JArray(), 300);
        Assert.False(WorkerSaleManager.GetInstance().CheckLevel());
        // The cash shop's packs, loaded at login from the store server.
        SocketManager.GetInstance().SetSLBIPAddress("127.0.0.1", server.Port);
        ShopManager.GetInstance().LoadAppShopPrice();
        GameHost.RunUntil(() => ShopManager.GetInstance().GetCashGoodByType(22016) != null, 20000);
        MoneyJobTests.AuthorPrefab("GuiPrefab/Panel_WorkerAct", typeof(UIPanel), typeof(WorkerSaleController));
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
        var player = new Player { gpId = "p1", name = "Doctor" };
        player.Add(Player.COIN, 5000);
        foreach (JObject worker in workers)
        {
            player.workers.Add(worker);
        }
        WorldTests.EnterMap(() =>
        {
            GameModuleManager.GetInstance().ClearData();
            server = new Server(0);
            server.Start();
            server.players[player.gpId] = player;
            SocketManager.GetInstance().SetIPAddress("127.0.0.1", server.Port);
            EventNotificationCenter.GetInstance().Broadcast("fetch_player_info", JsonValue.Parse(player.Profile().ToString()));
        });
        foreach (int id in new[] { 21001, 22001 })
        {
            QuavaNixClerk clerk = WorldTests.Prefab<QuavaNixClerk>("Clerk/" + id, (QuavaNixObjType)id);
            if (clerk.skillEffect == null)
            {
                clerk.dragPointTip = WorldTests.Part(clerk.gameObject, "DragTip").AddComponent<Image>();
                clerk.dragPointRedTip = WorldTests.Part(clerk.gameObject, "DragRedTip").AddComponent<Image>();
                clerk.bottomLight = WorldTests.Part(clerk.gameObject, "BottomLight");
                clerk.arrowGo = WorldTests.Part(clerk.gameObject, "Arrow");
                clerk.skillEffect = WorldTests.Part(clerk.gameObject, "Skill").AddComponent<Anim2DController>();
                clerk.energyEffect = WorldTests.Part(clerk.gameObject, "Energy").AddComponent<Anim2DController>();
            }
        }
        ClerkManager.GetInstance().InitNetInfo();
        EngineLoop.RunFrames(2);
        return player;
    }

    /// <summary>A worker row as the server keeps it, with its state fields.</summary>
    static JObject OnDuty(string id, int configId, int energy, int mood)
    {
        JObject worker = Worker(id, configId, 0);
        worker["status"] = 1;
        worker["energy"] = energy;
        worker["mood"] = mood;
        worker["lastAddTime"] = 0;
        worker["lastMinusTime"] = GameManager.GetInstance().GetCurrentTime();
        return worker;
    }

    [Fact]
    public void Probe()
    {
        Player player = EnterMapWith(OnDuty("w1", 21001, 40, 100));
        ClerkInfo info = ClerkManager.GetInstance().GetClerkInfo("w1");
        for (int i = 0; i < 20; i++)
        {
            Console.WriteLine(info.currentState + " " + info.energy + " " + info.mood.current + " " + info.clerk.gridPos + " " + (info.clerk.mainAI == null ? "" : info.clerk.mainAI.currentState.ToString()));
            EngineLoop.RunFor(10, 1f);
        }
    }
}
