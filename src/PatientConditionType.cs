/// <summary>
/// Patient unlock condition types. The cure types are bases with the patient config id added, as the
/// main line's cure ranges (MainLineManager.mNumThreeCount, mNumFourCount).
/// </summary>
public enum PatientConditionType
{
    PlayerLevel = 1, //人物等级
    PatientCure = MainLineManager.mNumThreeCount, //治愈患者数 + 病人id
    CureRate = MainLineManager.mNumFourCount, //治愈率 + 病人id
}
