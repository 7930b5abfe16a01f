// Stand-in for the NGUI widget kit: helpers (NGUITools, NGUIMath, RealTime) and small behaviours
// (UISpriteAnimation, TypewriterEffect, Localization). Hierarchy helpers work on the engine stand-in's objects.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	public static Vector2 screenSize { get { return new Vector2(Screen.width, Screen.height); } }

	/// <summary>A copy of prefab (or an empty object) under parent, at its origin with scale one, on the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = prefab != null ? (GameObject)Object.Instantiate(prefab) : new GameObject();
		if (parent != null)
		{
			Transform t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }

	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.SetParent(null);
		Object.Destroy(obj);
	}

	public static void DestroyChildren(this Transform t)
	{
		while (t.childCount > 0) Destroy(t.GetChild(t.childCount - 1).gameObject);
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return go == null ? null : go.GetComponentInParent<T>();
	}

	/// <summary>Adds adjustment to the depth of every panel under go (or, with no panel on go, every widget).</summary>
	public static int AdjustDepth(GameObject go, int adjustment)
	{
		if (go == null) return 0;
		if (go.GetComponent<UIPanel>() != null)
		{
			foreach (UIPanel p in go.GetComponentsInChildren<UIPanel>(true)) p.depth += adjustment;
			return 1;
		}
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) w.depth += adjustment;
		return 2;
	}
}

public static class NGUIMath
{
	/// <summary>Where the pivot sits in the widget: 0..1 from left and from bottom.</summary>
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
		return v;
	}

	/// <summary>Bounds of the widgets under content, in relativeTo's local space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive, bool considerChildren)
	{
		if (content == null || relativeTo == null) return new Bounds(Vector3.zero, Vector3.zero);
		UIWidget[] widgets = considerChildren
			? content.GetComponentsInChildren<UIWidget>(considerInactive)
			: content.GetComponents<UIWidget>();
		bool any = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget w in widgets)
		{
			if (!considerInactive && !w.enabled) continue;
			foreach (Vector3 c in w.localCorners)
			{
				Vector3 p = relativeTo.InverseTransformPoint(w.transform.TransformPoint(c));
				if (!any) { b = new Bounds(p, Vector3.zero); any = true; }
				else b.Encapsulate(p);
			}
		}
		return b;
	}
}

/// <summary>Unscaled clock, read from the engine stand-in's clock (the frame's delta with the time scale taken out).</summary>
public static class RealTime
{
	public static float time { get { return Time.realtimeSinceStartup; } }
	public static float deltaTime { get { return Time.timeScale > 0f ? Time.deltaTime / Time.timeScale : 0f; } }
}

/// <summary>Steps the sprite through the atlas sprites named namePrefix…, framesPerSecond a second.</summary>
public class UISpriteAnimation : MonoBehaviour
{
	const int framesPerSecond = 30;

	string mPrefix = "";
	List<string> mNames = new List<string>();
	UISprite mSprite;
	float mDelta;
	int mIndex;

	public string namePrefix { get { return mPrefix; } set { if (mPrefix != value) { mPrefix = value; mNames.Clear(); mIndex = 0; } } }

	void Update()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		if (mSprite == null) return;
		if (mNames.Count == 0 && mSprite.atlas != null)
		{
			foreach (string n in mSprite.atlas.GetListOfSprites()) if (n.StartsWith(mPrefix)) mNames.Add(n);
			mNames.Sort(string.CompareOrdinal);
		}
		if (mNames.Count == 0) return;
		mDelta += RealTime.deltaTime;
		float rate = 1f / framesPerSecond;
		while (mDelta >= rate)
		{
			mDelta -= rate;
			if (++mIndex >= mNames.Count) mIndex = 0;
		}
		mSprite.spriteName = mNames[mIndex];
	}
}

/// <summary>Reveals the label's text charsPerSecond characters a second, from the start.</summary>
public class TypewriterEffect : MonoBehaviour
{
	const int charsPerSecond = 20;

	UILabel mLabel;
	string mFullText;
	float mShown;
	bool mActive;

	public void ResetToBeginning()
	{
		if (mLabel == null) mLabel = GetComponent<UILabel>();
		mFullText = mLabel != null ? mLabel.text : "";
		mShown = 0f;
		mActive = true;
		if (mLabel != null) mLabel.text = "";
	}

	void Update()
	{
		if (mFullText == null) ResetToBeginning();
		if (!mActive) return;
		mShown += Mathf.Max(1, charsPerSecond) * RealTime.deltaTime;
		int n = Mathf.Min(mFullText.Length, (int)mShown);
		if (mLabel != null) mLabel.text = mFullText.Substring(0, n);
		if (n < mFullText.Length) return;
		mActive = false;
	}
}

/// <summary>The language setting. No localisation table ships with the game, so no languages are known.</summary>
public static class Localization
{
	public static string language { get; set; } = "English";
	public static string[] knownLanguages { get { return null; } }
}
