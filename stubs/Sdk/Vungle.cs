// Stand-in for the Vungle SDK (the static class Vungle, VungleManager, AdFinishedEventArgs).
// No network: init completes, every loaded placement becomes playable, and a played ad starts and
// finishes as a completed view; each event is raised through Loom on a later player-loop step.
using System;
using System.Collections.Generic;

public class AdFinishedEventArgs
{
	public bool WasCallToActionClicked { get; internal set; }
	public bool IsCompletedView { get; internal set; }
}

public static class VungleManager
{
	// Makes sure the object that delivers SDK events exists.
	public static void noop()
	{
		Loom.noop();
	}
}

public static class Vungle
{
	public static event Action onInitializeEvent;
	public static event Action<string, bool> adPlayableEvent;
	public static event Action<string> onAdStartedEvent;
	public static event Action<string, AdFinishedEventArgs> onAdFinishedEvent;
	public static event Action<string> onLogEvent;

	static bool initialized;
	static readonly HashSet<string> playable = new HashSet<string>();

	public static void init(string appId, string[] placements)
	{
		Loom.QueueOnMainThread(() =>
		{
			initialized = true;
			if (onInitializeEvent != null) onInitializeEvent();
		});
	}

	// Ignored until the SDK has started.
	public static void loadAd(string placementId)
	{
		if (!initialized) return;
		Loom.QueueOnMainThread(() =>
		{
			playable.Add(placementId);
			if (adPlayableEvent != null) adPlayableEvent(placementId, true);
		});
	}

	public static bool isAdvertAvailable(string placementId)
	{
		return playable.Contains(placementId);
	}

	public static void playAd(string placementId)
	{
		if (!playable.Remove(placementId)) return;
		Loom.QueueOnMainThread(() =>
		{
			if (onAdStartedEvent != null) onAdStartedEvent(placementId);
			AdFinishedEventArgs args = new AdFinishedEventArgs();
			args.IsCompletedView = true;
			if (onAdFinishedEvent != null) onAdFinishedEvent(placementId, args);
		});
	}

	public static void onPause()
	{
	}

	public static void onResume()
	{
	}
}
