/*
 * Singleton MonoBehaviour that the game calls for platform-dependent behaviour. It reads the
 * build's platform type from PlatformMetaData and routes login, logout, payment, store lookups and
 * native features either to MobileSDK's native bridge or to in-game controllers and
 * SessionManager. Awake registers the instance and runs Init, which must pick the MobileSDK
 * implementation before any other MobileSDK call can work. Most queries compare GetPlatformType
 * against one PlatformType value, and the store, login and pay paths branch on those checks. It
 * also keeps a per-item localized price table that GetPriceText prefers over the default price
 * format.
 */
using UnityEngine;
using System.Collections.Generic;

public class GamePlatform : MonoBehaviour
{
    /// <summary>
    /// These flags are only stored and returned through their Set/Is accessors, and no method here
    /// branches on them. isInitSDK_ and isExitBox start true, and isLogoutBtn starts false.
    /// </summary>
    private bool isInitSDK_ = true;
    private bool isExitBox = true;
    private bool isLogoutBtn;
    /// <summary>
    /// Channel override from SetChannel. GetChannelName returns it only when the build config marks
    /// a special channel and the override is non-empty.
    /// </summary>
    private string tempChannel;

    /// <summary>
    /// Set in Awake, so GetInstance returns null until a GamePlatform has woken.
    /// </summary>
    private static GamePlatform instance_;


    /// <summary>
    /// Display prices keyed by item id. AddShopLocalizedPrice fills it and GetLocalizedPrice reads
    /// it.
    /// </summary>
    private Dictionary<string, string> mShopLocalizedPrice = new Dictionary<string, string>();
    /// <summary>
    /// ToString of a member gives its name, which GetStoreId and GetDevice send as text.
    /// GetStoreValue sends the numeric position instead: play is 2 and qqweb is 8, so inserting or
    /// reordering members changes those values.
    /// </summary>
    protected enum Store
    {
        third,
        ios,
        play,
        weixin,
        ump,
        uc,
        yyb,
        oppo,

        qqweb,
        vivo,
        huawei,
        xiaomi,
        meizu,
        anzhi,
        jinli,
		dangle,
		lenovo,
    }

    #region format

    protected static string DefaultCurrencyFormat = "NT${0}";



    #endregion format

    #region life
    protected void Awake()
    {
        // A second instance logs an error but still replaces instance_ and runs Init again.
        if (instance_)
        {
            Debug.LogError("Constructor twice!!!");
        }
        instance_ = this;
        instance_.Init();
    }

    public static GamePlatform GetInstance()
    {
        return instance_;
    }

    public void Init()
    {
        // MobileSDK.Init chooses the Android, iOS or dummy implementation by build symbol, and
        // every later MobileSDK call goes through it. The build's SdkType reaches the native side
        // only for third-party SDK builds.
        MobileSDK.Init();
        if (PlatformMetaData.Instance.IsThirdSDK())
        {
            MobileSDK.InitSDK(PlatformMetaData.Instance.SdkType);
        }
    }

    public string GetChannelName()
    {
        // Example: with isSpecialChannel true and SetChannel("abc") called, this returns "abc".
        // With an unset or empty override, or with isSpecialChannel false, it falls back to the
        // build config's channelName.
        if (PlatformMetaData.Instance.buildConfig.isSpecialChannel && !string.IsNullOrEmpty(tempChannel))
        {
            return tempChannel;
        }
        return PlatformMetaData.Instance.buildConfig.channelName;
    }
    public void SetIsExitBox(bool isbool)
    {
        isExitBox = isbool;
    }
    public bool IsExitBox() {
        return isExitBox;
    }

    public void SetLogoutBtn (bool isbool) {
        isLogoutBtn = isbool;
    }

    public bool IsShowLogoutBtn() {
        return isLogoutBtn;
    }

    public void SetChannel(string channel)
    {
        tempChannel = channel;
    }

    public void Startup()
    {
    }

    public void SetInitSDK(bool val)
    {
        isInitSDK_ = val;
    }

    public bool IsInitSDK()
    {
        return isInitSDK_;
    }
    #endregion

    #region login

    public void Login()
    {
        // Third-party SDK builds add the login-again button when a LoginManager exists, then log
        // in natively. IsYYB is the exception and uses the in-game login UI, which non-SDK builds
        // always use.
        if (PlatformMetaData.Instance.IsThirdSDK()) {
            if(LoginManager.GetInstance() != null) {
                LoginManager.GetInstance().CreateLoginAgainButton();
            }
            if (IsYYB()) {
                UserLoginController.Create();
            } else {
                MobileSDK.Login();
            }
        }
        else
        {
            UserLoginController.Create();
        }
    }

    public bool IsLogined()
    {
        // Third-party SDK builds ask the native side. Otherwise, a third id stored in the session
        // counts as logged in.
        if (PlatformMetaData.Instance.IsThirdSDK())
        {
            return MobileSDK.IsLogined();
        }
        else
        {
            return SessionManager.GetInstance().HasThirdId();
        }

    }

    public void Logout()
    {
        // Session and day time are cleared before either branch, so the native logout or the
        // immediate re-login starts from an empty session.
        SessionManager.GetInstance().ClearSession();

        SessionManager.GetInstance().SetDayTimeNull();
        if (PlatformMetaData.Instance.IsThirdSDK())
        {
            MobileSDK.Logout();
        }
        else
        {
            //大厅SDK则直接重登录
            Login();
        }
    }


    public void SetLoginState(bool isLogin)
    {
        MobileSDK.SetLoginState(isLogin);
    }

    public int GetAccountType()
    {
        return (int)SessionManager.GetInstance().GetAccountType();
    }

    #endregion login

    #region lifecycle
    public void Pause()
    {
    }
    #endregion


    #region func
    public void RateApp()
    {
        MobileSDK.RateApp();
    }

    public void Stat(int sdkType, string content)
    {
        MobileSDK.Stat(sdkType, content);
    }
    #endregion

    #region platform

    public bool IsGalrotra()
    {
        return PlatformType.Galrotra == GetPlatformType();
    }

    public bool IsTapTap()
    {
        return PlatformType.TapTap == GetPlatformType();
    }
    /// <summary>
    /// 手Q网页版
    /// </summary>
    /// <returns></returns>
    public bool IsQQWeb()
    {
        return PlatformType.QQWeb == GetPlatformType();
    }

    public bool IsHaoyou()
    {
        return PlatformType.Haoyou == GetPlatformType();
    }

    /// <summary>
    /// True when the platform type matches any one of these fourteen checks. Each check compares
    /// the same GetPlatformType value, so at most one can match. QQWeb, Galrotra, TapTap and
    /// DomesticIos are not in the list.
    /// </summary>
    public bool IsDomesticPlayform()
    {
        if(IsUC() || IsYYB() || IsYijie() || IsOppo() || IsVivo() || IsHuawei() || IsXiaomi() || IsHaoyou() || IsMeizu() || IsAnzhi() || IsQihoo() || IsJinli() || IsDangle() || IsLenovo())
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// A subset of the domestic list containing only these four platform types.
    /// </summary>
    public bool IsSingleGamePlatform()
    {
        if (IsUC() || IsOppo() || IsHaoyou() || IsJinli())
        {
            return true;
        }
        return false;
    }

    public bool IsUC()
    {
        return PlatformType.Uc == GetPlatformType();
    }

    public bool IsYYB()
    {
        return PlatformType.YYB == GetPlatformType();
    }

    public bool IsYijie()
    {
        return PlatformType.Yijie == GetPlatformType();
    }

    public bool IsOppo()
    {
        return PlatformType.Oppo == GetPlatformType();
    }

    public bool IsVivo()
    {
        return PlatformType.Vivo == GetPlatformType();
    }

    public bool IsHuawei()
    {
        return PlatformType.Huawei == GetPlatformType();
    }

    public bool IsXiaomi()
    {
        return PlatformType.Xiaomi == GetPlatformType();
    }

    public bool IsMeizu()
    {
        return PlatformType.Meizu == GetPlatformType();
    }

    public bool IsAnzhi()
    {
        return PlatformType.Anzhi == GetPlatformType();
    }

    public bool IsQihoo()
    {
        return PlatformType.Qihoo == GetPlatformType();
    }

    public bool IsJinli()
    {
        return PlatformType.Jinli == GetPlatformType();
    }

    public bool IsDangle()
    {
        return PlatformType.Dangle == GetPlatformType();
    }

    public bool IsLenovo()
    {
        return PlatformType.Lenovo == GetPlatformType();
    }

    public bool IsDomesticIos() {
        return PlatformType.DomesticIos == GetPlatformType();
    }
    

    /// <summary>
    /// Only QQWeb builds add the eight launch parameters from QQWebManager to the login command:
    /// four as strings and four as ints. Other platforms leave the command unchanged.
    /// </summary>
    public void BeforeLogin(SocketNetCommand loadCommand) {
        if(IsQQWeb()) {
            loadCommand.AddField("openid", QQWebManager.GetInstance().GetParam("openid"));
            loadCommand.AddField("openkey", QQWebManager.GetInstance().GetParam("openkey"));
            loadCommand.AddField("pf", QQWebManager.GetInstance().GetParam("pf"));
            loadCommand.AddField("pfkey", QQWebManager.GetInstance().GetParam("pfkey"));
            loadCommand.AddField("is_yellow_vip", QQWebManager.GetInstance().GetParamInt("is_yellow_vip"));
            loadCommand.AddField("is_yellow_year_vip",QQWebManager.GetInstance().GetParamInt("is_yellow_year_vip"));
            loadCommand.AddField("yellow_vip_level",QQWebManager.GetInstance().GetParamInt("yellow_vip_level"));
            loadCommand.AddField("is_yellow_high_vip",QQWebManager.GetInstance().GetParamInt("is_yellow_high_vip"));
        }
    }
    #endregion platform

    #region pay

    /// <summary>
    /// Adds the same eight QQWeb fields as BeforeLogin, this time to the pay command.
    /// </summary>
    public void BeforePay(SocketNetCommand loadCommand)
    {
        if (IsQQWeb())
        {
            loadCommand.AddField("openid", QQWebManager.GetInstance().GetParam("openid"));
            loadCommand.AddField("openkey", QQWebManager.GetInstance().GetParam("openkey"));
            loadCommand.AddField("pf", QQWebManager.GetInstance().GetParam("pf"));
            loadCommand.AddField("pfkey", QQWebManager.GetInstance().GetParam("pfkey"));
            loadCommand.AddField("is_yellow_vip", QQWebManager.GetInstance().GetParamInt("is_yellow_vip"));
            loadCommand.AddField("is_yellow_year_vip", QQWebManager.GetInstance().GetParamInt("is_yellow_year_vip"));
            loadCommand.AddField("yellow_vip_level", QQWebManager.GetInstance().GetParamInt("yellow_vip_level"));
            loadCommand.AddField("is_yellow_high_vip", QQWebManager.GetInstance().GetParamInt("is_yellow_high_vip"));
        }
    }




    /// <summary>
    /// Galrotra sends the order number straight to the native store only off the China server;
    /// every other path goes through UniPay.
    /// </summary>
    public void Pay(JsonValue jsonData, CashGoodsInfo goodsInfo)
    {
        if (IsGalrotra())
        {
            if (SessionManager.GetInstance().IsChinaServer())
            {
                UniPay(jsonData, goodsInfo);
            }
            else
            {
                MobileSDK.Pay(jsonData.Get("orderNo").GetString(), goodsInfo.iapId_);
            }
           
        }
        else if (IsTapTap())
        {
            UniPay(jsonData, goodsInfo);
        }
        else
        {
            UniPay(jsonData, goodsInfo);
        }
    }

    /// <summary>
    /// 有自己服务端的支方式
    /// </summary>
    /// <param name="jsonData"></param>
    /// <param name="goodsInfo"></param>
    protected void UniPay(JsonValue jsonData, CashGoodsInfo goodsInfo)
    {
        MobileSDKPlatformMsgHandler.Instance.PullBuyInfo();

        JsonValue obj = JsonValue.Object();

        // Every key of the server's order data is copied first, and the item, server, role and
        // player fields below are added to the same object. A null jsonData yields only those
        // added fields.
        if (jsonData != null)
        {
            string[] keys = jsonData.GetKeys();
            for (int i = 0; i < keys.Length; ++i)
            {
                obj.Add(keys[i], jsonData.Get(keys[i]));
            }
        }
        // IsYYB builds also keep the order number in the session, read from the orderNo key of
        // jsonData.
        if (IsYYB())
        {
            SessionManager.GetInstance().orderNo = jsonData.Get("orderNo").GetString();
        }
        obj.Add("itemId", goodsInfo.iapId_);
        obj.Add("itemName", goodsInfo.name_);
        obj.Add("loginId", SessionManager.GetInstance().GetLoginId());
        obj.Add("serverId", SessionManager.GetInstance().GetLastAreaId());
        obj.Add("serverName", SessionManager.GetInstance().GetCurrentServerName());
        obj.Add("roleId", PlayerInfo.GetInstance().GetGpId());
        obj.Add("roleName", PlayerInfo.GetInstance().GetName());
        obj.Add("price", goodsInfo.price_);
        obj.Add("type", goodsInfo.type_.ToString());
        obj.Add("itemName", goodsInfo.name_);
        obj.Add("money", goodsInfo.money_);
        obj.Add("desc", goodsInfo.desc_);
        obj.Add("level", PlayerInfo.GetInstance().GetLevel());
        // Uses an empty string when the player has no society, so the societyName key is always
        // present.
        var societyName = SocietyManager.HasSociety() ? SocietyManager.GetInstance().GetSocietyInfo().societyName : string.Empty;
        obj.Add("societyName", societyName);
        obj.Add("diamond", KnapsackManager.GetInstance().GetItemName(KnapsackType.Diamond));
        obj.Add("vipLevel", PlayerInfo.GetInstance().GetVipLevel());
        obj.Add("createTime", GameManager.GetInstance().GetCurrentTime());

        // The whole object goes to the native side as a single JSON string.
        string str = JsonUtility.ToString(obj);

        MobileSDK.UniPay(str);
    }

    public void PayConfirm(string orderId, string itemId, double price, string extra)
    {
        MobileSDK.PayConfirm(orderId, itemId, price, extra);
    }

    public string GetPushToken() {

        return MobileSDK.GetPushToken();
    }
    #endregion pay

    public void GoToURL(string url)
    {
        MobileSDK.GoURL(url);
    }


    public string GetVerifyServer()
    {
        return string.Empty;
    }


    /// <summary>
    /// true restores the system sleep timeout, so the screen may lock. false keeps the screen on
    /// with NeverSleep.
    /// </summary>
    public void EnableLockScreen(bool val)
    {
        if (val)
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }
        else
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
    }

    public void RestartGame()
    {
        // Routed through the generic InvokeSDKMethod with the SystemRestartGame code and empty
        // content.
        MobileSDK.InvokeSDKMethod((int)SdkType.SystemRestartGame, string.Empty);
    }

    public void ConfirmExit(int isExit)
    {
        MobileSDK.ConfirmExit(isExit);
    }

    public void Exit() {
        MobileSDK.Exit();
    }

    public void LoginGameCenter() {
        MobileSDK.InvokeSDKMethod(106, string.Empty);
    }

    #region interface
    public PlatformType GetPlatformType()
    {
        return PlatformMetaData.Instance.platformType;
    }

    /// <summary>
    /// Returns the member name as text: "qqweb" for QQWeb and "play" for every other platform.
    /// </summary>
    public string GetDevice()
    {
        if(IsQQWeb())
        {
            return Store.qqweb.ToString();
        }
        var store = Store.play;
        return store.ToString();
    }

    /// <summary>
    /// Checks run in order and the first match wins. Yijie, Oppo and Qihoo share "play". Any
    /// platform not listed falls back by server: "weixin" on the China server, otherwise "play".
    /// </summary>
    public string GetStoreId()
    {
		if(IsQQWeb()) {
			return Store.qqweb.ToString();
		}
        if (IsUC())
        {
            return Store.uc.ToString();
        }
        if (IsYYB())
        {
            return Store.yyb.ToString();
        }
        if (IsYijie() || IsOppo() || IsQihoo())
        {
            return Store.play.ToString();
		}
        if (IsVivo())
        {
            return Store.vivo.ToString();
        }

        if(IsHuawei())
        {
            return Store.huawei.ToString();
        }

        if (IsXiaomi())
        {
            return Store.xiaomi.ToString();
        }

        if(IsMeizu())
        {
            return Store.meizu.ToString();
        }

        if(IsAnzhi())
        {
            return Store.anzhi.ToString();
        }

        if(IsJinli())
        {
            return Store.jinli.ToString();
        }

        if(IsDangle())
        {
            return Store.dangle.ToString();
        }

        if(IsLenovo())
        {
            return Store.lenovo.ToString();
        }
        
        if (SessionManager.GetInstance().IsChinaServer())
        {
            return Store.weixin.ToString();
        }
        else
        {
            return Store.play.ToString();
        }

    }

    /// <summary>
    /// Numeric counterpart of GetDevice, following the enum's member order: 8 for QQWeb and 2 for
    /// everything else.
    /// </summary>
    public int GetStoreValue()
    {
		if (IsQQWeb())
		{
			return ((int)Store.qqweb);
		}
        var store = Store.play;
        return (int)store;

    }

    /// <summary>
    /// Only the three platforms that GetStoreId reports as "play" also send a channel name. All
    /// others get an empty string.
    /// </summary>
    public string GetStoreChannel()
    {
        if (IsYijie() || IsOppo() || IsQihoo())
        {
            return GetChannelName();
        }
        return string.Empty;
    }

    /// <summary>
    /// Uses indexer assignment, so a repeated itemId overwrites the earlier price.
    /// </summary>
    public void AddShopLocalizedPrice(string itemId, string price)
    {
        mShopLocalizedPrice[itemId] = price;
    }

    /// <summary>
    /// Returns the live dictionary rather than a copy, so changes made by the caller affect later
    /// lookups.
    /// </summary>
    public Dictionary<string, string> GetShopLocalizedPrice()
    {
        return mShopLocalizedPrice;
    }

    /// <summary>
    /// Example: if AddShopLocalizedPrice stored "$0.99" for "gem_1", GetPriceText(6, "gem_1")
    /// returns "$0.99". For an id with no entry, it returns GetDefaultPrice(6).
    /// </summary>
    public string GetPriceText(float price, string iapId)
    {
        string priceStr = GetDefaultPrice(price);
        string localizedPrice = GetLocalizedPrice(iapId);
        if (!string.IsNullOrEmpty(localizedPrice))
        {
             priceStr = localizedPrice;
        }

        return priceStr;

    }

    /// <summary>
    /// Formats price into the {0} slot of a GlobalConfig pattern, choosing the China or the normal
    /// unit by the session's server.
    /// </summary>
    public string GetDefaultPrice(float price)
    {
        if (SessionManager.GetInstance().IsChinaServer())
        {
            return string.Format(GlobalConfig.GetInstance().priceUnitChina, price);
        }
        else
        {
            return string.Format(GlobalConfig.GetInstance().priceUnitNormal, price);
        }
    }

    public string GetLocalizedPrice(string itemId)
    {
        string price = string.Empty;
        // On a missing id TryGetValue sets price to null, so callers get null rather than an empty
        // string. GetPriceText treats both as absent.
        if (mShopLocalizedPrice != null && mShopLocalizedPrice.Count >= 0)
        {
            mShopLocalizedPrice.TryGetValue(itemId, out price);
        }
        return price;
    }

    #endregion interface

    /// <summary>
    /// Sends content through the generic InvokeSDKMethod using the SdkType share code.
    /// </summary>
    public void WXShare(string content) {
        MobileSDK.InvokeSDKMethod((int)SdkType.weixinSHare, content);
    }
}
