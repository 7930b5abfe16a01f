/// <summary>
/// 商店类型
/// </summary>
public enum CashShopType
{
    /// <summary>
    /// 钻石商店
    /// </summary>
    DiamondShop = 1,
    /// <summary>
    /// 金币商店
    /// </summary>
    CoinShop = 2,
    /// <summary>
    /// 月商店
    /// </summary>
    Month = 3,
    /// <summary>
    /// 周商店
    /// </summary>
    Weeks = 4,
    /// <summary>
    /// 小偷
    /// </summary>
    Thief = 6,
    /// <summary>
    /// 飞行器店 UFO
    /// </summary>
    UFO = 7,
    /// <summary>
    /// 加速升级
    /// </summary>
    BuildSpeedUp = 8,
    /// <summary>
    /// 促销商店
    /// </summary>
    PromoteShop = 1001,
    /// <summary>
    /// 促销礼包
    /// </summary>
    PromoteGift = 1002,
    /// <summary>
    /// 僧侣
    /// </summary>
    Monk = 21010,
    /// <summary>
    /// 魔术师
    /// </summary>
    FlashMan = 21011,
    /// <summary>
    /// 华佗
    /// </summary>
    HuaTuo = 21012,
    /// <summary>
    /// 街医
    /// </summary>
    Chopper = 21013,
    /// <summary>
    /// 南丁格尔
    /// </summary>
    FlorenceNightingale = 22014,
    /// <summary>
    /// 奥莉安娜
    /// </summary>
    Oriana = 22015,
    /// <summary>
    /// 护士长 
    /// </summary>
    Mercy = 22016,
    /// <summary>
    /// 艾莎
    /// </summary>
    Ailsa = 23023
}
