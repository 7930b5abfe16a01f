// Stand-in for the Unity engine (UnityEngine): GameObject, a named bag of components with a Transform.
// Activation runs the lifecycle callbacks down the hierarchy (Awake, OnEnable, OnDisable) as the engine does.
// Scenes and prefabs are not written, so the stand-in cannot tell UI objects from others: every GameObject
// carries a RectTransform (a Transform plus the UI layout fields), so code written for either kind works.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal bool m_ActiveSelf = true;
		internal int m_Layer;
		internal string m_Tag = "Untagged";
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_IsAsset;           // a template (loaded prefab, or a copy being built): not in the scene
		internal bool m_DontDestroyOnLoad;
		readonly Transform m_Transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asAsset)
		{
			this.name = name;
			m_IsAsset = asAsset;
			m_Transform = new RectTransform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			PlayerLoop.Register(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_ActiveSelf) return false;
				Transform p = m_Transform.m_Parent;
				return p != null ? p.gameObject.activeInHierarchy : !m_IsAsset;
			}
		}

		/// <summary>The old name, kept by the engine: true when active in the hierarchy; setting it is SetActive.</summary>
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed) return;
			m_ActiveSelf = value;
			SyncHierarchy();
		}

		public int layer { get { return m_Layer; } set { m_Layer = value; } }
		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }

		/// <summary>Brings every MonoBehaviour below this object in line with its activity (Awake/OnEnable/OnDisable).</summary>
		internal void SyncHierarchy()
		{
			foreach (Transform t in m_Transform.SubtreeSnapshot())
				foreach (Component c in t.gameObject.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) PlayerLoop.Sync(mb);
				}
		}

		/// <summary>A template or a copy being built goes live in the scene, and is woken.</summary>
		internal void SetLive(bool live)
		{
			m_IsAsset = !live;
			SyncHierarchy();
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			Component c = AddComponentSilently(componentType);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) PlayerLoop.Sync(mb);
			return c;
		}

		internal Component AddComponentSilently(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return m_Transform;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) PlayerLoop.Register(mb);
			return c;
		}

		internal void RemoveComponent(Component c)
		{
			if (c.m_Destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) PlayerLoop.Kill(mb, true);
			c.m_Destroyed = true;
			m_Components.Remove(c);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
				if (c is T && !c.m_Destroyed) return (T)(object)c;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in m_Components)
				if (c is T && !c.m_Destroyed) list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			foreach (Component c in ComponentsInChildren(typeof(T), includeInactive)) list.Add((T)(object)c);
			return list.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return ComponentsInChildren(type, includeInactive).ToArray();
		}

		List<Component> ComponentsInChildren(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			foreach (Transform t in m_Transform.SubtreeSnapshot())
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.m_Components)
					if (type.IsInstanceOfType(c) && !c.m_Destroyed) list.Add(c);
			}
			return list;
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		// ---- lookup ----

		/// <summary>The first active object with this name; a path "a/b" names an object by its parents too.</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name[0] == '/';
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in PlayerLoop.AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				Transform t = go.m_Transform;
				int i = parts.Length - 1;
				while (i >= 0 && t != null && t.name == parts[i]) { t = t.m_Parent; i--; }
				if (i < 0 && (!rooted || t == null)) return go;
			}
			return null;
		}

		// ---- destruction ----

		internal void DestroyHierarchy()
		{
			if (m_Destroyed) return;
			List<Transform> subtree = m_Transform.SubtreeSnapshot();
			foreach (Transform t in subtree)
				foreach (Component c in t.gameObject.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) PlayerLoop.Kill(mb, false);
				}
			foreach (Transform t in subtree)
				foreach (Component c in t.gameObject.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) PlayerLoop.Kill(mb, true);
				}
			if (m_Transform.m_Parent != null) m_Transform.m_Parent.m_Children.Remove(m_Transform);
			m_Transform.m_Parent = null;
			foreach (Transform t in subtree)
			{
				foreach (Component c in t.gameObject.m_Components) c.m_Destroyed = true;
				t.gameObject.m_Destroyed = true;
			}
		}
	}
}
