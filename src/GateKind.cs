/// <summary>
/// 医院挑战的条件
/// </summary>
public enum GateKind
{
    /// <summary>
    /// Values are explicit from 1 to 10, so default(GateKind) is 0 and names no condition.
    /// </summary>
    PatientCureNum = 1, //治疗X名病人
    VisitNum = 2, //X天内过访问达到X名
    MoneyLeft = 3, //X天内剩余资金
    AllCureChance = 4, //X天内所有病人都有被治疗的机会
    ThreeChallenge = 5, //通过转盘前3个星期的挑战
    EmergencyRescue = 6, //通关值超过X
    HospitalScore = 7, //医院评分
    BuildingNum = 8, //当前医院科室
    WorkerNum = 9, //当前医院医生数
    HospitalLevel = 10, //医院等级
}
