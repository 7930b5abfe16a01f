// Stand-in for the Unity engine (UnityEngine): the legacy Animation component. Nothing is animated; it keeps its
// clips and plays each one on the stand-in clock (Time.time) for the clip's length, at the state's speed.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		/// <summary>Seconds; a blank placeholder clip lasts 0.</summary>
		public float length { get; set; }
	}

	public class AnimationState
	{
		public AnimationClip clip;
		public string name;
		public float speed = 1f;
		float startTime;
		float startedAt;
		bool playing;

		public float time
		{
			get { return playing ? startTime + (Time.time - startedAt) * speed : startTime; }
			set
			{
				startTime = value;
				startedAt = Time.time;
			}
		}

		internal bool IsPlaying
		{
			get
			{
				if (!playing) return false;
				float t = time, len = clip != null ? clip.length : 0f;
				if (speed >= 0f ? t < len : t > 0f) return true;
				playing = false;
				startTime = 0f;
				return false;
			}
		}

		internal void Start()
		{
			if (!IsPlaying) startedAt = Time.time;
			playing = true;
		}

		internal void Stop()
		{
			playing = false;
			startTime = 0f;
		}
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		/// <summary>The default clip, played by Play().</summary>
		public AnimationClip clip;
		public bool playAutomatically = true;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				return states.TryGetValue(name, out s) ? s : null;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			states[newName] = new AnimationState { clip = clip, name = newName };
		}

		public void RemoveClip(string clipName)
		{
			states.Remove(clipName);
		}

		public bool Play()
		{
			if (clip == null) return false;
			foreach (AnimationState s in states.Values)
			{
				if (s.clip == clip) return Play(s.name);
			}
			AddClip(clip, clip.name);
			return Play(clip.name);
		}

		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null) return false;
			foreach (AnimationState s in states.Values)
			{
				if (s != state) s.Stop();
			}
			state.Start();
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in states.Values) s.Stop();
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in states.Values)
				{
					if (s.IsPlaying) return true;
				}
				return false;
			}
		}
	}
}
