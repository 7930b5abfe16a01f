// Stand-in for LeanTween (LeanTween, LTDescr, LeanTweenType): the static tweens the game calls
// move their value over the engine stand-in's clock, driven by the shared DG.Tweening.TweenRunner,
// and call onComplete at the end. A tween whose object is destroyed stops silently.
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only this one curve exists here; LeanTween's own enum names many more, such as linear and
/// easeOutQuad.
/// </summary>
public enum LeanTweenType { easeInOutQuad }

public class LTDescr : ITweenItem
{
	static int lastId;

	/// <summary>
	/// Ids here are a running count from one, while LeanTween packs a slot index and a counter into
	/// each id, so the numbers differ from the library's and are only good for passing back to
	/// cancel.
	/// </summary>
	public int id;
	public Action onComplete;
	internal bool cancelled;
	readonly UnityEngine.Object owner;
	readonly float time;
	readonly Action begin;
	readonly Action<float> apply;
	LeanTweenType? ease;
	int pingPongs;
	bool started;
	float elapsed;
	Action<float> onUpdate;
	Action<Color> onUpdateColor;
	internal Func<Color> currentColor;

	internal LTDescr(UnityEngine.Object owner, float time, Action begin, Action<float> apply)
	{
		id = ++lastId;
		this.owner = owner;
		this.time = time;
		this.begin = begin;
		this.apply = apply;
		TweenRunner.Add(this);
	}

	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

	public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }

	// There and back `loops` times (-1: forever); onComplete runs after the last way back.
	public LTDescr setLoopPingPong(int loops) { pingPongs = loops; return this; }

	public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }

	public LTDescr setOnUpdateColor(Action<Color> onUpdateColor) { this.onUpdateColor = onUpdateColor; return this; }

	internal void RaiseUpdate(float value)
	{
		if (onUpdate != null) onUpdate(value);
	}

	bool ITweenItem.Step(float deltaTime, float unscaledDeltaTime)
	{
		if (cancelled || owner == null) return false;
		if (!started) { started = true; begin(); }
		elapsed += deltaTime;
		float legs = pingPongs == 0 ? 1 : pingPongs * 2;
		bool done = pingPongs >= 0 && (time <= 0f || elapsed >= time * legs);
		float k;
		if (done) k = pingPongs == 0 ? 1f : 0f;
		else
		{
			k = elapsed / time;
			int leg = (int)k;
			k -= leg;
			if (pingPongs != 0 && leg % 2 == 1) k = 1f - k;
		}
		if (ease == LeanTweenType.easeInOutQuad) k = k < 0.5f ? 2f * k * k : 1f - 2f * (1f - k) * (1f - k);
		apply(k);
		if (onUpdateColor != null && currentColor != null) onUpdateColor(currentColor());
		if (!done) return true;
		cancelled = true;
		if (onComplete != null) onComplete();
		return false;
	}
}

public static class LeanTween
{
	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		Vector3 from = Vector3.zero;
		return new LTDescr(gameObject, time, () => from = t.localPosition, k => t.localPosition = from + (to - from) * k);
	}

	public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		float from = 0f;
		return new LTDescr(gameObject, time, () => from = t.localPosition.y, k =>
		{
			Vector3 p = t.localPosition;
			t.localPosition = new Vector3(p.x, from + (to - from) * k, p.z);
		});
	}

	// Each local euler angle turns the short way round to its target.
	public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		Vector3 from = Vector3.zero, delta = Vector3.zero;
		return new LTDescr(gameObject, time, () =>
		{
			from = t.localRotation.eulerAngles;
			delta = new Vector3(ShortAngle(to.x - from.x), ShortAngle(to.y - from.y), ShortAngle(to.z - from.z));
		}, k => t.localRotation = Quaternion.Euler(from.x + delta.x * k, from.y + delta.y * k, from.z + delta.z * k));
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		Vector3 from = Vector3.zero;
		return new LTDescr(gameObject, time, () => from = t.localScale, k => t.localScale = from + (to - from) * k);
	}

	public static LTDescr scaleY(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		float from = 0f;
		return new LTDescr(gameObject, time, () => from = t.localScale.y, k =>
		{
			Vector3 s = t.localScale;
			t.localScale = new Vector3(s.x, from + (to - from) * k, s.z);
		});
	}

	// Fades the Image on the RectTransform.
	public static LTDescr alpha(RectTransform rectTrans, float to, float time)
	{
		Image image = rectTrans.GetComponent<Image>();
		float from = 0f;
		return new LTDescr(rectTrans, time, () => from = image.color.a, k =>
		{
			Color c = image.color;
			image.color = new Color(c.r, c.g, c.b, from + (to - from) * k);
		});
	}

	// Fades the Text on the RectTransform.
	public static LTDescr alphaText(RectTransform rectTrans, float to, float time)
	{
		Text text = rectTrans.GetComponent<Text>();
		float from = 0f;
		return new LTDescr(rectTrans, time, () => from = text.color.a, k =>
		{
			Color c = text.color;
			text.color = new Color(c.r, c.g, c.b, from + (to - from) * k);
		});
	}

	// Tints the Image on the RectTransform; setOnUpdateColor sees each new colour.
	public static LTDescr color(RectTransform rectTrans, Color to, float time)
	{
		Image image = rectTrans.GetComponent<Image>();
		Color from = Color.white;
		LTDescr d = new LTDescr(rectTrans, time, () => from = image.color, k => image.color = Color.Lerp(from, to, k));
		d.currentColor = () => image.color;
		return d;
	}

	// Runs from `from` to `to`, handing each value to setOnUpdate.
	public static LTDescr value(GameObject gameObject, float from, float to, float time)
	{
		LTDescr d = null;
		d = new LTDescr(gameObject, time, () => { }, k => d.RaiseUpdate(from + (to - from) * k));
		return d;
	}

	public static void cancel(int uniqueId)
	{
		foreach (ITweenItem item in TweenRunner.Active)
		{
			LTDescr d = item as LTDescr;
			if (d != null && d.id == uniqueId) d.cancelled = true;
		}
	}

	static float ShortAngle(float d)
	{
		d %= 360f;
		if (d > 180f) d -= 360f;
		if (d < -180f) d += 360f;
		return d;
	}
}
