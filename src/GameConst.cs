/// <summary>
/// 游戏特有的全局枚举
/// </summary>

//panel层级排序
public enum PanelSortingOrder
{
    Normal = 0,
    Top = 1,
    Guide = 2, //新手引导需要的最高层级
    Loading = 3, // loading界面的层级
    Error = 4, // 错误界面的层级
}

/// <summary>
/// 渠道枚举
/// </summary>
public enum PlatformType
{
    /// <summary>
    /// 自有
    /// </summary>
    Galrotra = 0,
    /// <summary>
    /// 9377（UC）
    /// </summary>
    Uc = 1,
    TapTap = 2,
    /// <summary>
    /// 腾讯应用宝
    /// </summary>
    YYB = 3,
    QQWeb = 4,
    /// <summary>
    /// 易接
    /// </summary>
    Yijie = 5,
    /// <summary>
    /// Oppo
    /// </summary>
    Oppo = 6,
    /// <summary>
    /// Vivo
    /// </summary>
    Vivo = 7,
    /// <summary>
    /// 华为
    /// </summary>
    Huawei = 8,
    /// <summary>
    /// 小米
    /// </summary>
    Xiaomi = 9,
    /// <summary>
    /// 搜狗
    /// </summary>
    Haoyou = 10,
    /// <summary>
    /// 魅族
    /// </summary>
    Meizu = 11,
    /// <summary>
    /// 安智
    /// </summary>
    Anzhi = 12,
    /// <summary>
    /// 360
    /// </summary>
    Qihoo = 13,
    /// <summary>
    /// 金立
    /// </summary>
    Jinli = 14,
    /// <summary>
    /// 百度
    /// </summary>
    Baidu = 15,
    /// <summary>
    /// 当乐
    /// </summary>
    Dangle = 16,
    /// <summary>
    /// 联想
    /// </summary>
    Lenovo = 17,
    /// <summary>
    /// 分享类ios
    /// </summary>
    DomesticIos = 18,
}

public enum WXShareType
{
    /// <summary>
    /// 微信
    /// </summary>
    friend = 0,
    /// <summary>
    /// 朋友圈
    /// </summary>
    friend_zone,
}

/// <summary>
/// Values are powers of two (1, 2, 4), so they can be combined as bit flags; use 8 next.
/// </summary>
public enum SpecialGuest : int
{
    Examiner = 1, // 检查员
    Thief = 2, // 小偷
    UFO = 4, // UFO
}

//行为类型
public enum StatType : int
{
    Register = 0, //注册
    LoginServer = 1, //登录或者断线登录
    CreateRole = 2, //创角成功
    RoleLevelUp = 3, //角色升级
    GameReady = 4, //游戏准备好
    TutorialCompletion = 5, //引导完成
    PayConfirm = 6, //支付
    LoginGame = 7, //登录游戏
    LogoutGame = 8, //登出游戏
    VipLevelUp = 9, //vip升级
    StartStoryBattle = 10, //开始战役
    EndStoryBattle = 11, //结束战役
}
//病人状态
public enum PatientState : int
{
    Leave = 1, //离场
    Dead = 2, //死亡
    Cure = 3, //治愈
    KickOut = 4, //赶走
}
//病人buff类型
public enum PatientBuffType : int
{
    SeriousIllness = 1, //重症
    Complication = 2, //并发症
    DrugResistance = 3, //抗药性
    Rare = 4, //罕见
    UnmentionableDisease = 5, //难言之隐
    Deterioration = 6, //恶化
    Irritability = 7, //暴躁
}

//对标
public enum StateType : int
{
    bad = 1, //差
    normal = 2, //中
    good = 3, //好
    Greate = 4,//优
}

/// <summary>
/// Values jump from 11 to 13, and 12 is not assigned.
/// </summary>
public enum PointOutKind : int
{
    Densor = 1, //检查员

    Death = 2, //死亡
    Fire = 3, //火灾
    Diarrhea = 4, //腹泻
    Sleep = 5, //睡魔
    Thief = 6, //小偷（ID：UI_1600 ）
    Bite = 7, //咬人鬼（ID：UI_1604 ）
    Thwarted = 8, //阻止小偷（ID：UI_1601 ） 
    OpenThief = 9, //高级小偷（ID：UI_1641 ）
    OpenFire = 10,//高级火灾（ID：UI_1642 ）
    OpenSleep = 11, //高级睡魔（ID：UI_1643 ）
    UFO = 13, //外星人（UI_1803）
}

/// <summary>
/// 活动类型
/// </summary>
/// 
public enum RecordType
{
    isPatient, //病人
    isHospital,     //医院
}

//人员状态
public enum RestLevel : int
{
    worker_control_0 = 10, //r
    worker_control_1 = 20, //r
    worker_control_2 = 30, //d
    worker_control_3 = 40, //dd
    worker_control_4 = 50, //ddd
    worker_control_5 = 60, //m
    worker_control_6 = 70, //mb
}
//病人喜好
public enum PatientLevel : int
{
    patient_control_0 = 0,
    patient_control_1 = 80,
    patient_control_2 = 90,
    patient_control_3 = 100,
    patient_control_4 = 110,
    patient_control_5 = 120,
    patient_control_6 = 130,
}


/// <summary>
/// 紧急任务
/// </summary>
public enum ShareType
{
    Emergency = 1, //急救分享
    Chanllenge = 2, //挑战分享
}

public enum WorkerMove
{
    can_out = 0,
    cant_out = 1,
}

public enum workerSaleType
{
    rabbish = 0,
    cure = 1,
    queue = 2,
    dead = 3,
}

public enum direction
{
    rightToLeft = 0,
    leftToRight = 1,
    downToUp = 2,
    upToDown = 3,
}

//背包类
//交换的类
public enum ShopType : int
{
    CoinShop = 1,
    Rune = 2//符文
}
//背包类似
//商店商品的大类
public enum ShopCenterType : int
{
    Rune = 1, //符文
    Skin = 2,//皮肤
    Pet = 3//宠物
}

/// <summary>
/// Grey is 0, and D through S rise from 1 to 5, so comparing the values orders quality.
/// </summary>
public enum Quality
{
    Grey = 0,
    D = 1,
    C = 2,
    B = 3,
    A = 4,
    S = 5
}

//装备位置
public enum WearPos
{
    Neck = 1,
    Head = 2,
    Food = 3
}
//卡池类型 1 医疗卡池 2 科技卡池
public enum ScienceType : int
{
    pharmacy = 1,
    inject = 2,
    facelift = 3,
    electric = 4,
    operate = 5,
    witchcraft = 6,
    acupuncture = 7
}

//社团语言
public enum SocietyLanguage
{
    ZH = 1,
    EN = 2,
    TW = 3
}

//社团申请类型
public enum SocietyType
{
    Open = 1,//开放
    NeedAuditing = 2,//需要审核
    Self = 3//自主加入
}
//社团职级
public enum SocietyDuty
{
    lord = 1,//会长
    vice_lord = 2,//副会长
    member = 3//会员
}


//第三方登录类型
public enum ThirdPayType
{
    purchase = 0,	//普通发送登录
    web,			//Web接口验证
    coda_id,		//mycard demo_test
    coda_my,		//mycard 马来
    mol,			//mol
    bluepay_id		//蓝港印尼
}


public enum PromoteType
{
    Diamond = 0,//钻石
    Cash = 1//礼金
}

public enum PlayerIconType
{
    Facebook = 1//Facebook
}
