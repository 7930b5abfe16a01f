// Stand-in for Unity Ads (namespace UnityEngine.Advertisements). No network: after Initialize
// every placement is ready, and Show reports Finished to the ShowOptions callback through Loom on
// a later player-loop step.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public enum DebugLevel { ERROR }

		public static DebugLevel debugLevel { get; set; }

		public static bool isSupported { get { return true; } }

		public static bool isInitialized { get; private set; }

		public static bool isShowing { get; private set; }

		public static void Initialize(string gameId, bool testMode)
		{
			isInitialized = true;
		}

		public static bool IsReady(string placementId)
		{
			return isInitialized && !isShowing;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
			isShowing = result == ShowResult.Finished;
			Loom.QueueOnMainThread(() =>
			{
				isShowing = false;
				if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(result);
			});
		}
	}
}
