/// <summary>
/// The player's record on one challenge level: best clear time in seconds and rank. Stars follow
/// from the best time and the level's starTime thresholds (one star per threshold beaten).
/// </summary>
public class ChallengeLevelInfo
{
    public int cId { get; private set; }
    public int bestRecord { get; private set; }
    public int rank { get; private set; }

    public ChallengeLevelInfo(JsonValue json)
    {
        cId = json.Get("id").GetInt();
        bestRecord = json.Get("clearTime").GetInt();
        rank = json.Get("rank").GetInt();
    }

    public ChallengeLevelInfo(int cId, int time, int rank)
    {
        this.cId = cId;
        bestRecord = time;
        this.rank = rank;
    }

    public int star
    {
        get
        {
            ChallengeConfig config = ChallengeManager.GetInstance().GetChallengeConfigById(cId);
            int count = 0;
            if (config != null)
            {
                for (int i = 0; i < config.starTime.Count; i++)
                {
                    if (bestRecord < config.starTime[i])
                    {
                        count++;
                    }
                }
            }
            return count;
        }
    }

    public void RefreshRank(int rank)
    {
        this.rank = rank;
    }

    /// <summary>
    /// Keeps the shorter time.
    /// </summary>
    public void RefreshRecord(int time)
    {
        if (time < bestRecord)
        {
            bestRecord = time;
        }
    }
}
