/*
 * Checks how native SDK notifications, login and logout stats, and share reports reach the game's
 * managers and the server. The first two tests start a fresh host and feed messages straight into
 * MobileUMPSDKManager or StatManager. The share test logs in through ChallengeJobTests.Login and
 * always logs out in its finally block. Native messages are queued, so each test runs engine
 * frames before it checks anything.
 */
using UnityEngine;
using Xunit;

public class PlatformJobTests
{
    [Fact]
    public void TheNativeSdksMessagesReachTheGameOnTheNextFrame()
    {
        GameHost.StartAndLoadConfigs();
        // The message holder is scene content; the native side's receiver is made once per run.
        new GameObject("MobileSDKPlatformMsgHandler").AddComponent<MobileSDKPlatformMsgHandler>();
        MobileUMPSDKManager.noop();
        GamePlatform platform = GamePlatform.GetInstance();
        // The init flag is cleared first, so the later true can only come from the init
        // notification.
        platform.SetInitSDK(false);

        MobileUMPSDKManager.Instance.OnReceiveNativeMessage((int)MobileUMPRespCommand.kSDKInitFinishNotification, "{\"channel\":\"\"}");
        MobileUMPSDKManager.Instance.OnReceiveNativeMessage((int)MobileUMPRespCommand.kLoadAppShopNotification, "{\"diamond_1\":\"US$0.99\"}");
        // Both messages are only queued at this point: neither the init flag nor the shop prices
        // change until the next frame runs.
        Assert.False(platform.IsInitSDK());
        EngineLoop.RunFrame();

        Assert.True(platform.IsInitSDK());
        Assert.Equal("US$0.99", platform.GetPriceText(0.99f, "diamond_1"));
        // diamond_2 got no price from the shop notification, so its text falls back to
        // GetDefaultPrice for the same amount.
        Assert.Equal(platform.GetDefaultPrice(1.99f), platform.GetPriceText(1.99f, "diamond_2"));
    }

    [Fact]
    public void StatsCarryThePlayersRoleOnlyWhileInTheGame()
    {
        GameHost.StartAndLoadConfigs();
        JobScene.GiveProfile("{\"gpId\":\"p1\",\"name\":\"Dr\"}");
        StatManager stats = StatManager.GetInstance();
        stats.OnStat(StatType.LoginServer);
        // After LoginServer the role data carries the profile's gpId as roleId; after LogoutGame
        // the same field is null.
        Assert.Equal("p1", stats.CreateRoleData().Get("roleId").GetString());

        stats.OnStat(StatType.LogoutGame);
        Assert.True(stats.CreateRoleData().Get("roleId").IsNull());
    }

    [Fact]
    public void AShareTheNativeSdkReportsPaysTheShareRewardOnceADay()
    {
        GameServer.Server server = ChallengeJobTests.Login();
        try
        {
            AdsJobTests.TipLine();
            var sdk = new GameObject("MobileSDKPlatformMsgHandler").AddComponent<MobileSDKPlatformMsgHandler>();
            GameServer.Player player = server.players["p1"];
            // The share is reported twice on the same day. ShareCount staying at 1 and the single
            // 5-diamond payment show that the second report is not paid.
            for (int i = 0; i < 2; i++)
            {
                sdk.kResultNotification("{\"cmd\":" + SdkType.CMD_SHARE_SUCCESS + ",\"scene\":1}");
                GameHost.RunUntil(() => SocialManager.GetInstance().ShareCount == 1);
            }
            // These frames let any pending reply for the second report arrive before the totals
            // are read.
            EngineLoop.RunFrames(30);
            // GameConfigValues' shareReward: 5 diamonds.
            Assert.Equal(5, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));
            Assert.Equal(5, player.Count(GameServer.Player.DIAMOND));
            // A fresh login reply from the server's handler 20002 must still show one share.
            Assert.Equal(1, server.handlers[20002](null, new Newtonsoft.Json.Linq.JObject { ["loginId"] = "jc", ["areaId"] = 0 })["gameProfile"]["shareAppCount"]);
        }
        finally
        {
            ChallengeJobTests.Logout(server);
        }
    }
}
