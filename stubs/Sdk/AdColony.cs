// Stand-in for the AdColony SDK (namespace AdColony: Ads, InterstitialAd, AdOptions, AppOptions,
// Zone). No network: configuring completes, every requested ad loads, and a shown ad opens and
// closes; each callback is raised through Loom on a later player-loop step. The SDK's enums stand
// in the game's own src/AdColony/AdColonyEnums.cs, which this assembly cannot see, hence the
// System.Enum members below.
using System;
using System.Collections.Generic;

namespace AdColony
{
	public class Zone
	{
	}

	public class InterstitialAd
	{
		internal InterstitialAd(string zoneId)
		{
			ZoneId = zoneId;
		}

		public string ZoneId { get; private set; }
	}

	public class AdOptions
	{
	}

	public class AppOptions
	{
		// An AdColony.AdOrientationType value.
		public Enum AdOrientation { get; set; }
	}

	public static class Ads
	{
		public static event Action<List<Zone>> OnConfigurationCompleted;
		public static event Action<InterstitialAd> OnRequestInterstitial;
		public static event Action<string> OnRequestInterstitialFailedWithZone;
		public static event Action<InterstitialAd> OnOpened;
		public static event Action<InterstitialAd> OnClosed;
		public static event Action<InterstitialAd> OnExpiring;
		// ad, IAP product id, AdColony.AdsIAPEngagementType
		public static event Action<InterstitialAd, string, Enum> OnIAPOpportunity;
		// zone id, success, reward name, amount
		public static event Action<string, bool, string, int> OnRewardGranted;
		// type, message
		public static event Action<string, string> OnCustomMessageReceived;

		static bool configured;

		public static void Configure(string appId, AppOptions appOptions, params string[] zoneIds)
		{
			Loom.QueueOnMainThread(() =>
			{
				configured = true;
				List<Zone> zones = new List<Zone>();
				for (int i = 0; zoneIds != null && i < zoneIds.Length; i++) zones.Add(new Zone());
				if (OnConfigurationCompleted != null) OnConfigurationCompleted(zones);
			});
		}

		public static void RequestInterstitialAd(string zoneId, AdOptions adOptions)
		{
			Loom.QueueOnMainThread(() =>
			{
				if (!configured)
				{
					if (OnRequestInterstitialFailedWithZone != null) OnRequestInterstitialFailedWithZone(zoneId);
				}
				else if (OnRequestInterstitial != null) OnRequestInterstitial(new InterstitialAd(zoneId));
			});
		}

		public static void ShowAd(InterstitialAd ad)
		{
			Loom.QueueOnMainThread(() =>
			{
				if (OnOpened != null) OnOpened(ad);
				if (OnClosed != null) OnClosed(ad);
			});
		}
	}
}
