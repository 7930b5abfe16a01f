/// <summary>
/// Main line task ids sent to MainLineManager.AddMainLineValue. Plain ids are MainLineKind values;
/// the bases are added to a clerk type or patient config id, into the ranges MainLineManager checks.
/// </summary>
public static class MainLineType
{
    public const int HumanCount = (int)MainLineKind.WorkerNum;
    public const int GetDoctorBi = (int)MainLineKind.HasWorker;
    public const int CureCount = (int)MainLineKind.PatientCure;
    public const int CureRate = (int)MainLineKind.AllCureChance;
    public const int CoinUpperLimit_14 = (int)MainLineKind.Money;
    public const int PraistHospital = (int)MainLineKind.PraiseHospital;
    public const int LOTT_COUNT = (int)MainLineKind.UseLottery;
    public const int CurePatientConfig = MainLineManager.mNumThreeCount; //+ patient config id
    public const int CurePatientCureRateConfig = MainLineManager.mNumFourCount; //+ patient config id
    public const int HireDoctorBase = MainLineManager.mDoctorRecruitCount - (int)ClerkType.Doctor; //+ ClerkType
}
