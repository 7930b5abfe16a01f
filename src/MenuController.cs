/*
 * Builds the two-tab quick menu. Create loads the prefab, attaches it to the UI anchor and calls
 * Init, which binds the buttons and selects tab 1. Switching tabs reuses the cached MenuEnterItem
 * objects in order, creates more only when the cache runs out, and hides the leftovers. It then
 * lays out the grid and resets the scroll view one frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
///快捷菜单 主面板
/// </summary>
public class MenuController : MonoBehaviour
{
    private const string PREFAB_PATH = "GuiPrefab/Panel_Menu";
    public GameObject tab1;
    public GameObject tab2;
    public GameObject prefabItem;
    public GameObject closeBt;
    public UIScrollView scrollView;
    public UIGrid grid;
    public GameObject closePanelArea;

    /// <summary>
    /// Next cache slot to fill during a tab build; after a build it equals the number of items
    /// shown.
    /// </summary>
    int _cacheIndex;
    List<MenuEnterItem> _cacheItem = new List<MenuEnterItem>();
    
    public static MenuController Create()
    {
        GameObject objMenue = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(objMenue , UIManager.GetInstance().GetUIAnchor());
        MenuController controller = objMenue.GetComponent<MenuController>();
        controller.Init();
        return controller;
    }

    void Init()
    {
        BindEvent();
        // The toggle is set here, but the list is built by the direct OnEventTab1 call.
        tab1.GetComponent<UIToggle>().Set(true, true);
        OnEventTab1(tab1);
    }

    void BindEvent()
    {
        UIEventListener.Get(closeBt).onClick = OnClosePanel;
        UIEventListener.Get(tab1).onClick = OnEventTab1;
        UIEventListener.Get(tab2).onClick = OnEvemtTab2;
        UIEventListener.Get(closePanelArea).onClick = OnEventCloseArea;
    }

    /// <summary>
    /// Starts at 0, so the first tab request is never skipped.
    /// </summary>
    int tabSelected;
    void SwitchTab(int page)
    {
        _cacheIndex = 0;
        if (page == 1)
        {
            int beginIndex = 0;
            // On a domestic platform that is not IsHaoyou, entry 0 is left out, so page 1 shows
            // items 1 to 9 instead of 0 to 9.
            if (GamePlatform.GetInstance().IsDomesticPlayform()&& !GamePlatform.GetInstance().IsHaoyou())
            {
                beginIndex = 1;
            }
            for (int i = beginIndex; i <= 9;i++ )
            {
                CreateItem(page,i);
            }
        }
        else if (page == 2)
        {
            for (int i = 1; i <= 9; i++)
            {
                CreateItem(page,i);
            }
        }
        HideUselessItem();
        grid.Reposition();
        // The reset is deferred so the grid's new layout is in place first.
        StartCoroutine(delayResetPos());
    }

    IEnumerator delayResetPos()
    {
        // Yielding any value waits one frame before the reset.
        yield return 1;
        scrollView.ResetPosition();
    }

    void CreateItem(int page, int index)
    {
        if (_cacheIndex < _cacheItem.Count)
        {
            MenuEnterItem item = _cacheItem[_cacheIndex];
            item.gameObject.SetActive(true);
            item.Refresh(page, index);
            _cacheIndex ++;
        }
        else 
        {
            MenuEnterItem item = MenuEnterItem.Create(page, index, prefabItem, grid);
            _cacheItem.Add(item);
            _cacheIndex++;
        }
    }

    /// <summary>
    /// E.g. page 1 fills 10 cached items and page 2 uses only 9, so the tenth is hidden instead of
    /// destroyed.
    /// </summary>
    void HideUselessItem()
    {
        for (int i = _cacheIndex; i < _cacheItem.Count; i++)
        {
            MenuEnterItem item = _cacheItem[i];
            item.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clicking the tab that is already selected does not rebuild the list.
    /// </summary>
    void OnEventTab1(GameObject go)
    {
        if (tabSelected == 1)
        {
            return;
        }
        tabSelected = 1;
        SwitchTab(1);
    }

    void OnEvemtTab2(GameObject go)
    {
        if (tabSelected == 2)
        {
            return;
        }
        tabSelected = 2;
        SwitchTab(2);
    }

    /// <summary>
    /// The close button and the outside area both close the menu through UIComponent.End.
    /// </summary>
    void OnClosePanel(GameObject go)
    {
        this.GetComponent<UIComponent>().End();
    }

    void OnEventCloseArea(GameObject go)
    {
        this.GetComponent<UIComponent>().End();
    }
}
