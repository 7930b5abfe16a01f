// Stand-in for the Unity engine (UnityEngine): AudioSource and AudioClip. No sound is made; a source keeps its
// settings and plays its clip on the stand-in clock (Time.realtimeSinceStartup) for the clip's length, or
// until stopped when it loops.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>Seconds; a blank placeholder clip lasts 0.</summary>
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float volume = 1f;

		bool playing;
		float startedAt;

		float Length { get { return clip != null ? clip.length : 0f; } }

		float Elapsed { get { return Time.realtimeSinceStartup - startedAt; } }

		public bool isPlaying
		{
			get
			{
				if (playing && (clip == null || (!loop && Elapsed >= Length))) playing = false;
				return playing;
			}
		}

		/// <summary>Playback position in seconds.</summary>
		public float time
		{
			get
			{
				if (!isPlaying) return 0f;
				float e = Elapsed, len = Length;
				if (loop) return len > 0f ? e % len : 0f;
				return e;
			}
		}

		public void Play()
		{
			playing = clip != null;
			startedAt = Time.realtimeSinceStartup;
		}

		public void Stop()
		{
			playing = false;
		}
	}
}
