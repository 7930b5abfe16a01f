// Stand-in for the Unity engine (UnityEngine): Application. Its folders are under the working directory
// (PersistentData/, GameData/; the environment variable GAME_PERSISTENT_DATA may move the persistent one),
// the platform is a desktop player, OpenURL only logs, and Quit tells the scripts and sets
// EngineLoop.QuitRequested for the host to stop.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WP8Player = 26 }

	public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null) handler(condition, stackTrace, type);
		}

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string dataPath { get { return Path.Combine(Directory.GetCurrentDirectory(), "GameData"); } }
		public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>
		/// Any UI culture but Chinese gives English in this stub, unlike Unity, which reports the
		/// system's own language; Chinese splits into Traditional (Hant, TW, HK, MO) and
		/// Simplified.
		/// </summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				CultureInfo c = CultureInfo.CurrentUICulture;
				if (c.TwoLetterISOLanguageName != "zh") return SystemLanguage.English;
				string n = c.Name;
				return n.Contains("Hant") || n.EndsWith("TW") || n.EndsWith("HK") || n.EndsWith("MO")
					? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
			}
		}

		/// <summary>
		/// Always local-network reachability here, unlike Unity, which reports the device's actual
		/// connection, including NotReachable.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }

		public static void Quit()
		{
			Debug.Log("[Application] Quit");
			PlayerLoop.SendToAll("OnApplicationQuit");
			EngineLoop.QuitRequested = true;
		}

		/// <summary>The old name of SceneManager.LoadSceneAsync.</summary>
		public static AsyncOperation LoadLevelAsync(string levelName) { return SceneManagement.SceneManager.LoadSceneAsync(levelName); }

		internal static void Reset()
		{
			logMessageReceived = null;
			targetFrameRate = -1;
		}
	}
}
