using System.Collections.Generic;

/// <summary>
/// One row of the technology table (GameConfigTechnology): one level of one science.
/// </summary>
public class TechnologyConfig
{
    public ScienceType id { get; private set; }

    public int level { get; private set; }

    //解锁的玩家等级
    public int unlockLevel { get; private set; }

    public RewardInfo costInfo { get; private set; }

    //研究时间（秒）
    public int costTime { get; private set; }

    //这一级能治的病人id
    public List<int> patientIds { get; private set; }

    public TechnologyConfig(JsonValue json)
    {
        id = (ScienceType)json.Get("id").GetInt();
        level = json.Get("level").GetInt();
        unlockLevel = json.Get("unlockLevel").GetInt();
        costTime = json.Get("costTime").GetInt();

        // The list fields are JSON strings inside the record, as in the other tables.
        costInfo = new RewardInfo();
        costInfo.InitCostInfo(JsonUtility.ToObjectFromJS(json.Get("costInfo").GetString()));
        patientIds = EquipConfig.ReadIntList(json.Get("patientIds"));
    }
}
