using UnityEngine;

/// <summary>
/// Values are item ids, in separate ranges: 101 and up for currency, 100003 and up for stats, 42001
/// and up for cards, 43001 and up for props, 44001 and up for speed-ups.
/// </summary>
public enum KnapsackType
{
    //货币
    Coin = 101, //金币
    Diamond = 102, //钻石
    Exp = 100003, //经验值
    Lock = 100004, //谦卑的枷锁
    //卡片
    BlueCard = 42001, //蓝色卡片
    OrangeCard = 42002, //橙色卡片
    PurpleCard = 42003, //紫色卡片
    //道具
    SmallMoneyGrubber = 43001, //小型愚钱套餐
    BigMoneyGrubber = 43002, //大型愚钱套餐
    SuperMedicine = 43003, //超级止血药
    EnergyDrink = 43004, //高级饮料
    PacifyClown = 43005, //镇静小丑
    SpeedShoe = 43006, //疾速神靴
    MedicalBook = 43007, //医学大典
    SmallWind = 43008, //微小清新剂
    SmallBubbly = 43009, //小泡泡
    BigBubbly = 43010, //大泡泡
    HurryTime = 43011, //急急时钟
    /// <summary>
    /// The four speed-up items, 44001 to 44004, follow the order grey, blue, purple, orange.
    /// </summary>
    BuildAccelerationG = 44001, // 普通加速道具
    BuildAccelerationB = 44002, // 蓝色卡片对应
    BuildAccelerationP = 44003, // 紫色卡片对应
    BuildAccelerationO = 44004, // 橙色卡片对应
}
