/*
 * Keeps every known science entry by type in configDic and, in levelUpDic, only those whose
 * level-up end time is still in the future. Load upserts entries from a JSON array and adds
 * running level-ups as it goes, while UpdateInfo replaces one entry and rebuilds levelUpDic from
 * configDic.
 */
using System.Collections.Generic;

public class TechnologyInfo
{

	public Dictionary<ScienceType, TechInfo> configDic = new Dictionary<ScienceType, TechInfo>();
	public Dictionary<ScienceType, TechInfo> levelUpDic = new Dictionary<ScienceType, TechInfo>();

	public TechnologyInfo ()
	{

	}

	public void Load (JsonValue json)
	{
		for (int i = 0; i < json.GetLength (); i++) {
			TechInfo info = new TechInfo (json.Get (i));
			if (!configDic.ContainsKey (info.Id)) {
				configDic.Add (info.Id, info);
			} else {
				configDic [info.Id] = info;
			}
			AddLevelUp (info);
		}
	}

	public void UpdateInfo (ScienceType id, TechnologyConfig config)
	{

		if (configDic.ContainsKey (id)) {
			// An existing entry gets end time zero and a new one the current time; both count as
			// finished, so CleanLevelList leaves the id out of levelUpDic.
			configDic [id] = new TechInfo (id, config.level, 0);
		} else {
			configDic.Add (id, new TechInfo (id, config.level, GameManager.GetInstance ().GetCurrentTime ()));
		}
		CleanLevelList ();
	}

	public bool Contains (ScienceType id)
	{
		return configDic.ContainsKey (id);
	}

	public long GetCdTime (ScienceType id)
	{
		if (configDic.ContainsKey (id)) {
			return configDic [id].levelUpEndTime;
		}
		return 0;
	}

	public void AddLevelUp (TechInfo info)
	{
		// Entries ending exactly now or earlier are skipped, so only level-ups still running are
		// tracked.
		if (info.levelUpEndTime > GameManager.GetInstance ().GetCurrentTime ()) {
			if (!levelUpDic.ContainsKey (info.Id)) {
				levelUpDic.Add (info.Id, info);
			} else {
				levelUpDic [info.Id] = info;
			}
		}
	}

	public void Clear ()
	{
		configDic.Clear ();
		levelUpDic.Clear ();
	}

	public void CleanLevelList ()
	{
		// levelUpDic is emptied and rebuilt, so finished level-ups drop out of it here.
		levelUpDic.Clear ();
		foreach (var key in configDic.Keys) {
			AddLevelUp (configDic [key]);
		}
	}
}
