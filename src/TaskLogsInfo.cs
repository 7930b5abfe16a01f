/// <summary>
/// One medical ship task log entry; mStatus takes E_MEDICAL_SHIP_TASK_STATUS values.
/// </summary>
public class TaskLogsInfo
{
    public int mTaskId { get; private set; }
    public int mScore { get; private set; }
    public int mStatus { get; private set; }

    public void Init(JsonValue json)
    {
        mTaskId = json.Get("taskId").GetInt();
        mScore = json.Get("score").GetInt();
        mStatus = json.Get("status").GetInt();
    }

    public void SetStatus(int status)
    {
        mStatus = status;
    }
}
