// Stand-in for the Unity engine (UnityEngine): Canvas, the root of UI drawing. Nothing is drawn; it keeps its
// sorting settings.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public bool overrideSorting;
		public int sortingOrder;
	}
}
