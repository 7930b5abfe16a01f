using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ported from the 2D Toolkit, this script is able to flip between an array of sprites in the same atlas
/// by changing the sprite used by the sprite renderer.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteRendererAnimation : MonoBehaviour
{
    //精灵集合
    protected List<Sprite> mSpriteArray = new List<Sprite>();
    //播放速度
	public int FPS = 15;
    //播放状态
	protected bool mActive = true;
    //循环播放
	public bool loop = true;

    /// <summary>
    /// Cycles through sprites that share a name prefix in one atlas at FPS frames per second.
    /// </summary>
    protected SpriteRenderer mSpriteRenderer;
	protected float mDelta = 0f;
	protected int mIndex = 0;

    //当前图集名称
    public string atlasName = "";
    //当前需要播放的部分图片的名称前缀
    public string namePrefix = "";
    // 第几轮
    public SystemDelegate.IntDelegate OnRoundEndEvent = null;
    public int round = 0;

    //动画是否在播放
    public bool isPlaying { get { return mActive; } }


    protected virtual void Start()
    {
        RebuildSpriteList();
    }

    /// <summary>
    /// Animate the sprite.
    /// </summary>

    protected virtual void Update() {
        // Needs at least two frames and a positive FPS. It never advances in edit mode.
        if (mActive && mSpriteArray.Count > 1 && Application.isPlaying && FPS > 0)
        {
            mDelta += RealTime.deltaTime;
            float rate = 1f / FPS;

            if (rate < mDelta)
            {
                // Only one frame step is subtracted per update, so a long stall catches up over
                // several frames instead of skipping.
                mDelta = (rate > 0f) ? mDelta - rate : 0f;

                if (++mIndex >= mSpriteArray.Count)
                {
                    // At the end of the sequence it stops if not looping and fires the round
                    // callback with the new count. Without a loop the last frame stays shown.
                    mIndex = 0;
                    mActive = loop;
                    round ++;
                    if (OnRoundEndEvent != null)
					    OnRoundEndEvent(round);

                }

                if (mActive)
                {
                    mSpriteRenderer.sprite = mSpriteArray[mIndex];
                }
            }
        }
    }

    /// <summary>
    /// 设置动画精灵集
    /// </summary>
    /// <param name="atlas">图集</param>
    /// <param name="prefix">需要播放的部分图片的名称前缀</param>
    public List<Sprite> Play(string atlasName_, string prefix, bool isLoop = true)
    {
        this.atlasName = atlasName_;
        this.namePrefix = prefix;
        this.loop = isLoop;
        mActive = true;
        return RebuildSpriteList();
    }

    /// <summary>
    /// 重建精灵集合, 根据传入的图集 与 "namePrefix" 找出所有需要播放的精灵
    /// </summary>
    /// <param name="atlas"></param>
    public List<Sprite> RebuildSpriteList()
    {
        if (mSpriteRenderer == null)
        {
            mSpriteRenderer = GetComponent<SpriteRenderer>();
        }

        mSpriteArray.Clear();
        // An empty atlas name leaves the list empty, so nothing plays.
        if (mSpriteRenderer != null && atlasName != string.Empty)
        {
            //获取QuavaNixUtility方法初始化一个待播放图集
            mSpriteArray = QuavaNix.QuavaNixUtility.GetSpriteArrayByPrefix(atlasName, namePrefix);
        }
        return mSpriteArray;
    }
    /// <summary>
    /// 开始播放
    /// </summary>
	public void Play()
    {
		mActive = true;
	}
    /// <summary>
    /// 暂停播放
    /// </summary>
	public void Pause()
    {
		mActive = false;
	}

	/// <summary>
	/// 重置播放
	/// </summary>
	public void ResetToBeginning()
    {
		mActive = true;
		mIndex = 0;

        // An empty list leaves the current sprite unchanged.
        if (mSpriteRenderer != null && mSpriteArray.Count > 0)
        {
            mSpriteRenderer.sprite = mSpriteArray[mIndex];
        }
	}
}
