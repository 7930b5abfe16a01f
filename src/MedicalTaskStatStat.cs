namespace enums
{
    /// <summary>
    /// Match status given to MedicalShipTaskStartPanelController.InitStart (the values of
    /// MedicalShipManager.GetStatus).
    /// </summary>
    public enum MedicalTaskStatStat
    {
        meidtaskStatStart = 2, //已开始
    }
}
