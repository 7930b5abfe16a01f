// Stand-in for DOTween (namespace DG.Tweening): DOTween.To/Kill/Init, Tween/Tweener with the
// settings and transform shortcuts the game calls. Tweens start playing when made, move their
// value over the engine stand-in's clock (driven by TweenRunner) and call OnComplete at the end.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease { Linear, InCubic, OutCubic, OutQuad, OutBack, OutBounce, OutCirc }

	public enum LoopType { Restart }

	public enum RotateMode { FastBeyond360 }

	public class Tween : ITweenItem
	{
		internal object target;
		internal float duration, delay;
		internal int loops = 1;
		internal Ease ease = Ease.OutQuad;
		internal bool independentUpdate;
		internal TweenCallback onComplete;
		readonly Action begin;
		readonly Action<float> apply;
		bool playing = true, started, killed;
		float waited, elapsed;
		int loopsDone;

		internal Tween(object target, float duration, Action begin, Action<float> apply)
		{
			this.target = target;
			this.duration = duration;
			this.begin = begin;
			this.apply = apply;
			TweenRunner.Add(this);
		}

		internal bool IsKilled { get { return killed; } }

		public void Play()
		{
			playing = true;
		}

		// Kill(true) first jumps to the end value and calls OnComplete.
		public void Kill(bool complete = false)
		{
			if (killed) return;
			killed = true;
			if (!complete) return;
			if (!started) { started = true; begin(); }
			apply(1f);
			if (onComplete != null) onComplete();
		}

		bool ITweenItem.Step(float deltaTime, float unscaledDeltaTime)
		{
			if (killed) return false;
			UnityEngine.Object obj = target as UnityEngine.Object;
			if (!ReferenceEquals(obj, null) && obj == null) { killed = true; return false; }
			if (!playing) return true;
			float dt = independentUpdate ? unscaledDeltaTime : deltaTime;
			if (waited < delay)
			{
				waited += dt;
				if (waited < delay) return true;
				dt = waited - delay;
			}
			if (!started) { started = true; begin(); }
			elapsed += dt;
			while (duration > 0f && elapsed >= duration && (loops < 0 || loopsDone + 1 < loops))
			{
				elapsed -= duration;
				loopsDone++;
			}
			if (elapsed < duration)
			{
				apply(EaseCurve.Evaluate(ease, elapsed / duration));
				return true;
			}
			killed = true;
			apply(1f);
			if (onComplete != null) onComplete();
			return false;
		}
	}

	public class Tweener : Tween
	{
		internal Tweener(object target, float duration, Action begin, Action<float> apply)
			: base(target, duration, begin, apply) { }
	}

	public static class DOTween
	{
		/// <summary>
		/// Only makes sure the shared runner exists and returns nothing, unlike the library's Init,
		/// which takes optional settings (recycling, safe mode, log behaviour) and returns an
		/// object for chaining further settings; this stub has none of those settings.
		/// </summary>
		public static void Init()
		{
			TweenRunner.Ensure();
		}

		// Kills the tweens made on the given target; returns how many.
		public static int Kill(object targetOrId, bool complete = false)
		{
			int count = 0;
			foreach (ITweenItem item in TweenRunner.Active.ToArray())
			{
				Tween t = item as Tween;
				if (t == null || t.IsKilled || !Equals(t.target, targetOrId)) continue;
				t.Kill(complete);
				count++;
			}
			return count;
		}

		public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
		{
			float from = 0f;
			return new Tweener(null, duration, () => from = getter(), k => setter(from + (endValue - from) * k));
		}

		public static Tweener To(Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration)
		{
			Vector2 from = Vector2.zero;
			return new Tweener(null, duration, () => from = getter(), k => setter(from + (endValue - from) * k));
		}

		public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
		{
			Vector3 from = Vector3.zero;
			return new Tweener(null, duration, () => from = getter(), k => setter(from + (endValue - from) * k));
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

		// -1 loops forever; each loop restarts from the start value.
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; return t; }

		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

		// true: the tween runs on real time, unaffected by Time.timeScale.
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independentUpdate = isIndependentUpdate; return t; }

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			Vector3 from = Vector3.zero;
			return new Tweener(target, duration, () => from = target.position,
				k => target.position = Snap(from + (endValue - from) * k, snapping));
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			Vector3 from = Vector3.zero;
			return new Tweener(target, duration, () => from = target.localPosition,
				k => target.localPosition = Snap(from + (endValue - from) * k, snapping));
		}

		// FastBeyond360: the euler angles go straight from the current ones to endValue, so
		// -720 makes two full turns.
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
		{
			Vector3 from = Vector3.zero;
			return new Tweener(target, duration, () => from = target.rotation.eulerAngles,
				k =>
				{
					Vector3 e = from + (endValue - from) * k;
					target.rotation = Quaternion.Euler(e.x, e.y, e.z);
				});
		}

		public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
		{
			Quaternion from = Quaternion.identity;
			return new Tweener(target, duration, () => from = target.localRotation,
				k => target.localRotation = Nlerp(from, endValue, k));
		}

		// Shakes the local rotation by punch, fading out over vibrato swings, and ends where it began.
		public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
		{
			Quaternion from = Quaternion.identity;
			Tweener t = new Tweener(target, duration, () => from = target.localRotation, k =>
			{
				float s = (float)Math.Sin(k * vibrato * Math.PI) * (1f - k);
				if (s < 0f) s *= elasticity;
				target.localRotation = from * Quaternion.Euler(punch.x * s, punch.y * s, punch.z * s);
			});
			t.ease = Ease.Linear;
			return t;
		}

		static Vector3 Snap(Vector3 v, bool snapping)
		{
			if (!snapping) return v;
			return new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
		}

		static Quaternion Nlerp(Quaternion a, Quaternion b, float k)
		{
			float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f ? -1f : 1f;
			Quaternion q = new Quaternion(a.x + (sign * b.x - a.x) * k, a.y + (sign * b.y - a.y) * k,
				a.z + (sign * b.z - a.z) * k, a.w + (sign * b.w - a.w) * k);
			float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return n < 1e-6f ? b : new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}
	}

	internal static class EaseCurve
	{
		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.InCubic: return t * t * t;
				case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
				case Ease.OutQuad: return -t * (t - 2f);
				case Ease.OutBack: t -= 1f; return t * t * (2.70158f * t + 1.70158f) + 1f;
				case Ease.OutCirc: t -= 1f; return (float)Math.Sqrt(1f - t * t);
				case Ease.OutBounce:
					if (t < 1f / 2.75f) return 7.5625f * t * t;
					if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
					if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
					t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
				default: return t;
			}
		}
	}
}
