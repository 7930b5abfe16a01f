/// <summary>
/// Main line task ids passed as plain ints; see MainLineEnum for the unused MainLineKind ids taken.
/// </summary>
public static class MainLineConditionType
{
    public const int FinishEmergency = 19; //完成急救
}
