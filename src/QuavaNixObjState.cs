/// <summary>
/// Implicit values; the entries from Healthy on are staff states added after the building states.
/// </summary>
public enum QuavaNixObjState
{
    None,
    Up,
    Down,
    Build,//小包
    SpeedUp,//加速
    Upgrade,
    Normal,//跑腿
    Delete,
    CancelProcess,
    ToWarehouse,
    SkipBuild,
    //医生护士状态
    Healthy,
    Dying,
    Dead,//死亡顶替
    Stroll,
    SitQueueUp,
    StandQueueUp,
    /// <summary>
    /// The trailing comment says the move speed is 0 in this state.
    /// </summary>
    Move,//背景函数 move speed = 0
    CureOperation,
    CureEnd,
    CureSuccess,
    CureFailed,
    GoHome,
    Rest,
    Work,//专长
    Strike,
    Tied,
    Fired,
    Study,
    Disable,
    Repair,
}
