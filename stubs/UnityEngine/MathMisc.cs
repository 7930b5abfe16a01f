// Stand-in for the Unity engine (UnityEngine): Mathf, Random, Rect, Bounds, AnimationCurve/Keyframe.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int v) { return Math.Abs(v); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }

		public static float Clamp(float value, float min, float max) { return value < min ? min : (value > max ? max : value); }
		public static int Clamp(int value, int min, int max) { return value < min ? min : (value > max ? max : value); }
		public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }

		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

		public static bool Approximately(float a, float b)
		{
			return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
		}

		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

		public static float Repeat(float t, float length) { return Clamp(t - Floor(t / length) * length, 0f, length); }

		public static float PingPong(float t, float length)
		{
			t = Repeat(t, length * 2f);
			return length - Abs(t - length);
		}
	}

	/// <summary>The engine's random numbers: an int range excludes its max, a float range includes it.</summary>
	public static class Random
	{
		/// <summary>
		/// This stub has no InitState or state, so its sequence cannot be seeded or replayed the
		/// way Unity's can.
		/// </summary>
		static System.Random rng = new System.Random();

		public static int Range(int min, int max)
		{
			if (min == max) return min;
			return min < max ? rng.Next(min, max) : rng.Next(max + 1, min + 1);
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		/// <summary>0..1, both ends included.</summary>
		public static float value { get { return rng.Next(0, (1 << 24) + 1) / (float)(1 << 24); } }

	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}

	public struct Bounds
	{
		public Vector3 center;
		Vector3 ext;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; ext = size * 0.5f; }

		public Vector3 size { get { return ext * 2f; } }
		public Vector3 min { get { return center - ext; } }
		public Vector3 max { get { return center + ext; } }

		public void Encapsulate(Vector3 p)
		{
			Vector3 lo = min, hi = max;
			lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
			hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
			center = (lo + hi) * 0.5f;
			ext = (hi - lo) * 0.5f;
		}

		public override string ToString() { return "Center: " + center + ", Extents: " + ext; }
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	/// <summary>Keys sorted by time; between two keys a cubic Hermite step on their tangents, clamped outside.</summary>
	public class AnimationCurve
	{
		/// <summary>
		/// This is a plain public field. In Unity, keys is a property that hands back a copy. Here,
		/// writing to an element changes the curve in place, and an array assigned later is used
		/// unsorted.
		/// </summary>
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = (Keyframe[])keys.Clone();
			Array.Sort(this.keys, (p, q) => p.time.CompareTo(q.time));
		}

		/// <summary>
		/// Times outside the keys always clamp to the end values. Unity applies the curve's pre-
		/// and post-wrap modes, which this stub does not have.
		/// </summary>
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			Keyframe last = keys[keys.Length - 1];
			if (time >= last.time) return last.value;
			int i = 1;
			while (keys[i].time < time) i++;
			Keyframe k0 = keys[i - 1], k1 = keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * dt * k0.outTangent
				+ (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * dt * k1.inTangent;
		}
	}
}
