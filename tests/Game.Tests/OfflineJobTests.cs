using System;
using GameServer;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// Job 23, offline earnings: the mode's switch and the earnings of the time away that the login brings,
/// collected once or doubled, against the server stand-in.
/// </summary>
public class OfflineJobTests : IDisposable
{
    /// <summary>
    /// Set by each test so that Dispose logs out of that test's server; xUnit makes a new instance
    /// for each test.
    /// </summary>
    Server server;

    public void Dispose()
    {
        ChallengeJobTests.Logout(server);
    }

    /// <summary>
    /// Sets the player's offline state before the login answers, so the login itself brings the
    /// time away and a one-entry coin reward.
    /// </summary>
    static Server LoginAway(long seconds, int coins)
    {
        return ChallengeJobTests.Login(player =>
        {
            JObject state = OfflineHandlers.State(player);
            state["isOfflineMode"] = 1;
            state["offlineTime"] = seconds;
            state["rewardInfo"] = new JArray(new JObject { ["type"] = Player.COIN, ["num"] = coins });
        });
    }

    [Fact]
    public void EarningsBroughtByTheLoginAreCollectedOnce()
    {
        server = LoginAway(7200, 300);
        OffilineModeManager offline = OffilineModeManager.GetInstance();
        Assert.True(offline.IsOpen());
        Assert.True(offline.GetIsShow());
        Assert.Equal(7200, offline.GetOfflineTime());
        Assert.Equal(300, offline.GetReward().GetItems()[0].num);

        bool collected = false;
        offline.Receive(false, () => collected = true);
        GameHost.RunUntil(() => collected, 3000);
        // Client and server both end at 1300, which is a starting 1000 plus the 300 collected
        // once.
        Assert.Equal(1300, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        Assert.False(offline.GetIsShow());
        Assert.Empty(offline.GetReward().GetItems());
        Assert.Equal(1300, server.players["p1"].Count(Player.COIN));
    }

    [Fact]
    public void DoubledEarningsAndTheSwitchFollowTheServer()
    {
        server = LoginAway(600, 50);
        OffilineModeManager offline = OffilineModeManager.GetInstance();
        bool collected = false;
        offline.Receive(true, () => collected = true);
        GameHost.RunUntil(() => collected, 3000);
        // Collecting with doubling turns 50 into 100, so 1000 rises to 1100.
        Assert.Equal(1100, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));

        bool switched = false;
        offline.SetOpen(false, () => switched = true);
        GameHost.RunUntil(() => switched, 3000);
        Assert.False(offline.IsOpen());
        Assert.Equal(0, (int)OfflineHandlers.State(server.players["p1"])["isOfflineMode"]);
    }

    [Fact]
    public void TimeAwayWithTheModeOnEarnsWhatTheTreatmentRoomsWould()
    {
        // An hour away; one built room 11002 at level 0 cures a patient every 20 s for 50 coins.
        server = ChallengeJobTests.Login(player =>
        {
            player.buildings.Add(new JObject { ["buildId"] = "b1", ["configId"] = 11002, ["isCompleted"] = 1, ["info"] = new JObject { ["level"] = 0 } });
            JObject state = OfflineHandlers.State(player);
            state["isOfflineMode"] = 1;
            state["lastSeen"] = Server.Now() - 3600;
        });
        OffilineModeManager offline = OffilineModeManager.GetInstance();
        Assert.True(offline.GetIsShow());
        // The range allows for seconds passing between setting lastSeen and the login reading it.
        Assert.InRange(offline.GetOfflineTime(), 3600, 3619);
        // 3600 s at one cure every 20 s gives 180 cures, and 180 times 50 coins is 9000; added to
        // the 1000 already in the bag, that gives the 10000 below.
        Assert.Equal(9000, offline.GetReward().GetItems()[0].num);

        bool collected = false;
        offline.Receive(false, () => collected = true);
        GameHost.RunUntil(() => collected, 3000);
        Assert.Equal(10000, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        Assert.Equal(10000, server.players["p1"].Count(Player.COIN));
    }
}
