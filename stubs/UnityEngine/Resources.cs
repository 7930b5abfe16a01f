// Stand-in for the Unity engine (UnityEngine): Resources. A text asset is read from the game's Resources folder
// (src/Resources, found upward from the running program, or the folder named by GAME_RESOURCES) as <path>.txt,
// .json, .bytes, .xml or .csv; a settings asset (a ScriptableObject) from <path>.asset, a JSON object whose
// "m_Script" names the class and whose other keys fill its public fields. There is no art: anything else is a blank placeholder of the asked type, named
// after the last part of its path; a prefab is an empty template GameObject (holding the asked component, if
// a component was asked for) that Instantiate copies into the scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal string m_Text;
		public string text { get { return m_Text; } }
	}

	public static class Resources
	{
		static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv" };
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
		static string s_Root;
		static bool s_RootProbed;

		internal static string Root
		{
			get
			{
				if (s_RootProbed) return s_Root;
				s_RootProbed = true;
				s_Root = Environment.GetEnvironmentVariable("GAME_RESOURCES");
				if (string.IsNullOrEmpty(s_Root))
				{
					s_Root = null;
					foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
						for (DirectoryInfo d = new DirectoryInfo(start); d != null && s_Root == null; d = d.Parent)
						{
							string p = Path.Combine(d.FullName, "src", "Resources");
							if (Directory.Exists(p)) s_Root = p;
						}
				}
				return s_Root;
			}
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			// Without a text or settings file the path names a prefab: one asset, however it is asked for.
			if (systemTypeInstance == typeof(Object) && FindTextFile(path) == null && (Root == null || !File.Exists(Path.Combine(Root, path + ".asset"))))
				systemTypeInstance = typeof(GameObject);
			string key = systemTypeInstance.FullName + "|" + path;
			Object cached;
			if (s_Loaded.TryGetValue(key, out cached) && cached) return cached;
			Object result = Create(path, systemTypeInstance);
			if (result != null) s_Loaded[key] = result;
			return result;
		}

		static Object Create(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if ((type == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(type)) && Root != null && File.Exists(Path.Combine(Root, path + ".asset")))
				return LoadSettingsAsset(Path.Combine(Root, path + ".asset"), name, type);
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				string file = FindTextFile(path);
				if (file != null) return new TextAsset { name = name, m_Text = File.ReadAllText(file) };
				if (type == typeof(TextAsset)) return null;
				type = typeof(GameObject);
			}
			if (type == typeof(GameObject)) return new GameObject(name, true);
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract) return null;
				return new GameObject(name, true).AddComponentSilently(type);
			}
			Type concrete = type;
			if (type.IsAbstract)
			{
				concrete = null;
				foreach (Type t in type.Assembly.GetTypes())
					if (!t.IsAbstract && type.IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null) { concrete = t; break; }
				if (concrete == null) return null;
			}
			Object o = (Object)Activator.CreateInstance(concrete, true);
			o.name = name;
			return o;
		}

		static Object LoadSettingsAsset(string file, string name, Type asked)
		{
			string text = File.ReadAllText(file);
			string script;
			using (JsonDocument doc = JsonDocument.Parse(text)) script = doc.RootElement.GetProperty("m_Script").GetString();
			Type type = null;
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				if ((type = a.GetType(script)) != null) break;
			if (type == null || !asked.IsAssignableFrom(type)) return null;
			var options = new JsonSerializerOptions { IncludeFields = true };
			options.Converters.Add(new JsonStringEnumConverter());
			Object o = (Object)JsonSerializer.Deserialize(text, type, options);
			o.name = name;
			return o;
		}

		static string FindTextFile(string path)
		{
			if (Root == null) return null;
			foreach (string ext in s_TextExtensions)
			{
				string f = Path.Combine(Root, path + ext);
				if (File.Exists(f)) return f;
			}
			return null;
		}

		/// <summary>Everything at the path: no art ships, so no sprites are found.</summary>
		public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }

		public static void UnloadAsset(Object assetToUnload) { }

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }

		internal static void Reset()
		{
			foreach (Object o in s_Loaded.Values)
			{
				Component c = o as Component;
				if (c != null) o.m_Destroyed = c.gameObject.m_Destroyed = true;
				else o.m_Destroyed = true;
			}
			s_Loaded.Clear();
		}
	}
}
