/// <summary>
/// Who stole from the donate box and what was taken; ToJson writes the keys the JsonValue
/// constructor reads.
/// </summary>
public class StealInfo
{
    public string gpId { get; private set; }
    public string name { get; private set; }
    public RewardInfo rewardInfo { get; private set; }

    public StealInfo(JsonValue json)
    {
        gpId = json.Get("gpId").GetString();
        name = json.Get("name").GetString();
        rewardInfo = new RewardInfo();
        rewardInfo.InitRewardInfo(json.Get("rewardInfo"));
    }

    public StealInfo(string gpId, string name, RewardInfo rewardInfo)
    {
        this.gpId = gpId;
        this.name = name;
        this.rewardInfo = rewardInfo;
    }

    public JsonValue ToJson()
    {
        JsonValue value = new JsonValue();
        value.Add("gpId", gpId);
        value.Add("name", name);
        value.Add("rewardInfo", rewardInfo.ToJsonRewardInfo());
        return value;
    }
}
