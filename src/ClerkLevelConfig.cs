/// <summary>
/// One row of the worker level table (GameConfigWorkerLevel). totalExp is the exp a clerk needs to
/// reach this level; stepExp, filled by RefreshStepExp once every level is loaded, is the exp from
/// this level to the next.
/// </summary>
public class ClerkLevelConfig
{
    public int level { get; private set; }

    public int totalExp { get; private set; }

    public int stepExp { get; private set; }

    public ClerkLevelConfig(JsonValue json)
    {
        level = json.Get("level").GetInt();
        totalExp = json.Get("totalExp").GetInt();
    }

    /// <summary>
    /// Zero at the top level, where no next level exists.
    /// </summary>
    public void RefreshStepExp()
    {
        int nextTotal = ClerkManager.GetInstance().GetClerkLevelExp(level + 1);
        stepExp = nextTotal > totalExp ? nextTotal - totalExp : 0;
    }
}
