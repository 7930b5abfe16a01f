// Stand-in for the Unity engine (UnityEngine): Input. There is no device: no key, button or touch is ever pressed.
namespace UnityEngine
{
	public enum KeyCode { None = 0, Return = 13, Escape = 27, J = 106, K = 107, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, LeftShift = 304 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		/// <summary>
		/// Always the origin here, whereas Unity gives the pointer's current position in pixels.
		/// </summary>
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }

		public static Touch GetTouch(int index)
		{
			throw new System.ArgumentException("Index out of bounds.");
		}

		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
	}
}
