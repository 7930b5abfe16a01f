// Stand-in for the Unity engine's video player (UnityEngine.Video). This stand-in has no video decoder: Play
// reports an error through errorReceived and nothing plays.
namespace UnityEngine.Video
{
	public sealed class VideoPlayer : Behaviour
	{
		public delegate void ErrorEventHandler(VideoPlayer source, string message);

		public event ErrorEventHandler errorReceived;

		public Camera targetCamera;

		public bool isPlaying { get { return false; } }

		public void Play()
		{
			ErrorEventHandler h = errorReceived;
			if (h != null) h(this, "VideoPlayer cannot play: the engine stand-in has no video decoder.");
		}

		public void Pause() { }
	}
}
