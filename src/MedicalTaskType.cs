/// <summary>
/// Values 1 to 11 line up with MedicalShipTaskAllType; consumeDiamode is spelled differently from
/// consumeDiamond.
/// </summary>
public enum MedicalTaskType
{
    patient = 1, //治疗病人
    coin = 2, //医院资金
    help = 3, //求助
    challange = 4, //挑战
    getPatient = 5,//获取病人
    curePatient = 6, //治愈病人
    buyDiamond = 7, //购买钻石
    watchAds = 8, //观看视频
    consumeDiamode = 9, //花费钻石
    useLottery = 10, //使用幸运值
    praise = 11, //赞扬医院
}
