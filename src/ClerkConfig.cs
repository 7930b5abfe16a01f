using System.Collections.Generic;

/// <summary>
/// One row of the worker table (GameConfigWorker). The id is the clerk's QuavaNixObjType, and its
/// band gives the clerk type: 21000s doctors, 22000s nurses, 23000s cleaners.
/// </summary>
public class ClerkConfig
{
    public int id { get; private set; }

    public QuavaNixObjType quavaNixType { get; private set; }

    public ClerkType type { get; private set; }

    public int icon { get; private set; }

    //大于0是精英员工
    public int isElite { get; private set; }

    public int initLevel { get; private set; }

    public int initAbility { get; private set; }

    public int initEffective { get; private set; }

    public int charm { get; private set; }

    public int maxEnergy { get; private set; }

    public int maxMood { get; private set; }

    //可选的名字编号（clerk_name_编号）
    public List<int> nameRand { get; private set; }

    public MasteryInfo initSkillInfo { get; private set; }

    private RewardInfo costInfo_;

    public ClerkConfig(JsonValue json)
    {
        id = json.Get("id").GetInt();
        quavaNixType = (QuavaNixObjType)id;
        switch (id / 1000)
        {
            case 21:
                type = ClerkType.Doctor;
                break;
            case 22:
                type = ClerkType.Nurse;
                break;
            case 23:
                type = ClerkType.Cleaner;
                break;
            default:
                type = ClerkType.Common;
                break;
        }
        icon = json.Get("icon").GetInt();
        isElite = json.Get("isElite").GetInt();
        initLevel = json.Get("initLevel").GetInt();
        initAbility = json.Get("initAbility").GetInt();
        initEffective = json.Get("initEffective").GetInt();
        charm = json.Get("charm").GetInt();
        maxEnergy = json.Get("maxEnergy").GetInt();
        maxMood = json.Get("maxMood").GetInt();

        // The list fields are JSON strings inside the record, as in the other tables.
        nameRand = new List<int>();
        JsonValue names = JsonUtility.ToObjectFromJS(json.Get("nameRand").GetString());
        if (names != null && !names.IsNull())
        {
            JsonUtility.CopyJsonToIntList(names, nameRand);
        }

        // Rows of {"buildId", "exp"}; the skill level table must be loaded first.
        initSkillInfo = new MasteryInfo();
        initSkillInfo.InitMasteryInfo(JsonUtility.ToObjectFromJS(json.Get("initSkillInfo").GetString()));

        costInfo_ = new RewardInfo();
        costInfo_.InitCostInfo(JsonUtility.ToObjectFromJS(json.Get("costInfo").GetString()));
    }

    /// <summary>
    /// The first entry of the hiring cost, or null when hiring is free.
    /// </summary>
    public KnapsackItem GetFistCostInfo()
    {
        List<KnapsackItem> costs = costInfo_.GetCostItems();
        return costs.Count > 0 ? costs[0] : null;
    }
}
