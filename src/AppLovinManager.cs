// *** GameScripts/Ads/AppLovinManager.cs ***

using System;
using UnityEngine;

/// <summary>
/// Receives AppLovin events as Unity messages on a GameObject named "AppLovinManager"; that name
/// must match SetUnityAdListener.
/// </summary>
public class AppLovinManager : MonoBehaviour {

	// Use this for initialization
	static AppLovinManager()
	{
        // The static constructor creates the listener object the first time the class is touched,
        // which noop() forces.
        try
		{
			Debug.Log("Init AppLovinManager GameObject");
			GameObject appLovinManager = new GameObject("AppLovinManager");
			appLovinManager.AddComponent<AppLovinManager>();
			// Kept across scenes so events still arrive after a scene change.
			DontDestroyOnLoad(appLovinManager); // Allow callbacks to come in if we are in a different scene
		}catch (UnityException) {
			Debug.LogWarning ("It looks like you have the AppLovinManager on a GameObject in your scene. Please remove the script from your scene.");
		}
 
	}
	
	public static void noop() // Used to force the compiler to run our static constructor
    {
    }
	
	private void onAppLovinEventReceived( string ev )
	{
		// Events are matched with Contains in this order, so a name containing an earlier key is
		// taken by that branch.
		if ( ev.Contains( "LOADEDINTER" ) ){
			// An interstitial ad was successfully loaded.
			AppLovinAdsHelper.GetInstance().SetVideoReady(true);
			BJDebug.Log("AppLovin Load video successfully");
		}
		else if ( ev.Contains( "LOADEDREWARDED" ) ){
			// A rewarded video was successfully loaded.
			AppLovinAdsHelper.GetInstance().SetRewardedVideoReady(true);
			BJDebug.Log("AppLovin Load rewardedvideo successfully");
		
		}
		else if ( ev.Contains( "LOADINTERFAILED" ) ){
			// An interstitial ad failed to load. We recommend retrying with exponentially higher delays up to a maximum delay (in the case of no connectivity).
			AppLovinAdsHelper.GetInstance().SetVideoReady(false);
			BJDebug.Log("AppLovin Load video failed");
		}
		else if ( ev.Contains( "LOADREWARDEDFAILED" ) ){
			// A rewarded video failed to load. We recommend retrying with exponentially higher delays up to a maximum delay (in the case of no connectivity).
			AppLovinAdsHelper.GetInstance().SetRewardedVideoReady(false);
			BJDebug.Log("AppLovin Load rewardedvideo failed");
		}
		else if ( ev.Contains( "HIDDENINTER" ) ){
			// AppLovin Advertisement Service says an interstitial video ad has been closed. This can occur for a variety of reasons
			// the user exited an interstitial video (e.g. clicked on the 'X'), an interstitial video succesfully auto-dismissed, the interstitial ad timed out
			// or some other error.
			AppLovinAdsHelper.GetInstance().FinishAdCallback();
			AppLovin.PreloadInterstitial();
		}
		else if ( ev.Contains( "HIDDENREWARDED" ) ){
			// AppLovin Advertisement Service says a rewarded video ad has been closed. This can occur for a variety of reasons,
			// the user exited an rewareded video (e.g. clicked on the 'X'), an rewarded video succesfully auto-dismissed, the rewarded ad timed out
			// or some other error.
			AppLovinAdsHelper.GetInstance().FinishAdCallback();
			AppLovin.LoadRewardedInterstitial();
		}
		
	}
}
