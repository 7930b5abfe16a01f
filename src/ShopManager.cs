/*
 * Holds shop state for the session: diamond-shop goods from a local config, cash goods and prices
 * from the server, bought-item and gift data, and the promotion and first-pay switches. Init reads
 * the config and subscribes to network events, and Clear unsubscribes. A purchase push on protocol
 * 11 is logged and shown, then a 20008 request refreshes player info, which passes through
 * OnSuccess into NetLoadInfo with mIsBuy set. NetLoadInfo ends by requesting the gift list through
 * CallUpdateGift. Payment starts at OnShopItemClick and then goes either to a web order URL
 * (CallOrderCode) or to a server order (CreateOrder).
 */
using System.Collections.Generic;

public class ShopManager : BaseManager, IBaseManager
{
    /// <summary>
    ///     the path ro the shop config
    /// </summary>
    private const string CONFIG_FILE_NAME = "GameConfigShop";

    /// <summary>
    /// Created on the first GetInstance call and reused after that.
    /// </summary>
    protected static ShopManager instance;

    // Week and month purchase information during a certain period of time
    private GoodInfo mWeekGoodInfo;
    /// <summary>
    /// Filled from the boughtGoodInfo entry whose type is 3; the week info comes from type 4.
    /// </summary>
    private GoodInfo mMonthGoodInfo;

    /// <summary>
    /// OnSuccess sets this just before NetLoadInfo runs, and NetLoadInfo resets it at its end. Only
    /// the refresh that follows a purchase therefore broadcasts buy_month_week and passes bag data
    /// to KnapsackManager.
    /// </summary>
    private bool mIsBuy;

    /// <summary>
    /// IsHaveBuyPromote counts only 1 as bought, and CheckPromote sets the value back to 0.
    /// </summary>
    public int mIsBuyPromote = -1; //-1为无 0没红点,1有

    // switch
    private bool mFirstPaySwitch;
    public int mPromoteSwitch;
    /// <summary>
    /// A set of bit flags, tested by IsHaveGuest and added to by SetSprcialGuest.
    /// </summary>
    public int mSpecialGuest;

    public long mFirstPayEndTime;

    // 首次充值 奖励倍率
    public float rateReward = 1;

    // the shop config key is shop type, value is goods
    private readonly Dictionary<ShopType, List<ShopGoodConfig>> DiamondConfigs =
        new Dictionary<ShopType, List<ShopGoodConfig>>(default(FastEnumIntEqualityComparer<ShopType>));

    /// <summary>
    /// Cash goods grouped by type; cleared and rebuilt on each price load.
    /// </summary>
    private Dictionary<CashShopType, List<CashGoodsInfo>> CashGoods =
        new Dictionary<CashShopType, List<CashGoodsInfo>>(default(FastEnumIntEqualityComparer<CashShopType>));

    /// <summary>
    /// Cash goods keyed by id. Each price load overwrites entries per id without clearing, so ids
    /// from an earlier load stay.
    /// </summary>
    private Dictionary<int, CashGoodsInfo> CashGoodIds = new Dictionary<int, CashGoodsInfo>();

    private Dictionary<string, GiftInfo> GiftDic = new Dictionary<string, GiftInfo>();

    /// <summary>
    /// CheckPromote does nothing until InitTip sets this.
    /// </summary>
    private bool IsInitTip;

    // 已经购买的商品列表
    private List<string> boughtIapList = new List<string>();

    /// <summary>
    /// Filled only by AddThirdCashGoods and returned by reference from GetThirdCashGoods.
    /// </summary>
    private Dictionary<int, CashGoodsInfo> thirdCashGoods = new Dictionary<int, CashGoodsInfo>();

    public static ShopManager GetInstance()
    {
        if (instance == null)
        {
            instance = new ShopManager();
        }
        return instance;
    }

    /// <summary>
    /// Undoes the four subscriptions made in Init and drops the diamond configs; cash goods, gifts
    /// and the bought list stay.
    /// </summary>
    public override void Clear()
    {
        DiamondConfigs.Clear();
        EventNotificationCenter.GetInstance().RemoveListener("upgrade_level",
            CheckPromote);

        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info",
            NetLoadInfo);
        EventNotificationCenter.GetInstance()
            .RemoveListener<JsonValue>("PROTOCOL_MSG_" + 11, GetMsgBug);
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("PROTOCOL_MSG_" + 14, CallUpdateGift);
    }

    public override void ClearData()
    {
        mWeekGoodInfo = null;
    }

    /// <summary>
    /// Loads the config synchronously, then subscribes. It yields once, so the caller's coroutine
    /// resumes on its next step.
    /// </summary>
    public override System.Collections.IEnumerator Init()
    {
        InitShopConfig();

        EventNotificationCenter.GetInstance().AddListener<JsonValue>("PROTOCOL_MSG_" + 14, CallUpdateGift);
        EventNotificationCenter.GetInstance()
            .AddListener("upgrade_level", CheckPromote);

        // 商店里面的月卡信息
        EventNotificationCenter.GetInstance()
            .AddListener<JsonValue>("fetch_player_info", NetLoadInfo);

        EventNotificationCenter.GetInstance()
            .AddListener<JsonValue>("PROTOCOL_MSG_" + 11, GetMsgBug);
        yield return 1;
    }

    /// <summary>
    /// Handles both fetch_player_info and the 20008 reply. When boughtGoodInfo is null, everything
    /// except the mIsBuy block and the gift request is skipped. Week info is cleared first, so a
    /// missing type-4 entry leaves it null, while month info keeps its old value.
    /// </summary>
    private void NetLoadInfo(JsonValue json)
    {
        mWeekGoodInfo = null;
        if (!json.Get("boughtGoodInfo").IsNull())
        {
            JsonValue boughtGoodInfoJson = new JsonValue();
            boughtGoodInfoJson = json.Get("boughtGoodInfo");

            // bought iap list
            JsonValue boughtIap = json.Get("boughtIapInfo");
            InitBoughtIapInfo(boughtIap);

            if (!json.Get("noviceDeals").IsNull())
            {
                mIsBuyPromote = json.Get("noviceDeals").GetInt();
            }

            if (!json.Get("firstPaySwitch").IsNull())
            {
                mFirstPaySwitch = json.Get("firstPaySwitch").GetBoolean();
            }

            if (!json.Get("firstPayEndTime").IsNull())
            {
                mFirstPayEndTime = json.Get("firstPayEndTime").GetLong();
            }

            if (!json.Get("rateOf1stPay").IsNull())
            {
                rateReward = json.Get("rateOf1stPay").GetFloat();
            }

            if (!json.Get("specialGuest").IsNull())
            {
                mSpecialGuest = json.Get("specialGuest").GetInt();
            }

            if (!json.Get("promotionSwitch_1").IsNull())
            {
                mPromoteSwitch = json.Get("promotionSwitch_1").GetInt();
                // A value of 1 sends a promote-gift request to the server, and the handler for its
                // reply does nothing.
                if (mPromoteSwitch == 1)
                {
                    GetPromoteGift();
                }
            }
            if (MainUIController.instance != null)
            {
                // The gift bag shows whenever mIsBuyPromote is not 1.
                MainUIController.instance.ActiveGiftBag(!IsHaveBuyPromote());
            }

            // A later entry of the same type overwrites an earlier one.
            for (int i = 0; i < boughtGoodInfoJson.GetLength(); i++)
            {
                if (boughtGoodInfoJson.Get(i).Get("type").GetInt() == 4)
                {
                    mWeekGoodInfo = new GoodInfo(boughtGoodInfoJson.Get(i));
                }
                if (boughtGoodInfoJson.Get(i).Get("type").GetInt() == 3)
                {
                    mMonthGoodInfo = new GoodInfo(boughtGoodInfoJson.Get(i));
                }
            }
        }

        if (mIsBuy)
        {
            EventNotificationCenter.GetInstance().Broadcast("buy_month_week");
            if (!json.Get("bagInfo").IsNull())
            {
                KnapsackManager.GetInstance().BuySuccess(json);
            }
        }
        mIsBuy = false;
        // The argument is unused, so a gift refresh is queued whatever happened above.
        CallUpdateGift(null);
    }

    public void InitBoughtIapInfo(JsonValue boughtIapInfo)
    {
        JsonUtility.CopyJsonToStringList(boughtIapInfo, boughtIapList);
    }

    /// <summary>
    /// True only when the switch is on and the end time is still ahead of the game clock.
    /// </summary>
    public bool IsFirstPayOpen()
    {
        if (mFirstPaySwitch && mFirstPayEndTime > GameManager.GetInstance().GetCurrentTime())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Also serves as the listener for protocol 14. It ignores its argument and queues request
    /// 21800, whose reply OnGetUpdateGift merges.
    /// </summary>
    private void CallUpdateGift(JsonValue json)
    {
        SocketNetCommand netCommand = new SocketNetCommand(21800,
            OnGetUpdateGift);
        SocketDelayManager.Instance.SendDelay(netCommand, true);
    }

    /// <summary>
    /// Merges gifts by giftId: new ids are added and known ids replaced. Gifts absent from the
    /// reply are kept until RemoveGift removes them.
    /// </summary>
    public void OnGetUpdateGift(JsonValue json)
    {
        JsonValue giftJson = json.Get("gifts");

        for (int i = 0; i < giftJson.GetLength(); i++)
        {
            GiftInfo info = new GiftInfo(giftJson.Get(i));
            if (!GiftDic.ContainsKey(info.giftId))
            {
                GiftDic.Add(info.giftId, info);
            }
            else
            {
                GiftDic[info.giftId] = info;
            }
        }
    }

    public bool IsHaveGift()
    {
        // The keys are copied to a list, and the loop returns true at the first active gift.
        List<string> list = new List<string>(GiftDic.Keys);
        for (int i = 0; i < list.Count; i++)
        {
            if (GiftDic[list[i]].IsActive())
            {
                return true;
            }
        }
        return false;
    }

    public void RemoveGift(string id)
    {
        if (GiftDic.ContainsKey(id))
        {
            GiftDic.Remove(id);
        }
    }

    /// <summary>
    /// Returns the first active gift in dictionary enumeration order, or null when none is active.
    /// </summary>
    public GiftInfo GetGiftInfo()
    {
        List<string> list = new List<string>(GiftDic.Keys);
        for (int i = 0; i < list.Count; i++)
        {
            if (GiftDic[list[i]].IsActive())
            {
                return GiftDic[list[i]];
            }
        }
        return null;
    }

    /// <summary>
    /// Sends 21801 with giftId. Success and failure go only to the caller's callbacks, so GiftDic
    /// is not touched here.
    /// </summary>
    public void GetGift(string giftId, SystemDelegate.NetDelegate OnSuessFun = null,
        SystemDelegate.NetDelegate OnFail = null)
    {
        var netCommand = new SocketNetCommand(21801, OnSuessFun, OnFail);
        netCommand.AddField("giftId", giftId);
        SocketDelayManager.Instance.SendDelay(netCommand, true);
    }

    public void GetPromoteGift()
    {
        SocketNetCommand netCommand = new SocketNetCommand(23150,
            OnGetPromoteGift, OnFail);
        SocketDelayManager.Instance.SendDelay(netCommand, true);
    }

    private void OnGetPromoteGift(JsonValue json)
    {
    }

    /// <summary>
    /// Handles the purchase push on protocol 11. It builds a PayConfirm stat with the order and
    /// item ids, places a hired worker when addWorker is present, shows the success panel, and then
    /// asks 20008 for fresh player info.
    /// </summary>
    private void GetMsgBug(JsonValue json)
    {
        JsonValue jsonV = new JsonValue();

        if (json.Get("orderNo") != null)
            jsonV.Add("orderId", ((JsonValue)json.Get("orderNo")).ToString());
        if (json.Get("goodId") != null)
            jsonV.Add("itemId", ((JsonValue)json.Get("goodId")).ToString());
        // The price, money and name fields depend on LoadAppShopPrice having filled CashGoodIds;
        // for an unknown good the stat carries only the ids.
        if (GetCashGoodsId(json.Get("goodId").GetInt()) != null)
        {
            CashGoodsInfo info = GetCashGoodsId(json.Get("goodId").GetInt());
            jsonV.Add("price", info.price_);
            jsonV.Add("money", info.money_);
            jsonV.Add("name", info.name_);
        }

        // 雇佣成员消息跳转
        if (!json.Get("addWorker").IsNull())
        {
            // Steps, in order: find an unhired clerk of the same type, fill it from the payload,
            // register it, add 10 to the main line value, place and focus it, stop its AI, then
            // record the recruit.
            var ci = new ClerkInfo(json.Get("addWorker"));
            var c = ClerkManager.GetInstance().GetNotRecruitClerkByType(ci.config.quavaNixType);
            var info = c.InitMyInfo(json.Get("addWorker"));
            ClerkManager.GetInstance().CreateAClerk(info);
            MainLineManager.GetInstance().AddMainLineValue(10);
            c.Down();
            QuavaNix.QuavaNixObjManager.instance.FocusObj(c);
            c.mainAI.Terminate();
            ClerkManager.GetInstance().RecruitEliteSuccess(c);
            OverviewManager.GetInstance().CallRecruit(info.uId, info.nameKey, GameManager.GetInstance().GetCurrentTime());
        }
        StatManager.GetInstance().OnStat(StatType.PayConfirm, jsonV);

        ShopBuySuccessPanelController.Create(json);

        // Sent straight through SocketManager rather than through the delayed queue that the gift
        // requests use.
        var netCmd = new SocketNetCommand(20008, OnSuccess, OnFail);
        SocketManager.GetInstance().Send(netCmd);
    }

    private void OnSuccess(JsonValue json)
    {
        mIsBuy = true;
        NetLoadInfo(json);
    }

    /// <summary>
    /// Maps the server code to a text key; for example, sc 5 reads the text for server_sc_5.
    /// </summary>
    private void OnFail(JsonValue json)
    {
        int sc = json.Get("sc").GetInt();
        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc));
    }

    public GoodInfo GetWeekGoodInfo()
    {
        return mWeekGoodInfo;
    }
    public GoodInfo GetMonthGoodInfo()
    {
        return mMonthGoodInfo;
    }

    /// <summary>
    /// Asks the SLB host and port, not the game server, for the prices of this store. Global error
    /// handling and the GID field are turned off for this request.
    /// </summary>
    public void LoadAppShopPrice()
    {
        var cmd = new SocketNetCommand(301,
            LoadAppShopPriceSuccess);
        cmd.SetHost(SocketManager.GetInstance().GetSLBIPAddress());
        cmd.SetPort(SocketManager.GetInstance().GetSLBPort());
        cmd.SetDoGlobalHandle(false);
        cmd.UnAddGID();
        cmd.AddField("storeId", GamePlatform.GetInstance().GetStoreId());
        SocketManager.GetInstance().SendAsyncCMD(cmd);
    }

    /// <summary>
    /// Rebuilds CashGoods by type, updates CashGoodIds, and passes every good's iap id to the
    /// native SDK as one JSON array string.
    /// </summary>
    private void LoadAppShopPriceSuccess(JsonValue jsonData)
    {
        JsonValue iapIdArray = JsonValue.Array();

        JsonValue goods = jsonData.Get("goods");

        //清空
        CashGoods.Clear();

        for (int i = 0; i < goods.GetLength(); i++)
        {
            CashGoodsInfo info = new CashGoodsInfo();
            info.Init(goods.Get(i));
            if (!CashGoods.ContainsKey(info.type_))
            {
                CashGoods[info.type_] = new List<CashGoodsInfo>();
            }
            CashGoods[info.type_].Add(info);

            CashGoodIds[info.id_] = info;
            iapIdArray.Add(info.iapId_);
        }

        string iapIdListStr = JsonUtility.ToString(iapIdArray);

        if (string.IsNullOrEmpty(iapIdListStr))
            return;

        MobileSDK.LoadAppShop(iapIdListStr);
    }


    /// <summary>
    /// Reads the root array of the local config and groups each good under its shopType_; a missing
    /// or null config leaves the map empty.
    /// </summary>
    private void InitShopConfig()
    {
        JsonValue jsonData = BJUtility.LoadJsonConfig(CONFIG_FILE_NAME);
        if (jsonData == null || jsonData.IsNull())
        {
            return;
        }

        jsonData = jsonData.Get("root");

        for (int i = 0; i < jsonData.GetLength(); i++)
        {
            JsonValue jsonGood = jsonData.Get(i);
            ShopGoodConfig config = new ShopGoodConfig();
            config.Init(jsonGood);
            ShopType type = (ShopType)config.shopType_;
            if (!DiamondConfigs.ContainsKey(type))
            {
                DiamondConfigs[type] = new List<ShopGoodConfig>();
            }
            DiamondConfigs[type].Add(config);
        }
    }

    /// <summary>
    /// Returns the stored list itself, so a caller that changes it changes the config. Unknown
    /// types get a fresh empty list.
    /// </summary>
    public List<ShopGoodConfig> GetShopGoods(ShopType type)
    {
        List<ShopGoodConfig> configs = new List<ShopGoodConfig>();
        if (DiamondConfigs.ContainsKey(type))
        {
            configs = DiamondConfigs[type];
        }
        return configs;
    }

    /// <summary>
    /// Same contract as GetShopGoods: the stored list for a known type, otherwise a new empty one.
    /// </summary>
    public List<CashGoodsInfo> GetCashGoods(CashShopType type)
    {
        List<CashGoodsInfo> goods = new List<CashGoodsInfo>();
        if (CashGoods.ContainsKey(type))
        {
            goods = CashGoods[type];
        }
        return goods;
    }

    public void AddThirdCashGoods(CashGoodsInfo info)
    {
        thirdCashGoods[info.id_] = info;
    }

    public Dictionary<int, CashGoodsInfo> GetThirdCashGoods()
    {
        return thirdCashGoods;
    }

    public CashGoodsInfo GetCashGoodsId(int id)
    {
        if (CashGoodIds.ContainsKey(id))
        {
            return CashGoodIds[id];
        }
        return null;
    }

    /// <summary>
    /// Appends like InitShopConfig does and never clears, so loading the same goods twice lists
    /// them twice.
    /// </summary>
    public void InitGoods(JsonValue json)
    {
        for (int i = 0; i < json.GetLength(); i++)
        {
            JsonValue jsonGood = json.Get(i);
            ShopGoodConfig config = new ShopGoodConfig();
            config.Init(jsonGood);
            ShopType type = (ShopType)config.shopType_;
            if (!DiamondConfigs.ContainsKey(type))
            {
                DiamondConfigs[type] = new List<ShopGoodConfig>();
            }
            DiamondConfigs[type].Add(config);
        }
    }

    /// <summary>
    /// A linear search over CashGoodIds; when several goods share a type, which one comes back
    /// follows dictionary order.
    /// </summary>
    public CashGoodsInfo GetCashGoodByType(int type)
    {
        List<int> list = new List<int>(CashGoodIds.Keys);
        for (int i = 0; i < list.Count; i++)
        {
            if (CashGoodIds[list[i]].type_ == (CashShopType)type)
            {
                return CashGoodIds[list[i]];
            }
        }
        return null;
    }

    /// <summary>
    /// An exact, case-sensitive match against the list filled by InitBoughtIapInfo.
    /// </summary>
    public bool IsHaveBuyIap(string iap)
    {
        for (int i = 0; i < boughtIapList.Count; i++)
        {
            if (boughtIapList[i].Equals(iap))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A bit test: with mSpecialGuest at 5 (bits 1 and 4), type 4 gives true and type 2 gives
    /// false.
    /// </summary>
    public bool IsHaveGuest(SpecialGuest type)
    {
        if ((mSpecialGuest & (int)type) != 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds the flag only when none of its bits are set yet. With 1 stored, value 2 gives 3, but
    /// value 3 is ignored because bit 1 overlaps.
    /// </summary>
    public void SetSprcialGuest(int value)
    {
        if ((mSpecialGuest & value) != 0)
        {
            return;
        }

        mSpecialGuest += value;
    }

    public bool IsHaveBuyPromote()
    {
        return mIsBuyPromote == 1;
    }

    public void SetPromoteRec(int value)
    {
        mIsBuyPromote = value;
    }

    /// <summary>
    /// Listener for upgrade_level, active only after InitTip. Every fifth level re-arms the
    /// promote: level 10 sets it to 0 and shows the gift bag, while level 11 does nothing.
    /// </summary>
    public void CheckPromote()
    {
        if (!IsInitTip)
        {
            return;
        }

        if (PlayerInfo.GetInstance().GetLevel() % 5 == 0)
        {
            SetPromoteRec(0);
            if (MainUIController.instance != null)
            {
                MainUIController.instance.ActiveGiftBag(true);
            }
        }
    }

    public void InitTip()
    {
        IsInitTip = true;
    }

    public string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }

    public delegate void CashGoodDelegate(CashGoodsInfo info);

    // on Buy
    public void OnShopItemClick(CashGoodsInfo info, CashGoodDelegate callback)
    {
        // Opens the third-party pay picker only when the server enables it, the config value is
        // positive and the session is not for QA. In that case the callback is not called.
        if (SessionManager.GetInstance().IsOpenThirdPayServer() && GlobalConfig.GetInstance().isAndroidThirdPay > 0
            && !SessionManager.GetInstance().IsForQA())
        {
            ThirdPaySelectController.Create(info, true);
        }
        else
        {
            if (callback != null)
            {
                callback(info);
            }
        }
    }

    /// <summary>
    /// Builds a signed web-pay request. The order fields go under root, and the MD5 of root's JSON
    /// plus a fixed suffix becomes sign. The whole object is then Base64-encoded, URL-escaped, put
    /// into the configured URL format and opened.
    /// </summary>
    public void CallOrderCode(CashGoodsInfo mGood)
    {
        JsonValue json = JsonValue.Object();
        JsonValue root = JsonValue.Object();
        root.Add("gpId", PlayerInfo.GetInstance().GetGpId());
        root.Add("gpName", PlayerInfo.GetInstance().GetName());
        root.Add("loginId", SessionManager.GetInstance().GetLoginId());
        root.Add("gameId", 20000);
        root.Add("areaId", SessionManager.GetInstance().GetLastAreaId());
        root.Add("areaName", SessionManager.GetInstance().GetCurrentServerName());
        root.Add("goodId", mGood.id_);
        root.Add("goodName", mGood.name_);
        root.Add("price", mGood.price_);
        root.Add("time", GameManager.GetInstance().GetCurrentTime());

        json.Add("root", root);

        string sign = Md5Sum.Encode(JsonUtility.ToString(root) + "YOUR_SIGN_KEY");
        json.Add("sign", sign);

        string jsonStr = BJUtility.EncodeBase64(JsonUtility.ToString(json));
        string str = UnityEngine.WWW.EscapeURL(jsonStr);

        string url = string.Format(GlobalConfig.GetInstance().bjWebUrlFormat, str);
        //安卓
        GamePlatform.GetInstance().GoToURL(url);
    }

    /// <summary>
    /// Sends order request 302 for goodId to the SLB host with account, area, store and role
    /// fields, and the YYB branch adds its session values and zone. BeforePay may change the
    /// command before it is sent, and the reply goes to the caller's callbacks.
    /// </summary>
    public void CreateOrder(int goodId, SystemDelegate.NetDelegate suc, SystemDelegate.NetDelegate fail)
    {
        var cmd = new SocketNetCommand(302, suc, fail);
        cmd.SetHost(SocketManager.GetInstance().GetSLBIPAddress());
        cmd.SetPort(SocketManager.GetInstance().GetSLBPort());
        cmd.AddField("loginId", SessionManager.GetInstance().GetLoginId());
        cmd.AddField("accountType", GamePlatform.GetInstance().GetAccountType());
        cmd.AddField("areaId", SessionManager.GetInstance().GetLastAreaId());
        cmd.AddField("goodId", goodId);
        cmd.AddField("channel", GamePlatform.GetInstance().GetStoreChannel());
        cmd.AddField("storeId", GamePlatform.GetInstance().GetStoreId());
        cmd.AddField("roleName", PlayerInfo.GetInstance().GetName());

        if (GamePlatform.GetInstance().IsYYB())
        {
            cmd.AddField("type", SessionManager.GetInstance().type);
            cmd.AddField("openId", SessionManager.GetInstance().openId);
            cmd.AddField("openKey", SessionManager.GetInstance().openKey);
            cmd.AddField("txpf", SessionManager.GetInstance().pf);
            cmd.AddField("pfKey", SessionManager.GetInstance().pfkey);
            cmd.AddField("zoneId", SessionManager.GetInstance().GetCurrentServerId());
        }

        GamePlatform.GetInstance().BeforePay(cmd);
        SocketManager.GetInstance().Send(cmd);
    }
}
