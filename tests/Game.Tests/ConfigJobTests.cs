/*
 * Checks that configs load into the managers from the shipped tables, that every basic text label
 * maps to its own key, and that the config sync picks out and stores changed tables. The first and
 * third tests start the engine and load the configs through GameHost. The last test starts a
 * server that serves a changed table from a temporary folder. It then logs in for the first time,
 * starts again with the saved folder kept, and checks that the changed value survives both steps.
 */
using System.Collections.Generic;
using Xunit;

public class ConfigJobTests
{
    [Fact]
    public void LoadConfigsFillsEveryManagerFromTheShippedTables()
    {
        GameHost.StartAndLoadConfigs();

        KnapsackItem cost = BuildingManager.GetInstance().GetBuildingConfig(11001).GetFirstCostInfo();
        Assert.Equal(KnapsackType.Coin, cost.type);
        Assert.Equal(500, cost.num);
        Assert.Equal(100, PlayerInfo.GetInstance().GetTotalExpByLevel(2));
        // 120 total exp lies past level 2's threshold of 100, so the level worked out is 2.
        Assert.Equal(2, PlayerInfo.GetInstance().CheckLevelByTotalExp(120, true));
    }

    [Fact]
    public void EveryBasicTextLabelLooksUpItsOwnKey()
    {
        foreach (string key in System.Enum.GetNames(typeof(LanguageBasicKey)))
        {
            // Each enum name is parsed back to its value and must give the same string, so a label
            // whose key string differs from its name fails here.
            Assert.Equal(key, new LanguageBasicTextPair { basicKey = System.Enum.Parse<LanguageBasicKey>(key) }.GetKeyStr());
        }
    }

    [Fact]
    public void ConfigSyncDownloadsOnlyTablesWhoseMd5Differs()
    {
        GameHost.StartAndLoadConfigs();
        ConfigFileManager manager = ConfigFileManager.GetInstance();
        manager.Init();
        string shipped = Md5Sum.Encode(((UnityEngine.TextAsset)UnityEngine.Resources.Load("Config/GameConfigPlots")).text);

        // The first entry carries the shipped table's own hash, so it is left out; the second
        // carries a hash that differs, so it is listed; the third has no configId and adds
        // nothing.
        JsonValue list = JsonUtility.ToObject("{\"root\":[{\"configId\":\"GameConfigPlots\",\"md5\":\"" + shipped + "\"},"
            + "{\"configId\":\"GameConfigWallpaper\",\"md5\":\"0123\"},{\"md5\":\"4567\"}]}");
        List<string> download = manager.GetDownloadList(list);

        Assert.Equal(new[] { "GameConfigWallpaper" }, download);
    }

    [Fact]
    public void LoginConfigSyncDownloadsANewerTableSavesItEncryptedAndTheNextStartReadsIt()
    {
        string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N"));
        System.IO.Directory.CreateDirectory(folder);
        string shipped = ((UnityEngine.TextAsset)UnityEngine.Resources.Load("Config/GameConfigPlayerLevel")).text;
        // A copy of the shipped level table in which level 2 needs 150 total exp instead of 100;
        // the server hands out this folder's tables, so the 150 can only come from the sync.
        System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "GameConfigPlayerLevel.json"), shipped.Replace("\"level\": 2, \"totalExp\": 100", "\"level\": 2, \"totalExp\": 150"));
        GameServer.Server server = SceneContent.StartServer();
        server.configFolder = folder;
        try
        {
            Assert.False(PlatformMetaData.Instance.isDebugMode);
            LoginTests.FirstLogin(server);
            Assert.Equal(150, PlayerInfo.GetInstance().GetTotalExpByLevel(2));
            string saved = System.IO.File.ReadAllText(DorberioDataManager.GetInstance().GetConfigWritePath("GameConfigPlayerLevel"));
            // The saved file does not hold the table's field names in plain text, which is how the
            // test sees that it was written encrypted.
            Assert.DoesNotContain("totalExp", saved);

            // keepSaved leaves the persistent folder as it was, so this second start reads the
            // table the login saved rather than the shipped one.
            GameHost.StartToLogin(true);
            GameHost.LoadConfigs();
            Assert.Equal(150, PlayerInfo.GetInstance().GetTotalExpByLevel(2));
        }
        finally
        {
            server.Stop();
        }
    }
}
