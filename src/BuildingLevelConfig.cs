/// <summary>
/// One row of the building level table (GameConfigBuildingLevel): what a building of one id costs
/// and yields at one level.
/// </summary>
public class BuildingLevelConfig
{
    public int level { get; private set; }

    //解锁等级
    public int unlockLevel { get; private set; }

    //建造或升级到这一级的花费
    public RewardInfo costInfo { get; private set; }

    //建造或升级到这一级的时间（秒）
    public int costTime { get; private set; }

    public int ability { get; private set; }

    public int solveTime { get; private set; }

    public int solveExp { get; private set; }

    public int solveEarn { get; private set; }

    public int moodUpSpeed { get; private set; }

    public int energyUpSpeed { get; private set; }

    public int skillExpSpeed { get; private set; }

    public BuildingLevelConfig(JsonValue json)
    {
        level = json.Get("level").GetInt();
        unlockLevel = json.Get("unlockLevel").GetInt();
        costTime = json.Get("costTime").GetInt();
        ability = json.Get("ability").GetInt();
        solveTime = json.Get("solveTime").GetInt();
        solveExp = json.Get("solveExp").GetInt();
        solveEarn = json.Get("solveEarn").GetInt();
        moodUpSpeed = json.Get("moodUpSpeed").GetInt();
        energyUpSpeed = json.Get("energyUpSpeed").GetInt();
        skillExpSpeed = json.Get("skillExpSpeed").GetInt();

        costInfo = new RewardInfo();
        // costInfo is stored as a JSON string inside the record, as in the other building tables.
        costInfo.InitCostInfo(JsonUtility.ToObjectFromJS(json.Get("costInfo").GetString()));
    }
}
