
/// <summary>
/// Holds one level entry read from JSON: level, type, unlock level, production speed, unit and
/// limit, plus a cost. The costInfo field holds JSON as a string, which is parsed and loaded with
/// InitCostInfo.
/// </summary>
public class DonateExpConfig 
{
    public DonateExpConfig(JsonValue jv)
    {
        level = jv.Get("level").GetInt();
        type = jv.Get("type").GetInt();
        unlockLevel = jv.Get("unlockLevel").GetInt();
        produceSpeed = jv.Get("produceSpeed").GetInt();
        produceUnit = jv.Get("produceUnit").GetInt();
        produceLimit = jv.Get("produceLimit").GetInt();        
        costInfo = new RewardInfo();
        costInfo.InitCostInfo(JsonUtility.ToObjectFromJS(jv.Get("costInfo").GetString()));
    }

    public int level
    {
        get;
        private set;
    }

    public int type
    {
        get;
        private set;
    }

    public int unlockLevel
    {
        get;
        private set;
    }

    public int produceSpeed
    {
        get;
        private set;
    }

    public int produceUnit
    {
        get;
        private set;
    }

    public int produceLimit
    {
        get;
        private set;
    }

    public RewardInfo costInfo
    {
        get;
        private set;
    }    
}
