/*
 * Shows the sign-in calendar panel. Refresh takes the current month from game time, rebuilds one
 * DailySignItem per configured day of that month across four grids, and updates the sign-in count
 * label. Refresh runs on Init and on "new_day", while "daily_sign_count_change" redraws only the
 * label. OnDestroy removes both listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailySignPanelController : MonoBehaviour
{
    public const string GUI_PATH = "GuiPrefab/DailySign/Panel_DailySign";

    public UILabel title;
    public UILabel signCountLab;

    public GameObject itemPre;

    public UIGrid[] grids;

    public GameObject closeBtn;

    public static DailySignPanelController Create()
    {
        GameObject obj = Instantiate(Resources.Load(GUI_PATH)) as GameObject;		
        DailySignPanelController sc = obj.GetComponent<DailySignPanelController>();
        sc.Init();
        return sc;
    }

    void Init()
    {
        title.text = LanguageManager.GetInstance().GetText("daily_sign_title");
        EventNotificationCenter.GetInstance().AddListener("new_day", Refresh);
        EventNotificationCenter.GetInstance().AddListener<int>("daily_sign_count_change", RefreshCountLabel);
        Refresh();
        UIEventListener.Get(closeBtn).onClick = OnCloseClick;
    }

    void Refresh()
    {
        RefreshCountLabel(DailySignManager.GetInstance().signInCount);
        DateTime now = BJUtility.ToDataTimeSec(GameManager.GetInstance().GetCurrentTime());
        List<DailySignConfig> list = DailySignManager.GetInstance().GetDailySignConfigByMonth(now.Month);
        for (int i = 0; i < grids.Length; i++)
        {
            // Old cells are destroyed first, so a redraw on a new day does not stack items.
            NGUITools.DestroyChildren(grids[i].transform);
        }

        for (int i = 0; i < list.Count; i++)
        {
            // Days are split into rows: indices 0–6 go to grid 0, 7–14 to grid 1, 15–21 to grid 2
            // and 22–29 to grid 3. From index 30 on nothing is added, so grids needs at least four
            // entries.
            int grid = 0;
            if(i >= 30)
            {
                break;
            }
            else if(i >= 22)
            {
                grid = 3;
            }
            else if(i >= 15)
            {
                grid = 2;
            }
            else if(i >= 7)
            {
                grid = 1;
            }
            GameObject item = NGUITools.AddChild(grids[grid].gameObject, itemPre);
            item.GetComponent<DailySignItem>().Init(list[i]);
        }
        for (int i = 0; i < grids.Length; i++)
        {
            // Asks each grid to lay out its new children.
            grids[i].repositionNow = true;
        }
    }

    void RefreshCountLabel(int count)
    {
        signCountLab.text = string.Format(LanguageManager.GetInstance().GetText("daily_sign_count_tip"), count);
    }

    void OnCloseClick(GameObject go)
    {
        GetComponent<UIComponent>().End();
    }

    void OnDestroy()
    {
        EventNotificationCenter.GetInstance().RemoveListener("new_day", Refresh);
        EventNotificationCenter.GetInstance().RemoveListener<int>("daily_sign_count_change", RefreshCountLabel);
    }
}
