/// <summary>
/// One guide task's state from the player's data, as GuideManager sends it (guideId, guideIsEnd).
/// </summary>
public class GuideInfo
{
    public int guideId { get; private set; }
    public bool isEnd { get; private set; }

    public void Init(JsonValue json)
    {
        guideId = json.Get("guideId").GetInt();
        isEnd = json.Get("guideIsEnd").GetInt() == 1;
    }
}
