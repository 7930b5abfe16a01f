/// <summary>
/// challange is 4 but is listed last; its value is explicit, so order does not matter.
/// </summary>
public enum MedicalShipTaskAllType
{
	patient = 1, //病人
    /// <summary>
    /// The trailing comment says coin is counted on its own.
    /// </summary>
    coin = 2, //资金单独计算
    help = 3, //求助
    getPatient = 5,//获取病人
    curePatient = 6, //治愈病人
    buyDiamond = 7, //购买钻石
    watchAds = 8, //观看视频
    consumeDiamond = 9, //消费钻石
    useLottery = 10, //幸运值
    praise = 11, //赞扬
    challange = 4, //挑战(不加)
}
