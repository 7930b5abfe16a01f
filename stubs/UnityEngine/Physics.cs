// Stand-in for the Unity engine (UnityEngine): colliders, rays and layers. There is no physics world: a
// collider keeps its shape settings, a raycast hits nothing and nothing overlaps a 2D collider.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class SphereCollider : Collider { }

	public class Collider2D : Behaviour
	{
		public virtual bool OverlapPoint(Vector2 point) { return false; }
	}

	public class PolygonCollider2D : Collider2D { }

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;

		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, float maxDistance) { return false; }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			return false;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			return false;
		}
	}

	/// <summary>Layer names: the engine's built-in ones, and each project layer numbered from 8 the first time it is named.</summary>
	public struct LayerMask
	{
		static readonly List<string> names = new List<string>
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
		};

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int i = names.IndexOf(layerName);
			if (i >= 0) return i;
			if (names.Count >= 32) return -1;
			names.Add(layerName);
			return names.Count - 1;
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < names.Count ? names[layer] : "";
		}
	}
}
