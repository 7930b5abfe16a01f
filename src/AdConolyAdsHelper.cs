/*
 * Wraps the AdColony SDK behind the SimpleAdsHelper interface as a singleton created on first
 * request. Init attaches handlers to the SDK's static events and then configures it with an
 * interstitial zone and a currency zone; once configuration returns at least one zone, an ad is
 * requested for each zone. Ads delivered by the SDK land in the single Ad field, which both show
 * methods play and clear. Closing an ad runs the stored finish callback and requests a new ad for
 * the zone that closed. Both readiness checks are the same test: HasSortWeight plus a held ad.
 */
using System;
 
 
using AdColony;

public class AdConolyAdsHelper : SimpleAdsHelper
{
 
    /// <summary>
    /// Backing field for GetInstance, filled on the first call.
    /// </summary>
    private static AdConolyAdsHelper instance;
    public static string AppID = "YOUR_ADCOLONY_APP_ID"; //AdConoly AppID
    public static string InterstitialZoneID = "YOUR_ADCOLONY_INTERSTITIAL_ZONE_ID"; // 插页式广告
    public static string CurrencyZoneID = "YOUR_ADCOLONY_CURRENCY_ZONE_ID"; // 奖励式广告

    /// <summary>
    /// Set true only in the configuration callback, and only when at least one zone comes back.
    /// </summary>
    private bool IsAdInitialized = false; // 是否已经初始化
    
	/// <summary>
	/// Latest ad delivered by OnRequestInterstitial, whichever zone it came from; a later delivery
	/// overwrites it, and it is cleared when shown or on OnExpiring.
	/// </summary>
	private AdColony.InterstitialAd Ad = null;
	/// <summary>
	/// Static, so OnClosed runs the callback from the most recent show call; it is kept after it
	/// runs.
	/// </summary>
	private static Action _handleFinished;
 
	public static AdConolyAdsHelper GetInstance()
	{
		if (instance == null) {
			instance = new AdConolyAdsHelper();
		}
		return instance;
	}
 
	public override string GetName(){
		return "AdConolyAds";
	}
	
	public override void Init(){
        DebugLog("**** Configure AdConoly SDK ****");

        // All handlers are attached before Ads.Configure at the end of Init, because the
        // completion handler is what issues the first ad requests.
        Ads.OnConfigurationCompleted += (zones_) => {
            DebugLog("AdColony.Ads.OnConfigurationCompleted called");

            // A null or empty zone list leaves the helper uninitialized and requests nothing.
            if (zones_ == null || zones_.Count <= 0) {
                // 配置错误
            }
            else {
                IsAdInitialized = true;
                
                // 配置完成, 刷新视频广告
                LoadRewardedVideo();
                LoadVideo();
            }
            
        };
        Ads.OnRequestInterstitial += (ad_) => {
            DebugLog("AdColony.Ads.OnRequestInterstitial called");
            // Whichever zone's request arrives last wins: if the rewarded ad arrives and then the
            // interstitial one, Ad holds the interstitial ad.
            Ad = ad_;
        };
        Ads.OnRequestInterstitialFailedWithZone += (zoneId) => {
            DebugLog("AdColony.Ads.OnRequestInterstitialFailedWithZone called, zone: " + zoneId);
        };
        Ads.OnOpened += (ad_) => {
            DebugLog("AdColony.Ads.OnOpened called");
        };
        // The finish callback runs first; then only the zone whose ad closed is requested again,
        // and a null ad or an unknown zone triggers no reload.
        Ads.OnClosed += (ad_) => {
            DebugLog("AdColony.Ads.OnClosed called");
            // 重置状态 
            if( !ReferenceEquals( _handleFinished, null ) ) _handleFinished();

            // 刷新广告
            if(ad_ != null && ad_.ZoneId.Equals(InterstitialZoneID)) {
                LoadVideo();
            } else if(ad_ != null && ad_.ZoneId.Equals(CurrencyZoneID)) {
                LoadRewardedVideo();
            }
        };
        Ads.OnExpiring += (ad_) => {
            BJDebug.Log("AdColony.Ads.OnExpiring called");
            // Dropping the expired ad makes both readiness checks report false until another
            // request callback delivers one.
            Ad = null;
        };
        Ads.OnIAPOpportunity += (ad_, iapProductId_, engagement_) => {
            BJDebug.Log("AdColony.Ads.OnIAPOpportunity called");
        };
        Ads.OnRewardGranted += (zoneId, success, name, amount) => {
            BJDebug.Log(string.Format("AdColony.Ads.OnRewardGranted called\n\tzoneId: {0}\n\tsuccess: {1}\n\tname: {2}\n\tamount: {3}", zoneId, success, name, amount));
        };
        Ads.OnCustomMessageReceived += (type, message) => {
            BJDebug.Log(string.Format("AdColony.Ads.OnCustomMessageReceived called\n\ttype: {0}\n\tmessage: {1}", type, message));
        };

        AppOptions appOptions = new AppOptions();
		appOptions.AdOrientation = AdColony.AdOrientationType.AdColonyOrientationAll;

        // Both zones are passed to Configure, so either can be requested later by zone id.
        string[] zoneIds = new[] { InterstitialZoneID, CurrencyZoneID };

        Ads.Configure( AppID, appOptions, zoneIds );
	}
	
	/// <summary>
	/// The callback is stored before the check; if no ad is held, nothing plays and the callback
	/// waits for some later close.
	/// </summary>
	public override void ShowVideo(Action handleFinished){
        _handleFinished = handleFinished;

        if( Ad != null){
			Ads.ShowAd(Ad);
			// Cleared right after showing, so readiness is false until the reload that OnClosed
			// starts delivers a new ad.
			Ad = null;
		}
	}
	
	/// <summary>
	/// Same steps as ShowVideo: it plays whatever ad is held, whichever zone requested it.
	/// </summary>
	public override void ShowRewardedVideo(Action handleFinished){
        _handleFinished = handleFinished;

        if( Ad != null){
			Ads.ShowAd(Ad);
			Ad = null;
		}
	}
	
	public override void LoadVideo(){
        BJDebug.Log("LoadVideo");

		AdOptions options = new AdOptions();						
		// The outcome arrives through OnRequestInterstitial or
		// OnRequestInterstitialFailedWithZone, not as a return value.
		Ads.RequestInterstitialAd(InterstitialZoneID, options);

    }
	
	public override void LoadRewardedVideo(){
        BJDebug.Log("LoadRewardedVideo");

		AdOptions options = new AdOptions();
		// The currency zone goes through the same interstitial request call; only the zone id
		// differs.
		Ads.RequestInterstitialAd(CurrencyZoneID, options);
	}
	
	public override bool IsVideoReady(){
		return this.HasSortWeight() && Ad != null;
	}
	
	public override bool IsRewardVideoReady(){
		return this.HasSortWeight() && Ad != null;
	}
	
	public override void OnApplicationPause(bool pauseStatus){

	}

    private void DebugLog(string message)
    {
        // DateTime.Today holds the date at midnight, so the stamp carries no time of day.
        BJDebug.Log("[AdConolyAdsHelper] " + DateTime.Today + ": " + message);
    }
  
}
