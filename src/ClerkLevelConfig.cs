/// <summary>
/// One row of the worker level table (GameConfigWorkerLevel). totalExp is the exp a clerk needs to
/// reach this level; stepExp, filled by RefreshStepExp once every level is loaded, is the exp from
/// the level below to this one (ClerkInfo.exp reads GetClerkStepExp(level + 1) as the cost of its next level).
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
    /// Zero at the first level, which no level leads to.
    /// </summary>
    public void RefreshStepExp()
    {
        int lastTotal = ClerkManager.GetInstance().GetClerkLevelExp(level - 1);
        stepExp = level > 1 && totalExp > lastTotal ? totalExp - lastTotal : 0;
    }
}
