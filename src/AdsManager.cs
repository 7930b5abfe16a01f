/*
 * Runs ad playback across several provider helpers as a singleton created on first request.
 * InitAds registers four provider singletons once, in a fixed order, into two lists: adsOrignList
 * keeps that order so server weights map by index, while adsList is re-sorted by descending weight
 * and decides which provider is asked first. OnUpdate calls LoadAds at a configured interval to
 * request missing ads. ShowAd plays the first ready rewarded ad, else the first ready
 * interstitial, and routes the provider's completion through ShowAdEnd to the caller's delegate.
 * Watched-ad counters come from player info events and server replies, and they gate the WhatAD
 * type against a configured maximum.
 */
using System.Collections.Generic;
 
using UnityEngine;
using SystemDelegate;
public class AdsManager
{
    /// <summary>
    /// Only WhatAD is checked against the watched-ad limit in ShowAd; the other types play without
    /// that check.
    /// </summary>
    public enum ADType
    {
        WhatAD,
        Offline,
        GetDiamond,
    }

    private static AdsManager _instance;
    /// <summary>
    /// Registration order; index i here receives element i of the server's adsWeight array.
    /// </summary>
    private List<IAdsHelper> adsOrignList = new List<IAdsHelper>();
    /// <summary>
    /// The same helpers, reordered by SortWeight; every lookup scans this list from the front, so
    /// higher weights are asked first.
    /// </summary>
    private List<IAdsHelper> adsList = new List<IAdsHelper>();
    /// <summary>
    /// Compared with GlobalConfig maxAdvCount in IsMax; set from player info and
    /// SetWatchedAdvCount.
    /// </summary>
    private int watchedAdvCount = 0; // 已观看视频广告数量
    public int advReplaceMoneyTimes = 0; //观看可获得购买物品的次数
    public bool watchedAdv = false; // 是否已经观看视频以获得金币
    public bool watchedAdvWithDiamond = false;  //是否已经消耗钻石，观看视频广告

    /// <summary>
    /// One slot: a second ShowAd before the first ad ends replaces the pending delegate.
    /// </summary>
    private VoidDelegate mEndDel;

    public static AdsManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new AdsManager();
        }
        return _instance;
    }

    private int maxAdsCount
    {
        // Read on every access, so a changed config value takes effect on the next IsMax call.
        get { return GlobalConfig.GetInstance().maxAdvCount; }
    }
    public void Clear()
    {
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>( "fetch_player_info", NetLoadInfo );
    }
    public void Init()
    {
        // Removing before adding keeps a repeated Init from registering NetLoadInfo twice.
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", NetLoadInfo);
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", NetLoadInfo);
        this.InitAds();
    }

    private float adLoadTime = 0;
    private bool isInitAd = false;

    public bool IsInitAd
    {
        get { return isInitAd; }
    }
    protected void InitAds()
    {
        // The flag keeps helpers from being added and initialized a second time when Init is
        // called again.
        if (isInitAd)
            return;

        isInitAd = true;
        // This order is the index order used by UpdateSortWeightSuccess: 0 Unity, 1 AppLovin, 2
        // Vungle, 3 AdColony.
        AddAds(UnityAdsHelper.GetInstance());
        AddAds(AppLovinAdsHelper.GetInstance());
        AddAds(VungleAdsHelper.GetInstance());
        AddAds(AdConolyAdsHelper.GetInstance());
         
        // 初始化并设置默认权值
        for (int i = 0; i < adsList.Count; ++i)
        {
            IAdsHelper item = adsList[i];
            if (item != null)
            {
                item.Init();
                // Every helper starts at 100 and the list is not sorted here, so adsList stays in
                // registration order until server weights arrive.
                item.SortWeight = 100;
            }
        }
    }

    private void AddAds(IAdsHelper helper)
    {
        adsOrignList.Add(helper);
        this.adsList.Add(helper);
    }

    private void SortAds()
    {
        this.adsList.Sort((IAdsHelper x, IAdsHelper y) =>
        {
            // Comparing y to x gives descending order; weights 50, 200, 100 become 200, 100, 50.
            // List.Sort is not stable, so helpers with equal weights may change places.
            return y.SortWeight.CompareTo(x.SortWeight);  // 降序
        });
    }

    public void UpdateSortWeight()
    {
        // Command 310 goes asynchronously to the host and port from SocketManager; its success
        // reply is expected to carry adsWeight.
        SocketNetCommand cmd = new SocketNetCommand((short)310, UpdateSortWeightSuccess, UpdateSortWeightFail);
        cmd.SetHost(SocketManager.GetInstance().GetSLBIPAddress());
        cmd.SetPort(SocketManager.GetInstance().GetSLBPort());
        cmd.SetDoGlobalHandle(false);
        cmd.UnAddGID();
        cmd.SetNoBlock();
        cmd.AddField("versionCode", PlatformMetaData.Instance.versionCode);
        cmd.AddField("storeId", GamePlatform.GetInstance().GetDevice() );
        cmd.AddField("channelId", GamePlatform.GetInstance().GetChannelName());

        SocketManager.GetInstance().SendAsyncCMD(cmd);
    }

    private void UpdateSortWeightSuccess(JsonValue jsonData)
    {
        if (jsonData.HasKey("adsWeight"))
        {
            JsonValue weightArray = jsonData.Get("adsWeight");
            // Extra weights beyond the registered count are skipped, and missing ones leave
            // helpers unchanged; with four helpers, [0, 300] sets Unity 0 and AppLovin 300 while
            // Vungle and AdColony keep their weight.
            for (int i = 0; i < weightArray.GetLength(); ++i )
            {
                if ( i < adsOrignList.Count )
                {
                    adsOrignList[i].SortWeight = weightArray.Get(i).GetInt();
                }
            }
            // Sorting happens once, after all weights are written.
            SortAds();
        }
    }

    /// <summary>
    /// On failure the current weights and order stay as they are.
    /// </summary>
    private void UpdateSortWeightFail(JsonValue jsonData)
    {
    }

    public void OnApplicationPause(bool pauseStatus)
    {
        // Before InitAds the lists are empty, so there is nothing to notify.
        if (!IsInitAd)
            return;

        for (int i = 0; i < this.adsList.Count; ++i)
        {
            IAdsHelper item = this.adsList[i];
            // Only helpers that report an interstitial ready receive the pause notification.
            if (item != null && item.IsVideoReady())
            {
                item.OnApplicationPause(pauseStatus);
            }
        }
    }

    public void OnUpdate()
    {
        // adsList is empty until InitAds, so no loading or timing happens before then.
        if (adsList.Count <= 0)
            return;

        adLoadTime += Time.deltaTime;
        // With adsLoadDetectTime 5, LoadAds runs about every 5 seconds; the timer resets to 0
        // instead of subtracting, so any overshoot in that frame is dropped.
        if (adLoadTime >= GlobalConfig.GetInstance().adsLoadDetectTime )
        {
            adLoadTime = 0;
            LoadAds();
        }
    }

    public void NetLoadInfo(JsonValue userData)
    {
        // A missing field leaves the previous value in place.
        if (!userData.Get("watchedAdvCount").IsNull())
        {
            this.watchedAdvCount = userData.Get("watchedAdvCount").GetInt();
        }
        InitWatchedAdv(userData);
    }

    public void InitWatchedAdv(JsonValue json)
    {
        if (!json.Get("advReplaceMoneyTimes").IsNull())
        {
            this.advReplaceMoneyTimes = json.Get("advReplaceMoneyTimes").GetInt();
        }

        if (!json.Get("watchedAdv").IsNull())
        {
            // Only 1 counts as watched; any other integer gives false.
            this.watchedAdv = json.Get("watchedAdv").GetInt() == 1;
        }
    }

    public void SetWatchedAdvCount(int count)
    {
        this.watchedAdvCount = count;
    }

    public void SetAdvReplaceMoneyTimes(int times)
    {
        this.advReplaceMoneyTimes = times;
    }

    //视频是否有准备好的
    public bool IsVideoReady()
    {
    	return PeekReadyVideo() != null;
    }

    //奖励视频是否有准备好的
    public bool IsRewardVideoReady()
    {
		return PeekReadyRewardVideo() != null;
    }

    //播放广告
    public void ShowAd(ADType type, VoidDelegate endDel = null)
    {
        bool isMax = false;
        this.mEndDel = endDel;
        // Only WhatAD consults IsMax; every other type plays directly.
        switch (type)
        {
            case ADType.WhatAD:
                isMax = IsMax();
                break;
            case ADType.Offline:
                isMax = false;
                break;
            case ADType.GetDiamond:
                isMax = false;
                break;
            default:
                isMax = false;
                break;
        }

        if (isMax)
        {
            // At the limit the player is asked to confirm; confirming plays the ad anyway, and the
            // stored end delegate stays pending if they do not.
            ConfirmDlg.CreateConfirmAndCancel(LanguageManager.GetInstance().GetText("cant_get_diamond"),
                (GameObject g) =>
                {
                    PlayAds(type);
                });
        }
        else
        {
            PlayAds(type);
        }
    }

    private void PlayAds(ADType type)
    {
		// Rewarded ads from any provider are preferred over interstitials; within each kind the
		// first ready helper in weight order wins. If none is ready, nothing plays and the end
		// delegate is not called.
		IAdsHelper advReward = this.PeekReadyRewardVideo ();
		if (advReward != null) {
			advReward.ShowRewardedVideo(() => { ShowAdEnd(type); });
			return;
		}

		IAdsHelper adv = this.PeekReadyVideo ();
		if (adv != null) {
			adv.ShowVideo (() => { ShowAdEnd (type); });
			return;
		}
    }

    //加载所有的广告
    public void LoadAds()
    {
        bool haveReward = false;
        for (int i = 0; i < this.adsList.Count; i++)
            {
                IAdsHelper item = this.adsList[i];
                if (item != null)
                {
					// Each helper without a rewarded ad ready is asked to load one on every pass.
					if(item.IsRewardVideoReady()){
						haveReward = true;
					}else{
						item.LoadRewardedVideo();
					}
                }
            }
        // Interstitials are requested only when no helper has a rewarded ad ready; one ready
        // rewarded ad skips this loop for all providers.
        if (!haveReward){
            for (int i = 0; i < this.adsList.Count; i++)
            {
                IAdsHelper item = this.adsList[i];
                if (item != null){
                    if (!item.IsVideoReady())
                    { 
                        item.LoadVideo();
                    }
                }
            }
        }	 
    }

    private void ShowAdEnd(ADType type)
    {
        // No type has its own action, so every type goes straight to the end delegate.
        switch (type)
        {
            case ADType.WhatAD:
                break;
            case ADType.Offline:
                break;
            case ADType.GetDiamond:
                break;
            default:
                break;
        }

        if (mEndDel != null)
        {
            mEndDel();
        }
        // Cleared after the call, so a later completion does not run it again.
        mEndDel = null;
    }

    public bool IsMax()
    {
        // With a maximum of 5, a count of 5 or more returns true.
        return watchedAdvCount >= maxAdsCount;
    }

    public void WhatGetDiamondAD()
    {
        // Command 24000's reply updates currency and reuses NetLoadInfo to refresh the watched-ad
        // counters; there is no failure handler.
        SocketNetCommand cmd = new SocketNetCommand(
                          ( short )24000,
                          ( json ) =>
                          {
                              KnapsackManager.GetInstance().ProcessCurrency( json, true );
                              GetInstance().NetLoadInfo( json );
                          }, null
                          );
        SocketDelayManager.Instance.SendDelay( cmd, true );
    }

    //desc 返回报好的视频
    private IAdsHelper PeekReadyVideo()
    {
        IAdsHelper result = null;
        // Returns the first ready helper, which after SortAds is the highest-weighted one.
        for(int i = 0; i < adsList.Count; ++i){
            IAdsHelper item = adsList[i];
                if (item != null && item.IsVideoReady())
                {
                    result = item;
                    break;
                }
        }
        return result;
    }

    //desc 返回准备好的奖励视频
    private IAdsHelper PeekReadyRewardVideo()
    {
        IAdsHelper result = null;
        for (int i = 0; i < adsList.Count; ++i)
        {
            IAdsHelper item = adsList[i];

                if (item != null && item.IsRewardVideoReady())
                {//准备好了
                    result = item;
                    break;
                }
        }
        return result;
    }
}
