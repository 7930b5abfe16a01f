
/// <summary>
/// Holds one day of the sign-in calendar read from JSON: month, day, a type and a reward parsed
/// from the rewardInfo text. DailySignItem shows type 0 as the reward's first item and higher types
/// as a gift box. monthCardDoubled is true only when the field equals 1.
/// </summary>
public class DailySignConfig
{
    public DailySignConfig(JsonValue json)
    {
        month = json.Get("month").GetInt();
        date = json.Get("date").GetInt();
        rewardInfo = new RewardInfo();
        rewardInfo.InitRewardInfo(JsonUtility.ToObjectFromJS(json.Get("rewardInfo").GetString()));
        type = json.Get("type").GetInt();
        monthCardDoubled = json.Get("monthCardDoubled").GetInt() == 1;
    }

    public int month
    {
        get;
        private set;
    }

    public int date
    {
        get;
        private set;
    }

    public RewardInfo rewardInfo
    {
        get;
        private set;
    }

    public int type
    {
        get;
        private set;
    }

    public bool monthCardDoubled
    {
        get;
        private set;
    }
}
