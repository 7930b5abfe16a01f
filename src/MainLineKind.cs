/// <summary>
/// 主线任务的条件
/// </summary>
public enum MainLineKind
{
    /// <summary>
    /// Values are explicit; 19 to 21 are unused.
    /// </summary>
    AddEquip = 1, //安装X个X件
    OpenEquip = 2, //开启X件X装备
    ChangeEquip = 3, //更换X件X装备
    PlusEquip = 4, //提升X件X装备等级
    UpBuilding = 5, //升级X等级X房间
    WorkerNum = 6, //当前任职X医生总数
    WorkerUp = 7, //X医生升级
    WorkerLearn = 8, //X医生学习
    WorkerSleep = 9, //X医生休息
    HasWorker = 10, //拥有X名等级>=X的的X医生
    PatientCure = 11, //当前治疗X病人
    AllCureChance = 12, //所有病人都有被治疗的机会
    HospitalUp = 13, //医院升级
    Money = 14, //X以上现金
    PraiseHospital = 15, //被XX名病人赞扬
    UseQquip = 16, //使用X装备治疗
    WorkerMoney = 17, //每天X支出员工工资
    CureNum = 18, //当x病人通过治疗获得X点奖励
    /// <summary>
    /// Values jump from 18 to 22.
    /// </summary>
    CompeleteFly = 22, //完成X时间的旅途
    UseLottery = 23, //活动期间玩X玩法参与抽奖
    OpenFloor = 24, //拥有X个预设楼层
}
