// Stand-in for the AppLovin SDK (static class AppLovin). No network: every preload succeeds and a
// shown ad closes. Like the SDK, events go as strings to the method onAppLovinEventReceived on the
// GameObject named by SetUnityAdListener, delivered through Loom on a later player-loop step.
using System.Reflection;
using UnityEngine;

public static class AppLovin
{
	static string listener;
	static bool interstitialLoaded, rewardedLoaded;

	public static void SetUnityAdListener(string gameObjectName)
	{
		listener = gameObjectName;
	}

	public static void InitializeSdk()
	{
		Loom.noop();
	}

	public static void PreloadInterstitial()
	{
		Loom.QueueOnMainThread(() => { interstitialLoaded = true; Send("LOADEDINTER"); });
	}

	public static void LoadRewardedInterstitial()
	{
		Loom.QueueOnMainThread(() => { rewardedLoaded = true; Send("LOADEDREWARDED"); });
	}

	public static bool HasPreloadedInterstitial()
	{
		return interstitialLoaded;
	}

	public static bool IsIncentInterstitialReady()
	{
		return rewardedLoaded;
	}

	public static void ShowInterstitial()
	{
		if (!interstitialLoaded) return;
		interstitialLoaded = false;
		Loom.QueueOnMainThread(() => Send("HIDDENINTER"));
	}

	public static void ShowRewardedInterstitial()
	{
		if (!rewardedLoaded) return;
		rewardedLoaded = false;
		Loom.QueueOnMainThread(() => Send("HIDDENREWARDED"));
	}

	static void Send(string ev)
	{
		GameObject go = listener == null ? null : GameObject.Find(listener);
		if (go == null) return;
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
		{
			MethodInfo m = mb.GetType().GetMethod("onAppLovinEventReceived", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null) m.Invoke(mb, new object[] { ev });
		}
	}
}
