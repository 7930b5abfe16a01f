namespace Hospital
{
    /// <summary>
    /// Hospital challenge condition ids sent to GateManager.AddGateValue, named after what the caller
    /// counts; the values are GateKind's.
    /// </summary>
    public static class GateType
    {
        public const int CureCount = (int)GateKind.PatientCureNum;
        public const int VisitCount = (int)GateKind.VisitNum;
        public const int CureRate = (int)GateKind.AllCureChance;
        public const int BuildingScore = (int)GateKind.HospitalScore;
        public const int Room = (int)GateKind.BuildingNum;
        public const int Human = (int)GateKind.WorkerNum;
    }
}
