using System.Collections.Generic;

/// <summary>
/// Another player's card, read from a "playerInfo" reply with the same keys as a visit
/// (FriendManager): name, score, likes, money, society, overview and star staff. Refresh reads a
/// newer reply into the same object.
/// </summary>
public class MiniPlayerInfo
{
    public string gpId_ { get; private set; }
    public string name_ { get; private set; }
    public int level_ { get; private set; }
    public int moneyTotal { get; private set; }
    public int score { get; private set; }
    public int likeCount { get; private set; }
    /// <summary>
    /// Never null; a player without a society has an empty societyId.
    /// </summary>
    public SocietyInfo societyDetail_ { get; private set; }
    public OverviewInfo overviewInfo_ { get; private set; }
    public List<ClerkInfo> clerkInfo_ { get; private set; }

    public MiniPlayerInfo(JsonValue json)
    {
        Refresh(json);
    }

    public void Refresh(JsonValue json)
    {
        gpId_ = json.Get("gpId").GetString();
        name_ = json.Get("name").GetString();
        // Level is derived from total exp, as for a visit.
        level_ = PlayerInfo.GetInstance().CheckLevelByTotalExp(json.Get("exp").GetInt(), true);
        moneyTotal = json.Get("moneyTotal").GetInt();
        score = json.Get("score").GetString() == string.Empty ? 0 : json.Get("score").GetInt();
        likeCount = json.Get("likeCount").GetInt();
        societyDetail_ = new SocietyInfo(json.Get(JsonFieldDefine.societyDetail));
        overviewInfo_ = new OverviewInfo();
        overviewInfo_.Init(json.Get("overviewInfo"));
        clerkInfo_ = new List<ClerkInfo>();
        JsonValue workers = json.Get("workerInfo");
        for (int i = 0; i < workers.GetLength(); i++)
        {
            clerkInfo_.Add(new ClerkInfo(workers.Get(i)));
        }
    }
}
