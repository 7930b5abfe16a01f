// Stand-in for the Lmjoy ad SDK (static class Lmjoy). No network: every loaded zone becomes
// playable and a played ad finishes; each event is raised through Loom on a later player-loop step.
using System;
using System.Collections.Generic;

public static class Lmjoy
{
	// zone id, is playable, message
	public static event Action<string, bool, string> OnAdPlayableEvent;
	public static event Action<string> OnPlayFinishEvent;
	// zone id, error message
	public static event Action<string, string> OnPlayFailEvent;
	public static event Action<string> OnDownloadActionEvent;
	public static event Action<string> OnVideoDetailCloseEvent;

	static readonly HashSet<string> playable = new HashSet<string>();

	public static void Init(string appId, string storeId, bool debug)
	{
		Loom.noop();
	}

	public static void LoadAd(string zoneId)
	{
		Loom.QueueOnMainThread(() =>
		{
			playable.Add(zoneId);
			if (OnAdPlayableEvent != null) OnAdPlayableEvent(zoneId, true, "");
		});
	}

	public static void PlayAd(string zoneId)
	{
		bool loaded = playable.Remove(zoneId);
		Loom.QueueOnMainThread(() =>
		{
			if (!loaded)
			{
				if (OnPlayFailEvent != null) OnPlayFailEvent(zoneId, "no ad loaded");
			}
			else if (OnPlayFinishEvent != null) OnPlayFinishEvent(zoneId);
		});
	}

	public static void OnPause()
	{
	}

	public static void OnResume()
	{
	}
}
