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
        AppLovinManager.noop();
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
        EngineLoop.RunFrames(3);
        Assert.Equal(1, ended);
    }

    [Fact]
    public void TheServersWeightsPickTheNetworkAndAZeroWeightTurnsOneOff()
    {
        GameHost.StartAndLoadConfigs();
        JobScene.GiveProfile("{\"gpId\":\"p1\",\"watchedAdvCount\":0}");
        AppLovinListener();
        JobScene.server.handlers[310] = (player, request) => new JObject { ["adsWeight"] = new JArray(0, 100, 0, 0) };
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
            JobScene.server.handlers.Remove(310);
            UnityAdsHelper.GetInstance().SortWeight = 100;
            VungleAdsHelper.GetInstance().SortWeight = 100;
            AdConolyAdsHelper.GetInstance().SortWeight = 100;
        }
    }
}
