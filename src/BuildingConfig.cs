/*
 * Wraps one building row and its level rows for lookups by the rest of the game. The constructor
 * reads every column once, maps the worker code to an object type, parses the patient list, and
 * builds and sorts the level rows; the properties cannot be changed from outside after that. The
 * first-cost, first-time and first-unlock helpers read the first sorted row and fall back to an
 * empty RewardInfo or 0 when there are no level rows. The name, description, worker and group
 * texts are looked up in LanguageManager on every read, not cached.
 */
using System.Collections.Generic;

/// <summary>
/// One row of the building table (GameConfigBuildingInfo) with the rows of the level table that
/// share its id, sorted by level so that levelConfig[level] is that level's row.
/// </summary>
public class BuildingConfig
{
    public int id { get; private set; }

    //建筑类型就是配置id
    public QuavaNixObjType type { get; private set; }

    public BuildGroupType groupType { get; private set; }

    //BuildType的值
    public int bulidType { get; private set; }

    //工作人员：1 医生，2 护士，其他没有
    public int worker { get; private set; }

    public QuavaNixObjType workerType { get; private set; }

    //建造列表里的排序，大的在前
    public int rank { get; private set; }

    //可以连续建造
    public bool isContinuity { get; private set; }

    public int serviceTime { get; private set; }

    public int serviceValue { get; private set; }

    public float stateValue { get; private set; }

    public int togetherNum { get; private set; }

    //可以治疗的病人id
    public List<int> patientList { get; private set; }

    //没有等级数据时为null
    public List<BuildingLevelConfig> levelConfig { get; private set; }

    /// <summary>
    /// Language keys are kept instead of texts; name and desc resolve them through LanguageManager
    /// each time they are read.
    /// </summary>
    private string nameKey_;
    private string descKey_;

    public string name
    {
        get { return LanguageManager.GetInstance().GetText(nameKey_); }
    }

    public string desc
    {
        get { return LanguageManager.GetInstance().GetText(descKey_); }
    }

    public BuildingConfig(JsonValue json, List<JsonValue> levelJsons)
    {
        id = json.Get("id").GetInt();
        type = (QuavaNixObjType)id;
        nameKey_ = json.Get("name").GetString();
        descKey_ = json.Get("desc").GetString();
        groupType = (BuildGroupType)json.Get("groupType").GetInt();
        bulidType = json.Get("bulidType").GetInt();
        worker = json.Get("worker").GetInt();
        // Any worker code other than 1 or 2 maps to None, which makes GetWorkerValue return an
        // empty string.
        if (worker == 1)
        {
            workerType = QuavaNixObjType.Doctor;
        }
        else if (worker == 2)
        {
            workerType = QuavaNixObjType.Nurse;
        }
        else
        {
            workerType = QuavaNixObjType.None;
        }
        rank = json.Get("rank").GetInt();
        // Any positive value counts as true; 0 or a negative value is false.
        isContinuity = json.Get("isContinuity").GetInt() > 0;
        serviceTime = json.Get("serviceTime").GetInt();
        serviceValue = json.Get("serviceValue").GetInt();
        stateValue = json.Get("stateValue").GetFloat();
        togetherNum = json.Get("togetherNum").GetInt();

        // patientList is a JSON array string; an empty string leaves the list null.
        string patients = json.Get("patientList").GetString();
        if (!string.IsNullOrEmpty(patients))
        {
            patientList = new List<int>();
            JsonUtility.CopyJsonToIntList(JsonUtility.ToObjectFromJS(patients), patientList);
        }

        // Every helper below checks levelConfig for null before indexing it, because this branch
        // is the only place it is created.
        if (levelJsons != null)
        {
            levelConfig = new List<BuildingLevelConfig>();
            for (int i = 0; i < levelJsons.Count; i++)
            {
                levelConfig.Add(new BuildingLevelConfig(levelJsons[i]));
            }
            // Sorting ascending by level makes index 0 the first build, which the GetFirst helpers
            // rely on; e.g. rows read as levels 3, 1, 2 end up ordered 1, 2, 3.
            levelConfig.Sort((BuildingLevelConfig a, BuildingLevelConfig b) => a.level - b.level);
        }
    }

    public RewardInfo GetFirstCostRewardInfo()
    {
        // With no level rows an empty RewardInfo is returned instead of null, so GetFirstCostInfo
        // can call GetCostItems on the result without a check.
        if (levelConfig == null || levelConfig.Count == 0)
        {
            return new RewardInfo();
        }
        return levelConfig[0].costInfo;
    }

    /// <summary>
    /// The first cost entry of the first build, or null when building is free.
    /// </summary>
    public KnapsackItem GetFirstCostInfo()
    {
        List<KnapsackItem> costs = GetFirstCostRewardInfo().GetCostItems();
        if (costs.Count == 0)
        {
            return null;
        }
        return costs[0];
    }

    public int GetFirstCostTime()
    {
        if (levelConfig == null || levelConfig.Count == 0)
        {
            return 0;
        }
        return levelConfig[0].costTime;
    }

    public int GetFirstUnlockLevel()
    {
        if (levelConfig == null || levelConfig.Count == 0)
        {
            return 0;
        }
        return levelConfig[0].unlockLevel;
    }

    /// <summary>
    /// Everything spent from the first build up to the given level, summed per item type.
    /// </summary>
    public RewardInfo GetAllCostRewardInfoByLevel(int level)
    {
        RewardInfo total = new RewardInfo();
        if (levelConfig == null)
        {
            return total;
        }
        // Walks indexes 0 through level inclusive, stopping at the last row; e.g. level 2 with
        // five rows sums rows 0, 1 and 2, level 9 sums all five, and a negative level returns the
        // empty total.
        for (int i = 0; i <= level && i < levelConfig.Count; i++)
        {
            List<KnapsackItem> costs = levelConfig[i].costInfo.GetCostItems();
            for (int j = 0; j < costs.Count; j++)
            {
                KnapsackItem sum = total.GetCost(costs[j].type);
                if (sum == null)
                {
                    // The first time an item type appears, a new KnapsackItem is made instead of
                    // adding the row's own item, so later AddNum calls change this copy and leave
                    // the level row's cost as it was; e.g. one item type costing 100 at row 0 and
                    // 250 at row 1 gives a single entry of 350.
                    total.AddCostItem(new KnapsackItem(costs[j].type, costs[j].num));
                }
                else
                {
                    sum.AddNum(costs[j].num);
                }
            }
        }
        return total;
    }

    //只有一级，不能升级
    public bool IsNoLevelBuild()
    {
        return levelConfig == null || levelConfig.Count <= 1;
    }

    public bool IsSavior()
    {
        return bulidType == (int)BuildType.Savior;
    }

    //有服务时间的建筑（许愿树、浴室），数据是ServerBuildingInfo
    public bool IsServerBuild()
    {
        return bulidType == (int)BuildType.TreeBuild || bulidType == (int)BuildType.WarmBuild;
    }

    public string GetWorkerValue()
    {
        if (workerType == QuavaNixObjType.None)
        {
            return string.Empty;
        }
        // The language key is the lower-cased enum name, e.g. Doctor looks up "doctor".
        return LanguageManager.GetInstance().GetText(workerType.ToString().ToLower());
    }

    public string GetGroupTypeValue()
    {
        // Group types other than the three listed get an empty label instead of a language lookup.
        switch (groupType)
        {
            case BuildGroupType.DiagnosisRoom:
                return LanguageManager.GetInstance().GetText("diagnosis_room");
            case BuildGroupType.TreatmentRoom:
                return LanguageManager.GetInstance().GetText("treatment_room");
            case BuildGroupType.AncillaryFacilities:
                return LanguageManager.GetInstance().GetText("ancillary_facilities");
            default:
                return string.Empty;
        }
    }
}
