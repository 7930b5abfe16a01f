/// <summary>
/// One member's medical ship statistics: tasks done and score.
/// </summary>
public class MedicakShipCountInfo
{
    public string mName { get; private set; }
    public int mTaskCount { get; private set; }
    public int mScore { get; private set; }

    public void Init(JsonValue json)
    {
        mName = json.Get("name").GetString();
        mTaskCount = json.Get("taskCount").GetInt();
        mScore = json.Get("score").GetInt();
    }
}
