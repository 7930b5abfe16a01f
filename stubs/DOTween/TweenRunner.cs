// Stand-in driver shared by the DOTween (DG.Tweening) and LeanTween stand-ins: one hidden
// MonoBehaviour on a DontDestroyOnLoad GameObject, made on first use, whose Update advances
// every active tween on the engine stand-in's clock.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	internal interface ITweenItem
	{
		// Advances the item; false once it has finished or was killed.
		bool Step(float deltaTime, float unscaledDeltaTime);
	}

	internal sealed class TweenRunner : MonoBehaviour
	{
		static TweenRunner instance;
		static float lastRealtime;
		internal static readonly List<ITweenItem> Active = new List<ITweenItem>();

		internal static void Ensure()
		{
			if (instance != null) return;
			// A new runner (first use, or the old one went with the whole scene) starts empty.
			Active.Clear();
			GameObject go = new GameObject("[TweenRunner]");
			UnityEngine.Object.DontDestroyOnLoad(go);
			lastRealtime = Time.realtimeSinceStartup;
			instance = go.AddComponent<TweenRunner>();
		}

		internal static void Add(ITweenItem item)
		{
			Ensure();
			Active.Add(item);
		}

		void Update()
		{
			float now = Time.realtimeSinceStartup;
			float unscaled = Math.Max(0f, now - lastRealtime);
			lastRealtime = now;
			ITweenItem[] items = Active.ToArray();
			for (int i = 0; i < items.Length; i++)
			{
				bool running;
				try { running = items[i].Step(Time.deltaTime, unscaled); }
				catch (Exception e) { Debug.LogError(e.ToString()); running = false; }
				if (!running) Active.Remove(items[i]);
			}
		}
	}
}
