// *** GameScripts/Ads/AppLovinAdsHelper.cs ***

using System;
using UnityEngine;

/// <summary>
/// Readiness lives in two flags that AppLovinManager sets from SDK events. The caller's finish
/// callback waits in a static field until a hidden event calls FinishAdCallback.
/// </summary>
public class AppLovinAdsHelper : SimpleAdsHelper
{
	/// <summary>
	/// Both flags start false and become true only through SetVideoReady or SetRewardedVideoReady.
	/// </summary>
	private bool isVideoReady = false;
	private bool isRewardedVideoReady = false;
	private static AppLovinAdsHelper instance;
	private static Action _handleFinished;
	
	public static AppLovinAdsHelper GetInstance()
	{
		if(instance == null)
		{
			instance = new AppLovinAdsHelper();
		}
		return instance;
	}
	
	public override string GetName()
	{
		return "AppLovin";
	}
	
	public override void Init()
	{
		Debug.Log("Running precheck for AppLovin Ads initialization...");

		// noop forces AppLovinManager's static constructor, which creates the GameObject named
		// "AppLovinManager" that SetUnityAdListener sends events to. Only rewarded content is
		// requested here; interstitials load first through LoadVideo.
		AppLovinManager.noop();
    	AppLovin.SetUnityAdListener( "AppLovinManager" );
		AppLovin.InitializeSdk();
		// Start load the rewareded video
		LoadRewardedVideo();
	}
	
	public override void LoadVideo()
	{
		BJDebug.Log("AppLovin LoadVideo");
		AppLovin.PreloadInterstitial();
	}
	
	public override void LoadRewardedVideo()
	{
		BJDebug.Log("AppLovin LoadRewardedVideo");
		AppLovin.LoadRewardedInterstitial();
	}
	
	public override void ShowVideo(Action handleFinished)
	{
		// This checks the SDK directly, not the flag. When nothing is preloaded, a dialog shows
		// and the callback is neither stored nor called.
		if (AppLovin.HasPreloadedInterstitial())
		{
			_handleFinished = handleFinished;
			// A shown ad is used up: not ready until the reload reports it loaded.
			isVideoReady = false;
			AppLovin.ShowInterstitial();
		}
		else
		{
			ConfirmDlg.CreateOnlyConfirm(LanguageManager.GetInstance().GetText("Unable_to_show_ad"), null, true);
		}
	}
	
	public override void ShowRewardedVideo(Action handleFinished)
	{
		if(AppLovin.IsIncentInterstitialReady())
		{
			_handleFinished = handleFinished;
			// Cleared for the same reason as isVideoReady in ShowVideo.
			isRewardedVideoReady = false;
			AppLovin.ShowRewardedInterstitial();
		}
		else
		{
			ConfirmDlg.CreateOnlyConfirm(LanguageManager.GetInstance().GetText("Unable_to_show_ad"), null, true);
		}
		
	}
	
	public override bool IsVideoReady()
	{
		return this.HasSortWeight() && isVideoReady;
	}
	
	public override bool IsRewardVideoReady()
	{
		return this.HasSortWeight() && isRewardedVideoReady;
	}
	
	public override void OnApplicationPause(bool pauseStatus)
	{
		//Do nothing
	}
	
	public void FinishAdCallback()
	{
		if( !ReferenceEquals( _handleFinished, null ) ) _handleFinished();
		// Cleared after running, so a later hidden event without a new show calls nothing.
		_handleFinished = null;
	}
	
	public void SetVideoReady(bool val)
	{
		this.isVideoReady = val;
	}
	
	public void SetRewardedVideoReady(bool val)
	{
		this.isRewardedVideoReady = val;
	}
}
