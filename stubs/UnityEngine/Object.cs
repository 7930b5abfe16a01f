// Stand-in for the Unity engine (UnityEngine): Object, the base of everything the engine owns. An object
// compares equal to null once destroyed (and converts to false), as the game tests `if (instance_)`.
// Instantiate copies a GameObject's hierarchy and its components' serialized fields; Destroy takes effect
// at the end of the frame (see EngineLoop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;

		internal readonly int m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextId);
		internal bool m_Destroyed;
		string m_Name = "";

		public string name
		{
			get { return GetNameCore(); }
			set { SetNameCore(value); }
		}

		internal virtual string GetNameCore() { return m_Name; }
		internal virtual void SetNameCore(string value) { m_Name = value ?? ""; }

		public int GetInstanceID() { return m_InstanceID; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}

		public override int GetHashCode() { return m_InstanceID; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// ---- Instantiate ----

		public static Object Instantiate(Object original) { return Clone(original, null); }
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent); }

		static Transform TransformOf(Object o)
		{
			GameObject go = o as GameObject;
			if (go != null) return go.transform;
			Component c = o as Component;
			return c != null ? c.transform : null;
		}

		static Object Clone(Object original, Transform parent)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			Component srcComp = original as Component;
			if (srcComp != null) srcGo = srcComp.gameObject;
			if (srcGo == null)
			{
				// An asset (sprite, clip, ...): a field-for-field copy.
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, null, true);
				copy.m_Destroyed = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}

			var map = new Dictionary<Object, Object>();
			GameObject clone = CloneHierarchy(srcGo, map, true);
			clone.name = srcGo.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> kv in map)
			{
				Component from = kv.Key as Component;
				if (from != null && !(from is Transform)) CopyFields(from, kv.Value, map, IsStandIn(from.GetType()));
			}
			// With a parent the copy keeps its local values under it (instantiateInWorldSpace false, as the engine's default).
			if (parent != null) clone.transform.SetParentSilently(parent);
			// Everything is in place: wake the copy as the engine does (Awake, OnEnable down the hierarchy).
			clone.SetLive(true);
			return srcComp != null ? map[srcComp] : clone;
		}

		// The copy's root is a template until it is complete, so nothing in it wakes early.
		static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map, bool root)
		{
			GameObject go = new GameObject(src.name, root);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.m_Layer = src.m_Layer;
			go.m_Tag = src.m_Tag;
			map[src] = go;
			Transform st = src.transform, gt = go.transform;
			gt.CopyLocal(st);
			map[st] = gt;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component nc = go.AddComponentSilently(c.GetType());
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)nc).m_Enabled = b.m_Enabled;
				map[c] = nc;
			}
			for (int i = 0; i < st.childCount; i++)
			{
				GameObject child = CloneHierarchy(st.GetChild(i).gameObject, map, false);
				child.transform.SetParentSilently(gt);
			}
			return go;
		}

		static bool IsStandIn(Type t) { return t.Assembly == typeof(Object).Assembly; }

		// Copies the fields the engine would serialize (public or [SerializeField]; for the stand-in's own types
		// every field), remapping references to objects inside the copied hierarchy. Engine bookkeeping fields of
		// Object/Component/Behaviour/MonoBehaviour are not copied.
		static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool allFields)
		{
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
				&& t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!allFields && !f.IsPublic && !HasAttribute(f, "SerializeField")) continue;
					object v = f.GetValue(from);
					if (TryCopyValue(f.FieldType, v, map, out object nv)) f.SetValue(to, nv);
				}
			}
		}

		static bool HasAttribute(FieldInfo f, string name)
		{
			foreach (object a in f.GetCustomAttributes(false))
				if (a.GetType().Name == name || a.GetType().Name == name + "Attribute") return true;
			return false;
		}

		static bool TryCopyValue(Type type, object v, Dictionary<Object, Object> map, out object result)
		{
			result = v;
			if (v == null) return !typeof(Delegate).IsAssignableFrom(type);
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType) return true;
			Object o = v as Object;
			if (o != null)
			{
				if (map != null && map.TryGetValue(o, out Object mapped)) result = mapped;
				return true;
			}
			if (type.IsArray && type.GetArrayRank() == 1)
			{
				Array src = (Array)v;
				Array dst = Array.CreateInstance(type.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++)
				{
					TryCopyValue(type.GetElementType(), src.GetValue(i), map, out object e);
					dst.SetValue(e, i);
				}
				result = dst;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = type.GetGenericArguments()[0];
				IList dst = (IList)Activator.CreateInstance(type);
				foreach (object e in (IList)v)
				{
					TryCopyValue(et, e, map, out object ne);
					dst.Add(ne);
				}
				result = dst;
				return true;
			}
			// A plain [Serializable] class of the game's own is serialized by value: the copy gets its own.
			if (type.IsClass && type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type) && !type.Assembly.GetName().Name.StartsWith("System"))
			{
				result = Activator.CreateInstance(v.GetType(), true);
				CopyFields(v, result, map, false);
				return true;
			}
			return false; // other references (delegates, dictionaries, ...) come from the new object's constructor
		}

		// ---- Destroy ----

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			PlayerLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) { DestroyNow(obj); }

		internal static void DestroyNow(Object obj)
		{
			if (IsNull(obj)) return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null) go.DestroyHierarchy();
			else if (c != null)
			{
				if (c is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
				c.gameObject.RemoveComponent(c);
			}
			else obj.m_Destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			Transform t = TransformOf(target);
			if (t != null) t.root.gameObject.m_DontDestroyOnLoad = true;
		}
	}

	/// <summary>An asset that is data only (no GameObject), as made by ScriptableObject.CreateInstance.</summary>
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			T o = (T)Activator.CreateInstance(typeof(T), true);
			o.name = typeof(T).Name;
			return o;
		}
	}
}
