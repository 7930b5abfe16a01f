// Stand-in for the Unity engine (UnityEngine): coroutines and what they wait on. `yield return null` or any
// number waits for the next frame; WaitForSeconds waits on the stand-in clock (Time.time); WaitForEndOfFrame
// resumes after LateUpdate; an AsyncOperation waits until it is done; a Coroutine until that one ends; a nested
// IEnumerator (a WWW too) runs inside this one, a frame per MoveNext. They run on the player loop (PlayerLoop.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Root;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal int m_WaitFrame;
		internal bool m_WaitInEndPhase;
		internal float m_WaitUntil;
		internal bool m_Done;

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>A load (scene, asset unload, web request) that completes on a later frame.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;
		public virtual bool isDone { get { return m_Done; } }
	}

	/// <summary>The stand-in's coroutine scheduler.</summary>
	internal static class Coroutines
	{
		static readonly List<Coroutine> s_All = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				Debug.LogError("Coroutine couldn't be started: the routine is null.");
				return null;
			}
			if (owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
			co.m_Stack.Push(routine);
			if (owner.m_Coroutines == null) owner.m_Coroutines = new List<Coroutine>();
			owner.m_Coroutines.Add(co);
			s_All.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			while (!co.m_Done)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co.m_Done) return; // stopped from inside
				if (!more)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0) Finish(co);
					continue;
				}
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null)
				{
					co.m_Stack.Push(nested);
					continue;
				}
				co.m_Wait = y;
				co.m_WaitFrame = Time.s_FrameCount;
				co.m_WaitInEndPhase = PlayerLoop.s_InEndOfFrame;
				WaitForSeconds ws = y as WaitForSeconds;
				if (ws != null) co.m_WaitUntil = Time.time + ws.m_Seconds;
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.m_Done = true;
			s_All.Remove(co);
			if (co.m_Owner.m_Coroutines != null) co.m_Owner.m_Coroutines.Remove(co);
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			if (owner.m_Coroutines == null) return;
			foreach (Coroutine co in owner.m_Coroutines.ToArray())
				if (which(co)) Finish(co);
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.m_Wait;
			if (w is WaitForEndOfFrame) return endOfFrame && (!co.m_WaitInEndPhase || Time.s_FrameCount > co.m_WaitFrame);
			if (endOfFrame || Time.s_FrameCount <= co.m_WaitFrame) return false;
			if (w is WaitForSeconds) return Time.time >= co.m_WaitUntil;
			AsyncOperation op = w as AsyncOperation;
			if (op != null) return op.isDone;
			Coroutine other = w as Coroutine;
			if (other != null) return other.m_Done;
			return true;
		}

		/// <summary>Resumes every coroutine whose wait is over (after Update, or at the end of the frame).</summary>
		internal static void Tick(bool endOfFrame)
		{
			foreach (Coroutine co in s_All.ToArray())
				if (!co.m_Done && Ready(co, endOfFrame)) Advance(co);
		}

		internal static void Clear()
		{
			foreach (Coroutine co in s_All.ToArray()) Finish(co);
		}
	}
}
