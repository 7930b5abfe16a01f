using System.Collections.Generic;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class ResearchJobTests
{
    /// <summary>
    /// Configs loaded, a player of the given exp on the server stand-in, the game pointed at it, and
    /// the player's profile given to the managers as the login does.
    /// </summary>
    static Player Login(long exp, long coins, JArray technologyInfo)
    {
        var player = new Player { gpId = "p1", name = "Doctor" };
        player.Add(Player.COIN, coins);
        player.Add(Player.DIAMOND, 50);
        player.bag[Player.EXP] = exp;
        player.data["research"] = technologyInfo.DeepClone();
        GameHost.LogIn(player, new JObject { ["technologyInfo"] = technologyInfo });
        return player;
    }

    [Fact]
    public void ScienceUnlocksAtItsLevelAndItsNextLevelIsResearchedOverTime()
    {
        Login(300, 5000, new JArray());
        TechnologyManager tech = TechnologyManager.GetInstance();
        GameHost.Await(() => tech.mTechInfo.Contains((ScienceType)1) && tech.mTechInfo.Contains((ScienceType)2));
        var studied = new List<int>();
        EventNotificationCenter.GetInstance().AddListener<int, int>("study_science", (id, level) => studied.Add(id * 10 + level));

        tech.OnUpScience(1);
        GameHost.Await(() => tech.IsHaveLevelUpInfo());
        Assert.Equal(5000 - 600, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        Assert.False(tech.IsHaveTechnology((ScienceType)1, 2));
        Assert.Equal(1, tech.GetCurTechConfig((ScienceType)1).level);

        GameHost.RunGameTimeUntil(() => studied.Count > 0);
        Assert.Equal(new List<int> { 12 }, studied);
        Assert.True(tech.IsHaveTechnology((ScienceType)1, 2));
        Assert.False(tech.IsHaveLevelUpInfo());
    }

    /// <summary>
    /// A running research finished at once for diamonds, as the science panels do it: the diamonds
    /// are charged, the next level is owned at once and announced once, not again by the checker.
    /// </summary>
    [Fact]
    public void SpeedUpFinishesRunningResearchAtOnceForDiamonds()
    {
        Login(300, 5000, JArray.Parse("[{id:1,level:1,levelUpEndTime:0},{id:2,level:1,levelUpEndTime:0}]"));
        TechnologyManager tech = TechnologyManager.GetInstance();
        var studied = new List<int>();
        EventNotificationCenter.GetInstance().AddListener<int, int>("study_science", (id, level) => studied.Add(id * 10 + level));
        tech.OnUpScience(2);
        GameHost.Await(() => tech.IsHaveLevelUpInfo());

        tech.OnSpeedScience(2, () => tech.mTechInfo.UpdateInfo((ScienceType)2, tech.GetTechConfig((ScienceType)2, 2)));
        GameHost.Await(() => studied.Count > 0);
        Assert.Equal(50 - 1, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));
        Assert.True(tech.IsHaveTechnology((ScienceType)2, 2));
        EngineLoop.RunFor(125, 1f);
        Assert.Equal(new List<int> { 22 }, studied);
    }

    /// <summary>A research the server refuses (coins short) leaves the progress and the purse as they were.</summary>
    [Fact]
    public void RefusedResearchLeavesProgressUnchanged()
    {
        Login(300, 100, JArray.Parse("[{id:1,level:1,levelUpEndTime:0}]"));
        TechnologyManager tech = TechnologyManager.GetInstance();
        GameHost.Await(() => tech.mTechInfo.Contains((ScienceType)2));
        tech.OnUpScience(1);
        EngineLoop.RunFrames(30);
        GameHost.Await(() => SocketManager.GetInstance() != null && LoadingMaskLayerController.Instance == null);
        Assert.False(tech.IsHaveLevelUpInfo());
        Assert.Equal(1, tech.mTechInfo.configDic[(ScienceType)1].level);
        Assert.Equal(100, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
    }
}
