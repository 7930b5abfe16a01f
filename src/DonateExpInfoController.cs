/*
 * Shows a tabbed panel with an info tab, a level tab and, only when the panel type is 1, a notice
 * tab. Create parents the prefab under the UI anchor and stores the panel type and the starting
 * tab. Init then wires the buttons and opens the starting tab. Each tab switch shows one of the
 * three child views and refreshes it for the panel type. The notice tab first asks MsgRecordDonate
 * for log data, and the record view is refreshed from the callback.
 */
using UnityEngine;

public class DonateExpInfoController : MonoBehaviour
{
    const string PREFAB_PATH = "GuiPrefab/Panel_Collection";

    private int panel_type;
    private int select_tab;
    /// <summary>
    /// Starts at 0, so the first tab opened always switches; clicking the tab that is already open
    /// does nothing.
    /// </summary>
    private int curTab = 0;

    public GameObject tab1;
    public GameObject tab2;
    public GameObject tab3;
    public GameObject closeBt;
    public GameObject prefabInfoItem;
    public GameObject prefabLevelItem;
    public GameObject prefabNoticeItem;

    /// <summary>
    /// InfoItem gets Init the first time it is shown and Refresh after that.
    /// </summary>
    private bool isSelectedInfoItem = false;

    public static DonateExpInfoController Create(int type, int selectType)
    {
        GameObject pObj = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(pObj, UIManager.GetInstance().GetUIAnchor());
        var controller = pObj.GetComponent<DonateExpInfoController>();
        // Both fields must be set before Init, which reads panel_type in BindEvent and select_tab
        // in InitInfo.
        controller.panel_type = type;
        controller.select_tab = selectType;
        controller.Init();
        return controller;
    }

    void Init()
    {
        BindEvent();
        InitInfo();
    }

    void BindEvent()
    {
        UIEventListener.Get(tab1).onClick = OnEventTab1;
        UIEventListener.Get(tab2).onClick = OnEventTab2;
        if (panel_type == 1)
        {
            tab3.SetActive(true);
            UIEventListener.Get(tab3).onClick = OnEventTab3;
        }
        else
        {
            tab3.SetActive(false);
        }
        UIEventListener.Get(closeBt).onClick = OnEventClose;        
    }

    void InitInfo()
    {
        // A starting tab outside 1–3 opens no tab.
        if (select_tab==1)
        {
            OnEventTab1(tab1);
        }
        else if (select_tab == 2)
        {
            OnEventTab2(tab2);
        }
        else if (select_tab == 3)
        {
            OnEventTab3(tab3);
        }
    }

    #region OnEvent区域

    void OnEventTab1(GameObject go)
    {
        if (curTab == 1)
            return;
        curTab = 1;
        SwitchTab(1);
    }

    void OnEventTab2(GameObject go)
    {
        if (curTab == 2)
            return;
        curTab = 2;
        SwitchTab(2);
    }

    void OnEventTab3(GameObject go)
    {
        if (curTab == 3)
            return;
        curTab = 3;
        SwitchTab(3);
    }
    #endregion

    #region 切换区域

    /// <summary>
    /// The parameter hides the field of the same name, so this method acts on the requested tab.
    /// </summary>
    void SwitchTab(int select_tab)
    {
        if (select_tab == 1)
        {
            tab1.GetComponent<UIToggle>().Set(true, true);
            prefabInfoItem.SetActive(true);
            prefabLevelItem.SetActive(false);
            prefabNoticeItem.SetActive(false);
            if (!isSelectedInfoItem)
            {
                isSelectedInfoItem = true;
                prefabInfoItem.GetComponent<InfoItem>().Init(panel_type);
            }
            else
            {
                prefabInfoItem.GetComponent<InfoItem>().Refresh(panel_type);
            }
        }
        else if (select_tab == 2)
        {
            tab2.GetComponent<UIToggle>().Set(true, true);
            prefabInfoItem.SetActive(false);
            prefabLevelItem.SetActive(true);
            prefabNoticeItem.SetActive(false);
            prefabLevelItem.GetComponent<UpgradeItem>().Refresh(panel_type);

        }
        else if (select_tab == 3)
        {
            tab3.GetComponent<UIToggle>().Set(true, true);
            prefabInfoItem.SetActive(false);
            prefabLevelItem.SetActive(false);
            prefabNoticeItem.SetActive(true);
            // The record view is refreshed in CallBack, once MsgRecordDonate calls it.
            MsgRecordDonate.GetInstance().isRequestNewLog(CallBack);
        }
    }

    void CallBack()
    {
        prefabNoticeItem.GetComponent<RecordItem>().Refresh();
    }
    #endregion


    #region 返回区域
    void OnEventClose(GameObject go)
    {
        GetComponent<UIComponent>().End();
    }
    #endregion
}
