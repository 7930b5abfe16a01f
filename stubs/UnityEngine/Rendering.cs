// Stand-in for the Unity engine (UnityEngine): renderers, sprites, textures, materials and the quality and
// system queries. Nothing is drawn; each keeps what it is given.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		Material[] mats = new Material[0];

		/// <summary>The first material, made when the renderer has none.</summary>
		public Material material
		{
			get
			{
				if (mats.Length == 0) mats = new[] { new Material() };
				return mats[0];
			}
		}

		public Material[] materials
		{
			get { return (Material[])mats.Clone(); }
			set { mats = value != null ? (Material[])value.Clone() : new Material[0]; }
		}
	}

	public class Sprite : Object
	{
		/// <summary>Area of the sprite on its texture, in pixels; empty for a blank placeholder.</summary>
		public Rect rect;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public enum TextureFormat { RGB24 = 3 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>Takes the size of a PNG or JPEG image; false (and unchanged) for other data.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null) return false;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = BigEndian(data, 16);
				height = BigEndian(data, 20);
				return true;
			}
			if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length && data[i] == 0xFF)
				{
					int marker = data[i + 1], len = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = (data[i + 5] << 8) | data[i + 6];
						width = (data[i + 7] << 8) | data[i + 8];
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}

		static int BigEndian(byte[] d, int at)
		{
			return (d[at] << 24) | (d[at + 1] << 16) | (d[at + 2] << 8) | d[at + 3];
		}
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> globalInts = new Dictionary<string, int>();

		public static void SetGlobalInt(string name, int value) { globalInts[name] = value; }
	}

	public static class QualitySettings
	{
		static int level = 2;

		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
	}

	public static class SystemInfo
	{
		/// <summary>Memory of this machine in megabytes.</summary>
		public static int systemMemorySize
		{
			get { return (int)(System.GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}

		public static string deviceModel
		{
			get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; }
		}
	}
}
