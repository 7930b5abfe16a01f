/*
 * Builds the shop window: Create loads the prefab under the UI anchor and sets the tab captions,
 * and each tab toggle change rebuilds the item grid from ShopCenterManager's config dictionary for
 * that tab. The static instance lets item rows call Refrash after a purchase or skin change; Awake
 * sets it and OnDestroy clears it, so it is null whenever no shop window is alive.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 商城UI Controller
/// </summary>
public class ShopUIController : MonoBehaviour {
    const string PREFAB_PATH = "GuiPrefab/Panel_ShopCenter";
    public static ShopUIController instance = null;
    public GameObject itemTemplate;
    /// <summary>
    /// 物品容器
    /// </summary>
    public UIGrid itemGrid;
    public UIToggle tab1;
    public UIToggle tab2;
    public UIToggle tab3;
    /// <summary>
    /// 1页坐标上的文字
    /// </summary>
    public UILabel tab1NormalLab;
    /// <summary>
    /// 1页选中的文字
    /// </summary>
    public UILabel tab1SelLab;
    /// <summary>
    /// 2页坐标上的文字
    /// </summary>
    public UILabel tab2NormalLab;
    /// <summary>
    /// 2页选中的文字
    /// </summary>
    public UILabel tab2SelLab;
    /// <summary>
    /// 3页坐标上的文字
    /// </summary>
    public UILabel tab3NormalLab;
    /// <summary>
    /// 3页选中的文字
    /// </summary>
    public UILabel tab3SelLab;
    public static ShopUIController Create() {
        GameObject obj = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
        ShopUIController ctr = obj.GetComponent<ShopUIController>();
        ctr.Init();
        return ctr;
    }
    /// <summary>
    /// 当前激活的tab
    /// </summary>
    private int curIndex;
    void Awake() {
        instance = this;
        // Each toggle maps to a fixed tab number from 1 to 3 for OnEvent.
        EventDelegate.Add(tab1.onChange, OnEventTab1);
        EventDelegate.Add(tab2.onChange, OnEventTab2);
        EventDelegate.Add(tab3.onChange, OnEventTab3);
    }

    public void Init() {
        tab1NormalLab.text = tab1SelLab.text = LanguageManager.GetInstance().GetText("shop_center_tab1");
        tab2NormalLab.text = tab2SelLab.text = LanguageManager.GetInstance().GetText("shop_center_tab2");
        tab3NormalLab.text = tab3SelLab.text = LanguageManager.GetInstance().GetText("shop_center_tab3");
    }

    private void OnEventTab1() {
        OnEvent(1);
    }

    private void OnEventTab2() {
        OnEvent(2);
    }

    private void OnEventTab3() {
        OnEvent(3);
    }

    void OnDestroy() {
        instance = null;
    }
    /// <summary>
    /// 刷新当前激活的tab页
    /// </summary>
    public void OnRefrash() {
        OnEvent(curIndex);
    }

    /// <summary>
    /// Destroys all rows, instantiates one row per config entry in dictionary key order with Close
    /// as its close callback, then lets the grid lay them out.
    /// </summary>
    public void OnEvent(int tab) {
        curIndex = tab;
        NGUITools.DestroyChildren(itemGrid.transform);
        Dictionary<int, ShopCenterConfig> tempDic = ShopCenterManager.GetInstance().GetDic(tab);
        foreach (int id in tempDic.Keys) {
            GameObject child = GameObject.Instantiate(itemTemplate, itemGrid.transform) as GameObject;
            child.SetActive(true);
            child.GetComponent<ShopItemController>().Init(tempDic[id], Close);
        }
        itemGrid.Reposition();
    }

    /// <summary>
    /// Re-initializes the existing rows in place instead of rebuilding them: child index i receives
    /// the i-th config, so the grid must already hold at least as many children as the dictionary
    /// has entries, as OnEvent leaves it.
    /// </summary>
    public void Refrash(int tab) {
        Dictionary<int, ShopCenterConfig> tempDic = ShopCenterManager.GetInstance().GetDic(tab);
        if (tempDic == null) {
            return;
        }
        int index = 0;
        foreach (int id in tempDic.Keys) {
            Transform child = itemGrid.GetChild(index);
            child.gameObject.SetActive(true);
            child.gameObject.GetComponent<ShopItemController>().Init(tempDic[id], Close);
            index++;
        }
    }

    /// <summary>
    /// Ends the window through its UIComponent; rows pass this on to the scene skin change.
    /// </summary>
    void Close() {
        GetComponent<UIComponent>().End();
    }
}
