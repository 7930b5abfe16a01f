/*
 * Shows a three-tab ranking panel whose lists come from the server. Each tab's list is requested
 * once with socket command 22900, and its TabType value is sent as the "type" field. Replies are
 * cached per tab in mPlayerData and mMyRank. The selected tab's rows are drawn through a
 * UIEndlessList, which calls OnInitializeItem for each visible row, and RankingItem.Refresh fills
 * each row. The first reply for the selected tab sets up the endless list, and later replies or
 * tab switches only reposition it to the new count.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class RankingController : MonoBehaviour
{
    private const string PREFAB_PATH = "GuiPrefab/Panel_Ranking";

    #region 脚本内极少改变的数据
    public UILabel fBnt1Lab1;
    public UILabel fBnt1Lab2;
    public UILabel fBnt2Lab1;
    public UILabel fBnt2Lab2;
    public UILabel fBnt3Lab1;
    public UILabel fBnt3Lab2;
    public UILabel myRankLab;

    public UIToggle tab1;
    public UIToggle tab2;
    public UIToggle tab3;

    public GameObject closeBnt;

    public GameObject prefabItem;
    public UIEndlessList mEndLess;
    #endregion

    #region 脚本内可变化的数据
    /// <summary>
    /// The list for each tab is created empty when its request is sent, and rows are added to it
    /// when the reply arrives.
    /// </summary>
    private Dictionary<TabType, List<RankingPlayerInfo>> mPlayerData = new Dictionary<TabType, List<RankingPlayerInfo>>();
    /// <summary>
    /// Holds the player's own zero-based rank per tab; the value is shown plus one.
    /// </summary>
    private Dictionary<TabType, int> mMyRank = new Dictionary<TabType, int>();
    private TabType mSelectedTab = TabType.TAB_1;
    /// <summary>
    /// Stays true until the first reply for the selected tab has set up the endless list.
    /// </summary>
    private bool isInit = true;
    #endregion

    #region PANEL初始化
    public static RankingController Create()
    {
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(PREFAB_PATH));
        NGUIUtility.SetParent(go, UIManager.GetInstance().GetUIAnchor());
        RankingController controller = go.GetComponent<RankingController>();
        // Hides the row template so that only the copies made by the endless list are visible.
        controller.prefabItem.SetActive(false);
        controller.Init();
        return controller;
    }

    private void Init()
    {
        InitFixedInfo();
        BindEvent();
        // Asks for the first tab at once; mSelectedTab already defaults to TAB_1, so this matches
        // the selected tab.
        SwitchQuestServer(TabType.TAB_1);
    }

    private void InitFixedInfo()
    {
        fBnt1Lab1.text = GetText("high_rating");
        fBnt1Lab2.text = GetText("high_rating");
        fBnt2Lab1.text = GetText("high_level");
        fBnt2Lab2.text = GetText("high_level");
        fBnt3Lab1.text = GetText("rich_list");
        fBnt3Lab2.text = GetText("rich_list");
    }

    private void BindEvent()
    {
        EventDelegate.Add(tab1.onChange, OnEventTab1);
        EventDelegate.Add(tab2.onChange, OnEventTab2);
        EventDelegate.Add(tab3.onChange, OnEventTab3);
        UIEventListener.Get(closeBnt).onClick = OnEventColse;
    }
    #endregion

    #region 排行榜服务器数据处理
    private void SwitchQuestServer(TabType type)
    {
        // An empty list is stored before the request goes out, so switching back to this tab
        // before the reply arrives shows an empty list and does not send again; its rank is shown
        // when the reply arrives.
        if (!mPlayerData.ContainsKey(type))
        {
            mPlayerData[type] = new List<RankingPlayerInfo>();
            SocketNetCommand command = new SocketNetCommand(22900, json => InitNetInfo(json, type));
            command.AddField("type", (int)type);
            SocketDelayManager.Instance.SendDelay(command);
        }
        else
        {
            // This branch reads mSelectedTab instead of type, so callers must set mSelectedTab
            // before switching.
            mEndLess.Reposition(mPlayerData[mSelectedTab].Count);
            if (mMyRank.ContainsKey(mSelectedTab))
                myRankLab.text = string.Format(LanguageManager.GetInstance().GetText("my_rank"), mMyRank[mSelectedTab] + 1);
        }
    }

    private void InitNetInfo(JsonValue json, TabType type)
    {
        JsonValue infoList = json.Get("rankList");
        for (int i = 0, count = infoList.GetLength(); i < count; i++)
        {
            RankingPlayerInfo info = new RankingPlayerInfo(infoList.Get(i));
            // The reply is stored under the tab that asked for it; it is shown only if that tab is
            // still selected when it arrives.
            mPlayerData[type].Add(info);
        }
        int rank = json.Get("myRank").GetInt();
        mMyRank[type] = rank;
        // A reply for a tab that is no longer selected is cached but not drawn; switching to that
        // tab later draws it from the cache.
        if (type != mSelectedTab)
        {
            return;
        }
        myRankLab.text = string.Format(LanguageManager.GetInstance().GetText("my_rank"), rank + 1);

        if (isInit)
        {
            // Marks tab1 as checked on the first reply, before the endless list is set up with the
            // row callback.
            tab1.Set(true);
            isInit = false;
            mEndLess.Init(OnInitializeItem, mPlayerData[mSelectedTab].Count);
        }
        else
        {
            mEndLess.Reposition(mPlayerData[mSelectedTab].Count);
        }
    }
    #endregion

    #region 事件回调初始化
    private void OnInitializeItem(GameObject itemObj, int realIndex)
    {
        // realIndex is the row's position in the cached list and is also used as its zero-based
        // rank.
        itemObj.GetComponent<RankingItem>().Refresh(mPlayerData[mSelectedTab][realIndex], (int)mSelectedTab, realIndex);
    }

    private void OnEventColse(GameObject go)
    {
        // The panel is closed through its UIComponent.
        GetComponent<UIComponent>().End();
    }

    /// <summary>
    /// A toggle change fires for both the tab being unchecked and the one being checked, so only
    /// the checked tab acts.
    /// </summary>
    private void OnEventTab1()
    {
        if (tab1.value)
        {
            mSelectedTab = TabType.TAB_1;
            SwitchQuestServer(TabType.TAB_1);
        }
    }

    private void OnEventTab2()
    {
        if (tab2.value)
        {
            mSelectedTab = TabType.TAB_2;
            SwitchQuestServer(TabType.TAB_2);
        }
    }

    private void OnEventTab3()
    {
        if (tab3.value)
        {
            mSelectedTab = TabType.TAB_3;
            SwitchQuestServer(TabType.TAB_3);
        }
    }
    #endregion

    private string GetText(string str)
    {
        return LanguageManager.GetInstance().GetText(str);
    }

    /// <summary>
    /// These values are sent to the server as the ranking type, so TAB_1 requests type 3;
    /// RankingItem declares the same values.
    /// </summary>
    enum TabType
    {
        TAB_1 = 3,
        TAB_2 = 1,
        TAB_3 = 2
    }
}
