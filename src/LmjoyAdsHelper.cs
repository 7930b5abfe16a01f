/*
 * Ad helper for the Lmjoy SDK with two zones, video and rewardedVideo, whose readiness is cached
 * in placements from SDK events. Init subscribes to SDK events, starts the SDK and begins loading
 * both zones. A show stores a single static finish callback, plays the zone and marks it not
 * ready. When the SDK reports a finish, the callback runs once and that zone is loaded again.
 * Readiness also needs a positive sort weight from SimpleAdsHelper.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LmjoyAdsHelper : SimpleAdsHelper
{
    public static string AppID = "YOUR_LMJOY_APP_ID";

    private static LmjoyAdsHelper instance;

    private static Action _handleFinished = null;

    /// <summary>
    /// Cached playability for each zone; starts false and is set by OnAdPlayableEvent, which may
    /// add any zone id the SDK sends.
    /// </summary>
    Dictionary<string, bool> placements;

    // Use this for initialization
    public LmjoyAdsHelper()
    {
        placements = new Dictionary<string, bool>{
            { "video", false },
            { "rewardedVideo", false }
        };
    }

    public static LmjoyAdsHelper GetInstance()
    {
        if (instance == null)
        {
            instance = new LmjoyAdsHelper();
        }
        return instance;
    }

    public override string GetName()
    {
        return "LmjoyAds";
    }


    public override void Init()
    {
        DebugLog("Init Ads, Version:3.0");
        Lmjoy.OnAdPlayableEvent += delegate(string zoneID, bool isPlayable, string msg)
        {
            DebugLog(string.Format("OnAdPlayableEvent ZoneID:{0} isPlayble:{1}, Msg:{2}", zoneID, isPlayable, msg));
            placements[zoneID] = isPlayable;
        };
        Lmjoy.OnPlayFinishEvent += delegate(string zoneID)
        {
            DebugLog("OnPlayFinishEvent ZoneID:" + zoneID);
            // Runs the stored callback for whichever zone finished, then clears it so it fires
            // once. Zone ids other than the two known ones are not loaded again.
            if (!object.ReferenceEquals(_handleFinished, null))
            {
                _handleFinished();
                _handleFinished = null;
            }

            if (zoneID.Equals("video"))
            {
                LoadVideo();
            }
            else if (zoneID.Equals("rewardedVideo"))
            {
                LoadRewardedVideo();
            }
        };
        Lmjoy.OnPlayFailEvent += delegate(string zoneID, string msg)
        {
            DebugLog(string.Format("OnPlayFailEvent ZoneID:{0} ERROR:{1}", zoneID, msg));
        };
        Lmjoy.OnDownloadActionEvent += delegate(string zoneID)
        {
            DebugLog("OnDownloadActionEvent ZoneID:" + zoneID);
        };
        Lmjoy.OnVideoDetailCloseEvent += delegate(string zoneID)
        {
            DebugLog("OnVideoDetailCloseEvent ZoneID:" + zoneID);
        };

        Lmjoy.Init(AppID, GamePlatform.GetInstance().GetStoreId(), true);

        LoadVideo();
        LoadRewardedVideo();
    }

    public override void LoadVideo()
    {
        DebugLog("LoadVideo");
        Lmjoy.LoadAd("video");
    }
    public override void LoadRewardedVideo()
    {
        DebugLog("LoadRewardedVideo");
        Lmjoy.LoadAd("rewardedVideo");
    }

    public override void ShowVideo(Action handleFinished)
    {
        // The callback is shared across zones, so a second show before the first finishes replaces
        // it.
        _handleFinished = handleFinished;
        Lmjoy.PlayAd("video");
        // Cleared right after PlayAd, so IsVideoReady stays false until the SDK reports a new ad.
        placements["video"] = false;
    }

    public override void ShowRewardedVideo(Action handleFinished)
    {
        _handleFinished = handleFinished;
        Lmjoy.PlayAd("rewardedVideo");
        placements["rewardedVideo"] = false;
    }

    public override bool IsVideoReady()
    {
        // Both tests must pass; a sort weight of 0 or less hides the zone even when an ad is
        // loaded.
        return HasSortWeight() && placements["video"];
    }

    public override bool IsRewardVideoReady()
    {
        return HasSortWeight() && placements["rewardedVideo"];
    }

    public override void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Lmjoy.OnPause();
        }
        else
        {
            Lmjoy.OnResume();
        }
    }

    void DebugLog(string message)
    {
        BJDebug.Log("[LmjoyAdsHelper] " + message);
    }
}
