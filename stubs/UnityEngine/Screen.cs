// Stand-in for the Unity engine (UnityEngine): Screen, a fixed 1280x720 window (settable by the host).
namespace UnityEngine
{
	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}
}
