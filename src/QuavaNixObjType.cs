using System;

/// <summary>
/// Serializable type ids in bands: 10000 buildings, 20000 staff NPCs, 30000 to 40000 patients,
/// 100000 special objects.
/// </summary>
[Serializable]
public enum QuavaNixObjType
{
    #region 无效类型
    /// <summary>
    /// None is -1 so that Cheat can take 0.
    /// </summary>
    None = -1,
    Cheat = 0, //测试物体
    Door = 1, //迷雾层的门
    #endregion

    #region 有用的

    #region 建筑物

    /// <summary>
    /// Range check boundaries: values from BuildStart up to BuildEndAndClerkStart are buildings.
    /// </summary>
    BuildStart = 10000,
    Building = BuildStart + 1,

    //地上
    //1 诊断
    DiagnosisRoom = 11000, //诊断房间
    /// <summary>
    /// Values are offsets from their group base, so ReceptionRoom is 11001.
    /// </summary>
    ReceptionRoom = DiagnosisRoom + 1, //诊断初
    CommonDiagnosisRoom = DiagnosisRoom + 2, //普通
    AdvancedDiagnosisRoom = DiagnosisRoom + 3, //高级
    XRayRoom = DiagnosisRoom + 4, //X光
    SickRoom = DiagnosisRoom + 5, //病房
    PsychiatricClinic = DiagnosisRoom + 6, //精神科
    Laboratory = DiagnosisRoom + 7, //化验
    CtMachine = DiagnosisRoom + 8, //ct
    UltrasonicRoom = DiagnosisRoom + 9, //B超
    SterilizingRoom = DiagnosisRoom + 10, //消毒

    //2 治疗
    TreatmentRoom = 12000, //治疗房间
    PharmacyRoom = TreatmentRoom + 1, //药房
    InjectionRoom = TreatmentRoom + 2, //注射
    FaceLiftingRoom = TreatmentRoom + 3, //整形
    ElectricShockRoom = TreatmentRoom + 4, //电疗
    OperatingRoom = TreatmentRoom + 5, //手术
    WitchcraftRoom = TreatmentRoom + 6, //巫术
    AcupunctureRoom = TreatmentRoom + 7, //针灸

    //3其他设施
    AncillaryFacility = 13000, //3其他辅助设施
    RestRoom = AncillaryFacility + 1, //休息室
    BathRoom = AncillaryFacility + 2, //洗手间
    Savior = AncillaryFacility + 3, //急救中心
    StudyRoom = AncillaryFacility + 4, //研讨室

    //4 商店物体
    Purchase = 14000, //购买物体

    /// <summary>
    /// Stool is 14100; the members after it run 14101 to 14106.
    /// </summary>
    Stool = Purchase + 100,
    RedStool,
    PurpleStool,
    WoodStool,
    PlasticStool,
    BrownStool,
    Pumpkin,

    /// <summary>
    /// Plant is 14200, so the trees and flowers after it run 14201 to 14210.
    /// </summary>
    Plant = 14200,
    GoldTree,
    EraserTree,
    PothosTree,
    CedarTree,
    WattleTree,
    CactiTree,
    Tulip,
    Rose,
    ChristmasTree,
    KumquatTree,

    /// <summary>
    /// Each decor group starts at its own hundred so it cannot run into the next group.
    /// </summary>
    WarmMchinesGroup = 14300,
    WarmMchines,

    Journal = 14400, //报纸
    NormalJournal,

    DrinkMachine = 14500,
    VendingMachines,

    // 医院
    InitBuild = 15000,
    /// <summary>
    /// Implicit from 15001; Ambulance is 15007 and DailyReport is 15008.
    /// </summary>
    RecruitingRoom, //招聘室
    LuckyRoom, //抽奖室
    Helicopter, //直升机
    SicenceCenter, //科技研发中心
    EXPRoom, //EXP体验馆
    DonationBox, //我要捐赠
    Ambulance, //直升机花园
    DailyReport, //日报
    /// <summary>
    /// Jumps to 15010, so 15009 is unused; CardShop is 15017 and PolicePoint 15018.
    /// </summary>
    StateBar = 15010, //状态信息
    Shop, //卡片商店
    LevelBrand, //等级榜
    DailyTask, //每日任务
    Alliance, //医疗联盟
    Rank, //排行榜
    MedicalMatch, //医院联赛
    ActivityInfo, //活动信息
    CardShop, //月卡商店
    PolicePoint, //警局
    //垃圾
    Garbage = 16000, //垃圾
    Fire, //火
    Shit, //屎

    #endregion

    #region 配置表NPC
    /// <summary>
    /// Doctor ids start at 21000, nurse ids at 22000, cleaner ids at 23000 and other NPCs at 24001.
    /// </summary>
    BuildEndAndClerkStart = 20000,
    Person = BuildEndAndClerkStart + 1,
    Doctor = 21000,
    BaldHeadDorctor = 21001,
    OldWomenDorcter = 21002,
    BirdMan = 21003,
    HandsomeDorctor = 21004,
    OvalFaceDorctor = 21005,
    WitchDorctor = 21006,
    BrownHairBeauty = 21007,
    CurlyHairBeauty = 21008,
    FatDorctor = 21009,
    /// <summary>
    /// The shared names hold the same numbers as in CashShopType.
    /// </summary>
    Monk = 21010, //僧侣
    FlashMan = 21011, //魔术师
    HuaTuo = 21012, //华佗
    Chopper = 21013, //街医
    Nurse = 22000,
    PlumpNurse = 22001,
    CuteNurse = 22002,
    NurseLeader = 22003, //护士长
    /// <summary>
    /// This value is 22004, but CashShopType gives FlorenceNightingale 22014.
    /// </summary>
    FlorenceNightingale = 22004, //南丁格尔
    Oriana = 22005, //奥莉安娜
    Mercy = 22006, //护士长·艾莎
    Cleaner = 23000,
    WallE = 23001,
    Kawaii = 23002,
    /// <summary>
    /// Ailsa is 23003 here but 23023 in CashShopType.
    /// </summary>
    Ailsa = 23003, //艾莎
    Death = 24001,
    Inspector = 24002,
    Thief = 24003,
    UFO = 24004,
    Scalper = 24005, //科技倒爷
    Police = 24006, //警察
    #endregion

    #region 动态NPC

    PatientStartAndClerkEnd = 30000,

    #region 患者

    /// <summary>
    /// Patient ids lie between PatientStart and PatientEnd and are not contiguous.
    /// </summary>
    PatientStart = 31000,

    PhoneAddiction = 31001, //手机依赖症
    Influenza = 31002, //流感
    Lovelorn = 31003, //情伤
    Regret = 31004, //悔恨症
    OCD = 31006, //强迫症 
    Bald = 31007, //谢顶症
    BuckTeeth = 31008, //龅牙症
    BloodPhobia = 31009, //晕血症
    BadGuy = 31011, //恶人症
    Ultraman = 31013, //奥特病
    Cold = 31014, //风寒症
    Exhibitionism = 31016, //暴露癖 
    Piranha = 31017, //食人鱼症
    Pregnancy = 31019, //假性怀孕症
    SexReverse = 31020, //性逆反 
    Fracture = 31021, //脚断了症
    Narcolepsy = 31022, //忧郁症
    Liar = 31024, //说谎症
    AthleteFoot = 31025, //脚气症
    Anorexia = 31026, //厌食症
    SquareHead = 31028, //方头症
    Waterbrain = 31029, //水脑子症
    Conjoined = 31031, //交合症
    WhiteHair = 31032, //白发症
    FreezingMan = 31034, //冻人症
    Smoking = 31037, //吸烟症
    Hirsutism = 31041, //毛发多症
    Schizophrenia = 31042, //精神分裂症
    PigHead = 31043, //猪头型
    Ghost = 31044, //鬼症
    KnifeWound = 31045, //刀伤症
    Constipation = 31049, //便秘症
    Autism = 31052, //自闭症
    CatSlaver = 31054, //猫涕症
    Procrastination = 31058, //拖延症
    Narcissism = 31061, //自恋症
    Wryneck = 31062, //颈部扭伤症
    Nerd = 31068, //书呆子
    GiantBaby = 31069, //巨婴症
    AfraidCold = 31070, //惧冷症
    Bulimia = 31071, //暴食症
    Witched = 31075, //被下蛊
    Lewd = 31076, //猥琐症
    Rabies = 31079, //疯牛病
    KirinArm = 31080, //麒麟臂
    Mosaic = 31081, //马赛克
    NonMainstream = 31082, //非主流
    AfraidMice = 31086, //惧鼠症
    SocialPhobia = 31087, //社恐症
    Dizzy = 31088, //眩晕症
    Headache = 31089, //偏头痛
    ToothDecay = 31090, //蛀牙症
    Transgender = 31091, //跨性别
    StiffNeck = 31092, //落枕症
    Sleepwalking = 31093, //梦游症
    GameAddiction = 31094, //游戏沉迷
    Senile = 31095, //老年痴呆症
    #endregion
    PatientEnd = 40000,
    #endregion

    #region 活动特殊物体
    /// <summary>
    /// Starts the 100000 band, which sits outside every band above it.
    /// </summary>
    Ornament = 100000, //装饰物(静态)
    //初始化的时候不去创建的物体
    WallUp = 100001, //上层墙
    WallDown = 100002, //下层墙
    AssistObj = 100003, //辅助物体
    AdvertisingVehicles = 100004, //广告车
    ClosedSign = 100005, //暗杀
    #endregion

    #endregion
}
