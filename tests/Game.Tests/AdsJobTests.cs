using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class AdsJobTests
{
    /// <summary>
    /// The AppLovin listener object, made once per run by its static constructor and kept across
    /// scenes, as the engine would keep it (the ad networks' state outlives a test's engine).
    /// </summary>
    static void AppLovinListener()
    {
        // Calling any static member runs the class's static constructor first, if it has not run
        // yet.
        AppLovinManager.noop();
        // The search by name keeps this to one listener object, however many tests call this
        // method.
        if (GameObject.Find("AppLovinManager") == null)
        {
            new GameObject("AppLovinManager").AddComponent<AppLovinManager>();
        }
    }

    [Fact]
    public void AnOfflineAdPlaysTheFirstReadyRewardedVideoAndEndsOnce()
    {
        GameHost.StartAndLoadConfigs();
        AppLovinListener();
        int ended = 0;
        AdsManager.GetInstance().ShowAd(AdsManager.ADType.Offline, () => ended++);
        GameHost.RunUntil(() => ended > 0);
        // These extra frames give a second call of the end callback time to happen, so the count
        // check below would catch it.
        EngineLoop.RunFrames(3);
        Assert.Equal(1, ended);
    }

    [Fact]
    public void TheServersWeightsPickTheNetworkAndAZeroWeightTurnsOneOff()
    {
        GameHost.StartAndLoadConfigs();
        JobScene.GiveProfile("{\"gpId\":\"p1\",\"watchedAdvCount\":0}");
        AppLovinListener();
        // With only the second weight non-zero, the test expects UnityAdsHelper's SortWeight to
        // come back 0 and its video not to be ready.
        GameServer.AdsHandlers.weights = new[] { 0, 100, 0, 0 };
        SocketManager.GetInstance().SetSLBIPAddress("127.0.0.1", JobScene.server.Port);
        try
        {
            AdsManager ads = AdsManager.GetInstance();
            ads.UpdateSortWeight();
            GameHost.Await(() => UnityAdsHelper.GetInstance().SortWeight == 0);
            Assert.Equal(0, UnityAdsHelper.GetInstance().SortWeight);
            Assert.False(UnityAdsHelper.GetInstance().IsRewardVideoReady());
            ads.LoadAds();
            GameHost.RunUntil(() => ads.IsRewardVideoReady());

            bool ended = false;
            ads.ShowAd(AdsManager.ADType.GetDiamond, () => ended = true);
            // The shown video is used up: nothing is ready until AppLovin reports its reload.
            Assert.False(ads.IsRewardVideoReady());
            GameHost.RunUntil(() => ended);
        }
        finally
        {
            // The weights and sort weights are static, so every network is set back to 100 here
            // for later tests; finally runs this even when an assert above fails.
            GameServer.AdsHandlers.weights = new[] { 100, 100, 100, 100 };
            UnityAdsHelper.GetInstance().SortWeight = 100;
            VungleAdsHelper.GetInstance().SortWeight = 100;
            AdConolyAdsHelper.GetInstance().SortWeight = 100;
        }
    }

    /// <summary>The tip line prefab every short tip (WeakTip.CreateTip) shows.</summary>
    internal static void TipLine()
    {
        GameHost.AuthorPrefab<UIPanel>("GuiPrefab/Tip/TipChild");
        GameHost.AuthorPrefab<TipOpenAnim>("GuiPrefab/Tip/TipChild");
        GameHost.Fill(GameHost.AuthorPrefab<TipChildController>("GuiPrefab/Tip/TipChild"), 1);
    }

    [Fact]
    public void TheAdVehiclePaysDiamondsForAWatchedAdUntilTheDaysCapThenCoins()
    {
        // One diamond reward left today.
        GameServer.Server server = ChallengeJobTests.Login(p => GameServer.AdsHandlers.State(p)["watchedAdvCount"] = GlobalConfig.GetInstance().maxAdvCount - 1);
        try
        {
            TipLine();
            var go = new GameObject("AdvertisingVehicles");
            // The object stays inactive until its parts are assigned, so the component's start-up
            // code already sees hasTip, hasDiamond and hasMoney.
            go.SetActive(false);
            QuavaNix.AdvertisingVehicles car = go.AddComponent<QuavaNix.AdvertisingVehicles>();
            car.hasTip = GameHost.Child(go, "Tip");
            car.hasDiamond = GameHost.Child(go, "Diamond");
            car.hasMoney = GameHost.Child(go, "Money");
            go.SetActive(true);
            AdsManager ads = AdsManager.GetInstance();
            GameServer.Player player = server.players["p1"];
            for (int i = 0; i < 2; i++)
            {
                car.WhatchADEnd();
                GameHost.RunUntil(() => ads.watchedAdv);
                Assert.Equal(i == 0, car.hasDiamond.activeSelf);
                Assert.Equal(i == 1, car.hasMoney.activeSelf);
                car.OnEventClick(go);
                // Waits for watchedAdv to clear, so the next pass's RunUntil waits on a new watch
                // rather than the old one.
                GameHost.RunUntil(() => !ads.watchedAdv);
            }
            Assert.True(ads.IsMax());
            Assert.Equal(GlobalConfig.GetInstance().maxAdvCount, (int)GameServer.AdsHandlers.State(player)["watchedAdvCount"]);
            Assert.Equal(GameServer.AdsHandlers.AD_DIAMONDS, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));
            Assert.Equal(GameServer.AdsHandlers.AD_DIAMONDS, player.Count(GameServer.Player.DIAMOND));
            Assert.Equal(1000 + GameServer.AdsHandlers.AD_COINS, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
            Assert.Equal(1000 + GameServer.AdsHandlers.AD_COINS, player.Count(GameServer.Player.COIN));
        }
        finally
        {
            ChallengeJobTests.Logout(server);
        }
    }
}
