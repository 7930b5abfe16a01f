/*
 * Singleton manager that links a third-party social SDK account to the game account and feeds
 * friend and share data into the game. Init picks the SDK type from the server region and
 * platform, login goes through MobileSDK, and LoginSuccess then asks the server who owns the
 * third-party id: it binds the id to the current player, logs in, or offers to switch accounts.
 * For friends, the SDK list is stored by SetFriendList and the ids are sent to the server, whose
 * reply fills in game data before the friend panel refreshes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

/// <summary>
/// 这个脚本主要用于将SDK层的数据传递至逻辑层，并且处理相关事件
/// </summary>
public class SocialManager : BaseManager, IBaseManager {
    //加载好友时间间隔（最频繁再隔300秒）
    const int LOAD_FRIENDS_CACHE_TIME=300;
    static SocialManager instance = null;
    /// <summary>
    /// 好友
    /// </summary>
    Dictionary<string, SocialFriendInfo> friendMap = new Dictionary<string, SocialFriendInfo>();
    /// <summary>
    /// Third-party ids in SDK order, including duplicates that friendMap drops; this list is what
    /// is sent to the server.
    /// </summary>
    List<string> friendThirdIdList = new List<string>();

    /// <summary>
    /// Player picture URL set by SetImage and sent as icon by SetSocialId; empty until SetImage
    /// runs.
    /// </summary>
    string userImageUrl = string.Empty;
    /// <summary>
    /// SDK类型：102:facebook，108:weixin
    /// </summary>
    int currentSDKType;
    /// <summary>
    /// 分享的次数
    /// </summary>
    public int ShareCount { get; set; }

    /// <summary>
    /// 是否有首次登录奖励
    /// </summary>
    public bool hasFirstLoginReward { get; private set; }
    /// <summary>
    /// Reward panel created by LoginReward; ShowFbFirstLoginRewardPanel refreshes it if present,
    /// else creates a new one.
    /// </summary>
    LoginFbRewardPanelController firstLoginFbCtr;

    public static SocialManager GetInstance() {
        if (instance == null) {
            instance = new SocialManager();
        }
        return instance;
    }

    public override void Clear() {
        
    }

    public override void ClearData() {
        
    }

    /// <summary>
    /// The region check sets 108 or 102, and the IsQQWeb check then overrides either with 220, so
    /// the last matching check wins.
    /// </summary>
    public override IEnumerator Init() {
        if (SessionManager.GetInstance().IsChinaServer()) {
            currentSDKType = 108;
        }
        else{
            currentSDKType = 102;
        }
        if (GamePlatform.GetInstance().IsQQWeb()) {
            currentSDKType = 220;
        }
        yield return 0;
    }

    public void NetLoadInfo(JsonValue userData) {
        if (!userData.Get("shareAppCount").IsNull()) {
            ShareCount = userData.Get("shareAppCount").GetInt();
        }
        // A missing key keeps the previous flag; any value other than 0 clears it.
        if (userData.HasKey("fbReward")) {
            //0为没领取，1为已领取
            hasFirstLoginReward = userData.Get("fbReward").GetInt() == 0;
        }
    }

    public void Login() {
        LoginHandler();
    }

    /// <summary>
    /// Only for type 102 with a pending reward: opens the reward panel, whose action runs
    /// LoginHandler, instead of logging in directly.
    /// </summary>
    public void LoginReward() {
        if (!hasFirstLoginReward) {
            return;
        }
        if (currentSDKType == 102) {
            firstLoginFbCtr = LoginFbRewardPanelController.Create(LoginHandler, false);
        }
    }

    private void LoginHandler() {
        MobileSDK.InitSDK(currentSDKType);
        MobileSDK.Login();
    }

    public void Logout() {
        FriendPanelManager.GetInstance().ClearFBfriend();
        MobileSDK.InitSDK(currentSDKType);
        MobileSDK.Logout();
    }

    public void Invite() {
        // Type 108 only shows an in-development notice; every other type sends an invite with an
        // image URL built from fbImageUrlFormat and friendInvite.
        if (currentSDKType == 108) {
            ConfirmDlg.CreateOnlyConfirm(LanguageManager.GetInstance().GetText("function_is_developing"));
        }
        else {
            const string linkUrl = "https://fb.me/YOUR_APP_LINK_ID";
            string imageUrl = string.Format(GlobalConfig.GetInstance().fbImageUrlFormat, "friendInvite");
            JsonValue json = JsonValue.Object();
            json.Add("linkUrl", linkUrl);
            json.Add("imageUrl", imageUrl);
            MobileSDK.InvokeSDKMethod(SdkType.InviteFBFriends, JsonUtility.ToString(json));
        }
    }

    /// <summary>
    /// Only type 102 shares: the image URL and message are put into JSON, Base64 encoded,
    /// URL-escaped and appended as the data query parameter of fbShareLinkUrl, and that link goes
    /// to the share call.
    /// </summary>
    public void ShareLink(string msg, string fileName, byte[] bytes = null) {
        if (currentSDKType == 102) {
            string imageUrl = string.Format(GlobalConfig.GetInstance().fbImageUrlFormat, fileName);
            Debug.Log("FB ShareLink----" + imageUrl + "----fileName----:" + fileName + "---description---:" + msg);
            JsonValue desJson = JsonValue.Object();
            desJson.Add("image", imageUrl);
            desJson.Add("description", msg);
            string linkUrl = GlobalConfig.GetInstance().fbShareLinkUrl;
            string shareUrl = linkUrl + "?data=" + WWW.EscapeURL(BJUtility.EncodeBase64(JsonUtility.ToString(desJson)));
            Debug.Log("FB Share Link:" + shareUrl);
            JsonValue shareJson = JsonValue.Object();
            shareJson.Add("link", shareUrl);
            MobileSDK.InvokeSDKMethod(SdkType.FacebookShare, JsonUtility.ToString(shareJson));
        }
    }

    /// <summary>
    /// 社交登录成功的标准回调
    /// </summary>
    /// <param name="jsonData">Json data.</param>
    public void LoginSuccess(JsonValue jsonData) {
        string thirdId = jsonData.Get("userId").GetString();
        int accountType = jsonData.Get("accountType").GetInt();
        // The query is sent only for a non-empty id whose account type equals the current SDK
        // type; other results are dropped without feedback.
        if(!string.IsNullOrEmpty(thirdId)&&accountType==currentSDKType){
            SocketNetCommand cmd=new SocketNetCommand((short)455, (JsonValue json)=>{QuerySuccess(json, thirdId);}, QueryFail);
            cmd.SetHost(SocketManager.GetInstance().GetSLBIPAddress());
            cmd.SetPort(SocketManager.GetInstance().GetSLBPort());
            cmd.AddField("account", thirdId);
            cmd.AddField("accountType", accountType);
            SocketManager.GetInstance().Send(cmd);
        }
    }

    void QueryFail(JsonValue json) {
    }

    void QuerySuccess(JsonValue json, string thirdId) {
        string uid = json.Get("uid").GetString();
        // An empty or whitespace uid means no game account owns this third-party id yet, so it is
        // bound to the current login and the social id is stored too.
        if (string.IsNullOrEmpty(uid)||string.IsNullOrEmpty(uid.Trim())) {
            SendBindCommand(thirdId);
            //同时进行web平台的视频绑定
            SetSocialId(thirdId, null);
        }
        else {
            //如果是当前登录的账号
            if (uid == SessionManager.GetInstance().GetLoginId()) {
                //直接登录
                if (currentSDKType == 102) {
                    // Same account: for type 102 friends load at once, skipping the 300 wait, and
                    // the reward panel shows if one is pending.
                    LoadFriends(true);
                    ShowFbFirstLoginRewardPanel();
                }
                SetSocialId(thirdId, null);
            }
            else {
                // Another account owns the id: confirming switches to it and cancelling logs out
                // of the SDK; the prompt text depends on the SDK type.
                string lang = "facebook_find_back";
                if (currentSDKType == 108) {
                    lang = "weixin_find_back";
                }
                ConfirmDlg.CreateConfirmAndCancel(LanguageManager.GetInstance().GetText(lang), (GameObject go)=>{RestartLogin(go, uid,thirdId);}, CanelBindBack);
            }
        }
    }

    /// <summary>
    /// Saves the other account's login id, third-party id and type, then logs out of the scene once
    /// the social id request answers, on success or failure.
    /// </summary>
    void RestartLogin(GameObject go, string loginId, string thirdId) {
        SessionManager.GetInstance().SetLoginId(loginId);
        SessionManager.GetInstance().SetThirdId(thirdId);
        SessionManager.GetInstance().SetAccountType(currentSDKType);
        SessionManager.GetInstance().Save();
        SetSocialId(thirdId, ()=>{HTSceneManager.GetInstance().Logout();});
    }

    void CanelBindBack(GameObject go) {
        Logout();
    }

    void ShowFbFirstLoginRewardPanel() {
        if (hasFirstLoginReward) {
            if (firstLoginFbCtr != null) {
                firstLoginFbCtr.Refresh(true);
            }
            else {
                LoginFbRewardPanelController.Create(null, true);
            }
        }
    }

    void SendBindCommand(string thirdId) {
        SocketNetCommand cmd=new SocketNetCommand((short)451, (JsonValue json)=>{BindSuccess(json, thirdId);}, BindFail);
        cmd.SetHost(SocketManager.GetInstance().GetSLBIPAddress());
        cmd.SetPort(SocketManager.GetInstance().GetSLBPort());
        cmd.AddField("uid", SessionManager.GetInstance().GetLoginId());
        cmd.AddField("account", thirdId);
        cmd.AddField("accountType", currentSDKType);
        SocketManager.GetInstance().Send(cmd);
    }

    /// <summary>
    /// Records the binding locally only after the server accepts it, then shows the reward panel if
    /// one is pending.
    /// </summary>
    void BindSuccess(JsonValue json, string thirdId) {
        SessionManager.GetInstance().SetThirdId(thirdId);
        SessionManager.GetInstance().SetAccountType(currentSDKType);
        SessionManager.GetInstance().Save();
        ShowFbFirstLoginRewardPanel();
    }

    /// <summary>
    /// Codes 1050 and 1051 show their own notices; any failure, known or not, ends with an SDK
    /// logout.
    /// </summary>
    void BindFail(JsonValue json) {
        int errorCode = json.Get("sc").GetInt();
        if (errorCode == 1050) {     
            string lang = "facebook_already_bind";
            if (currentSDKType == 108) {
                lang = "weixin_already_bind";
            }
            ConfirmDlg.CreateOnlyConfirm(LanguageManager.GetInstance().GetText(lang));
        }
        else if (errorCode == 1051) {
            ConfirmDlg.CreateOnlyConfirm(LanguageManager.GetInstance().GetText("account_already_bind"));
        }
        Logout();
    }

    public void SetSocialId(string socialId, SystemDelegate.VoidDelegate finishAction) {
        Debug.Log("设置玩家Social ID：" + socialId);
        // Both reply handlers run finishAction, so the caller continues whether or not the request
        // succeeds; a null action means nothing runs.
        SocketNetCommand cmd=new SocketNetCommand((short)25400, (JsonValue json)=>{
            if(finishAction!=null){finishAction.Invoke();}
        }, (JsonValue json)=>{
            if(finishAction!=null){finishAction.Invoke();}
        });
        cmd.SetNoBlock();
        cmd.AddField("facebookId", socialId);
        cmd.AddField("icon", GetImage());
        SocketManager.GetInstance().Send(cmd);
    }

    /// <summary>
    /// 加载好友
    /// </summary>
    /// <param name="isImmediateLoad">If set to <c>true</c> is immediate load.</param>
    public void LoadFriends(bool isImmediateLoad=false) {
        // Without isImmediateLoad the call is skipped when the last load was at most 300 time
        // units ago, e.g. last 1000 and now 1250 gives 250 and returns; the stamp is updated
        // before the SDK type check, so non-102 types also restart the wait.
        if (!isImmediateLoad) {
            if (GameManager.GetInstance().GetCurrentTime() - loadFriendTime <= LOAD_FRIENDS_CACHE_TIME) {
                return;
            }
        }
        loadFriendTime = GameManager.GetInstance().GetCurrentTime();   
        if (currentSDKType == 102) {
            MobileSDK.InvokeSDKMethod(SdkType.GetFBFriends, string.Empty);
        }
    }

    /// <summary>
    /// Replaces the whole friend set from the SDK JSON array; a repeated id is added to the list
    /// again but keeps its first map entry. The server exchange runs after every call, even for an
    /// empty array.
    /// </summary>
    public void SetFriendList(JsonValue json) {
        friendMap.Clear();
        friendThirdIdList.Clear();
        for (int i = 0; i < json.GetLength(); i++) {
            string url = json.Get(i).Get("picture").Get("data").Get("url").GetString();
            string name = json.Get(i).Get("name").GetString();
            string uid = json.Get(i).Get("id").GetString();
            friendThirdIdList.Add(uid);
            SocialFriendInfo info = SocialFriendInfo.Create(name, url, uid);
            if (!friendMap.ContainsKey(uid)) {
                friendMap.Add(uid, info);
            }
        }
        ExchangeData();
    }

    /// <summary>
    /// Time of the last LoadFriends run; it starts at 0, so the first non-immediate call loads
    /// unless the current time is 300 or less.
    /// </summary>
    private long loadFriendTime;

    private void ExchangeData() {
        JsonValue friendJson = JsonUtility.CreateJsonByStrList(friendThirdIdList);
        SocketNetCommand cmd = new SocketNetCommand((short)25401, ExchangeDataSuccess);
        cmd.SetNoBlock();
        cmd.AddField("facebookIds", friendJson);
        SocketManager.GetInstance().SendAsyncCMD(cmd);
    }

    /// <summary>
    /// Only entries whose facebookId is already in friendMap are updated; unknown ids are ignored,
    /// and friends missing from the reply keep only their SDK data.
    /// </summary>
    private void ExchangeDataSuccess(JsonValue json) {
        JsonValue friendInfoJson=json.Get("friendInfo");
        for(int i=0;i<friendInfoJson.GetLength();i++){
            string uid = friendInfoJson.Get(i).Get("facebookId").GetString();
            if (friendMap.ContainsKey(uid)) {
                friendMap[uid].SetUserInfo(friendInfoJson.Get(i));
            }
        }
        FriendPanelManager.GetInstance().RefrashFriendInfo(friendMap);
    }

    //----------分享----------------
    public void GetShareReward() {
        // On success the reward currency is processed and the local share count goes up by one.
        SocketNetCommand cmd = new SocketNetCommand((short)25402, (JsonValue json) => { 
            KnapsackManager.GetInstance().ProcessCurrency(json, true);
            ShareCount++;
        });
        SocketDelayManager.Instance.SendDelay(cmd);
    }

    public Dictionary<string, SocialFriendInfo> GetFirends() {
        return friendMap;
    }

    //---------firstLogin-----------
    public void SetFirstLoginReward(bool val) {
        hasFirstLoginReward = val;
    }

    public void SetShareCount(int value) {
        ShareCount = value;
    }

    //---------图片-----------
    public void SetImage(string url) {
        Debug.Log("设置玩家头像：" + url);
        userImageUrl = url;
        // The icon is applied and refresh_player_icon broadcast only for a non-empty URL while
        // PlayerInfo exists; the URL is stored either way.
        if (!string.IsNullOrEmpty(userImageUrl)&&PlayerInfo.GetInstance()!=null) {
            PlayerInfo.GetInstance().SetIcon(userImageUrl);          
            EventNotificationCenter.GetInstance().Broadcast("refresh_player_icon", userImageUrl);
        }
    }

    public string GetImage() {
        return userImageUrl;
    }

    public int GetSocialType() {
        return currentSDKType;
    }

    public bool IsFacebook() {
        return 102 == currentSDKType;
    }

    /// <summary>
    /// Friend shares use the wx_share_friend text and friend zone shares use fb_share_chanllge;
    /// other types get no description, and the page URL comes from GlobalConfig.wxShareUrl.
    /// </summary>
    public void WXShare(WXShareType type) {
        JsonValue json = JsonValue.Object();
        json.Add("shareType", (int)type);
        json.Add("title", "口袋医院");
        if (type == WXShareType.friend) {
           json.Add("description", LanguageManager.GetInstance().GetText("wx_share_friend"));
        }
        else if (type == WXShareType.friend_zone) {
            json.Add("description", LanguageManager.GetInstance().GetText("fb_share_chanllge"));
        }
        json.Add("webpageUrl", GlobalConfig.GetInstance().wxShareUrl);
        GamePlatform.GetInstance().WXShare(JsonUtility.ToString(json));
    }
}
