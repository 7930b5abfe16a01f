/// <summary>
/// 这是一个用于循环列表的UI制作工具，通过使用设定数量的循环克隆列表实现循环列表，无视列表预置的Size大小
/// </summary>

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Signature of the per-item callback: go is the recycled clone, wrapIndex is its position in
/// mChildren, and realIndex is the data index that UpdateItem computes from the clone's grid
/// position.
/// </summary>
public class MyWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	/// <summary>
	/// Template cloned by AddChilds; each clone is activated after creation, so the template itself
	/// can stay inactive.
	/// </summary>
	public GameObject source;
	/// <summary>
	/// Number of cells across the scroll axis: cells per row when scrolling vertically, cells per
	/// column when scrolling horizontally. All of the index math divides by this value.
	/// </summary>
	public int ContainLimit = 3;
	public int CacheLimit;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	/// <summary>
	/// Allowed range of the row index (vertical) or column index (horizontal) that a clone may be
	/// wrapped to. Resize sets it from maxCount.
	/// </summary>
	private int minIndex;
	private int maxIndex;
	/// <summary>
	/// Total number of data items. A clone whose computed index reaches this value is hidden.
	/// </summary>
	private int maxCount;

	public OnInitializeItem onInitializeItem;

	protected Transform mTrans;
	protected UIPanel mPanel;
	protected UIScrollView mScroll;
	protected bool mHorizontal = false;
	protected bool mFirstTime = true;

	protected List<Transform> mChildren = new List<Transform>();

	/// <summary>
	/// Resize binds this to the panel's onClipMove, so every scroll step wraps the clones again.
	/// </summary>
	protected virtual void OnMove(UIPanel panel) { WrapContent(); }

	/// <summary>
	/// 可以更新大量列表item的个数，最后达到显示数量的大小为包括 Item的Size(width or height) * count
	/// </summary>
	/// <param name="count">Count.</param>
	public void Resize(int count)
	{
		maxCount = count;

		// Only the missing clones are added, rounded up to whole rows. For example, count 10,
		// CacheLimit 12, no children and ContainLimit 3 give 10, then ceil(10/3)*3 = 12 clones.
		// Existing clones are never removed here.
		var containNum = Mathf.Min(count, CacheLimit);
		if (containNum > mChildren.Count) {
			containNum -= mChildren.Count;
            containNum = Mathf.CeilToInt(containNum / (float) ContainLimit) * ContainLimit; //目前要求，要每行/列对齐
			AddChilds(containNum);
		}

		// 必须重置 FirstTime，不然循环添加item可能会出现如下bug: 
		// 继承后下拉项目，会发现scrollView可以向下游滑动一些（可能有item没有被循环menu）
		// 万一还有其他bug，还请重置参数，使其一开始就重新走一遍循环ScrollView这个逻辑
		mFirstTime = true;

		//默认带Spring组件的 DraggablePanel会有弹性滑动，touch释放后会自动回弹(bouce back)，也会自动调用OnMove，因为自动回弹了，所以OnMove能代替（替代也不太准）WrapContent调用
		if (mScroll != null && mPanel != null)
            mScroll.MoveRelative(new Vector3(mPanel.clipOffset.x, mPanel.clipOffset.y, 0f));

		// Takes a new snapshot of the children, including the clones just added, and lays them out
		// from index 0.
		SortBasedOnScrollMovement();

		//决定是水平翻页还是竖直翻页
		if (mHorizontal)
		{
			minIndex = 0;
            // Example: maxCount 10 with ContainLimit 3 gives 4 columns, so columns 0 to 3 can be
            // filled.
            maxIndex = Mathf.CeilToInt(maxCount / (float) ContainLimit) - 1; //水平方向翻页，minIndex、maxIndex决定的是循环到第几行
        }
		else
		{
            // Rows are laid out downward with negative y, so the vertical range is negative. For
            // example, 10 items in rows of 3 give rows -3 to 0.
            minIndex = -(Mathf.CeilToInt(maxCount / (float)ContainLimit) - 1);
			maxIndex = 0;
		}

		WrapContent();//初始化列表

		if (mScroll != null)
			mScroll.GetComponent<UIPanel>().onClipMove = OnMove;//绑定裁剪区域移动时调用的事件

		mFirstTime = false;
	}

    void AddChilds(int count)//add item
    {
        for (int i = 0; i < count; ++i)
        {
            // NGUITools.AddChild parents the clone under this object, so the next
            // SortBasedOnScrollMovement picks it up as a child.
            var g = NGUITools.AddChild(gameObject, source);
            g.SetActive(true);
        }
    }

	// 使用一个列表来记录源列表所有的children，因为卸载一个privot的时候其子节点也会被卸载
	// 在更新列表位置进行wrap的时候如果再次对源列表遍历就会出问题
	[ContextMenu("Sort Based on Scroll Movement")]
	public virtual void SortBasedOnScrollMovement()
	{
		// If there is no horizontal or vertical UIScrollView, the previous snapshot and layout are
		// left unchanged.
		if (!CacheScrollView()) return;
		mChildren.Clear();

		// 现在这里并没有重头更新列表，后续有需要的话可以自己封装对列表重头更新的逻辑
		for (int i = 0, imax = mTrans.childCount; i < imax; ++i)
		{
			var t = mTrans.GetChild(i);
			mChildren.Add(t);
		}

		ResetChildPositions();
	}

	// 值自动初始化 UIScrollView 滑动方向，如果没有UIScrollView或是自定义滑动则返回FALSE
	protected bool CacheScrollView()
	{
		mTrans = transform;
		// The panel is searched from this object upward, and the scroll view has to sit on that
		// same panel object.
		mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
		mScroll = mPanel.GetComponent<UIScrollView>();
		if (mScroll == null)
		{
			return false;
		}

		if (mScroll.movement == UIScrollView.Movement.Horizontal)
		{
			mHorizontal = true;
		}
		else if (mScroll.movement == UIScrollView.Movement.Vertical)
		{
			mHorizontal = false;
		}
		else
		{
			// 自定义的 UIScrollView.Movement.Custom 暂不支持
			return false;
		}

		return true;
	}

	// 排布 children 中的列表元素，即调整坐标确保列表item正确排列列表
	protected virtual void ResetChildPositions()
	{
		for (int i = 0, imax = mChildren.Count; i < imax; ++i)
		{
			var t = mChildren[i];
			if (mHorizontal)
			{
				// Clones fill each column from top to bottom. With ContainLimit 3, child 4 goes to
				// column 1, row 1, at (cellWidth, -cellHeight).
				t.localPosition = new Vector3(i / ContainLimit * cellWidth, -(i % ContainLimit) * cellHeight, 0f);
			}
			else
			{
                // Clones fill each row from left to right. With ContainLimit 3, child 4 goes to
                // row 1, column 1.
                t.localPosition = new Vector3(i % ContainLimit * cellWidth, -(i / ContainLimit) * cellHeight, 0f);
			}
			UpdateItem(t, i);
		}
	}

	// 关键性的方法哦~
	public virtual void WrapContent()
	{
		// 计算 panel 的可见内容所在的列表区域范围
		var corners = mPanel.worldCorners;
		for (var i = 0; i < 4; i++)
		{
			var v = corners[i];
			// The corners are converted into this object's local space, so they can be compared
			// directly with the clones' localPosition.
			v = mTrans.InverseTransformPoint(v);
			corners[i] = v;
		}
		// Corners 0 and 2 are opposite each other, so their midpoint is the center of the visible
		// area.
		var center = Vector3.Lerp(corners[0], corners[2], 0.5f);

		var allWithinRange = true;
		if (mHorizontal)
		{
			// Half the span covered by all clones along the scroll axis. For example, 12 clones,
			// ContainLimit 3 and cellWidth 200 give 4 columns, a span of 800 and extents of 400. A
			// clone more than 400 from the center jumps 800 to the other end and keeps its row.
			var extents = cellWidth * (mChildren.Count  / ContainLimit) * 0.5f;
			var itemSize = extents * 2f;

			for (int i = 0, imax = mChildren.Count; i < imax; ++i)
			{
				var t = mChildren[i];
				var distance = t.localPosition.x - center.x;
				if (distance < -extents)
				{
					var pos = t.localPosition;
					pos.x += itemSize;
					// Column index of the target position. The jump is applied only if that column
					// is inside the data range; otherwise the clone stays where it is and the list
					// is marked as being at an edge.
					var wrappedIndex = Mathf.RoundToInt(pos.x / cellWidth);

					if (minIndex <= wrappedIndex && wrappedIndex <= maxIndex)
					{
						t.localPosition = pos;
						UpdateItem(t, i);
					}
					else
					{
						allWithinRange = false;
					}
				}
				else if (distance > extents)
				{
					var pos = t.localPosition;
					pos.x -= itemSize;
					var wrappedIndex = Mathf.RoundToInt(pos.x / cellWidth);

					if (minIndex <= wrappedIndex && wrappedIndex <= maxIndex)
					{
						t.localPosition = pos;
						UpdateItem(t, i);
					}
					else
					{
						allWithinRange = false;
					}
				}
			}
		}
		else
		{
			// Same logic as the horizontal branch, but along y. Because rows go downward, wrapped
			// row indices run from minIndex up to 0.
			var extents = cellHeight * (mChildren.Count / ContainLimit) * 0.5f;
			var itemSize = extents * 2f;

			for (int i = 0, imax = mChildren.Count; i < imax; ++i)
			{
				var t = mChildren[i];
				var distance = t.localPosition.y - center.y;
				if (distance < -extents)
				{
					var pos = t.localPosition;
					pos.y += itemSize;
					var wrappedIndex = Mathf.RoundToInt(pos.y / cellHeight);

					if (minIndex <= wrappedIndex && wrappedIndex <= maxIndex)
					{
						t.localPosition = pos;
						UpdateItem(t, i);
					}
					else
					{
						allWithinRange = false;
					}
				}
				else if (distance > extents)
				{
					var pos = t.localPosition;
					pos.y -= itemSize;
					var wrappedIndex = Mathf.RoundToInt(pos.y / cellHeight);

					if (minIndex <= wrappedIndex && wrappedIndex <= maxIndex)
					{
						t.localPosition = pos;
						UpdateItem(t, i);
					}
					else
					{
						allWithinRange = false;
					}
				}
			}
		}

        // Restriction is switched on only when some clone could not wrap because the data ran out.
        // Bounds are recalculated because clones may have moved.
        mScroll.restrictWithinPanel = !allWithinRange;
        mScroll.InvalidateBounds();
	}

	// Action<gameObject, wrap index, real index> 关键性的回调方法，通过realIndex可以setData(item, listData[realIndex])
	protected virtual void UpdateItem(Transform item, int index)
	{
		var ItemIndex = 0;
		if (mHorizontal)
		{
			// The data index comes from the grid position, not from the child index. In horizontal
			// mode, a clone at column 2, row 1 with ContainLimit 3 gets 2*3+1 = 7.
			var row = Mathf.Abs(Mathf.RoundToInt((float)item.localPosition.y / cellHeight));
			var col = Mathf.Abs(Mathf.RoundToInt((float)item.localPosition.x / cellWidth));
			ItemIndex = ContainLimit * col + row;
        }
		else
		{
			var row = Mathf.Abs(Mathf.RoundToInt((float)item.localPosition.y / cellHeight));
			var col = Mathf.Abs(Mathf.RoundToInt((float)item.localPosition.x / cellWidth));            
			// Vertical example: a clone at (200, -600) with 200-unit cells is in row 3, column 1,
			// so its index is 3*3+1 = 10.
			ItemIndex = ContainLimit * row + col;            
        }

		// Cells past the last item, such as the empty end of a partial last row, are hidden and
		// receive no callback.
		NGUITools.SetActive(item.gameObject, ItemIndex < maxCount);
		if (ItemIndex < maxCount && null != onInitializeItem)
			onInitializeItem(item.gameObject, index, ItemIndex);
	}
}
