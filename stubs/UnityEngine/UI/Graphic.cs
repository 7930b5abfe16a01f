// Stand-in for the Unity engine's UI (UnityEngine.UI): Graphic, Image, Text. Nothing is drawn; each keeps its
// colour, sprite, fill and text, and SetNativeSize sizes the RectTransform to the sprite.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;

		protected bool useLegacyMeshGeneration { get; set; }

		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public Sprite sprite;

		float m_FillAmount = 1f;
		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}

		/// <summary>Sizes the RectTransform to the sprite's pixel size.</summary>
		public virtual void SetNativeSize()
		{
			if (sprite == null || rectTransform == null) return;
			rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}

		/// <summary>Whether a click at this screen point counts as on the image; every point does.</summary>
		public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
		{
			return true;
		}
	}

	public class Text : MaskableGraphic
	{
		string m_Text = "";

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}
}
