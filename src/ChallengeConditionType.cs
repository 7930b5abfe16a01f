/// <summary>
/// Challenge condition kinds run from 1 to 5, because PatientCureNum starts the count at 1.
/// </summary>
public enum ChallengeConditionType
{
    PatientCureNum = 1,
    DeathToll,
    LeavingNum,
    CureRate,
    EarnProfit,
}
