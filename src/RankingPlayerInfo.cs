/// <summary>
/// Holds one ranked player's data, read from a ranking reply: id, name, icon, level, like count and
/// score. The constructor sets every field from the same-named JSON key, and the fields are
/// read-only outside the class.
/// </summary>
public class RankingPlayerInfo
{
    public RankingPlayerInfo(JsonValue json)
    {
        this.gpId = json.Get("gpId").GetString();
        this.name = json.Get("name").GetString();
        this.icon = json.Get("icon").GetString();
        this.level = json.Get("level").GetInt();
        this.likeCount = json.Get("likeCount").GetInt();
        this.score = json.Get("score").GetInt();
    }

    public string gpId
    {
        get;
        private set;
    }

    public string name
    {
        get;
        private set;
    }

    public string icon
    {
        get;
        private set;
    }

    public int level
    {
        get;
        private set;
    }

    public int likeCount
    {
        get;
        private set;
    }

    public int score
    {
        get;
        private set;
    }
}
