/*
 * Drives one entry of the quick menu: it shows an icon and a label for a page and index pair, and
 * opens the matching feature when clicked. Awake fills a table of label keys indexed by page * 10
 * + index. Refresh reads that table, then shows exactly one of three icon roots for the entry.
 * Page 1 index 0 is the social account entry, which shows the player image and switches its label
 * by login state. Create clones the template under the grid, calls Refresh, then binds the click.
 * MenuController calls Refresh again when it reuses an entry. OnEventItem always closes the menu
 * first. It then opens a panel, shows a tip, or toggles the social login. Some entries first check
 * the player level against a building's open level.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 快捷菜单单击
/// </summary>
public class MenuEnterItem : MonoBehaviour
{
    public UISprite itemIcon;
    public UISprite buildIcon;
    public UILabel label;
    public GameObject obj;
    public GameObject fbIcon;
    public MenuController menuController;

    int _page;
    int _index;

    /// <summary>
    /// Page 1 uses keys 10 to 19 and page 2 uses keys 21 to 29. There is no key 20, so Refresh(2,
    /// 0) would throw KeyNotFoundException.
    /// </summary>
    Dictionary<int, string> _labelDic = new Dictionary<int, string>();

    /// <summary>
    /// Runs when the clone is created active, so the table is filled before Create calls Refresh.
    /// </summary>
    void Awake()
    {
        _labelDic.Add(10, "fb_lab");//Facebook
        _labelDic.Add(11, "set_lab");//设置
        _labelDic.Add(12, "offline_mode");//离线模式
        _labelDic.Add(13, "friend");//好友
        _labelDic.Add(14, "warehouse_label");//仓库
        _labelDic.Add(15, "knapsack");//背包
        _labelDic.Add(16, "science");//科技
        _labelDic.Add(17, "patient_view");//病人图鉴
        _labelDic.Add(18, "residue_patient");//剩余病人
        _labelDic.Add(19, "green_warm");//绿化与温暖
        _labelDic.Add(21, "ranking");//排行榜
        _labelDic.Add(22, "draw_machine");//抽奖机
        _labelDic.Add(23, "daily_title");//每日任务
        _labelDic.Add(24, "urgency_rescue");//紧急救援
        _labelDic.Add(25, "challenge");//挑战
        _labelDic.Add(26, "extension_shop");//扩展商城
        _labelDic.Add(27, "activity");//活动
        _labelDic.Add(28, "week_month_card");//周卡月卡
        _labelDic.Add(29, "super_clerk");//超级精英
    }

    /// <summary>
    /// The template is made active so the child starts active and runs Awake; it is made inactive
    /// again so the template itself is not shown in the grid.
    /// </summary>
    public static MenuEnterItem Create(int page, int index, GameObject prefabItem, UIGrid parent)
    {
        prefabItem.SetActive(true);
        GameObject obj = NGUITools.AddChild(parent.gameObject,prefabItem);
        MenuEnterItem controller = obj.GetComponent<MenuEnterItem>();
        controller.Refresh(page, index);
        // Init runs after Refresh and only binds the click, so it is not repeated when
        // MenuController reuses an item.
        controller.Init();
        prefabItem.SetActive(false);
        return controller;
    }

    void Init()
    {
        // The click is taken from the obj child, not the item's root object.
        UIEventListener.Get(obj).onClick = OnEventItem;
    }

    public void Refresh(int page, int index)
    {
        _page = page;
        _index = index;

        // The key comes from the table, e.g. page 2 index 3 gives 23 and "daily_title". For page 1
        // index 0 this text is replaced below.
        label.text = LanguageManager.GetInstance().GetText(_labelDic[page * 10 + index]);
        if (_page == 1)
        {
            // Shows only the player icon root and hides both sprite roots.
            if (_index == 0)
            {
                buildIcon.transform.parent.gameObject.SetActive(false);
                itemIcon.transform.parent.gameObject.SetActive(false);
                fbIcon.SetActive(true);
                // When logged in, the label offers logout and the icon shows the social image;
                // otherwise the label offers linking and the icon shows the default.
                if (MobileSDK.IsLogined())
                {
                    fbIcon.GetComponent<PlayerIconController>().SetIcon(SocialManager.GetInstance().GetImage());
                    label.text = LanguageManager.GetInstance().GetText("facebook_logout");
                }
                else
                {
                    label.text = LanguageManager.GetInstance().GetText("facebook_link");
                    fbIcon.GetComponent<PlayerIconController>().SetSocialDefault();
                }
            }
            else if (_index == 1)
            {
                // Page 1 indices 1 to 5 and 7 show the item icon root with the sprite named
                // MenuItem_1_ plus the index; indices 6, 8 and 9 show the build icon root instead.
                buildIcon.transform.parent.gameObject.SetActive(false);
                itemIcon.transform.parent.gameObject.SetActive(true);
                fbIcon.SetActive(false);
                itemIcon.spriteName = "MenuItem_1_1";
                itemIcon.MakePixelPerfect();
            }
            else if (_index == 2)
            {
                buildIcon.transform.parent.gameObject.SetActive(false);
                itemIcon.transform.parent.gameObject.SetActive(true);
                fbIcon.SetActive(false);
                itemIcon.spriteName = "MenuItem_1_2";
                itemIcon.MakePixelPerfect();
            }
            else if (_index == 3)
            {
                buildIcon.transform.parent.gameObject.SetActive(false);
                itemIcon.transform.parent.gameObject.SetActive(true);
                fbIcon.SetActive(false);
                itemIcon.spriteName = "MenuItem_1_3";
                itemIcon.MakePixelPerfect();
            }
            else if (_index == 4)
            {
                buildIcon.transform.parent.gameObject.SetActive(false);
                itemIcon.transform.parent.gameObject.SetActive(true);
                fbIcon.SetActive(false);
                itemIcon.spriteName = "MenuItem_1_4";
                itemIcon.MakePixelPerfect();
            }
            else if (_index == 5)
            {
                buildIcon.transform.parent.gameObject.SetActive(false);
                itemIcon.transform.parent.gameObject.SetActive(true);
                fbIcon.SetActive(false);
                itemIcon.spriteName = "MenuItem_1_5";
                itemIcon.MakePixelPerfect();
            }
            else if (_index == 6)
            {
                // The sprite names on the build icon are used as given.
                buildIcon.transform.parent.gameObject.SetActive(true);
                itemIcon.transform.parent.gameObject.SetActive(false);
                fbIcon.SetActive(false);
                buildIcon.spriteName = "-2";
                buildIcon.MakePixelPerfect();
            }
            else if (_index == 7)
            {
                buildIcon.transform.parent.gameObject.SetActive(false);
                itemIcon.transform.parent.gameObject.SetActive(true);
                fbIcon.SetActive(false);
                itemIcon.spriteName = "MenuItem_1_7";
                itemIcon.MakePixelPerfect();
            }
            else if (_index == 8)
            {
                buildIcon.transform.parent.gameObject.SetActive(true);
                itemIcon.transform.parent.gameObject.SetActive(false);
                fbIcon.SetActive(false);
                buildIcon.spriteName = "15008";
                buildIcon.MakePixelPerfect();
            }
            else if (_index == 9)
            {
                buildIcon.transform.parent.gameObject.SetActive(true);
                itemIcon.transform.parent.gameObject.SetActive(false);
                fbIcon.SetActive(false);
                buildIcon.spriteName = "15010";
                buildIcon.MakePixelPerfect();
            }

        }
        else if (_page == 2)
        {
            // No page 2 entry uses the player icon, so it is hidden once for all indices.
            fbIcon.SetActive(false);
            if (_index == 1)
            {
                // Indices 1 to 6 show the build icon root; indices 7 to 9 show the item icon root.
                buildIcon.transform.parent.gameObject.SetActive(true);
                itemIcon.transform.parent.gameObject.SetActive(false);
                buildIcon.spriteName = "15014";
                buildIcon.MakePixelPerfect();
            }
            else if (_index == 2)
            {
                buildIcon.transform.parent.gameObject.SetActive(true);
                itemIcon.transform.parent.gameObject.SetActive(false);
                buildIcon.spriteName = "-1";
                buildIcon.MakePixelPerfect();
            }
            else if (_index == 3)
            {
                buildIcon.transform.parent.gameObject.SetActive(true);
                itemIcon.transform.parent.gameObject.SetActive(false);
                buildIcon.spriteName = "15013";
                buildIcon.MakePixelPerfect();
            }
            else if (_index == 4)
            {
                buildIcon.transform.parent.gameObject.SetActive(true);
                itemIcon.transform.parent.gameObject.SetActive(false);
                buildIcon.spriteName = "27";
                buildIcon.MakePixelPerfect();
            }
            else if (_index == 5)
            {
                buildIcon.transform.parent.gameObject.SetActive(true);
                itemIcon.transform.parent.gameObject.SetActive(false);
                buildIcon.spriteName = "23";
                buildIcon.MakePixelPerfect();
            }
            else if (_index == 6)
            {
                buildIcon.transform.parent.gameObject.SetActive(true);
                itemIcon.transform.parent.gameObject.SetActive(false);
                buildIcon.spriteName = "-5";
                buildIcon.MakePixelPerfect();
            }
            else if (_index == 7)
            {
                buildIcon.transform.parent.gameObject.SetActive(false);
                itemIcon.transform.parent.gameObject.SetActive(true);
                // Index 7 uses MenuItem_2_10, not a name built from its index.
                itemIcon.spriteName = "MenuItem_2_10";
                itemIcon.MakePixelPerfect();
            }
            else if (_index == 8)
            {
                buildIcon.transform.parent.gameObject.SetActive(false);
                itemIcon.transform.parent.gameObject.SetActive(true);
                itemIcon.spriteName = "MenuItem_2_8";
                itemIcon.MakePixelPerfect();
            }
            else if (_index == 9)
            {
                buildIcon.transform.parent.gameObject.SetActive(false);
                itemIcon.transform.parent.gameObject.SetActive(true);
                itemIcon.spriteName = "MenuItem_2_9";
                itemIcon.MakePixelPerfect();
            }
        }
    }

    /// <summary>
    /// The menu is closed before any branch, so it stays closed even when a level check below
    /// returns early.
    /// </summary>
    void OnEventItem(GameObject go)
    {
        menuController.GetComponent<UIComponent>().End();
        if(_page == 1)
        {
            // Logs out when logged in and logs in otherwise; the label reflects that state only
            // after the next Refresh.
            if (_index == 0)
            {
                if (MobileSDK.IsLogined())
                {
                    SocialManager.GetInstance().Logout();
                }
                else
                {
                    SocialManager.GetInstance().Login();
                }
            }
            // This starts a new if chain, but index 0 matches none of its branches.
            if (_index == 1)
            {
                SettingPanelController.Create();
                BJDebug.Log("----------------设置------------------");
            }
            else if (_index == 2)
            {
                OffilineModePanelController.Create(true);
                BJDebug.Log("----------------离线模式------------------");
            }
            else if (_index == 3)
            {
                FriendController.Create();
                BJDebug.Log("----------------好友------------------");
            }
            else if (_index == 4)
            {
                BJDebug.Log("----------------仓库------------------");
                BuildWarehouseController.Create(false);
            }
            else if (_index == 5)
            {
                BJDebug.Log("----------------背包------------------");
                BagPanelController.Create();
            }
            else if (_index == 6)
            {
                // A player below the Science building's open level gets a tip with that level and
                // the building name, and no panel opens.
                int level = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.Science).openLevel_;
                if (PlayerInfo.GetInstance().GetLevel() < level)
                {
                    WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("building_level_not_enough"), level, GlobalFormat.GetBuildingName(-2, false)));
                    return;
                }
                BJDebug.Log("----------------科技------------------");
                ScienceController.Create();
            }
            else if (_index == 7)
            {
                PatientMapController.Create(null);
                BJDebug.Log("----------------病人图鉴------------------");
            }
            else if (_index == 8)
            {
                DailyReportController.Create();
                BJDebug.Log("----------------剩余病人------------------");
            }
            else if (_index == 9)
            {
                BJDebug.Log("----------------绿化与温暖------------------");
                StateBarController.Create();
            }
        }
        else if(_page == 2)
        {
            if (_index == 1)
            {
                RankingController.Create();
                BJDebug.Log("----------------排行榜------------------");
            }
            else if (_index == 2)
            {
                LotteryPanelController.Create();
                BJDebug.Log("----------------抽奖机------------------");
            }
            else if (_index == 3)
            {
                DailyPanelController.Create();
                BJDebug.Log("----------------每日任务------------------");
            }
            else if (_index == 4)
            {
                BJDebug.Log("----------------紧急救援------------------");
                // This is the same level gate, checked against the Ambulance building before the
                // rescue panel opens.
                int level = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.Ambulance).openLevel_;
                if (PlayerInfo.GetInstance().GetLevel() < level)
                {
                    WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("building_level_not_enough"), level, GlobalFormat.GetBuildingName(-6, false)));
                    return;
                }
                RescueTaskPanelController.Create();
            }
            else if (_index == 5)
            {
                ChallengeModeMainControl.Create();
                BJDebug.Log("----------------挑战------------------");
            }
            else if (_index == 6)
            {
                ShopUIController.Create();
                BJDebug.Log("----------------扩展商城------------------");
            }
            else if (_index == 7)
            {
                // Neither branch opens a panel: below the Activity open level it shows the level
                // tip, otherwise it shows the "not_activity" tip.
                int level = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.Activity).openLevel_;
                if (PlayerInfo.GetInstance().GetLevel() < level)
                {
                    WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("building_level_not_enough"), level, GlobalFormat.GetBuildingName(-10, false)));
                }
                else
                {
                    WeakTip.CreateTip(LanguageManager.GetInstance().GetText("not_activity"));
                }
                BJDebug.Log("----------------活动------------------");
            }
            else if (_index == 8)
            {
                WeekMonthActPanelController.Create();
                BJDebug.Log("----------------周卡月卡------------------");
            }
            else if (_index == 9)
            {
                // The recruiting room tip is hidden before the check, so it is hidden even when
                // nothing is opened. When the not-recruited elite count is zero, a tip is shown
                // and the panel is not created.
                BuildingFuncTipController.instance.HideTip(FixBuildingType.RecruitingRoom);
                if (ClerkManager.GetInstance().GetNotRecruitEliteCount() == 0)
                {
                    BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("have_recruit_all"), true);
                    return;
                }
                SuperClerkController.Create();
                BJDebug.Log("----------------超级精英------------------");
            }
        }
    }
}
