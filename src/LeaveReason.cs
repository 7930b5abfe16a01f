/// <summary>
/// Angry takes 2, counting on from the explicit 1.
/// </summary>
public enum LeaveReason
{
	CureFailByRate = 0, //治疗失败概率
	CureFailByScience = 1, //治疗失败获得科技点
    Angry, //因为愤怒离开
    BeKickOut, //被踢出去
    ScareAwayByDeath//因为死亡离开
}
