/// <summary>
/// One medical ship task of the society's task list, or the task now being run, from server JSON.
/// </summary>
public class MedicakShipTaskInfo
{
    public string uId { get; private set; }
    public int mTaskId { get; private set; } //任务配置id
    public long mCreateTime { get; private set; }
    public long mCdTime { get; private set; } //冷却结束时间
    public long mEndTime { get; private set; }
    public int mValue { get; set; } //任务进度
    public int mTreatCount { get; set; } //治疗进度，本地累加
    public int mVisitCount { get; private set; }

    public void Init(JsonValue json)
    {
        uId = json.Get("uid").GetString();
        mTaskId = json.Get("taskId").GetInt();
        mCreateTime = json.Get("createTime").GetLong();
        mCdTime = json.Get("cdTime").GetLong();
        mEndTime = json.Get("endTime").GetLong();
        mValue = json.Get("value").GetInt();
        mTreatCount = json.Get("treatCount").GetInt();
        mVisitCount = json.Get("visitCount").GetInt();
    }
}
