// Stand-in for the Unity engine (UnityEngine): the player loop. It keeps every object and script, runs the
// lifecycle methods a script declares (found by name, private ones too, as the engine does): Awake and OnEnable
// when it becomes active, Start before its first Update, then FixedUpdate (once a frame), Update, coroutines,
// LateUpdate, end-of-frame coroutines, and the destroys of the frame. An exception in a callback is logged and
// the loop goes on. EngineLoop (stand-in only) is what the start program and the tests call to run frames.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>Stand-in only (the engine has no such class): runs frames of the player loop on the stand-in clock.</summary>
	public static class EngineLoop
	{
		public const float DefaultDelta = 1f / 30f;

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		public static void RunFrame(float deltaSeconds = DefaultDelta) { PlayerLoop.Frame(deltaSeconds); }

		public static void RunFrames(int count, float deltaSeconds = DefaultDelta)
		{
			for (int i = 0; i < count; i++) PlayerLoop.Frame(deltaSeconds);
		}

		/// <summary>Runs frames until the stand-in clock has moved on by this many (unscaled) seconds.</summary>
		public static void RunFor(float seconds, float deltaSeconds = DefaultDelta)
		{
			float end = Time.s_Realtime + seconds - deltaSeconds * 0.001f;
			while (Time.s_Realtime < end) PlayerLoop.Frame(deltaSeconds);
		}

		/// <summary>Sends OnApplicationPause(paused) to the scripts, as the engine does when the app goes to or comes back from the background.</summary>
		public static void SetApplicationPaused(bool paused) { PlayerLoop.SendToAll("OnApplicationPause", paused); }

		/// <summary>Destroys every object and resets the clock, the scene, the loaded resources and the log listeners.</summary>
		public static void Reset() { PlayerLoop.Reset(); }
	}

	internal static class PlayerLoop
	{
		static readonly List<GameObject> s_Objects = new List<GameObject>();     // destroyed ones are dropped at the end of a frame
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static bool s_InFrame;
		internal static bool s_InEndOfFrame;

		static int s_MainThread = -1;

		/// <summary>The thread that runs the loop (the first one to make an object or run a frame).</summary>
		internal static bool OnMainThread
		{
			get { return s_MainThread == -1 || s_MainThread == System.Threading.Thread.CurrentThread.ManagedThreadId; }
		}

		static void ClaimMainThread()
		{
			if (s_MainThread == -1) s_MainThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
		}

		internal static void Register(GameObject go) { ClaimMainThread(); s_Objects.Add(go); }
		internal static void Register(MonoBehaviour mb) { s_Behaviours.Add(mb); }

		internal static List<GameObject> AllObjects()
		{
			var list = new List<GameObject>(s_Objects.Count);
			foreach (GameObject go in s_Objects) if (!go.m_Destroyed) list.Add(go);
			return list;
		}

		internal static MethodInfo FindMethod(Type type, string name, int paramCount)
		{
			Dictionary<string, MethodInfo> byName;
			if (!s_Methods.TryGetValue(type, out byName)) s_Methods[type] = byName = new Dictionary<string, MethodInfo>();
			MethodInfo found;
			string key = name + "/" + paramCount;
			if (byName.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition) { found = m; break; }
			byName[key] = found;
			return found;
		}

		internal static void Call(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
			if (m == null) return;
			try { m.Invoke(mb, args.Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
		}

		/// <summary>Brings one script in line with its object's activity and its own switch: Awake once, then OnEnable/OnDisable.</summary>
		internal static void Sync(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || mb.m_GameObject == null) return;
			if (!mb.m_Awoken && mb.m_GameObject.activeInHierarchy)
			{
				mb.m_Awoken = true;
				Call(mb, "Awake");
			}
			bool active = mb.m_GameObject.activeInHierarchy;
			bool want = active && mb.m_Enabled && !mb.m_Destroyed;
			if (want && !mb.m_EnabledCalled)
			{
				mb.m_EnabledCalled = true;
				Call(mb, "OnEnable");
			}
			else if (!want && mb.m_EnabledCalled)
			{
				mb.m_EnabledCalled = false;
				Call(mb, "OnDisable");
			}
			if (!active) Coroutines.Stop(mb, c => true);
		}

		/// <summary>OnDisable; with final also stops its coroutines and runs OnDestroy (once, if it was awake).</summary>
		internal static void Kill(MonoBehaviour mb, bool final)
		{
			if (mb.m_Destroyed) return;
			if (mb.m_EnabledCalled)
			{
				mb.m_EnabledCalled = false;
				Call(mb, "OnDisable");
			}
			if (!final) return;
			Coroutines.Stop(mb, c => true);
			if (mb.m_Awoken)
			{
				mb.m_Awoken = false;
				Call(mb, "OnDestroy");
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void SendToAll(string method, params object[] args)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.isActiveAndEnabled) Call(mb, method, args);
		}

		static bool Live(MonoBehaviour mb) { return !mb.m_Destroyed && mb.isActiveAndEnabled; }

		static bool RunStarts()
		{
			bool any = false;
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Started && Live(mb))
				{
					mb.m_Started = true;
					any = true;
					Call(mb, "Start");
				}
			return any;
		}

		internal static void Frame(float delta)
		{
			if (s_InFrame) throw new InvalidOperationException("A frame is already running.");
			s_InFrame = true;
			ClaimMainThread();
			try
			{
				Time.Advance(delta);
				SceneManager.ApplyPendingLoads();
				for (int pass = 0; pass < 8 && RunStarts(); pass++) { }
				MonoBehaviour[] all = s_Behaviours.ToArray();
				foreach (MonoBehaviour mb in all) if (mb.m_Started && Live(mb)) Call(mb, "FixedUpdate");
				foreach (MonoBehaviour mb in all)
				{
					if (!Live(mb)) continue;
					if (!mb.m_Started) { mb.m_Started = true; Call(mb, "Start"); }
					if (Live(mb)) Call(mb, "Update");
				}
				Coroutines.Tick(false);
				foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (mb.m_Started && Live(mb)) Call(mb, "LateUpdate");
				s_InEndOfFrame = true;
				Coroutines.Tick(true);
				s_InEndOfFrame = false;
				RunDestroys();
				s_Behaviours.RemoveAll(b => b.m_Destroyed);
				s_Objects.RemoveAll(g => g.m_Destroyed);
			}
			finally
			{
				s_InFrame = false;
				s_InEndOfFrame = false;
			}
		}

		static void RunDestroys()
		{
			var due = new List<Object>();
			for (int i = 0; i < s_Destroys.Count; i++)
				if (s_Destroys[i].Value <= Time.time) { due.Add(s_Destroys[i].Key); s_Destroys.RemoveAt(i--); }
			foreach (Object o in due)
			{
				try { Object.DestroyNow(o); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		internal static void Reset()
		{
			if (s_InFrame) throw new InvalidOperationException("Reset can't run inside a frame.");
			foreach (GameObject go in AllObjects())
				if (go.transform.m_Parent == null) Object.DestroyNow(go);
			foreach (Object o in s_Destroys.ConvertAll(p => p.Key)) o.m_Destroyed = true;
			s_Destroys.Clear();
			s_Objects.Clear();
			s_Behaviours.Clear();
			Coroutines.Clear();
			Time.Reset();
			SceneManager.Reset();
			Resources.Reset();
			Application.Reset();
			EngineLoop.QuitRequested = false;
		}
	}
}
