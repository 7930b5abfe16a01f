/// <summary>
/// Nomal is 0 and also the default.
/// </summary>
public enum MsgCenterPanel
{
    Nomal, //常规
    Resign, //辞职
    Thanks, //感谢
    Special, //特殊
    Thief, //金矿被偷
}
