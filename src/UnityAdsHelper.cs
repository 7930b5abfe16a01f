using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Wraps Unity Ads. Its readiness comes from Advertisement.IsReady, and the completion callback
/// runs only when the ad is watched to the end.
/// </summary>
public class UnityAdsHelper : SimpleAdsHelper
{
    private const string ZONE_ID_VIDEO = "video";
    private const string ZONE_ID_REWARDED_VIDEO = "rewardedVideo";

    //是否開啟測試模式, 這模式不會實際觀看廣告
    private bool enableTestMode = false;

    //平台GID，唯一
    private string iosGameID = "YOUR_UNITY_ADS_IOS_GAME_ID";
    private string androidGameID = "YOUR_UNITY_ADS_ANDROID_GAME_ID";
    
    private static UnityAdsHelper instance;

    // Use this for initialization
    public UnityAdsHelper() {
    }

    public static UnityAdsHelper GetInstance()
    {
        if (instance == null)
        {
            instance = new UnityAdsHelper();
        }
        return instance;
    }

    public override string GetName()
    {
        return "UnityAds";
    }


    public override void Init()
    {
        Debug.Log("Running precheck for Unity Ads initialization...");

        string gameId = null;
        // The iOS game id is used on iOS; the Android game id is used otherwise.
#if UNITY_IOS
        gameId = iosGameID;
#else
        gameId = androidGameID;
#endif

        // Initialize is called only once, and only with a non-empty id on a supported platform.
        // Each check that fails just logs a message.
        if (!Advertisement.isSupported)
        {
            Debug.LogWarning("Unity Ads is not supported on the current runtime platform.");
        }
        else if (Advertisement.isInitialized)
        {
            Debug.LogWarning("Unity Ads is already initialized.");
        }
        else if (string.IsNullOrEmpty(gameId))
        {
            Debug.LogError("The game ID value is not set. A valid game ID is required to initialize Unity Ads.");
        }
        else
        {
            Advertisement.debugLevel = Advertisement.DebugLevel.ERROR;
            Advertisement.Initialize(gameId, enableTestMode);
            Debug.Log(string.Format("[UnityAdsHelper] The game ID value is {0}, TestMode is {1}", gameId, enableTestMode));
        }
    }


    public override void ShowVideo(System.Action handleFinished)
    {
        ShowAd(ZONE_ID_VIDEO, handleFinished);
    }

    public override void ShowRewardedVideo(System.Action handleFinished)
    {
        ShowAd(ZONE_ID_REWARDED_VIDEO, handleFinished);
    }

    public override bool IsVideoReady()
    {
        return HasSortWeight() && Advertisement.IsReady(ZONE_ID_VIDEO);
    }

    public override bool IsRewardVideoReady()
    {
        return HasSortWeight() && Advertisement.IsReady(ZONE_ID_REWARDED_VIDEO);
    }

    public override void OnApplicationPause(bool pauseStatus)
    {
    }

    //播放视屏
    void ShowAd(string zoneID, System.Action handleFinished)
    {
        if (!Advertisement.isSupported)
        {
            ConfirmDlg.CreateOnlyConfirm(LanguageManager.GetInstance().GetText("ad_supported"), null, true);
            return;
        }
        if (!Advertisement.isInitialized)
        {
            ConfirmDlg.CreateOnlyConfirm(LanguageManager.GetInstance().GetText("ad_is_init_fail"), null, true);
            return;
        }
        // Refuses a second show while one is playing, so the stored callback is not replaced
        // mid-ad.
        if (Advertisement.isShowing)
        {
            ConfirmDlg.CreateOnlyConfirm(LanguageManager.GetInstance().GetText("ad_is_initialized"), null, true);
            return;
        }

        if (string.IsNullOrEmpty(zoneID))
        {
            // A null zone means the SDK's default placement, so an empty id is turned into null.
            zoneID = null;
        }

        // Stored before Show so that HandleShowResult can find it when the result callback
        // arrives.
        zf = handleFinished;

        if (Advertisement.IsReady(zoneID))
        {

            var options = new ShowOptions();
            options.resultCallback = HandleShowResult;
                                   
            Advertisement.Show(zoneID, options);
        }
        else
        {
            ConfirmDlg.CreateOnlyConfirm(LanguageManager.GetInstance().GetText("Unable_to_show_ad"), null, true);
        }
    }

    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            // Only a Finished result runs the callback. A Skipped or Failed result gives no
            // reward. zf is not cleared afterwards.
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");

                if (!ReferenceEquals(zf, null))
                {
                    zf();
                }

                break;
            case ShowResult.Skipped:
                Debug.LogWarning("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
}
