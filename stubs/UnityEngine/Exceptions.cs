// Stand-in for the Unity engine (UnityEngine): UnityException, the exception type the engine throws.
namespace UnityEngine
{
	public class UnityException : System.Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}
}
