using UnityEngine;

/// <summary>
/// Hierarchy helpers for NGUI panels and lists. SetParent is also called as go.SetParent(parent).
/// </summary>
public static class NGUIUtility
{
    /// <summary>Puts child under parent keeping its local position, rotation and scale (as a
    /// prefab instance is laid out), on the parent's layer so the parent's UI camera draws it.</summary>
    public static void SetParent(this GameObject child, GameObject parent)
    {
        child.transform.SetParent(parent == null ? null : parent.transform, false);
        if (parent != null)
        {
            child.layer = parent.layer;
        }
    }

    /// <summary>Removes the children from index keepCount on; they leave the parent at once, so a
    /// list rebuilt right after never counts them.</summary>
    public static void ClearChildren(GameObject parent, int keepCount = 0)
    {
        Transform t = parent.transform;
        for (int i = t.childCount - 1; i >= keepCount; i--)
        {
            Transform child = t.GetChild(i);
            child.SetParent(null, false);
            Object.Destroy(child.gameObject);
        }
    }

    /// <summary>Row size of the grid in container along its scroll view's direction.</summary>
    public static float GetItemSize(GameObject container)
    {
        UIGrid grid = container.GetComponent<UIGrid>();
        if (grid == null)
        {
            return 0;
        }
        UIScrollView scrollView = container.GetComponentInParent<UIScrollView>();
        bool horizontal = scrollView != null && scrollView.movement == UIScrollView.Movement.Horizontal;
        return horizontal ? grid.cellWidth : grid.cellHeight;
    }

    /// <summary>Number of rows the grid in container lays out (maxPerLine items a row).</summary>
    public static int GetListRowCount(GameObject container)
    {
        UIGrid grid = container.GetComponent<UIGrid>();
        int count = grid == null ? container.transform.childCount : grid.GetChildList().Count;
        if (grid == null || grid.maxPerLine <= 0)
        {
            return count;
        }
        return (count + grid.maxPerLine - 1) / grid.maxPerLine;
    }
}
