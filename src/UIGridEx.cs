/*
 * Keeps a pool of items cloned from itemPrefab under a UIGrid and resizes it on demand: Resize
 * reuses or creates the first count items, renames and activates them, deactivates the rest and
 * calls onInitializeItem for each. When centerIfFit is set and the items fit the scroll view's
 * clip region, the grid and content pivots switch to Center, and scrolling is turned off whenever
 * the content fits. Items can be taken out with PushItem or destroyed with ClearItem or
 * DestroyChildren.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// 此Grid为NGUI.UIGrid的扩展，
// 主要为做出NGUI.UIGrid自动调整
[RequireComponent(typeof(UIGrid))]
public class UIGridEx : MonoBehaviour
{
    private UIGrid _grid;

    public UnityEngine.GameObject itemPrefab;
    public UIScrollView scrollView;
    public bool centerIfFit = false; // 如果Grid能完全显示出来，则居中
    private UIWidget widget;
    private UIWidget.Pivot gridPivot; // 保存Grid原来的UIWdiget.Pivot
    private UIWidget.Pivot scrollViewPiovt; // 保存原来的ScrollView的ContentPivot

    // 初始化item
    public SystemDelegate.InitItemDelegate onInitializeItem;

    public UIGrid Grid
    {
        get
        {
            if (_grid == null)
            {
                _grid = GetComponent<UIGrid>();
                // Inactive extras left in the pool then take no grid cells.
                _grid.hideInactive = true; // 强制暂时時hide inactive.
            }
            return _grid;
        }
    }

    private List<GameObject> itemList = new List<GameObject>();

    #region MonoBehaviour interface
    void Awake ()
    {
        widget = Grid.GetComponent<UIWidget>();
        if (centerIfFit)
        {
            // The original pivots are saved only when centerIfFit is set at Awake; ResizeItemList
            // switches back to them when the items no longer fit.
            gridPivot = Grid.pivot;
            if (scrollView)
            {
                scrollViewPiovt = scrollView.contentPivot;
            }
        }
    }
    #endregion

    public void SetItemPrefab(GameObject obj)
    {
        itemPrefab = obj;
    }

    public void Resize(int num, bool resetPosition = false, bool delayInitialize = false, bool gridReposition = true)
    {
        ResizeItemList(num, resetPosition, delayInitialize, gridReposition);
    }

    // 重置item列表
    void ResizeItemList(int count, bool resetPosition, bool delayInitialize, bool gridReposition)
    {
        // Items are created only when the pool is shorter than count; existing ones are reused.
        for (int i = 0; i < count; ++i)
        {
            if (itemList.Count <= i)
            {
                itemList.Add(NGUITools.AddChild(gameObject, itemPrefab));
            }
            // Two-digit names keep name order equal to index order below 100; for example, 3
            // becomes "03" and sorts before "10".
            itemList[i].name = i.ToString("D2");
            itemList[i].SetActive(true);

            if (!delayInitialize)
            {
                // onInitializeItem must be set whenever count is above zero.
                onInitializeItem(itemList[i], i);
            }
        }

        /* 多余的，关闭 */
		for (int i = count; i < itemList.Count; ++i) 
		{
			itemList[i].SetActive(false);
		}
			
        // The template itself is kept hidden after cloning.
        itemPrefab.SetActive(false);

        bool isFit = IsFit(count);
        if (centerIfFit)
        {
            Grid.pivot = isFit ? UIWidget.Pivot.Center : gridPivot;
            if (scrollView)
            {
                scrollView.contentPivot = isFit ? UIWidget.Pivot.Center : scrollViewPiovt;
            }
        }

        if (gridReposition)
        {
            Grid.Reposition();
        }

        if (resetPosition)
        {
            if (scrollView != null)
            {
                scrollView.ResetPosition();
            }
            if (widget)
            {
                widget.UpdateAnchors();
            }
        }

        // 如果Grid显示完全，则禁用UIScorllView
        if (scrollView != null && scrollView.panel != null)
        {
            // A grid that fits entirely does not scroll.
            scrollView.enabled = !isFit;
        }

        if (delayInitialize)
        {
            // Delayed initialization runs after repositioning and ResetPosition, so the callbacks
            // see the final layout.
            for (int i = 0; i < count; ++i)
            {
                onInitializeItem(itemList[i], i);
            }
        }
    }

    // judge if the whole content is fit in panel
    public bool IsFit(int count)
    {
        if (scrollView != null)
        {
            if (scrollView.movement == UIScrollView.Movement.Horizontal)
            {
                // Lines = ceil(count / maxPerLine), with maxPerLine 0 treated as 1; for example, 7
                // items, maxPerLine 3 and cellWidth 100 give 300, which is compared with the clip
                // width.
                float totalWidth = Grid.cellWidth * Mathf.CeilToInt(count / Mathf.Max((float)Grid.maxPerLine, 1));
                return totalWidth <= scrollView.GetComponent<UIPanel>().baseClipRegion.z;
            }
            else if (scrollView.movement == UIScrollView.Movement.Vertical)
            {
                float totalHeight = Grid.cellHeight * Mathf.CeilToInt(count / Mathf.Max((float)Grid.maxPerLine, 1));
                return totalHeight <= scrollView.GetComponent<UIPanel>().baseClipRegion.w;
            }
        }
        // Without a scroll view, or with other movement, content never counts as fitting.
        return false;
    }

    public GameObject GetItem(int index)
    {
        return itemList.Count > index ? itemList[index] : null;
    }

    public GameObject PushItem(int index)
    {
        GameObject item = null;
        if (itemList.Count > index)
        {
            item = itemList[index];
            // The item leaves the pool but stays active and parented; later items shift down one
            // place and are renamed on the next Resize.
            itemList.RemoveAt(index);
        }
        return item;
    }

    public void SetActive(bool active)
    {
        if (scrollView != null)
        {
            scrollView.gameObject.SetActive(active);
        }
        else
        {
            gameObject.SetActive(active);
        }
    }

    public void DestroyChildren()
    {
        // Destroys every child of this object, not only the pooled items.
        NGUITools.DestroyChildren(transform);
        itemList.Clear();
    }

    public void ClearItem()
    {
        for(int i = 0, max = itemList.Count; i < max; ++i)
        {
            NGUITools.Destroy(itemList[i]);
        }
        itemList.Clear();
    }
}
