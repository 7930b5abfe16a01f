/// <summary>
/// Whether a guide task may start now: the player is at least at its level (and, when levelLimit is
/// set, not above it) and its previous task, if any, has ended.
/// </summary>
public static class GuideCondition
{
	public static bool MeetTheCondition(GuideTask task)
	{
		int level = PlayerInfo.GetInstance().GetLevel();
		if (level < task.level_)
		{
			return false;
		}
		if (task.levelLimit_ > 0 && level > task.levelLimit_)
		{
			return false;
		}
		return task.preTaskId_ == 0 || GuideManager.GetInstance().TaskEnd(task.preTaskId_);
	}
}
