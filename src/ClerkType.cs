/// <summary>
/// Implicit values from zero; Common is 0 and is also the default.
/// </summary>
public enum ClerkType
{
    Common, //普通
    Doctor, //医生
    Nurse, //护士
    Cleaner, //清洁人员
}
