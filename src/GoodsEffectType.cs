/// <summary>
/// 效果类型
/// </summary>
public enum GoodsEffectType
{
    /// <summary>
    /// Counts on from 1, so CleanGarbage is 7 and EfficiencyUp is 10.
    /// </summary>
    CureCoinAdd = 1,//治愈奖励增加nn%
    CureProcessAdd, //治疗进度提升nn%
    ClerkMoodAndEnergyMax, //医护人员心情及精力值达到最高
    PatientMoodUp, //患者心情提升nn%
    MoveSpeedUp, //移动速度提升nn%
    ExpUp,//治疗获得经验提升n%
    CleanGarbage,// 清除垃圾
    ClerkMoodAdd, //心情提升nn%
    PatientComingIn, //病人流入提升nn%
    EfficiencyUp,//医护人员心情提升对疗效的影响度
    None = -1,//无效果
}
