/// <summary>
/// One society in the medical ship match; Init again keeps the previous score in lastScore, so the
/// marker can move from the old score to the new one.
/// </summary>
public class MedicakShipMatckInfo
{
    public string societyId { get; private set; }
    public int rank { get; private set; } //从0开始
    public int score { get; private set; }
    public int lastScore { get; private set; }
    public int sign { get; private set; }
    public int shape { get; private set; }
    public int color { get; private set; }

    public MedicakShipMatckInfo(JsonValue json)
    {
        Init(json);
        lastScore = score;
    }

    public void Init(JsonValue json)
    {
        lastScore = score;
        societyId = json.Get("societyId").GetString();
        rank = json.Get("rank").GetInt();
        score = json.Get("score").GetInt();
        LogoInfo logo = new LogoInfo(json.Get("logoInfo"));
        sign = logo.sign;
        shape = logo.shape;
        color = logo.color;
    }
}
