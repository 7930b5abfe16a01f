// Stand-in for the common Loom helper (runs work queued from any thread on the main thread):
// queued actions run in the Update of a hidden MonoBehaviour made on first use. The ad SDK
// stand-ins here also raise their callbacks through it, so they arrive on a later player-loop step.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Loom : MonoBehaviour
{
	static Loom instance;
	static readonly object gate = new object();
	static readonly List<Action> queued = new List<Action>();

	// Makes the hidden object now (called once at start-up, on the main thread).
	public static void noop()
	{
		Ensure();
	}

	// Any thread may queue; the hidden object is only ever made on the main thread, by noop.
	public static void QueueOnMainThread(Action action)
	{
		lock (gate) queued.Add(action);
	}

	static void Ensure()
	{
		lock (gate)
		{
			if (instance != null) return;
			queued.Clear();
			GameObject go = new GameObject("Loom");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<Loom>();
		}
	}

	void Update()
	{
		Action[] run;
		lock (gate)
		{
			run = queued.ToArray();
			queued.Clear();
		}
		for (int i = 0; i < run.Length; i++)
		{
			try { run[i](); }
			catch (Exception e) { Debug.LogError(e.ToString()); }
		}
	}
}
