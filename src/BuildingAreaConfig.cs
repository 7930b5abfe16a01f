/*
 * Builds one building area's settings from a JSON row: an id, the level that unlocks the area, and
 * its cost, which is stored as an embedded JSON string and parsed into a RewardInfo.
 */
using UnityEngine;

public class BuildingAreaConfig
{
    public int id { get; private set; }

    public int unlockLevel { get; private set; }

    public RewardInfo costInfo { get; private set; }

    public BuildingAreaConfig(JsonValue json)
    {
        id = json.Get("id").GetInt();
        unlockLevel = json.Get("unlockLevel").GetInt();

        costInfo = new RewardInfo();
        costInfo.InitCostInfo(JsonUtility.ToObjectFromJS(json.Get("costInfo").GetString()));
    }
}
