// Stand-in for the NGUI widget kit: widgets (UIWidget, UILabel, UIBasicSprite, UISprite, UITexture) and the
// assets they point at (UIAtlas, UIFont, UISpriteData). Widgets keep their state; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Widgets here are plain state holders: size, pivot, depth and colour are fields, with width and
/// height kept at 2 or more, and UILabel wraps its text by a per-character width estimate,
/// rewriting its own width and height after each change to text, font size, overflow or width when
/// its overflow is one of the resize modes.
/// </summary>
public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	protected Color mColor = Color.white;
	protected Pivot mPivot = Pivot.Center;
	protected int mWidth = 100;
	protected int mHeight = 100;
	protected int mDepth;

	public virtual Color color { get { return mColor; } set { mColor = value; } }
	public virtual float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; mColor = c; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public virtual Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public virtual int width { get { return mWidth; } set { mWidth = Mathf.Max(value, 2); } }
	public virtual int height { get { return mHeight; } set { mHeight = Mathf.Max(value, 2); } }
	public float aspectRatio { get { return mHeight == 0 ? 0f : (float)mWidth / mHeight; } }

	/// <summary>Corners of the widget in its own local space, from its size and pivot.</summary>
	internal Vector3[] localCorners
	{
		get
		{
			Vector2 po = NGUIMath.GetPivotOffset(mPivot);
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	protected void SetDimensions(int w, int h) { width = w; height = h; }
	/// <summary>Resets the scale to ±1, as the widget kit does; sprites and textures then take their native size.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 ls = transform.localScale;
		transform.localScale = new Vector3(Mathf.Sign(ls.x), Mathf.Sign(ls.y), 1f);
	}
	/// <summary>
	/// This stub does nothing here, unlike NGUI, where this recomputes the widget's anchored
	/// rectangle.
	/// </summary>
	public void UpdateAnchors() { }
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8 }
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	string mText = "";
	int mFontSize = 16;
	Overflow mOverflow = Overflow.ShrinkContent;

	public UIFont bitmapFont;
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public Vector2 effectDistance = Vector2.one;
	public bool supportEncoding = true;
	public float floatSpacingY;

	public string text { get { return mText; } set { mText = value ?? ""; Fit(); } }
	public int fontSize { get { return mFontSize; } set { mFontSize = value; Fit(); } }
	public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; Fit(); } }
	public override int width { get { return mWidth; } set { base.width = value; Fit(); } }

	/// <summary>Size the text takes, estimated: CJK glyphs one font size wide, others half, lines wrapped at width.</summary>
	public Vector2 printedSize
	{
		get
		{
			float maxW = 0f;
			string[] lines = Lay(processedText);
			foreach (string l in lines) maxW = Mathf.Max(maxW, LineWidth(l));
			return new Vector2(maxW, lines.Length * LineHeight);
		}
	}

	/// <summary>The text as it fits: clamped to the label's box for ClampContent, wrapped at width otherwise.</summary>
	public string processedText
	{
		get
		{
			string t;
			Wrap(mText, out t, mOverflow == Overflow.ClampContent ? mHeight : int.MaxValue);
			return t;
		}
	}

	public bool Wrap(string text, out string final) { return Wrap(text, out final, int.MaxValue); }

	/// <summary>Breaks lines at width (at the last space of the line when there is one) and stops after maxHeight.</summary>
	bool Wrap(string text, out string final, int maxHeight)
	{
		text = text ?? "";
		bool free = mOverflow == Overflow.ResizeFreely;
		int maxLines = Mathf.Max(1, (int)(maxHeight / LineHeight));
		var sb = new System.Text.StringBuilder();
		int lines = 1, lineStart = 0, extra = 0;
		float x = 0f;
		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			if (c == '\n' || (!free && i > lineStart && x + CharWidth(c) > mWidth))
			{
				if (++lines > maxLines) { final = sb.ToString(); return false; }
				int space = c == '\n' ? -1 : text.LastIndexOf(' ', i - 1, i - lineStart);
				if (c == '\n') { sb.Append(c); lineStart = i + 1; x = 0f; continue; }
				if (space > lineStart) { sb[space + extra] = '\n'; lineStart = space + 1; }
				else { sb.Append('\n'); ++extra; lineStart = i; }
				x = LineWidth(text.Substring(lineStart, i - lineStart));
			}
			sb.Append(c);
			x += CharWidth(c);
		}
		final = sb.ToString();
		return true;
	}

	float LineHeight { get { return mFontSize + floatSpacingY; } }
	float CharWidth(char c) { return c >= 0x2E80 ? mFontSize : mFontSize * 0.5f; }
	float LineWidth(string l) { float w = 0f; foreach (char c in l) w += CharWidth(c); return w; }
	static string[] Lay(string t) { return t.Split('\n'); }

	void Fit()
	{
		if (mOverflow != Overflow.ResizeFreely && mOverflow != Overflow.ResizeHeight) return;
		string t;
		Wrap(mText, out t, int.MaxValue);
		string[] lines = Lay(t);
		if (mOverflow == Overflow.ResizeFreely)
		{
			float w = 0f;
			foreach (string l in lines) w = Mathf.Max(w, LineWidth(l));
			mWidth = Mathf.Max(2, Mathf.CeilToInt(w));
		}
		mHeight = Mathf.Max(2, Mathf.CeilToInt(lines.Length * LineHeight));
	}
}

public class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	float mFillAmount = 1f;
	public Type type = Type.Simple;
	public Flip flip = Flip.Nothing;
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName;

	/// <summary>Takes the sprite's size from the atlas, when the atlas knows the sprite.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData sp = atlas != null ? atlas.GetSprite(spriteName) : null;
		if (sp != null && type != Type.Sliced && type != Type.Tiled) SetDimensions(sp.width, sp.height);
	}
}

public class UITexture : UIBasicSprite
{
	Texture mTexture;
	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mTexture != null) SetDimensions(mTexture.width, mTexture.height);
	}
}

public class UISpriteData
{
	public string name;
	public int width, height;
}

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		foreach (UISpriteData s in spriteList) if (s.name == name) return s;
		return null;
	}

	public List<string> GetListOfSprites()
	{
		var names = new List<string>();
		foreach (UISpriteData s in spriteList) names.Add(s.name);
		return names;
	}
}

/// <summary>
/// This stub is empty, unlike NGUI's UIFont, which holds the font's glyph data, so labels here
/// never measure text with a font.
/// </summary>
public class UIFont : MonoBehaviour { }
