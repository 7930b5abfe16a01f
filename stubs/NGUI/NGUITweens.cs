// Stand-in for the NGUI widget kit: tweens (UITweener, TweenPosition, TweenAlpha, TweenScale, TweenRotation,
// TweenColor, TweenFillAmount). They move their value over the engine stand-in clock in Update and call
// onFinished at the end, so code waiting on them goes on.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted;
	float mStartTime;
	float mFactor;
	float mAmountPerDelta = 1000f;
	float mDuration;

	float amountPerDelta
	{
		get
		{
			if (duration == 0f) return 1000f;
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs(1f / duration) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	public void Update()
	{
		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? RealTime.time : Time.time;
		if (!mStarted)
		{
			delta = 0f;
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime) return;

		mFactor += duration == 0f ? 1f : amountPerDelta * delta;
		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			// Finish callbacks run here without UITweener.current pointing at this tween, unlike
			// NGUI, which sets current to the finishing tween while onFinished runs.
			EventDelegate.Execute(onFinished);
		}
		else Sample(mFactor, false);
	}

	public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(Finished(), del); }
	public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(Finished(), del); }

	List<EventDelegate> Finished()
	{
		if (onFinished == null) onFinished = new List<EventDelegate>();
		return onFinished;
	}

	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (animationCurve != null) val = animationCurve.Evaluate(val);
		OnUpdate(val, isFinished);
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		if (!enabled)
		{
			enabled = true;
			mStarted = false;
		}
		Update();
	}

	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = amountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public static T Begin<T>(GameObject go, float duration) where T : UITweener { return Begin<T>(go, duration, 0f); }

	/// <summary>Gets or adds the tween on go and starts it from 0 over duration, once, with no finish callbacks.</summary>
	public static T Begin<T>(GameObject go, float duration, float delay) where T : UITweener
	{
		T found = go.GetComponent<T>();
		if (found == null) found = go.AddComponent<T>();
		UITweener comp = found;
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.duration = duration;
		comp.mDuration = duration;
		comp.delay = delay;
		comp.mAmountPerDelta = duration > 0f ? Mathf.Abs(1f / duration) : 1000f;
		comp.style = Style.Once;
		comp.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
		comp.Finished().Clear();
		comp.enabled = true;
		return found;
	}

	protected static T Finish<T>(T comp, float duration) where T : UITweener
	{
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.value;
		comp.to = pos;
		return Finish(comp, duration);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		return Finish(comp, duration);
	}
}

/// <summary>Turns the local rotation between two sets of Euler angles.</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion value { get { return transform.localRotation; } set { transform.localRotation = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = Quaternion.Euler(Vector3.Lerp(from, to, factor)); }
}

/// <summary>Fades the widget or panel on the object (or the first widget below it).</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIWidget mWidget;
	UIPanel mPanel;
	bool mCached;

	void Cache()
	{
		if (mCached) return;
		mCached = true;
		mWidget = GetComponent<UIWidget>();
		if (mWidget == null) mPanel = GetComponent<UIPanel>();
		if (mWidget == null && mPanel == null) mWidget = GetComponentInChildren<UIWidget>();
	}

	public float value
	{
		get { Cache(); return mWidget != null ? mWidget.alpha : mPanel != null ? mPanel.alpha : 1f; }
		set { Cache(); if (mWidget != null) mWidget.alpha = value; else if (mPanel != null) mPanel.alpha = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay = 0f)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration, delay);
		comp.from = comp.value;
		comp.to = alpha;
		return Finish(comp, duration);
	}

	/// <summary>As Begin, with the given easing curve.</summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha, AnimationCurve curve)
	{
		TweenAlpha comp = Begin(go, duration, alpha);
		comp.animationCurve = curve;
		return comp;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;

	public Color value
	{
		// Only a UIWidget on the object itself is colored in this stub. Without one, the getter
		// gives white and the setter does nothing. This is unlike NGUI, whose TweenColor can also
		// drive a Light or a renderer's material.
		get { if (mWidget == null) mWidget = GetComponent<UIWidget>(); return mWidget != null ? mWidget.color : Color.white; }
		set { if (mWidget == null) mWidget = GetComponent<UIWidget>(); if (mWidget != null) mWidget.color = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		return Finish(comp, duration);
	}
}

/// <summary>Moves a sprite's fillAmount.</summary>
public class TweenFillAmount : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIBasicSprite mSprite;

	public float value
	{
		get { if (mSprite == null) mSprite = GetComponent<UIBasicSprite>(); return mSprite != null ? mSprite.fillAmount : 1f; }
		set { if (mSprite == null) mSprite = GetComponent<UIBasicSprite>(); if (mSprite != null) mSprite.fillAmount = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }
}
