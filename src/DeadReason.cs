/// <summary>
/// Implicit values from zero; add new reasons at the end to keep earlier values.
/// </summary>
public enum DeadReason
{
    CureFailDead,//治死
    NoCureDead, //无药可救死
    BeKilled,//被人杀死
    BeKillByDeath, //被死神杀死
}
