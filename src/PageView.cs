/*
 * Pages an NGUI panel horizontally. DragPageView forwards drag start, drag and drag end events
 * from its own GameObject to a PageView. While the finger moves, PageView slides a SpringPanel
 * target with it and sums the horizontal travel in moveX. On release it either steps one page or
 * springs back, aiming at originPosition shifted left by (page − 1) × pageWidth. InitPageIcons
 * builds a row of icons with the current page in blue and the others in gray; it also sets
 * pageNum, so until it runs, drags are ignored when cancelDragIfFits is on.
 */
using System.Collections.Generic;
using UnityEngine;
using QuavaNix;
public class DragPageView : MonoBehaviour
{
    public PageView pageView;
    void Start()
    {
        UIEventListener.Get(this.gameObject).onDragStart = pageView.OnDragStart;
        UIEventListener.Get(this.gameObject).onDrag = pageView.OnDrag;
        UIEventListener.Get(this.gameObject).onDragEnd = pageView.OnDragEnd;
    }
}
[RequireComponent(typeof(UIPanel))]
public class PageView:MonoBehaviour
{
    public const string PAGE_BLUE = "Page-blue";
    public const string PAGE_GRAY = "Page-gray";
    public UIGrid pageIconGrid;
    public GameObject pageIconPre;
    /// <summary>
    /// Minimum horizontal travel in pixels, summed over one drag, that turns a release into a page
    /// change.
    /// </summary>
    public int dragEffect = 150;
    public int pageWidth = 1050;
    public float dragSpeed = 10;
    public bool cancelDragIfFits = true;
    /// <summary>
    /// 1-based index of the page shown; icons are indexed with curPageIndex - 1.
    /// </summary>
    private int curPageIndex = 1;
    private int pageNum = 1;
    private float moveX;
    private SpringPanel springPanel;
    private List<UISprite> pageIcons = new List<UISprite>();
    private Vector3 originPosition;
    private Vector2 originClipOffset;
    /// <summary>
    /// Page shown before the last drag-driven change, so RefreshPageIcon knows which icon to turn
    /// gray.
    /// </summary>
    private int lastIndex;
    void Awake()
    {
        springPanel = this.gameObject.GetComponent<SpringPanel>();
        if (springPanel == null)
        {
            springPanel = this.gameObject.AddComponent<SpringPanel>();
        }
        springPanel.strength = dragSpeed;
        // Captured before any paging moves the panel; every page position and the clip offset
        // correction are measured from these values.
        originPosition = this.transform.localPosition;
        originClipOffset = this.GetComponent<UIPanel>().clipOffset;
        // Pointing the spring at the start keeps a later enable from pulling the panel anywhere
        // else.
        springPanel.target = originPosition;
    }
    public void InitPageIcons(int num, bool isShow=false)
    {
        pageNum = num;
        if (pageIconGrid && pageIconPre)
        {
            // The template is grayed and resized before cloning, so every clone starts gray; only
            // the first one is then turned blue.
            pageIconPre.GetComponent<UISprite>().spriteName = PAGE_GRAY;
            pageIconPre.GetComponent<UISprite>().MakePixelPerfect();
            for (int i = 0; i < pageNum; i++)
            {
                pageIcons.Add(NGUITools.AddChild(pageIconGrid.gameObject, pageIconPre).GetComponent<UISprite>());
                pageIcons[i].gameObject.name = "Page_" + (i + 1);
                // When isShow is true, each icon is created inactive.
                if (isShow) pageIcons[i].gameObject.SetActive(false);
            }
            pageIcons[0].spriteName = PAGE_BLUE;
            pageIcons[0].MakePixelPerfect();
            pageIconPre.SetActive(false);
            pageIconGrid.repositionNow = true;
        }
    }
    public void OnDragStart(GameObject go)
    {
        // With one page or none and cancelDragIfFits set, all three drag handlers return early and
        // the panel stays put.
        if (cancelDragIfFits && pageNum <= 1)
            return;
        moveX = 0f;
        springPanel.strength = dragSpeed;
    }
    public void OnDrag(GameObject go, Vector2 delta)
    {
        if (cancelDragIfFits && pageNum <= 1)
            return;
        moveX += delta.x;
        // The target follows the drag one to one, and the spring is enabled again because it may
        // have switched itself off after reaching its last target.
        springPanel.target += new Vector3(delta.x, 0, 0);
        springPanel.enabled = true;
    }
    public void OnDragEnd(GameObject go)
    {
        if (cancelDragIfFits && pageNum <= 1)
            return;
        // A leftward drag (negative moveX) beyond dragEffect goes forward and a rightward one goes
        // back; e.g. moveX -200 with dragEffect 150 on page 2 of 3 moves to page 3. Shorter drags,
        // or drags past either end, keep the index.
        if (curPageIndex < pageNum && moveX < -dragEffect)
        {
            lastIndex = curPageIndex;
            curPageIndex += 1;
            RefreshPageIcon();
        }
        else if (curPageIndex > 1 && moveX > dragEffect)
        {
            lastIndex = curPageIndex;
            curPageIndex -= 1;
            RefreshPageIcon();
        }
        // Runs in every case, so a drag that is too short springs back to the current page.
        ResetPosition(curPageIndex);
    }
    public void SetCurrentPage(int index)
    {
        // Only the upper bound is clamped: asking for page 5 of 3 shows page 3.
        if (index > this.pageNum)
        {
            index = this.pageNum;
        }
        for (int i = 0; i < pageIcons.Count; i++)
        {
            if (i == index - 1)
            {
                pageIcons[i].spriteName = PAGE_BLUE;
            }
            else
            {
                pageIcons[i].spriteName = PAGE_GRAY;
            }
            pageIcons[i].MakePixelPerfect();
        }
        curPageIndex = index;

        // Jumps without animation. For page 3 with pageWidth 1050, the panel moves 2100 left and
        // clipOffset moves 2100 right, so the clip area stays in place on screen while the content
        // scrolls.
        Vector3 pos = new Vector3(-(index - 1) * pageWidth, 0, 0) + originPosition;
        this.transform.localPosition = pos;
        this.GetComponent<UIPanel>().clipOffset = originClipOffset + (Vector2)(originPosition - pos);
        // Keeping the spring target in sync stops a later enable from pulling the panel back to an
        // old page.
        springPanel.target = pos;
    }
    private void ResetPosition(int index)
    {

        springPanel.target = new Vector3(-(index - 1) * pageWidth, 0, 0) + originPosition;
        springPanel.enabled = true;
    }
    private void RefreshPageIcon()
    {
        // Skipped when no icons were built, e.g. when InitPageIcons ran without a grid or a
        // template.
        if (pageIcons.Count > 0)
        {
            pageIcons[lastIndex - 1].spriteName = PAGE_GRAY;
            pageIcons[lastIndex - 1].MakePixelPerfect();
            pageIcons[curPageIndex - 1].spriteName = PAGE_BLUE;
            pageIcons[curPageIndex - 1].MakePixelPerfect();
        }
        
    }
}
