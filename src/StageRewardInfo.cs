/// <summary>
/// One medical ship stage reward: the points needed, the rewards to choose from, and mType, which
/// is ShipStageType.unselect until a reward is chosen and then the chosen item type.
/// </summary>
public class StageRewardInfo
{
    public int mPoints { get; private set; }
    public int mType { get; private set; }
    public JsonValue mRewardJson { get; private set; }
    public RewardInfo mReward { get; private set; }

    public void Init(JsonValue json)
    {
        mPoints = json.Get("points").GetInt();
        mType = json.Get("type").GetInt();
        mRewardJson = json.Get("reward");
        mReward = new RewardInfo();
        mReward.InitRewardInfo(mRewardJson);
    }

    public void SetType(int type)
    {
        mType = type;
    }
}
