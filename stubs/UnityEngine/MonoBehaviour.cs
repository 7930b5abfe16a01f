// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, the base of the game's scripts. Its lifecycle
// methods (Awake, OnEnable, Start, Update, ...) are found by name and called by the stand-in player loop
// (PlayerLoop.cs); coroutines run on that loop (Coroutines.cs).
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started, m_EnabledCalled;
		internal List<Coroutine> m_Coroutines;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = PlayerLoop.FindMethod(GetType(), methodName, 0);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Coroutines.Start(this, (IEnumerator)m.Invoke(this, null), methodName);
		}

		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }
		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.m_Root == routine); }
		public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.m_MethodName == methodName); }
		public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }
	}
}
