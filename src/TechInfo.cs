/// <summary>
/// One science entry's id, level and the game time its level-up finishes; without levelUpEndTime in
/// JSON the end time stays zero, which IsLevelUpEnd treats as finished.
/// </summary>
public class TechInfo
{
	public ScienceType Id;
	public int level;
	public long levelUpEndTime;

	public TechInfo (JsonValue json)
	{
		Id = (ScienceType)(json.Get ("id").GetInt ());
		level = json.Get ("level").GetInt ();
		if (json.HasKey ("levelUpEndTime")) {
			levelUpEndTime = json.Get ("levelUpEndTime").GetLong ();
		}
	}
	
	public TechInfo (ScienceType id, int Level, long time = 0)
	{
		Id = id;
		level = Level;
		levelUpEndTime = time;
	}

	public bool IsLevelUpEnd ()
	{
		return levelUpEndTime <= GameManager.GetInstance ().GetCurrentTime ();
	}
}
