using System.Collections.Generic;

/// <summary>
/// One row of the challenge table (GameConfigChallangeTask): one challenge level, the patients it
/// sends, its two pass conditions, the star times and the factors applied to its patients.
/// </summary>
public class ChallengeConfig
{
    public int cId { get; private set; }

    public int unlockLevel { get; private set; }

    //病人id和数量，同一个id可以出现多次
    public List<KeyValuePair<int, int>> patients { get; private set; }

    //病人出现的间隔（秒）
    public float intervalTime { get; private set; }

    public int initReaperCount { get; private set; }

    public ChallengePassCondition condition1 { get; private set; }

    public ChallengePassCondition condition2 { get; private set; }

    //每颗星的时间上限，第一个最长
    public List<int> starTime { get; private set; }

    //按星数的奖励，第n颗星取第n个
    public RewardInfo reward { get; private set; }

    public float initMoodFactor { get; private set; }

    public float initWarmthFactor { get; private set; }

    public float initWaterFactor { get; private set; }

    public float initRubbishTimeFactor { get; private set; }

    public float cureFactor { get; private set; }

    public ChallengeConfig(JsonValue json)
    {
        cId = json.Get("id").GetInt();
        unlockLevel = json.Get("unlockLevel").GetInt();
        intervalTime = json.Get("intervalTime").GetFloat();
        initReaperCount = json.Get("initReaperCount").GetInt();
        initMoodFactor = json.Get("initMoodFactor").GetFloat();
        initWarmthFactor = json.Get("initWarmthFactor").GetFloat();
        initWaterFactor = json.Get("initWaterFactor").GetFloat();
        initRubbishTimeFactor = json.Get("initRubbishTimeFactor").GetFloat();
        cureFactor = json.Get("cureFactor").GetFloat();

        // The nested fields are JSON strings inside the record, as in the other tables.
        patients = new List<KeyValuePair<int, int>>();
        JsonValue list = JsonUtility.ToObjectFromJS(json.Get("patients").GetString());
        for (int i = 0; list != null && i < list.GetLength(); i++)
        {
            JsonValue item = list.Get(i);
            patients.Add(new KeyValuePair<int, int>(item.Get("id").GetInt(), item.Get("num").GetInt()));
        }

        condition1 = new ChallengePassCondition(JsonUtility.ToObjectFromJS(json.Get("condition1").GetString()));
        condition2 = new ChallengePassCondition(JsonUtility.ToObjectFromJS(json.Get("condition2").GetString()));
        starTime = EquipConfig.ReadIntList(json.Get("starTime"));

        reward = new RewardInfo();
        reward.InitRewardInfo(JsonUtility.ToObjectFromJS(json.Get("reward").GetString()));
    }
}
