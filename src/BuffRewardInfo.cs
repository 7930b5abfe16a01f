/*
 * Builds one buff reward from JSON by reading its id and patient type and resolving each buffInfo
 * entry into a PatientBuffConfig through PatientManager. It sums those configs' levels into
 * rewardLevel.
 */
using System.Collections.Generic;

public class BuffRewardInfo
{
    public string id { get; private set; }
    public QuavaNixObjType patientType { get; private set; }
    public List<PatientBuffConfig> buffConfigs { get; private set; }
    public int rewardLevel { get; private set; }

    public BuffRewardInfo(JsonValue json)
    {
        id = json.Get("id").GetString();
        patientType = (QuavaNixObjType)json.Get("patientId").GetInt();
        buffConfigs = new List<PatientBuffConfig>();
        rewardLevel = 0;
        JsonValue buffInfoJson = json.Get("buffInfo");
        // buffInfo may arrive as a JSON array or as a string holding JS-style JSON; the string
        // form is parsed before the loop.
        if (!buffInfoJson.IsArray())
        {
            buffInfoJson = JsonUtility.ToObjectFromJS(buffInfoJson.GetString());
        }
        for (int i = 0; i < buffInfoJson.GetLength(); i++)
        {
            JsonValue j = buffInfoJson.Get(i);
            buffConfigs.Add(PatientManager.GetInstance().GetBuffConfig((PatientBuffType)j.Get("type").GetInt(), j.Get("level").GetInt()));
            // Example: buffs at levels 2 and 3 give rewardLevel 5; indexing by i relies on exactly
            // one Add per iteration.
            rewardLevel += buffConfigs[i].level;
        }
    }
}
