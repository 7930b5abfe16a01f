// Stand-in for the Unity engine (UnityEngine): Component (a part of a GameObject; lookups forward to it)
// and Behaviour (a component that can be switched off; MonoBehaviours get OnEnable/OnDisable on the switch).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject != null ? m_GameObject.transform : null; } }

		internal override string GetNameCore() { return m_GameObject != null ? m_GameObject.name : base.GetNameCore(); }

		internal override void SetNameCore(string value)
		{
			if (m_GameObject != null) m_GameObject.name = value;
			else base.SetNameCore(value);
		}

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && m_GameObject != null) PlayerLoop.Sync(mb);
			}
		}

		/// <summary>
		/// This is internal in this stub, so game scripts cannot read it, unlike Unity, where
		/// Behaviour.isActiveAndEnabled is public.
		/// </summary>
		internal bool isActiveAndEnabled
		{
			get { return m_Enabled && !m_Destroyed && m_GameObject != null && m_GameObject.activeInHierarchy; }
		}
	}
}
