using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Wraps the Vungle SDK. Index 0 of placementIdList is the normal video and index 1 is the rewarded
/// video.
/// </summary>
public class VungleAdsHelper : SimpleAdsHelper
{
    private static VungleAdsHelper instance;

    private static Action _handleFinished = null;

    string iOSAppID = "YOUR_VUNGLE_IOS_APP_ID";
    string androidAppID = "YOUR_VUNGLE_ANDROID_APP_ID";
    string windowsAppID = "YOUR_VUNGLE_WINDOWS_APP_ID";

    Dictionary<string, bool> placements;

    List<string> placementIdList;


    private bool adInited;


    // Use this for initialization
    public VungleAdsHelper()
    {
        // Dictionary order decides which key becomes index 0 and which becomes 1. Reordering these
        // entries swaps the normal and rewarded placements.
        placements = new Dictionary<string, bool>{
            { "VIDEOQX90922", false },
            { "DEFAULT99450", false }
        };
    }

    public static VungleAdsHelper GetInstance()
    {
        if (instance == null)
        {
            instance = new VungleAdsHelper();
        }
        return instance;
    }

    public override string GetName()
    {
        return "VungleAds";
    }

    public override void Init()
    {
        DebugLog("Initializing the Vungle SDK");
        // Built in Init, so Load, Show and IsReady calls made before Init throw on a null list.
        placementIdList = new List<string>(placements.Keys);

        string[] array = new string[placements.Keys.Count];
        placements.Keys.CopyTo(array, 0);
        // The iOS app id is used on iOS; the Android app id is used otherwise. The Windows id is
        // never read.
#if UNITY_IOS
        string appId = iOSAppID;
#else
        string appId = androidAppID;
#endif
        VungleManager.noop();
        Vungle.init(appId, array);


        initializeEventHandlers();
    }

    public override void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Vungle.onPause();
        }
        else
        {
            Vungle.onResume();
        }
    }

    public override void ShowVideo(Action handleFinished)
    {
        // Checks the SDK directly rather than the cached flag. On failure it resets the flag and
        // shows an error without storing the callback.
        if (!Vungle.isAdvertAvailable(placementIdList[0]))
        {
            placements[placementIdList[0]] = false;
            ConfirmDlg.CreateOnlyConfirm(LanguageManager.GetInstance().GetText("ad_is_init_fail"), null, true);
            return;
        }
        _handleFinished = handleFinished;
        Vungle.playAd(placementIdList[0]);
        // Cleared after playing so readiness stays false until adPlayableEvent reports a new ad.
        placements[placementIdList[0]] = false;
    }

    public override void LoadVideo()
    {
        DebugLog("LoadVideo");
        Vungle.loadAd(placementIdList[0]);
    }

    public override void ShowRewardedVideo(Action handleFinished)
    {
        if (!Vungle.isAdvertAvailable(placementIdList[1]))
        {
            placements[placementIdList[1]] = false;
            ConfirmDlg.CreateOnlyConfirm(LanguageManager.GetInstance().GetText("ad_is_init_fail"), null, true);
            return;
        }
        _handleFinished = handleFinished;
        Vungle.playAd(placementIdList[1]);
        placements[placementIdList[1]] = false;
    }

    public override void LoadRewardedVideo()
    {
        DebugLog("LoadRewardedVideo");
        Vungle.loadAd(placementIdList[1]);
    }

    public override bool IsVideoReady()
    {
        return HasSortWeight() && placements[placementIdList[0]];
    }

    public override bool IsRewardVideoReady()
    {
        return HasSortWeight() && placements[placementIdList[1]];
    }


    private void initializeEventHandlers()
    {
        Vungle.onAdStartedEvent += (placementID) =>
        {
            DebugLog("Ad " + placementID + " is starting!  Pause your game  animation or sound here.");
        };

        Vungle.onAdFinishedEvent += (placementID, args) =>
        {
            DebugLog("Ad finished - placementID " + placementID + ", was call to action clicked:" + args.WasCallToActionClicked + ", is completed view:" + args.IsCompletedView);

            // The static callback is cleared after it runs so it fires once for each show.
            if (!object.ReferenceEquals(_handleFinished, null))
            {
                if (!placementID.Equals(placementIdList[1]) || args.IsCompletedView)
                {
                    _handleFinished();
                }
                _handleFinished = null;
            }

            if (placementID.Equals(placementIdList[0]))
            {
                LoadVideo();
            }
            else if (placementID.Equals(placementIdList[1]))
            {
                LoadRewardedVideo();
            }
        };

        Vungle.adPlayableEvent += (placementID, adPlayable) =>
        {
            DebugLog("Ad's playable state has been changed! placementID " + placementID + ". Now: " + adPlayable);
            // The key comes from the SDK and may add placements that are not in placementIdList.
            placements[placementID] = adPlayable;
        };

        // Log events
        Vungle.onLogEvent += (log) =>
        {
            DebugLog("Log: " + log);
        };

        // Vungle manager initialization event - useful for debugging the ad placement configuration
        Vungle.onInitializeEvent += () =>
        {
            // The first loads wait for this event, because loading before the SDK has started
            // would be ignored.
            adInited = true;
            DebugLog("SDK initialized");
            LoadVideo();
            LoadRewardedVideo();
        };
    }

    void DebugLog(string message)
    {
        Debug.Log("[VungleAdsHelper] " + System.DateTime.Today + ": " + message);
    }

}
