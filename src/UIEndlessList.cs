/*
 * Shows a list of realCount_ entries in one of two modes. Up to buildCount entries, one item is
 * cloned from preBuildObj per entry and laid out by the UIGrid; above that, only buildCount clones
 * are made, and UIWrapContent recycles them as the panel scrolls, asking OnInitItem to fill each
 * one. Both modes pass entry indices from 0 upward to the caller's init delegate, and Reposition
 * rebuilds the items only when needed.
 */
using UnityEngine;

public class UIEndlessList : MonoBehaviour
{
    public int itemSize;
    public int buildCount;

    public UIScrollView scrollView;
    public GameObject containerObj;
    public UIWrapContent moreContainer;
    public UIGrid fewContainer;
    public GameObject preBuildObj;

    private SystemDelegate.InitItemDelegate onInitItemImpl_;
    private int realCount_;
    public bool isGrid_ = false;
    private bool isHorizontal_ = false;

    public void Init(SystemDelegate.InitItemDelegate onInitItem, int realCount, GameObject preBuildObj)
    {
        this.preBuildObj = preBuildObj;
        Init(onInitItem, realCount);
    }

    public void Init(SystemDelegate.InitItemDelegate onInitItem, int realCount)
    {
        onInitItemImpl_ = onInitItem;
        realCount_ = realCount;
        // The template stays hidden; CreateItem activates each clone.
        preBuildObj.SetActive(false);

        RepositionNow();
    }

    public void Reposition(int realCount)
    {
        realCount_ = realCount;
        // Leaving grid mode needs the wrap items built, so the list is rebuilt; for example,
        // buildCount 10 with 5 entries growing to 30.
        if (realCount_ > buildCount && isGrid_)
        {
            RepositionNow();
            return;
        }

        // At or below buildCount every entry gets its own item, so the grid is always rebuilt.
        if (realCount_ <= buildCount)
        {
            RepositionNow();
            return;
        }
        
        // Already in wrap mode: the existing buildCount items are reused and only the index range
        // changes, for example when 30 entries become 40.
        SetWrapIndexRange();
        moreContainer.SortAlphabetically();
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Vertical wrap indices run negative, e.g. 50 entries give minIndex -49 and maxIndex 0;
    /// OnInitItem flips the sign back. Horizontal ones run from 0.
    /// </summary>
    void SetWrapIndexRange()
    {
        if (isHorizontal_)
        {
            moreContainer.minIndex = 0;
            moreContainer.maxIndex = realCount_ - 1;
        }
        else
        {
            moreContainer.minIndex = -( realCount_ - 1 );
            moreContainer.maxIndex = 0;
        }
    }

    void RepositionNow()
    {
        InitContainer();
        if (realCount_ > buildCount)
        {
            CreateWrapItems();
            //wrap content list
            SetWrapIndexRange();
            fewContainer.enabled = false;
            moreContainer.enabled = true;
            moreContainer.onInitializeItem = OnInitItem;
            moreContainer.SortAlphabetically();
            // Each clip move of the panel rewraps the items, so scrolling drives OnInitItem.
            scrollView.GetComponent<UIPanel>().onClipMove = WrapContent;
            scrollView.ResetPosition();
            isGrid_ = false;
        }
        else
        {
            for (int i = 0; i < realCount_; ++i)
            {
                GameObject item = CreateItem();
                if (onInitItemImpl_ != null)
                {
                    onInitItemImpl_( item, i);
                }
            }

            fewContainer.enabled = true;
            moreContainer.enabled = false;
            scrollView.GetComponent<UIPanel>().onClipMove = null;
            scrollView.restrictWithinPanel = true;
            isGrid_ = true;
            fewContainer.Reposition();
        }
        scrollView.ResetPosition();
    }

    void InitContainer()
    {
        isHorizontal_ = scrollView.movement == UIScrollView.Movement.Horizontal;
        if (moreContainer == null)
            moreContainer = containerObj.GetComponent<UIWrapContent>();
        if (fewContainer == null)
            fewContainer = containerObj.GetComponent<UIGrid>();
        moreContainer.itemSize = itemSize;
        if (isHorizontal_)
        {
            fewContainer.cellWidth = itemSize;
        }
        else
        {
            fewContainer.cellHeight = itemSize;
        }
        // Both modes clone items under moreContainer's object, so this purge clears either mode's
        // earlier items.
        BJUtility.PurgeChildren(moreContainer.gameObject, true, true);
    }

    void CreateWrapItems()
    {
        for (int i = 0; i < buildCount; ++i)
        {
            GameObject item = CreateItem();
            // These names give SortAlphabetically an order for the recycled items.
            item.name = i.ToString();
        }
        moreContainer.SortAlphabetically();
    }

    GameObject CreateItem()
    {
        GameObject child = NGUITools.AddChild(moreContainer.gameObject, preBuildObj);
        child.SetActive(true);
        return child;
    }

    void OnInitItem(GameObject go, int wrapIndex, int  realIndex)
    {
        if (onInitItemImpl_ != null)
        {
            if (isHorizontal_) //horizontal use positive
            {
                onInitItemImpl_(go, realIndex);
            }
            else
            {
                // Vertical wrap indices are zero or negative, so -realIndex turns, for example, -3
                // into entry 3.
                onInitItemImpl_(go, -realIndex);
            }
        }
    }
    
    public void WrapContent(UIPanel panel = null) 
    {
        moreContainer.WrapContent();
    }

    public int GetItemIndex(Transform item)
    {
        int index;
        if (scrollView.movement == UIScrollView.Movement.Vertical)
            index = Mathf.RoundToInt(item.localPosition.y / itemSize);
        else
            index = Mathf.RoundToInt(item.localPosition.x / itemSize);
        // The index comes from position: with itemSize 100, a localPosition.y of -300 gives 3.
        return Mathf.Abs(index);
    }

    public int GetItemIndex(Vector3 localPosition)
    {
        int index;
        if (scrollView.movement == UIScrollView.Movement.Vertical)
            index = Mathf.RoundToInt(localPosition.y / itemSize);
        else
            index = Mathf.RoundToInt(localPosition.x / itemSize);
        return Mathf.Abs(index);
    }

    public void UpdateItem()
    {
        foreach (Transform item in moreContainer.transform)
        {
            // Refreshes each current item from its position, in either mode.
            int idx = GetItemIndex(item);
            if (onInitItemImpl_ != null)
            {
                onInitItemImpl_(item.gameObject, idx);
            }
        }
    }
}
