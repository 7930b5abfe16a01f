/// <summary>
/// Starts at 1, so 0 matches no kind.
/// </summary>
public enum MedicalTaskkind
{
    open=1, //已开启
    Unopen=2, //未开启
    openSelf=3, //独立开启（任务完成）
    other=4,//别人任务
}
