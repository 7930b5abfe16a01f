// Stand-in for the Unity engine (UnityEngine): Camera. Nothing is rendered; the point conversions are the plain
// math of an orthographic camera looking along +z from its transform's position, sized by orthographicSize,
// its viewport rect and the stand-in Screen.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		static readonly List<Camera> cameras = new List<Camera>();

		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public int cullingMask = -1;
		public float depth;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		public Camera()
		{
			cameras.Add(this);
		}

		/// <summary>Every enabled camera on an active object.</summary>
		public static Camera[] allCameras
		{
			get
			{
				cameras.RemoveAll(c => c == null);
				return cameras.FindAll(c => c.enabled && c.gameObject.activeInHierarchy).ToArray();
			}
		}

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
				{
					if (c.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		float PixelX { get { return rect.x * Screen.width; } }
		float PixelY { get { return rect.y * Screen.height; } }
		float PixelWidth { get { return rect.width * Screen.width; } }
		float PixelHeight { get { return rect.height * Screen.height; } }
		float Aspect { get { return PixelHeight > 0f ? PixelWidth / PixelHeight : 1f; } }

		Vector3 Eye { get { return transform.position; } }

		public Vector3 ViewportToScreenPoint(Vector3 p)
		{
			return new Vector3(PixelX + p.x * PixelWidth, PixelY + p.y * PixelHeight, p.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 eye = Eye;
			return new Vector3((p.x - eye.x) / (2f * orthographicSize * Aspect) + 0.5f,
				(p.y - eye.y) / (2f * orthographicSize) + 0.5f, p.z - eye.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(p));
		}

		/// <summary>z of the screen point is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 eye = Eye;
			float vx = PixelWidth > 0f ? (p.x - PixelX) / PixelWidth : 0.5f;
			float vy = PixelHeight > 0f ? (p.y - PixelY) / PixelHeight : 0.5f;
			return new Vector3(eye.x + (vx - 0.5f) * 2f * orthographicSize * Aspect,
				eye.y + (vy - 0.5f) * 2f * orthographicSize, eye.z + p.z);
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), Vector3.forward);
		}
	}
}
