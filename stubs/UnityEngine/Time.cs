// Stand-in for the Unity engine (UnityEngine): Time reads the stand-in clock, which moves only when the player
// loop runs a frame (EngineLoop.RunFrame). realtimeSinceStartup is the unscaled sum of the frames run.
namespace UnityEngine
{
	public static class Time
	{
		internal static int s_FrameCount;
		internal static float s_Time, s_DeltaTime, s_Realtime;
		static float s_TimeScale = 1f;

		public static float time { get { return s_Time; } }
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float realtimeSinceStartup { get { return s_Realtime; } }

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		internal static void Advance(float unscaledDelta)
		{
			s_FrameCount++;
			s_DeltaTime = unscaledDelta * s_TimeScale;
			s_Time += s_DeltaTime;
			s_Realtime += unscaledDelta;
		}

		internal static void Reset()
		{
			s_FrameCount = 0;
			s_Time = s_DeltaTime = s_Realtime = 0f;
			s_TimeScale = 1f;
		}
	}
}
