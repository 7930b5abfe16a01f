/// <summary>
/// One row of the society task table (GameConfigSocietyTask): a medical ship task of a type
/// (MedicalTaskType) and sub-type, and the number to reach.
/// </summary>
public class MedicakShipConfig
{
    public int mId { get; private set; }

    public int mType { get; private set; }

    //病人或建筑的id，看任务类型
    public int mSubType { get; private set; }

    public int mNum { get; private set; }

    public int mRewardPoints { get; private set; }

    public int mUnlockLevel { get; private set; }

    public int mRequireHours { get; private set; }

    public void Init(JsonValue json)
    {
        mId = json.Get("id").GetInt();
        mType = json.Get("type").GetInt();
        mSubType = json.Get("subType").GetInt();
        mNum = json.Get("num").GetInt();
        mRewardPoints = json.Get("rewardPoints").GetInt();
        mUnlockLevel = json.Get("unlockLevel").GetInt();
        mRequireHours = json.Get("requireHours").GetInt();
    }
}
