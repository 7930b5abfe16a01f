/*
 * Holds one study option read from JSON: its hour count and a cost parsed from the embedded
 * costInfo string.
 */
using UnityEngine;
using LitJson;

public class StudyInfoConfig
{
    public StudyInfoConfig(JsonValue json)
    {
        hour = json.Get("hour").GetInt();
        costInfo = new RewardInfo();
        costInfo.InitCostInfo(JsonUtility.ToObjectFromJS(json.Get("costInfo").GetString()));
    }

    public int hour { get; set; }
    public RewardInfo costInfo { get; set; }
}
