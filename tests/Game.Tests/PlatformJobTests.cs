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
        platform.SetInitSDK(false);

        MobileUMPSDKManager.Instance.OnReceiveNativeMessage((int)MobileUMPRespCommand.kSDKInitFinishNotification, "{\"channel\":\"\"}");
        MobileUMPSDKManager.Instance.OnReceiveNativeMessage((int)MobileUMPRespCommand.kLoadAppShopNotification, "{\"diamond_1\":\"US$0.99\"}");
        Assert.False(platform.IsInitSDK());
        EngineLoop.RunFrame();

        Assert.True(platform.IsInitSDK());
        Assert.Equal("US$0.99", platform.GetPriceText(0.99f, "diamond_1"));
        Assert.Equal(platform.GetDefaultPrice(1.99f), platform.GetPriceText(1.99f, "diamond_2"));
    }

    [Fact]
    public void StatsCarryThePlayersRoleOnlyWhileInTheGame()
    {
        GameHost.StartAndLoadConfigs();
        JobScene.GiveProfile("{\"gpId\":\"p1\",\"name\":\"Dr\"}");
        StatManager stats = StatManager.GetInstance();
        stats.OnStat(StatType.LoginServer);
        Assert.Equal("p1", stats.CreateRoleData().Get("roleId").GetString());

        stats.OnStat(StatType.LogoutGame);
        Assert.True(stats.CreateRoleData().Get("roleId").IsNull());
    }
}
