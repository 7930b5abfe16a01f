/// <summary>
/// Holds one buff tier read from JSON: its type, level, factor, unlock level and selection weight,
/// plus a reward parsed from a string-encoded field.
/// </summary>
public class PatientBuffConfig
{
    public PatientBuffType type { get; private set; }
    public int level { get; private set; }
    public int factor { get; private set; }
    public int unlockLevel { get; private set; }
    public RewardInfo rewardInfo { get; private set; }
    public int weight { get; private set; }

    public PatientBuffConfig(JsonValue json)
    {
        type = (PatientBuffType)json.Get("type").GetInt();
        level = json.Get("level").GetInt();
        factor = json.Get("factor").GetInt();
        unlockLevel = json.Get("unlockLevel").GetInt();
        rewardInfo = new RewardInfo();
        // The rewardInfo field holds JSON as a string, so it is parsed with ToObjectFromJS before
        // RewardInfo reads it.
        rewardInfo.InitRewardInfo(JsonUtility.ToObjectFromJS(json.Get("rewardInfo").GetString()));
        weight = json.Get("weight").GetInt();
    }
}
