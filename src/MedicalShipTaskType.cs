/// <summary>
/// Medical ship match status from the server; 1 to 3 are read as plain numbers by the panels
/// (1 not started, 2 started and missed, 3 open).
/// </summary>
public enum MedicalShipTaskType
{
    finish = 4, //结束
    finishInterval = 5, //结束后的间隔
}
