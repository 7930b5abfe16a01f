using System;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 9, money, bag and shops: the player's bag, exp and level as the login fills them, and the
/// cost and reward rules every shop and reward path goes through.
/// </summary>
public class MoneyJobTests : IDisposable
{
    Server server;

    /// <summary>The player logged in on the server stand-in with the extra profile fields (GameHost.LogIn).</summary>
    public static Server Enter(Player player, JObject extra = null)
    {
        return GameHost.LogIn(player, extra);
    }

    Player Login(long coins, long diamonds, long exp)
    {
        var player = new Player { gpId = "p1", name = "Doctor" };
        long[] counts = { coins, diamonds, exp };
        int[] types = { Player.COIN, Player.DIAMOND, Player.EXP };
        for (int i = 0; i < types.Length; i++)
        {
            if (counts[i] > 0)
            {
                player.bag[types[i]] = counts[i];
            }
        }
        server = Enter(player);
        return player;
    }

    public void Dispose()
    {
        if (server != null)
        {
            server.Stop();
        }
    }

    [Fact]
    public void ProfileFillsTheBagAndAServerRewardRaisesTheLevel()
    {
        Login(500, 30, 150);
        KnapsackManager bag = KnapsackManager.GetInstance();
        Assert.Equal(500, bag.GetItemNum(KnapsackType.Coin));
        Assert.Equal(2, PlayerInfo.GetInstance().GetLevel());

        // A server reply as the shops and tasks send it: rewards and costs processed together.
        bag.ProcessCurrency(JsonValue.Parse("{\"rewardInfo\":[{\"type\":101,\"num\":200},{\"type\":100003,\"num\":200}],"
            + "\"costInfo\":[{\"type\":102,\"num\":10}]}"));
        Assert.Equal(700, bag.GetItemNum(KnapsackType.Coin));
        Assert.Equal(20, bag.GetItemNum(KnapsackType.Diamond));
        Assert.Equal(3, PlayerInfo.GetInstance().GetLevel());
        Assert.Equal(50, PlayerInfo.GetInstance().GetCurrentStepExp());
    }

    /// <summary>
    /// After a real login, a letter's exp (its entry in the main UI's message centre, paid by the
    /// server, 22311) takes the player past level 2:
    /// the client pays level 2's reward as the main UI shows the level-up, and the server pays the same.
    /// </summary>
    [Fact]
    public void ServerPaidExpThatReachesALevelPaysItsRewardOnBothSides()
    {
        server = SceneContent.StartServer();
        LoginTests.FirstLogin(server);
        Player player = server.players[PlayerInfo.GetInstance().GetGpId()];
        player.bag[Player.EXP] = 95;
        MessageHandlers.AddLetter(player, "L1", 31001);
        MainUIController ui = LoginTests.SecondLaunch(server);
        MessageJobTests.AuthorThanksPanel();
        GameHost.AuthorPrefab<UIPanel>(HospitalLevelUpRewardPanelController.GUI_PATH);
        HospitalLevelUpRewardPanelController panel = GameHost.AuthorPanel<HospitalLevelUpRewardPanelController>(HospitalLevelUpRewardPanelController.GUI_PATH);
        panel.levelUpContent.AddComponent<NormalOpenAnim>();
        GameHost.Fill(panel.rewardPre.AddComponent<KnapsackItemController>());
        GameHost.Fill(panel.buildingPre.AddComponent<BuildItemControl>());
        GameHost.Fill(panel.technologyPre.AddComponent<UnlockTechnologyItemControl>());
        long coins = player.Count(Player.COIN), diamonds = player.Count(Player.DIAMOND);

        // The letter's entry in the main UI's message centre opens the letter.
        SceneContent.Click(ui.msgCenter.mParent.GetComponentInChildren<MsgItemControl>(true).gameObject);
        SceneContent.Click(UIManager.GetInstance().GetUIAnchor().GetComponentInChildren<MsgThanks>().mExpBtn);
        GameHost.Await(() => PlayerInfo.GetInstance().GetLevel() == 2);
        StaffJobTests.Settle();
        Assert.Equal(coins + 400, player.Count(Player.COIN));
        Assert.Equal(diamonds + 5, player.Count(Player.DIAMOND));
        Assert.Equal(coins + 400, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        Assert.Equal(diamonds + 5, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));
    }

    [Fact]
    public void AConfigRewardKeepsItsCountOnceInTheBag()
    {
        Login(500, 0, 0);
        KnapsackManager bag = KnapsackManager.GetInstance();
        // The level-up reward of level 2 (400 coins, 5 diamonds) into a bag holding no diamonds.
        RewardInfo levelReward = PlayerInfo.GetInstance().GetLevelConfigByLevel(2).rewardInfo;
        bag.ProcessCurrency(levelReward);
        bag.CostItem(KnapsackType.Diamond, 3);
        bag.AddItem(KnapsackType.Diamond, 10);

        Assert.Equal(12, bag.GetItemNum(KnapsackType.Diamond));
        Assert.Equal(5, levelReward.GetItems().Find(i => i.type == KnapsackType.Diamond).num);
    }

    [Fact]
    public void ACostPassesOnlyWhenEveryItemIsHeld()
    {
        Login(500, 30, 0);
        KnapsackManager bag = KnapsackManager.GetInstance();
        RewardInfo cost = new RewardInfo();
        cost.AddCostItem(new KnapsackItem(KnapsackType.Coin, 400));
        cost.AddCostItem(new KnapsackItem(KnapsackType.Diamond, 40));

        Assert.False(bag.IsCostInfoEnough(cost));
        bag.AddItem(KnapsackType.Diamond, 10);
        int paid = 0;
        Assert.True(bag.IsCostInfoEnough(cost, true, go => paid++));
        Assert.Equal(1, paid);

        // Spending to zero removes the entry, and a later cost of it fails.
        bag.ProcessCurrency(cost);
        Assert.Equal(100, bag.GetItemNum(KnapsackType.Coin));
        Assert.False(bag.HasItem(KnapsackType.Diamond));
        Assert.False(bag.IsItemEnough(KnapsackType.Diamond, 1));
    }

    [Fact]
    public void ACashPackIsOrderedThroughTheStoreAndStaysUnpaid()
    {
        Player player = Login(0, 30, 0);
        // The store SDK's message holder is scene content.
        new GameObject("MobileSDKPlatformMsgHandler").AddComponent<MobileSDKPlatformMsgHandler>();
        SocketManager.GetInstance().SetSLBIPAddress("127.0.0.1", server.Port);
        ShopManager shop = ShopManager.GetInstance();
        shop.LoadAppShopPrice();
        GameHost.Await(() => shop.GetCashGoods(CashShopType.DiamondShop).Count > 0);
        CashGoodsInfo pack = shop.GetCashGoods(CashShopType.DiamondShop)[0];

        // What the diamond shop's row does: order the pack, then hand the order to the store.
        JsonValue order = null;
        shop.CreateOrder(pack.id_, json => order = json, json => order = json);
        GameHost.Await(() => order != null);
        GamePlatform.GetInstance().Pay(order, pack);
        EngineLoop.RunFrames(60);

        Assert.False(string.IsNullOrEmpty(order.Get("orderNo").GetString()));
        Assert.Equal(30, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));
        Assert.Equal(30, player.Count(Player.DIAMOND));
    }

    static void Click(GameObject button)
    {
        UIEventListener.Get(button).onClick(button);
    }

    [Fact]
    public void TheCoinShopSellsItsPacksForDiamonds()
    {
        Player player = Login(0, 30, 0);
        GameObject shopPrefab = GameHost.AuthorPrefab("GuiPrefab/Shop/CoinShop", typeof(UIPanel), typeof(UIComponent), typeof(CoinShopController));
        CoinShopController shopPanel = shopPrefab.GetComponent<CoinShopController>();
        shopPanel.mChild.AddComponent<CoinItemControl>().infoControl = shopPanel.mChild.AddComponent<GoodItemControl>();
        SceneContent.AuthorDialogPrefab();
        GameHost.AuthorPrefab("GUI/Base/MaskPanel", typeof(UIPanel), typeof(UITexture));

        // The shop lists the coin packs of its table; buying the first asks, then pays 10 diamonds.
        CoinShopController shop = CoinShopController.Create();
        CoinItemControl[] rows = shop.mParent.GetComponentsInChildren<CoinItemControl>();
        Assert.Equal(3, rows.Length);
        Click(rows[0].gameObject);
        ConfirmDlg confirm = UIManager.GetInstance().GetUIAnchor().GetComponentInChildren<ConfirmDlg>();
        Click(confirm.mConfirmBtn);
        GameHost.Await(() => KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin) > 0);

        Assert.Equal(1000, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        Assert.Equal(20, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));
        Assert.Equal(20, player.Count(Player.DIAMOND));
    }

    [Fact]
    public void TheShopCenterSellsItsGoodsForTheirCost()
    {
        Player player = Login(0, 30, 0);
        int bought = 0;
        SystemDelegate.IntDelegate onBuy = id => bought = id;
        ShopCenterManager.GetInstance().OnBuyEvent += onBuy;
        ShopCenterManager.GetInstance().BuyShop(1);
        GameHost.Await(() => bought == 1);
        ShopCenterManager.GetInstance().OnBuyEvent -= onBuy;

        Assert.Equal(1, KnapsackManager.GetInstance().GetItemNum(KnapsackType.SmallMoneyGrubber));
        Assert.Equal(20, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));
        Assert.Equal(20, player.Count(Player.DIAMOND));
    }

    [Fact]
    public void SkinsStayWithTheAccountThatOwnsThem()
    {
        server = Enter(new Player { gpId = "p1", name = "Doctor" }, new JObject { ["sceneInfo"] = new JArray(1), ["sceneId"] = 1 });
        Assert.True(ShopCenterManager.GetInstance().isExistSceneSkinOfId(1));

        // Another account logs in on the same device, after the logout's clearing.
        server.Stop();
        server = Enter(new Player { gpId = "p2", name = "Nurse" });
        Assert.False(ShopCenterManager.GetInstance().isExistSceneSkinOfId(1));
        Assert.Equal(0, ShopCenterManager.GetInstance().GetCurrentUseSceneSkinId());
    }
    /// <summary>
    /// Items the player lacks are bought from the need-item dialog at their diamonds, and sold from the
    /// sale panel at their price, on both sides; a purchase the server finds unaffordable gives nothing.
    /// </summary>
    [Fact]
    public void BagItemsAreBoughtForDiamondsAndSoldForTheirPrice()
    {
        var player = new Player { gpId = "p1", name = "Doctor" };
        player.Add(Player.DIAMOND, 10);
        server = Enter(player);
        ConfirmDlg dlg = GameHost.AuthorPrefab("GuiPrefab/panel_ConfirmDlg", typeof(UIPanel), typeof(UIComponent), typeof(MaskLayerProducer), typeof(ConfirmDlg)).GetComponent<ConfirmDlg>();
        GameHost.Fill(dlg.mRewardChild.AddComponent<KnapsackItemController>());
        SalePanelController sale = GameHost.AuthorPrefab("GuiPrefab/Bag/Panel_Sale", typeof(UIPanel), typeof(UIComponent), typeof(SalePanelController)).GetComponent<SalePanelController>();
        GameHost.Fill(sale.mSingel.AddComponent<KnapsackItemController>());
        Func<int, ConfirmDlg> need = num =>
        {
            var items = new RewardInfo();
            items.AddRewardItem(new KnapsackItem(44001, num));
            return ConfirmDlg.CreateNeedItem(items, null).GetComponent<ConfirmDlg>();
        };

        // Three at 2 diamonds each.
        Click(need(3).mBuyItemBtn);
        GameHost.RunUntil(() => KnapsackManager.GetInstance().GetItemNum(44001) == 3, 20000);
        Assert.Equal(4, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));
        Assert.Equal(4, player.Count(Player.DIAMOND));

        // The diamonds spent elsewhere: the server refuses the next one.
        player.Add(Player.DIAMOND, -4);
        Click(need(1).mBuyItemBtn);
        // All three sold at 20 coins each.
        SalePanelController panel = SalePanelController.Create(new KnapsackItem(44001, 3));
        Click(panel.mMaxBtn);
        Click(panel.mConfirmBtn);
        GameHost.RunUntil(() => KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin) == 60, 20000);
        Assert.Equal(60, player.Count(Player.COIN));
        Assert.Equal(0, KnapsackManager.GetInstance().GetItemNum(44001));
        Assert.Equal(0, player.Count(44001));
        Assert.Equal(4, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));
    }
    /// <summary>
    /// A skin bought in the shop centre is the player's on the server, as the next resync of the
    /// player's data shows.
    /// </summary>
    [Fact]
    public void ABoughtSkinComesBackWithThePlayersData()
    {
        Player player = Login(0, 60, 0);
        int bought = 0;
        SystemDelegate.IntDelegate onBuy = id => bought = id;
        ShopCenterManager.GetInstance().OnBuyEvent += onBuy;
        ShopCenterManager.GetInstance().BuyShop(3);
        GameHost.RunUntil(() => bought == 3, 20000);
        ShopCenterManager.GetInstance().OnBuyEvent -= onBuy;
        Assert.Equal(10, player.Count(Player.DIAMOND));

        HTSceneManager.GetInstance().SyncBasicData();
        GameHost.Await(() => ShopCenterManager.GetInstance().isExistSceneSkinOfId(1));
    }
}
