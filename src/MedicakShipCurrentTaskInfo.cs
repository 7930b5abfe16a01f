/// <summary>
/// The task another society member is running now, from server JSON.
/// </summary>
public class MedicakShipCurrentTaskInfo
{
    public string uId { get; private set; }
    public string mName { get; private set; } //成员名字
    public int mLevel { get; private set; }
    public int mTaskId { get; private set; }
    public int mValue { get; private set; }
    public long mEndTime { get; private set; }

    public void Init(JsonValue json)
    {
        // Reads each key directly, with none of JsonUtility's defaults. endTime is read as a long.
        uId = json.Get("uid").GetString();
        mName = json.Get("name").GetString();
        mLevel = json.Get("level").GetInt();
        mTaskId = json.Get("taskId").GetInt();
        mValue = json.Get("value").GetInt();
        mEndTime = json.Get("endTime").GetLong();
    }
}
