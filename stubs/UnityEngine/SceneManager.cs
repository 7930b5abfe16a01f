// Stand-in for the Unity engine (UnityEngine.SceneManagement): loading a scene destroys every root object not
// kept by DontDestroyOnLoad and makes the scene the active one, at the start of the next frame (as the engine
// does); its AsyncOperation is then done. A scene's own content is not written.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal string m_Name;
		public string name { get { return m_Name ?? ""; } }
	}

	public static class SceneManager
	{
		static string s_Active = "";
		static readonly List<KeyValuePair<string, AsyncOperation>> s_Pending = new List<KeyValuePair<string, AsyncOperation>>();

		public static Scene GetActiveScene() { return new Scene { m_Name = s_Active }; }

		public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation();
			s_Pending.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
			return op;
		}

		internal static void ApplyPendingLoads()
		{
			if (s_Pending.Count == 0) return;
			var loads = s_Pending.ToArray();
			s_Pending.Clear();
			foreach (var load in loads)
			{
				foreach (GameObject go in PlayerLoop.AllObjects())
					if (go.transform.m_Parent == null && !go.m_IsAsset && !go.m_DontDestroyOnLoad && !go.m_Destroyed)
						Object.DestroyNow(go);
				s_Active = load.Key;
				load.Value.m_Done = true;
				Debug.Log("[SceneManager] loaded scene " + load.Key);
			}
		}

		internal static void Reset()
		{
			s_Active = "";
			s_Pending.Clear();
		}
	}
}
