/// <summary>
/// Hospital challenge condition ids passed as plain ints; the values are GateKind's.
/// </summary>
public static class GateConditionType
{
    public const int FinishEmergency = (int)GateKind.EmergencyRescue;
}
