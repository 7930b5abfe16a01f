/*
 * Fills one friend row and forwards its button clicks to FriendPanelManager. FriendController
 * clones the row and calls RefreshFb or Refrash. These copy the entry's id and gift states into
 * fields, then call Init to show only the buttons that fit the tab and those states. The click
 * handlers bound in Start read those stored fields, so a row acts on whichever entry it was last
 * filled with.
 */
using UnityEngine;

public class FriendItem : MonoBehaviour
{
    public PlayerIconController iconCtr;
    public UILabel Name;
    public UILabel fbName;
    public UILabel level;
    public GameObject addFriend;
    public GameObject delFriend;
    public GameObject GetGift;
    public GameObject AlreadyGet;
    public GameObject sendGiftBtn;
    public GameObject alreadysendBtn;
    
    public UILabel alreadysendLab;
    public UILabel sendLab;
    public UILabel friendBtnLab;
    public UILabel lastOnlineLab;

    private FBFriendInfo curFbInfo;
    private FriendInfo curInfo;
    private string curGpId;
    private int sendGift;
    private int recvGift;
    public CurType curType;
    /// <summary>
    /// Friends last seen more than this long ago, measured in GetCurrentTime's units, count as
    /// offline.
    /// </summary>
    private const int HEARTBEAT = 50;//秒

    void Start()
    {
        UIEventListener.Get(gameObject).onClick = OnVisit;
        UIEventListener.Get(delFriend).onClick = OnDelFriend;
        UIEventListener.Get(addFriend).onClick = OnAddFriend;
        UIEventListener.Get(sendGiftBtn).onClick = OnSendGift;
        UIEventListener.Get(GetGift).onClick = OnGetGift;
    }

    public void RefreshFb(FBFriendInfo info)
    {
        curType = CurType.FBFriendTab;
        Name.text = GetName(info.Name);
        fbName.text = info.FbName;
        iconCtr.SetIcon(info.ImageUrl);
        level.text = info.Level.ToString();
        curFbInfo = info;
        curGpId = info.gpId;
        sendGift = info.SendGift;
        recvGift = info.ReceiveGift;//0:没有 1：已接收 2：接收
        Init();
    }

    public void Refrash(FriendInfo info, CurType type)
    {
        Name.text = GetName(info.Name);
        level.text = info.Level.ToString();
        curInfo = info;
        curGpId = info.gpId;
        curType = type;
        sendGift = info.SendGift;
        recvGift = info.ReceiveGift;//0:没有 1：已接收 2：接收
        iconCtr.SetIcon(info.ImageUrl);
        // With now at 1000 and lastOnline at 940, the gap of 60 exceeds 50, so the label reads
        // offline plus the elapsed time; a LastOnlineTime of 0 skips this and leaves the label as
        // it was.
        if (info.LastOnlineTime != 0)
        {
            if (GameManager.GetInstance().GetCurrentTime() - info.LastOnlineTime > HEARTBEAT)
            {
                lastOnlineLab.text = LanguageManager.GetInstance().GetText("offline") + Timer.GetOffLineTimes(info.LastOnlineTime, true, true);
                lastOnlineLab.color = GlobalColor.GrayColor();
            }
            else
            {
                lastOnlineLab.text = LanguageManager.GetInstance().GetText("online");
                lastOnlineLab.color = GlobalColor.GreenColor();
            }
        }
        Init();
    }

    /// <summary>
    /// Gift buttons appear only on the two friend tabs: send while SendGift is 0, already-sent at
    /// 1, collect when ReceiveGift is 2 and already-collected at 1. Add appears on Recommend and
    /// Request, and delete on Friend and Request.
    /// </summary>
    public void Init()
    {
        sendGiftBtn.SetActive((curType == CurType.FBFriendTab || curType == CurType.FriendTab) && sendGift == 0);
        addFriend.SetActive(curType == CurType.Recommend || curType == CurType.Request);
        GetGift.SetActive((curType == CurType.FBFriendTab || curType == CurType.FriendTab) && recvGift == 2);//0:没有 1：已接收 2：接收
        AlreadyGet.SetActive((curType == CurType.FBFriendTab || curType == CurType.FriendTab) && recvGift == 1);
        delFriend.SetActive(curType == CurType.FriendTab || curType == CurType.Request);
        alreadysendBtn.SetActive((curType == CurType.FBFriendTab || curType == CurType.FriendTab) && sendGift == 1);
        lastOnlineLab.gameObject.SetActive(curType == CurType.Recommend || curType == CurType.FriendTab);
        alreadysendLab.text = LanguageManager.GetInstance().GetText("friend_already_send");
        if (curType == CurType.Recommend)
            friendBtnLab.text = LanguageManager.GetInstance().GetText("request_friend_btn");
        else if (curType == CurType.Request)
            friendBtnLab.text = LanguageManager.GetInstance().GetText("friend_be_friend");
    }

    /// <summary>
    /// Null or empty names become empty, and names of 20 or more characters are replaced by a
    /// localized placeholder.
    /// </summary>
    public string GetName(string name)
    {
        if (string.IsNullOrEmpty(name))
            return string.Empty;
        if (name.Length >= 20)
        {
            name = LanguageManager.GetInstance().GetText("friend_unkonw");
        }
        return name;
    }

    /// <summary>
    /// Visiting needs a game id, so recommended and requested players cannot be visited, and
    /// entries without a gpId show a tip instead.
    /// </summary>
    public void OnVisit(GameObject ob)
    {
        if (curType == CurType.Recommend || curType == CurType.Request)
            return;
        if (string.IsNullOrEmpty(curGpId))
        {
            WeakTip.CreateTip(LanguageManager.GetInstance().GetText("facebook_friend_tip"));
            return;
        }
        QuavaNix.FriendManager.Visit(curGpId, 2, null, null);
    }

    public void OnDelFriend(GameObject ob)
    {
        FriendPanelManager.GetInstance().RemoveFriend(curGpId);
    }

    public void OnAddFriend(GameObject ob)
    {
        FriendPanelManager.GetInstance().AddFriend(curGpId, null);
    }

    /// <summary>
    /// The social id comes from whichever info object the row was filled with; on other tabs it
    /// stays empty, and the send button is hidden there.
    /// </summary>
    public void OnSendGift(GameObject ob)
    {
        string fid = string.Empty;
        if (curType == CurType.FBFriendTab)
            fid = curFbInfo.fbId;
        else if(curType == CurType.FriendTab)
            fid = curInfo.fbId;
        FriendPanelManager.GetInstance().SendGift(curGpId, fid, false, null);
    }

    public void OnGetGift(GameObject ob)
    {
        FriendPanelManager.GetInstance().GetGift(curGpId, false, null);
    }
}
