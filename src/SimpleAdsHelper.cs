/*
 * Base ad helper whose virtual methods do nothing and report no ad ready; subclasses override
 * them. HasSortWeight is true only for a SortWeight above 0, and SortWeight starts at 1.
 */
using UnityEngine;

public class SimpleAdsHelper : IAdsHelper
{

    public int SortWeight
    {
        get
        {
            return _sortWeight;
        }
        set
        {
            _sortWeight = value;
        }
    }

    /// <summary>
    /// Finish-callback slot for subclasses; UnityAdsHelper stores it before a show and runs it.
    /// </summary>
    protected System.Action zf;
    protected int _sortWeight = 1;

    public SimpleAdsHelper()
    {
    }

    public virtual void Init()
    {
    }

    public virtual string GetName()
    {
        return "SimpleAds";
    }

    public virtual void ShowVideo(System.Action handleFinished)
    {
    }

    public virtual void ShowRewardedVideo(System.Action handleFinished)
    {
    }

    public virtual bool IsVideoReady()
    {
        return false;
    }

    public virtual bool IsRewardVideoReady()
    {
        return false;
    }

    public bool HasSortWeight()
    {
        return SortWeight > 0;
    }

    public virtual void LoadVideo()
    {
    }

    public virtual void LoadRewardedVideo()
    {
    }

    public virtual void OnApplicationPause(bool pauseStatus)
    {
    }

    public virtual void Clear()
    {
    }
}
