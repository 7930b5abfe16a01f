// Stand-in for the Unity engine (UnityEngine): Transform as a plain hierarchy (parent, ordered children) with
// local position, rotation and scale, and world values worked out through the parents. RectTransform adds the
// UI layout fields; with no canvas to lay out, the anchored position is the local position and the rect is
// sizeDelta around the pivot.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition = Vector3.zero;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		internal Transform() { }

		// ---- hierarchy ----

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		internal Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null) t = t.m_Parent;
				return t;
			}
		}

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index)
		{
			// Out of range, this stub throws ArgumentOutOfRangeException. Unity throws a
			// UnityException with the same message.
			if (index < 0 || index >= m_Children.Count) throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
			return m_Children[index];
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_Parent) return;
			for (Transform t = p; t != null; t = t.m_Parent)
				if (t == this) { Debug.LogError("Can't make a transform a child of itself."); return; }
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			SetParentSilently(p);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (m_GameObject != null) m_GameObject.SyncHierarchy();
		}

		internal void SetParentSilently(Transform p)
		{
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this);
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.m_Children)
					if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		/// <summary>
		/// A root always gives 0 in this stub, and SetSiblingIndex leaves it unchanged. In Unity a
		/// root's index is its place among the scene's root objects, and it can be moved.
		/// </summary>
		public int GetSiblingIndex() { return m_Parent != null ? m_Parent.m_Children.IndexOf(this) : 0; }

		public void SetSiblingIndex(int index)
		{
			if (m_Parent == null) return;
			List<Transform> list = m_Parent.m_Children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

		/// <summary>This transform and everything below it, parents before children.</summary>
		internal List<Transform> SubtreeSnapshot()
		{
			var list = new List<Transform>();
			AddSubtree(list);
			return list;
		}

		void AddSubtree(List<Transform> list)
		{
			list.Add(this);
			foreach (Transform c in m_Children.ToArray()) c.AddSubtree(list);
		}

		internal void CopyLocal(Transform from)
		{
			m_LocalPosition = from.m_LocalPosition;
			m_LocalRotation = from.m_LocalRotation;
			m_LocalScale = from.m_LocalScale;
			RectTransform a = from as RectTransform, b = this as RectTransform;
			if (a != null && b != null) b.CopyLayout(a);
		}

		// ---- local and world values ----

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		public Vector3 position
		{
			get { return m_Parent != null ? m_Parent.TransformPoint(m_LocalPosition) : m_LocalPosition; }
			set { m_LocalPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return m_Parent != null ? Mul(m_Parent.rotation, m_LocalRotation) : m_LocalRotation; }
			set { m_LocalRotation = m_Parent != null ? Mul(Inverse(m_Parent.rotation), value) : value; }
		}

		internal Vector3 lossyScale
		{
			get { return m_Parent != null ? Scale(m_Parent.lossyScale, m_LocalScale) : m_LocalScale; }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = m_LocalPosition + Rotate(m_LocalRotation, Scale(m_LocalScale, p));
			return m_Parent != null ? m_Parent.TransformPoint(v) : v;
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = m_Parent != null ? m_Parent.InverseTransformPoint(p) : p;
			v = Rotate(Inverse(m_LocalRotation), v - m_LocalPosition);
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}

		/// <summary>Turns by these Euler angles (degrees) about its own axes.</summary>
		public void Rotate(Vector3 eulers) { m_LocalRotation = Mul(m_LocalRotation, Quaternion.Euler(eulers.x, eulers.y, eulers.z)); }

		/// <summary>The old two-argument form: turns about a world axis through its own position, by an angle in radians.</summary>
		public void RotateAround(Vector3 axis, float angle)
		{
			float len = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
			if (len < 1e-6f) return;
			float s = (float)Math.Sin(angle * 0.5) / len;
			rotation = Mul(new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(angle * 0.5)), rotation);
		}

		// The few pieces of vector and rotation math the hierarchy needs.
		static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		static Quaternion Inverse(Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			return n < 1e-12f ? q : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		static Quaternion Mul(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		static Vector3 Rotate(Quaternion q, Vector3 v)
		{
			Quaternion r = Mul(Mul(q, new Quaternion(v.x, v.y, v.z, 0f)), new Quaternion(-q.x, -q.y, -q.z, q.w));
			return new Vector3(r.x, r.y, r.z);
		}

		static float Div(float a, float b) { return Math.Abs(b) < 1e-12f ? 0f : a / b; }
	}

	public sealed class RectTransform : Transform
	{
		Vector2 m_SizeDelta;
		/// <summary>
		/// The pivot is fixed at the centre and cannot be set, so CopyLayout does not copy it.
		/// Unity's RectTransform has a settable pivot.
		/// </summary>
		readonly Vector2 m_Pivot = new Vector2(0.5f, 0.5f); // the rect's centre
		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);

		internal RectTransform() { }

		internal void CopyLayout(RectTransform from)
		{
			m_SizeDelta = from.m_SizeDelta;
			m_AnchorMin = from.m_AnchorMin;
			m_AnchorMax = from.m_AnchorMax;
		}

		public Vector3 anchoredPosition3D
		{
			get { return localPosition; }
			set { localPosition = value; }
		}

		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
		public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }

		// The edges of the rect relative to the anchors: anchored position less (or plus) the size on each side of the pivot.
		public Vector2 offsetMin
		{
			get { return new Vector2(localPosition.x - m_SizeDelta.x * m_Pivot.x, localPosition.y - m_SizeDelta.y * m_Pivot.y); }
			set
			{
				Vector2 max = offsetMax;
				m_SizeDelta = new Vector2(max.x - value.x, max.y - value.y);
				SetAnchored(value.x + m_SizeDelta.x * m_Pivot.x, value.y + m_SizeDelta.y * m_Pivot.y);
			}
		}

		public Vector2 offsetMax
		{
			get { return new Vector2(localPosition.x + m_SizeDelta.x * (1f - m_Pivot.x), localPosition.y + m_SizeDelta.y * (1f - m_Pivot.y)); }
			set
			{
				Vector2 min = offsetMin;
				m_SizeDelta = new Vector2(value.x - min.x, value.y - min.y);
				SetAnchored(min.x + m_SizeDelta.x * m_Pivot.x, min.y + m_SizeDelta.y * m_Pivot.y);
			}
		}

		void SetAnchored(float x, float y) { localPosition = new Vector3(x, y, localPosition.z); }
	}
}
