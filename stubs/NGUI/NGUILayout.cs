// Stand-in for the NGUI widget kit: panels and layout (UIPanel, UIRoot, UIScrollView, UIDragScrollView, SpringPanel,
// UIWrapContent, UIGrid, UITable). Layout is plain math on local positions; clipping is only a region kept in numbers.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public delegate void OnClippingMoved(UIPanel panel);

	/// <summary>
	/// This is only a number here, and setting it fades no widgets; in NGUI the panel's alpha
	/// multiplies into the alpha of every widget the panel draws.
	/// </summary>
	public float alpha = 1f;
	public int depth;
	public int sortingOrder;
	/// <summary>Clip region: centre x, centre y, width, height (zero size: no clipping, the screen).</summary>
	public Vector4 baseClipRegion;
	public OnClippingMoved onClipMove;
	public bool anchorOffset;

	Vector2 mClipOffset;

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set
		{
			if (mClipOffset == value) return;
			mClipOffset = value;
			if (onClipMove != null) onClipMove(this);
		}
	}

	public Vector4 finalClipRegion
	{
		get
		{
			Vector2 size = GetViewSize();
			return new Vector4(baseClipRegion.x + mClipOffset.x, baseClipRegion.y + mClipOffset.y, size.x, size.y);
		}
	}

	public float width { get { return GetViewSize().x; } }
	public float height { get { return GetViewSize().y; } }

	public Vector2 GetViewSize()
	{
		if (baseClipRegion.z > 0f && baseClipRegion.w > 0f) return new Vector2(baseClipRegion.z, baseClipRegion.w);
		return NGUITools.screenSize;
	}

	/// <summary>Clip region corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
	public Vector3[] worldCorners
	{
		get
		{
			Vector4 c = finalClipRegion;
			float x0 = c.x - c.z * 0.5f, y0 = c.y - c.w * 0.5f, x1 = x0 + c.z, y1 = y0 + c.w;
			return new Vector3[] {
				transform.TransformPoint(new Vector3(x0, y0, 0f)), transform.TransformPoint(new Vector3(x0, y1, 0f)),
				transform.TransformPoint(new Vector3(x1, y1, 0f)), transform.TransformPoint(new Vector3(x1, y0, 0f)) };
		}
	}

	/// <summary>
	/// Does nothing here; NGUI's SetDirty marks the panel's draw calls to be rebuilt.
	/// </summary>
	public void SetDirty() { }
}

public class UIRoot : MonoBehaviour
{
	public bool fitHeight;
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public Movement movement = Movement.Horizontal;
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	/// <summary>
	/// Nothing here reads it; in NGUI it keeps dragged content from being left outside the panel's
	/// bounds.
	/// </summary>
	public bool restrictWithinPanel = true;

	UIPanel mPanel;
	Bounds mBounds;
	bool mCalculatedBounds;

	public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }
	bool canMoveHorizontally { get { return movement != Movement.Vertical; } }
	bool canMoveVertically { get { return movement != Movement.Horizontal; } }

	/// <summary>Bounds of the widgets under the scroll view, in its own space.</summary>
	Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds)
			{
				mCalculatedBounds = true;
				mBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform, false, true);
			}
			return mBounds;
		}
	}

	public void InvalidateBounds() { mCalculatedBounds = false; }

	/// <summary>Scrolls so that the content's contentPivot corner meets the same corner of the clip region.</summary>
	public void ResetPosition()
	{
		mCalculatedBounds = false;
		Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
		SetDragAmount(pv.x, 1f - pv.y, false);
		SetDragAmount(pv.x, 1f - pv.y, true);
	}

	/// <summary>x, y in 0..1: how far the clip region sits across the content (0 = left/top).</summary>
	void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		if (panel == null) return;
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		Vector4 clip = panel.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		float ox = Mathf.Lerp(b.min.x + hx, b.max.x - hx, x);
		float oy = Mathf.Lerp(b.max.y - hy, b.min.y + hy, y);
		if (!updateScrollbars)
		{
			Vector3 pos = transform.localPosition;
			if (canMoveHorizontally) pos.x += clip.x - ox;
			if (canMoveVertically) pos.y += clip.y - oy;
			transform.localPosition = pos;
		}
		if (canMoveHorizontally) clip.x = ox;
		if (canMoveVertically) clip.y = oy;
		Vector4 cr = panel.baseClipRegion;
		panel.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
	}

	/// <summary>Moves the content; the clip region moves back so it stays put on screen.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		if (panel == null) return;
		Vector2 co = panel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		panel.clipOffset = co;
	}

	/// <summary>
	/// Here it only drops the cached bounds; NGUI's version also moves the attached scroll bars to
	/// match the content.
	/// </summary>
	public void UpdateScrollbars(bool recalculateBounds) { if (recalculateBounds) mCalculatedBounds = false; }
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

/// <summary>Springs the panel's local position to target over the clock, keeping the clip region in place.</summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	UIPanel mPanel;

	void Update()
	{
		if (mPanel == null) mPanel = GetComponent<UIPanel>();
		Vector3 before = transform.localPosition;
		// Steps on the scaled Time.deltaTime, so a time scale of zero holds the spring still;
		// NGUI's SpringPanel runs on the unscaled RealTime clock.
		Vector3 after = Vector3.Lerp(before, target, Mathf.Clamp01(strength * Time.deltaTime));
		if ((after - target).sqrMagnitude < 0.01f)
		{
			after = target;
			enabled = false;
		}
		transform.localPosition = after;
		Vector3 offset = after - before;
		if (mPanel != null)
		{
			Vector2 co = mPanel.clipOffset;
			co.x -= offset.x;
			co.y -= offset.y;
			mPanel.clipOffset = co;
		}
		if (!enabled && onFinished != null) onFinished();
	}
}

/// <summary>Children laid out itemSize apart; as the panel scrolls, the ones out of view wrap to the other end.</summary>
public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int itemSize = 100;
	public int minIndex;
	public int maxIndex;
	public OnInitializeItem onInitializeItem;

	List<Transform> mChildren = new List<Transform>();

	bool Horizontal
	{
		get
		{
			UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
			return sv != null && sv.movement == UIScrollView.Movement.Horizontal;
		}
	}

	public void SortAlphabetically()
	{
		mChildren.Clear();
		for (int i = 0; i < transform.childCount; ++i) mChildren.Add(transform.GetChild(i));
		mChildren.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		bool h = Horizontal;
		for (int i = 0; i < mChildren.Count; ++i)
		{
			Transform t = mChildren[i];
			t.localPosition = h ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
			UpdateItem(t, i, h);
		}
		WrapContent();
	}

	/// <summary>
	/// Nothing here hooks this to the panel's onClipMove, so children wrap only when this is called
	/// directly; NGUI's UIWrapContent registers it in Start.
	/// </summary>
	public void WrapContent()
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (panel == null || mChildren.Count == 0) return;
		Vector3[] corners = panel.worldCorners;
		Vector3 center = Vector3.Lerp(transform.InverseTransformPoint(corners[0]), transform.InverseTransformPoint(corners[2]), 0.5f);
		bool h = Horizontal;
		float span = itemSize * mChildren.Count, extents = span * 0.5f;
		for (int i = 0; i < mChildren.Count; ++i)
		{
			Transform t = mChildren[i];
			Vector3 pos = t.localPosition;
			float distance = h ? pos.x - center.x : pos.y - center.y;
			float shift = distance < -extents ? span : distance > extents ? -span : 0f;
			if (shift == 0f) continue;
			if (h) pos.x += shift; else pos.y += shift;
			int realIndex = Mathf.RoundToInt((h ? pos.x : pos.y) / itemSize);
			if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
			{
				t.localPosition = pos;
				UpdateItem(t, i, h);
			}
		}
	}

	void UpdateItem(Transform item, int index, bool h)
	{
		if (onInitializeItem == null) return;
		int realIndex = Mathf.RoundToInt((h ? item.localPosition.x : item.localPosition.y) / itemSize);
		onInitializeItem(item.gameObject, index, realIndex);
	}
}

/// <summary>Lays its children out in sibling order, in cells of cellWidth x cellHeight, maxPerLine to a row (0: one row).</summary>
public class UIGrid : MonoBehaviour
{
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>
	/// Ignored here, so children jump straight to their cells, where NGUI's grid would spring them
	/// there.
	/// </summary>
	public bool animateSmoothly;
	public bool hideInactive = true;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public List<Transform> GetChildList()
	{
		var list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		return list;
	}

	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index < list.Count ? list[index] : null;
	}

	public void Reposition()
	{
		List<Transform> list = GetChildList();
		int x = 0, y = 0, maxX = 0, maxY = 0;
		foreach (Transform t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, z);
			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
		if (pivot == UIWidget.Pivot.TopLeft) return;
		Vector2 po = NGUIMath.GetPivotOffset(pivot);
		float fx = Mathf.Lerp(0f, maxX * cellWidth, po.x), fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y);
		foreach (Transform t in list)
		{
			Vector3 p = t.localPosition;
			p.x -= fx;
			p.y -= fy;
			t.localPosition = p;
		}
	}
}

/// <summary>Lays its children out in sibling order, in rows of columns (0: one row), each cell as big as its widgets, padding around.</summary>
public class UITable : MonoBehaviour
{
	public int columns;
	public Vector2 padding = Vector2.zero;
	public bool hideInactive = true;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public List<Transform> GetChildList()
	{
		var list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		return list;
	}

	public void Reposition()
	{
		List<Transform> list = GetChildList();
		int cols = columns > 0 ? columns : Mathf.Max(1, list.Count);
		int rows = (list.Count + cols - 1) / cols;
		var bounds = new Bounds[list.Count];
		var colWidth = new float[cols];
		var rowHeight = new float[Mathf.Max(1, rows)];
		for (int i = 0; i < list.Count; ++i)
		{
			bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(list[i], list[i], !hideInactive, true);
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].size.y);
		}
		float y = 0f;
		for (int r = 0; r < rows; ++r)
		{
			float x = 0f;
			for (int c = 0; c < cols && r * cols + c < list.Count; ++c)
			{
				int i = r * cols + c;
				Vector3 p = list[i].localPosition;
				p.x = x + padding.x - bounds[i].min.x;
				p.y = -(y + padding.y) - bounds[i].max.y;
				list[i].localPosition = p;
				x += colWidth[c] + padding.x * 2f;
			}
			y += rowHeight[r] + padding.y * 2f;
		}
	}
}
