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
        GameHost.StartAndLoadConfigs();
        // The managers hold the previous session's player until the return to the login clears them.
        GameModuleManager.GetInstance().ClearData();
        PrepareSceneForReplies();
        var server = new Server(0);
        server.Start();
        var player = new Player { gpId = "p1", name = "Doctor" };
        player.Add(Player.COIN, coins);
        player.Add(Player.DIAMOND, 50);
        player.Add(Player.EXP, exp);
        server.players[player.gpId] = player;
        player.data["research"] = technologyInfo.DeepClone();
        PlatformMetaData.Instance.topSLBPort = server.Port;
        SocketManager.GetInstance().SetIPAddress("127.0.0.1", server.Port);
        JObject profile = player.Profile();
        profile["technologyInfo"] = technologyInfo;
        EventNotificationCenter.GetInstance().Broadcast("fetch_player_info", JsonValue.Parse(profile.ToString()));
        return player;
    }

    /// <summary>
    /// What the loading-mask and tip prefabs hold (prefabs are engine assets, not in the project):
    /// replies charge and reward through the tip, and blocking commands show the mask; and the
    /// scene's signing settings (serialized in the scene, not in the project): a test value.
    /// </summary>
    internal static void PrepareSceneForReplies()
    {
        if (SeekletManager.GetInstance() == null)
        {
            var seeklets = new GameObject("SeekletManager");
            seeklets.SetActive(false);
            seeklets.AddComponent<SeekletManager>().ysArray = new[] { new SeekletManager.SeekletPair { keyName = "cryptSign", value = "test" } };
            seeklets.SetActive(true);
        }
        GameHost.AuthorPrefab<UIPanel>("Prefab/LoadingMaskLayer");
        GameHost.AuthorPrefab<LoadingMaskLayerController>("Prefab/LoadingMaskLayer");
        GameHost.AuthorPrefab<UIPanel>("GuiPrefab/Tip/TipPanel");
        WeakTip tip = GameHost.AuthorPrefab<WeakTip>("GuiPrefab/Tip/TipPanel");
        if (tip.mOffsetTop == null)
        {
            tip.mOffsetTop = Child(tip.gameObject, "Top");
            tip.mOffsetTop.AddComponent<UIGrid>();
            tip.mOffsetBottom = Child(tip.gameObject, "Bottom");
            tip.mOffsetCenter = Child(tip.gameObject, "Center");
            tip.mRewardParent = Child(tip.gameObject, "Reward");
        }
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>Runs frames until the condition holds, giving the server's replies real time to arrive.</summary>
    internal static void Await(System.Func<bool> done)
    {
        GameHost.Await(done);
    }

    /// <summary>
    /// Runs the game a second a frame until the condition holds. The replies on their way set the
    /// game clock back to the server's, so a fixed run could end short.
    /// </summary>
    internal static void RunGameTimeUntil(System.Func<bool> done)
    {
        GameHost.Await(done, 1f);
    }

    [Fact]
    public void ScienceUnlocksAtItsLevelAndItsNextLevelIsResearchedOverTime()
    {
        Login(300, 5000, new JArray());
        TechnologyManager tech = TechnologyManager.GetInstance();
        Await(() => tech.mTechInfo.Contains((ScienceType)1) && tech.mTechInfo.Contains((ScienceType)2));
        var studied = new List<int>();
        EventNotificationCenter.GetInstance().AddListener<int, int>("study_science", (id, level) => studied.Add(id * 10 + level));

        tech.OnUpScience(1);
        Await(() => tech.IsHaveLevelUpInfo());
        Assert.Equal(5000 - 600, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        Assert.False(tech.IsHaveTechnology((ScienceType)1, 2));
        Assert.Equal(1, tech.GetCurTechConfig((ScienceType)1).level);

        RunGameTimeUntil(() => studied.Count > 0);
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
        Await(() => tech.IsHaveLevelUpInfo());

        tech.OnSpeedScience(2, () => tech.mTechInfo.UpdateInfo((ScienceType)2, tech.GetTechConfig((ScienceType)2, 2)));
        Await(() => studied.Count > 0);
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
        Await(() => tech.mTechInfo.Contains((ScienceType)2));
        tech.OnUpScience(1);
        EngineLoop.RunFrames(30);
        Await(() => SocketManager.GetInstance() != null && LoadingMaskLayerController.Instance == null);
        Assert.False(tech.IsHaveLevelUpInfo());
        Assert.Equal(1, tech.mTechInfo.configDic[(ScienceType)1].level);
        Assert.Equal(100, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
    }
}
