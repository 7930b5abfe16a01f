using UnityEngine;

public enum BlockType
{
    /// <summary>
    /// Values are explicit, so reordering members keeps them. Changing a number changes what
    /// existing ints map to.
    /// </summary>
    BlockAndMask = 0,            //触发阻挡操作，并显示黑幕．
    BlockNoMask = 1,              //触发阻挡操作，但不显示黑幕．
    NoBlock = 2                        //不触发阻挡操作．
}
public enum BuildType
{
    DiagnosisBuild = 1,       //诊断
    CureBuild = 2,            //治疗
    IncidentalBuild = 3,      //附属
    Savior = 4,               //充能器
	StudyBuild = 5,          //教室
	WarmBuild = 6,              //浴室
	ShopBuild = 7,               //商店
	DrinkBuild = 8,             //调酒师
	TreeBuild = 9,              //许愿树
	DrawBuild = 10,				//转盘
}

public enum BuildGroupType
{
    None = 0,                     
    DiagnosisRoom = 1,          //诊断室
    TreatmentRoom = 2,          //治疗室
    AncillaryFacilities = 3,    //附属设施
    Commodity = 4,              //商品部
}

/// <summary>
/// Values are implicit (0 to 3), so reordering members changes them.
/// </summary>
public enum ArrowPos{
	LeftUp,
	RightUp,
	LeftBottom,
	RightBottom
}

public enum AttType
{
	/// <summary>
	/// Starts at 1, so default(AttType), which is 0, is not a named member.
	/// </summary>
	enum_ability = 1,
	enum_efficiency = 2,
	enum_charm = 3,
	enum_max_energy = 4,
	enum_max_mood = 5
}

public enum ActivityEffectType
{
    /// <summary>
    /// Starts at 1000. Any int outside 1000 to 1013 casts without error but has no name.
    /// </summary>
    MoneyIncrease=1000,     // 收益增加
    MedicineIncrease=1001,  // 药物材料收益增加
    efficiencyIncrese=1002,     // 制药效率提升
    MoveIncrease=1003,      // 行动值增加
    ExpIncrease=1004,       // 科研经验增加
    PatientNumIncrease=1005,// 每次病人拖拽数量增加
    RechargeDiscount = 1006,// 充值折扣
    SuperClerkDiscount = 1007,//超级员工预招优惠
    CureExtraIncome = 1008, //治疗室额外收益增加
    ChallengeRewardDouble = 1009,//挑战奖励增加
    BuilderDiscount = 1010, //建造优惠
    BuidlingAccelerate = 1011,//建筑建造速度增加
    AmbulanceBonusPlus = 1012,//经验中心加成
    EXPCenterSpeed = 1013, //经验中心速度
}
