/*
 * Reads one equipment record into typed, read-only properties. The scalar fields are cast straight
 * from their ints, while the price and the two drop-source lists arrive as JSON text inside the
 * record and are parsed a second time, the lists through ReadIntList.
 */
using System.Collections.Generic;

/// <summary>
/// One row of the equipment table (GameConfigEquip).
/// </summary>
public class EquipConfig
{
    public int Id { get; private set; }

    public Quality Quiality { get; private set; }

    public WearPos WearPos { get; private set; }

    //能穿戴的员工类型
    public ClerkType LimitWorkerType { get; private set; }

    //属性可以刷新
    public bool AttrChangable { get; private set; }

    public int AttrMaxCount { get; private set; }

    //出售价格
    public RewardInfo price_ { get; private set; }

    //掉落这件装备的病人id
    public List<int> patientWay_ { get; private set; }

    //掉落这件装备的建筑id
    public List<int> buildWay_ { get; private set; }

    public EquipConfig(JsonValue json)
    {
        Id = json.Get("id").GetInt();
        // The enum casts are unchecked: a number that no member of Quality, WearPos or ClerkType
        // defines is kept as it is.
        Quiality = (Quality)json.Get("quality").GetInt();
        WearPos = (WearPos)json.Get("wearPos").GetInt();
        LimitWorkerType = (ClerkType)json.Get("limitWorkerType").GetInt();
        // Any positive value means true; zero or a negative value means false.
        AttrChangable = json.Get("attrChangable").GetInt() > 0;
        AttrMaxCount = json.Get("attrMaxCount").GetInt();

        // The list fields are JSON strings inside the record, as in the other tables.
        price_ = new RewardInfo();
        price_.InitRewardInfo(JsonUtility.ToObjectFromJS(json.Get("price").GetString()));
        patientWay_ = ReadIntList(json.Get("patientWay"));
        buildWay_ = ReadIntList(json.Get("buildWay"));
    }

    /// <summary>
    /// A parse that gives null or a JSON null leaves the list empty, so callers never get null
    /// back.
    /// </summary>
    public static List<int> ReadIntList(JsonValue field)
    {
        List<int> list = new List<int>();
        JsonValue array = JsonUtility.ToObjectFromJS(field.GetString());
        if (array != null && !array.IsNull())
        {
            JsonUtility.CopyJsonToIntList(array, list);
        }
        return list;
    }
}
