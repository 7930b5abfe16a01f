/*
 * Drives the friend panel. A single instance is built from a prefab and shows four tabs:
 * social-network friends, game friends, recommended players and incoming requests. Choosing a tab,
 * or FriendPanelManager raising OnChange, makes it rebuild a grid of FriendItem clones. Each
 * rebuild pulls a fresh dictionary from FriendPanelManager, sorts it into a list and records its
 * size in listCount; OnChange then clones one row per entry. Paging slides the scroll view one
 * PAGEWIDTH step at a time through its SpringPanel, and the page count is recomputed on every
 * rebuild. The data classes at the end each hold one friend, built either from a social profile or
 * from server JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FriendController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; Create checks it to refuse building a second panel
    /// while one exists.
    /// </summary>
    public static FriendController instance = null;
    private const string PREFAB_PATH = "GuiPrefab/Panel_Friend";
    /// <summary>
    /// Page count of the current list, recomputed in OnEventTab; it is at least 1, since even an
    /// empty list gives (0 + 1) rounded up over 5.
    /// </summary>
    private int pageNum = 1;
    /// <summary>
    /// One-based index of the visible page; the scroll offset for page n is -(n - 1) * PAGEWIDTH.
    /// </summary>
    private int curPageIndex = 1;
    private float PAGEWIDTH = 1150F;

    public GameObject FbInviteItem;//FB邀请
    public GameObject FriendItem;//好友列表
    public GameObject LuckyItem;//好友ライフ
    public GameObject FriendCountItem;//好友数
    public GameObject RefrashBtn;//刷新好友按鈕
    public GameObject lArrow;//左箭头
    public GameObject rArrow;//右箭头
    public UIToggle tab1;//fb好友列表
    public UIToggle tab2;//friend好友列表
    public UIToggle tab3;//推荐好友列表
    public UIToggle tab4;//申请好友列表
    public UIScrollView FriendSv;//好友列表
    public UIGrid FriendGrid;
    public UILabel fbSelectLab;//UI文本
    public UILabel fbUnSelectLab;//UI文本
    public UILabel friendSelectLab;//UI文本
    public UILabel friendUnSelectLab;//UI文本
    public UILabel reSelectLab;//UI文本
    public UILabel reUnSelectLab;//UI文本
    public UILabel requestSelectLab;//UI文本
    public UILabel requestUnSelectLab;//UI文本
    public UILabel friendCountLab;//UI文本
    public UILabel luckyCountLab;//UI文本
    public UILabel refrashBtnLab;//UI文本
    public UILabel inviteBtnLab;//UI文本
    public UILabel nofriendLab;//UI文本
    private Vector3 froriginPosition;
    private Vector3 reoriginPosition;

    private Dictionary<string, FBFriendInfo> fbfriendDic = new Dictionary<string, FBFriendInfo>();
    private List<FBFriendInfo> fbfriendList = new List<FBFriendInfo>();

    private Dictionary<string, FriendInfo> friendDic = new Dictionary<string, FriendInfo>();
    private List<FriendInfo> friendList = new List<FriendInfo>();

    /// <summary>
    /// Tab whose rows are shown; OnChange reads it to pick the source list, and Refrash rebuilds
    /// this same tab.
    /// </summary>
    private CurType curType;
    /// <summary>
    /// Number of rows OnChange will create; it must match the length of the list chosen for
    /// curType, since OnChange indexes that list up to it.
    /// </summary>
    private int listCount;
    /// <summary>
    /// Returns null instead of a panel when one is already open, so callers must check the result.
    /// </summary>
    public static FriendController Create()
    {
        if (instance != null)
            return null;
        GameObject go = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(go, UIManager.GetInstance().GetUIAnchor());
        FriendController ctrl = go.GetComponent<FriendController>();

        return ctrl;
    }

    /// <summary>
    /// Each toggle handler acts only when its toggle turns on, so the tab being switched off does
    /// not cause a second rebuild.
    /// </summary>
    void Awake()
    {
        instance = this;
        UIEventListener.Get(lArrow).onClick = OnPageback;
        UIEventListener.Get(rArrow).onClick = OnPageFront;
        EventDelegate.Add(tab1.onChange, () =>
       {
           if (tab1.value)
               OnEventTab(CurType.FBFriendTab);
       });
        EventDelegate.Add(tab2.onChange, () =>
        {
            if (tab2.value)
                OnEventTab(CurType.FriendTab);
        });
        EventDelegate.Add(tab3.onChange, () =>
        {
            if (tab3.value)
                OnEventTab(CurType.Recommend);
        });
        EventDelegate.Add(tab4.onChange, () =>
        {
            if (tab4.value)
                OnEventTab(CurType.Request);
        });
    }

    void Start()
    {
        Init();
    }

    /// <summary>
    /// Starts a friend load, decides whether the social tab shows, localizes labels and subscribes
    /// Refrash to FriendPanelManager.OnChange, which OnDestroy removes again. When tab1 is hidden,
    /// setting tab2.value can fire the tab2 handler from Awake and build the game-friend list.
    /// </summary>
    private void Init()
    {
        SocialManager.GetInstance().LoadFriends(false);
        if (GamePlatform.GetInstance().IsDomesticPlayform() && !GamePlatform.GetInstance().IsHaoyou())
        {
            tab1.gameObject.SetActive(false);
            tab2.value = true;
        }
        else
        {
            tab1.gameObject.SetActive(true);
            if (SocialManager.GetInstance().IsFacebook())
            {
                fbSelectLab.text = fbUnSelectLab.text = LanguageManager.GetInstance().GetText("facebook_friend");
                inviteBtnLab.text = LanguageManager.GetInstance().GetText("facebook_invite_friend");
            }
            else
            {
                fbSelectLab.text = fbUnSelectLab.text = LanguageManager.GetInstance().GetText("weixin_friend");
                inviteBtnLab.text = LanguageManager.GetInstance().GetText("weixin_invite_friend");
            }
        }
        friendSelectLab.text = friendUnSelectLab.text = LanguageManager.GetInstance().GetText("all_friend");
        reSelectLab.text = reUnSelectLab.text = LanguageManager.GetInstance().GetText("recommend_friend");
        requestSelectLab.text = requestUnSelectLab.text = LanguageManager.GetInstance().GetText("request_friend");
        refrashBtnLab.text = LanguageManager.GetInstance().GetText("refresh_label");
        nofriendLab.text = LanguageManager.GetInstance().GetText("friend_no_request");
        // Recommendations are requested only when none are cached; the refresh button on the
        // Recommend tab asks again on demand.
        if (FriendPanelManager.GetInstance().GetRecommend().Count <= 0)
            FriendPanelManager.GetInstance().GetRecommendFriend(null);
        // Captured before any paging, so every page offset stays relative to the unscrolled
        // position.
        froriginPosition = FriendSv.transform.localPosition;
        fbfriendDic = FriendPanelManager.GetInstance().GetFriendInfoDic();
        UIEventListener.Get(FbInviteItem).onClick = OnAddFriend;
        UIEventListener.Get(RefrashBtn).onClick = OnRefrash;
        FriendPanelManager.GetInstance().OnChange += Refrash;
        // The default tab follows whether the social tab is shown, so a Refrash arriving before
        // any toggle rebuilds a visible tab.
        curType = tab1.gameObject.activeSelf ? CurType.FBFriendTab : CurType.FriendTab;
    }

    /// <summary>
    /// Rebuilds the grid for one tab: clears old rows, shows only the header parts that tab uses,
    /// loads and sorts its data, then fixes paging and the counter labels.
    /// </summary>
    void OnEventTab(CurType type)
    {
        listCount = 0;
        curType = type;
        FbInviteItem.SetActive(type == CurType.FBFriendTab);
        LuckyItem.SetActive(type == CurType.FriendTab || type == CurType.FBFriendTab);
        FriendCountItem.SetActive(type == CurType.FriendTab || type == CurType.FBFriendTab);
        RefrashBtn.SetActive(type == CurType.Recommend);
        nofriendLab.gameObject.SetActive(false);
        friendList.Clear();
        // Old rows must be removed before OnChange adds new ones, or rows from the previous tab
        // would stay in the grid.
        NGUITools.DestroyChildren(FriendGrid.transform);
        if (type == CurType.FBFriendTab)
        {
            fbfriendDic = FriendPanelManager.GetInstance().GetFriendInfoDic();
            fbfriendList = fbfriendDic.Values.ToList();
            fbfriendList.Sort((x, y) =>
            {
                return Compara(x, y);
            });
            listCount = fbfriendList.Count;
            OnChange();
        }
        else if (type == CurType.FriendTab)
        {
            friendDic = FriendPanelManager.GetInstance().GetFriendDicByType(FriendType.friend);
            // A null dictionary leaves friendList empty from the Clear above, which gives
            // listCount 0.
            if (friendDic != null)
            {
                friendList = friendDic.Values.ToList();
                friendList.Sort((x, y) =>
                {
                    return Compara(x, y);
                });
            }
            listCount = friendList.Count;
            OnChange();
        }
        else if (type == CurType.Recommend)
        {
            friendDic = FriendPanelManager.GetInstance().GetRecommend();
            friendList = friendDic.Values.ToList();
            friendList.Sort((x, y) =>
            {
                // Recommend and Request sort by level only, highest first, ignoring gift state.
                return y.Level - x.Level;
            });
            listCount = friendList.Count;
            OnChange();
        }
        else if (type == CurType.Request)
        {
            friendDic = FriendPanelManager.GetInstance().GetFriendDicByType(FriendType.request);
            friendList = friendDic.Values.ToList();
            friendList.Sort((x, y) =>
            {
                return y.Level - x.Level;
            });
            listCount = friendList.Count;
            // Only the Request tab shows the empty-list hint.
            if (listCount == 0)
                nofriendLab.gameObject.SetActive(true);
            OnChange();
        }
        // Pages hold five slots, and one is added to the count before rounding up: 9 entries give
        // 10 / 5 = 2 pages, while 10 entries give 11 / 5 = 2 plus a remainder, so 3.
        pageNum = (listCount + 1) / 5;
        if ((listCount + 1) % 5 > 0)
            pageNum++;
        // When the list has shrunk below the current page, the view snaps back to the new last
        // page.
        if (curPageIndex > pageNum)
        {
            curPageIndex = pageNum;
            Repostion(FriendSv, froriginPosition, new Vector3(-(curPageIndex - 1) * PAGEWIDTH, 0f, 0f));
        }
        friendCountLab.text = GlobalFormat.GetComparison(FriendPanelManager.GetInstance().GetFriendCount(), FriendPanelManager.GetInstance().FriendMax);
        // Remaining sends today: for example, a daily cap of 30 with 12 already sent shows 18.
        luckyCountLab.text = string.Format(LanguageManager.GetInstance().GetText("friend_can_send"), GlobalConfig.GetInstance().dailyGiftMaxCount - FriendPanelManager.GetInstance().SendGiftCount);
    }

    /// <summary>
    /// Clones the FriendItem template into the grid for the first listCount entries, taken from
    /// fbfriendList on the social tab and from friendList otherwise, then lays the rows out.
    /// </summary>
    public void OnChange()
    {
        for (int i = 0; i < listCount; i++)
        {
            GameObject item = Instantiate(FriendItem, FriendGrid.transform) as GameObject;
            item.SetActive(true);
            if (curType == CurType.FBFriendTab)
                item.GetComponent<FriendItem>().RefreshFb(fbfriendList[i]);
            else
                item.GetComponent<FriendItem>().Refrash(friendList[i], curType);
        }
        FriendGrid.Reposition();
    }

    /// <summary>
    /// Hooked to FriendPanelManager.OnChange; re-runs the current tab so the rows reflect added,
    /// removed or gifted friends.
    /// </summary>
    public void Refrash()
    {
        OnEventTab(curType);
    }

    void OnDestroy()
    {
        instance = null;
        FriendPanelManager.GetInstance().OnChange -= Refrash;
    }

    /// <summary>
    /// Invite acts only on the China server, where it opens a WeChat share; elsewhere the click
    /// does nothing.
    /// </summary>
    public void OnAddFriend(GameObject ob)
    {
        if (SessionManager.GetInstance().IsChinaServer())
        {
            SocialManager.GetInstance().WXShare(WXShareType.friend);
        }
    }

    public void OnRefrash(GameObject ob)
    {
        FriendPanelManager.GetInstance().GetRecommendFriend(null);
    }

    /// <summary>
    /// Stops at page 1; otherwise it moves back one page, so going from page 3 to page 2 targets
    /// origin.x - 1150.
    /// </summary>
    public void OnPageback(GameObject ob)
    {
        if (curPageIndex == 1)
            return;
        curPageIndex--;
        Repostion(FriendSv, froriginPosition, new Vector3(-(curPageIndex - 1) * PAGEWIDTH, 0f, 0f));
    }

    /// <summary>
    /// Stops at the last page computed by OnEventTab.
    /// </summary>
    public void OnPageFront(GameObject ob)
    {
        if (curPageIndex >= pageNum)
            return;
        curPageIndex++;
        Repostion(FriendSv, froriginPosition, new Vector3(-(curPageIndex - 1) * PAGEWIDTH, 0f, 0f));
    }

    /// <summary>
    /// Animates rather than jumps: once enabled, the SpringPanel eases the view toward origin plus
    /// offset.
    /// </summary>
    public void Repostion(UIScrollView sv, Vector3 origiPos, Vector3 pos)
    {
        SpringPanel sp = sv.GetComponent<SpringPanel>();
        sp.target = pos + origiPos;
        sp.enabled = true;
    }

    /// <summary>
    /// Sort rule shared by the social and friend tabs: entries with ReceiveGift 1 or 2 come first,
    /// then higher level first within each group. For example, x with ReceiveGift 2 at level 5
    /// against y with ReceiveGift 0 at level 30 returns -1, so x sorts ahead.
    /// </summary>
    public int Compara(FriendBaseInfo x, FriendBaseInfo y)
    {
        bool xs = x.ReceiveGift == 2 || x.ReceiveGift == 1;
        bool ys = y.ReceiveGift == 2 || y.ReceiveGift == 1;
        if (xs && ys)
        {
            return y.Level - x.Level;
        }
        if (xs)
            return -1;
        if (ys)
            return 1;
        return y.Level - x.Level;
    }
}

/// <summary>
/// Common fields of a friend row; identity and level are set only through the derived Create
/// methods, while SendGift and ReceiveGift stay publicly writable.
/// </summary>
public abstract class FriendBaseInfo
{

    protected FriendBaseInfo(){ }
    public string gpId { get; protected set; }

    public string fbId { get; protected set; }

    public string ImageUrl { get; protected set; }

    public string FbName { get; protected set; }

    public string Name { get; protected set; }

    public int Level { get; protected set; }

    public int SendGift { get; set; }

    public int ReceiveGift { get; set; }
}

public class FBFriendInfo : FriendBaseInfo
{
    public FBFriendInfo(){}
    /// <summary>
    /// Copies a social-network profile into a friend entry; an empty gpId here makes
    /// FriendItem.OnVisit show a tip instead of visiting.
    /// </summary>
    public static FBFriendInfo Create(SocialFriendInfo fbInfo)
    {
        FBFriendInfo info = new FBFriendInfo()
        {
            fbId = fbInfo.Uid,
            FbName = fbInfo.SocialName,
            Name = fbInfo.Name,
            ImageUrl = fbInfo.ImageUrl,
            gpId = fbInfo.gpId,
            Level = fbInfo.Level,
            SendGift = fbInfo.SendGift,
            ReceiveGift = fbInfo.ReceiveGift,//0:没有 1：已接收 2：接收
        };
        return info;
    }
}

public class FriendInfo : FriendBaseInfo
{
    public FriendInfo() { }

    public int Originate { get; protected set; }

    public long LastOnlineTime { get; protected set; }

    /// <summary>
    /// Reads one friend from server JSON by fixed keys; lastOnline feeds FriendItem's online check,
    /// where 0 leaves the status label untouched.
    /// </summary>
    public static FriendInfo Create(JsonValue data)
    {
        return new FriendInfo()
        {
            gpId = data.Get("gpId").GetString(),
            Name = data.Get("name").GetString(),
            Level = data.Get("level").GetInt(),
            fbId = data.Get("facebookId").GetString(),
            ImageUrl = data.Get("icon").GetString(),
            SendGift = data.Get("sentGift").GetInt(),
            ReceiveGift = data.Get("receiveGift").GetInt(),//0:没有 1：已接收 2：接收
            Originate = data.Get("originate").GetInt(),
            LastOnlineTime=data.Get("lastOnline").GetLong(),
        };
    }
}
