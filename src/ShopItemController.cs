/*
 * Drives one shop row: Init lays out the icon, texts and buttons for a ShopCenterConfig by tab and
 * ownership, and the click handlers then buy or apply the item. Item-paid goods go to
 * ShopCenterManager.BuyShop, whose OnBuyEvent reaches every live row; OnBuyCallBack acts only on
 * the matching id. Cash goods are confirmed through ShopManager, which then creates an order, and
 * mNetEvening blocks a second order while one is pending.
 */
using UnityEngine;
/// <summary>
/// 商城item的Controller
/// </summary>
public class ShopItemController : MonoBehaviour {
    /// <summary>
    /// 宠物Icon
    /// </summary>
    public UISprite icon1;
    /// <summary>
    /// 服装icon
    /// </summary>
    public UISprite icon2;
    /// <summary>
    /// 贵宾icon
    /// </summary>
    public UISprite icon3;
    /// <summary>
    /// 道具名字
    /// </summary>
    public UILabel name;
    /// <summary>
    /// 道具描述
    /// </summary>
    public UILabel desc;
    /// <summary>
    /// 消耗道具
    /// </summary>
    public KnapsackItemController costItem;
    /// <summary>
    /// 需要价钱
    /// </summary>
    public UILabel buyDesc;
    /// <summary>
    /// 购买按钮
    /// </summary>
    public UIButton buyBtn;

    public UILabel useDesc;
    /// <summary>
    /// 设定为当前使用
    /// </summary>
    public UIButton useBtn;
    public UILabel selectDesc;
    /// <summary>
    /// 正在使用
    /// </summary>
    public UIButton selectBtn;

    /// <summary>
    /// Tab 1, 2 and 3 roots; Init shows only the one matching curconfig.tab, and only the matching
    /// icon gets the config's sprite.
    /// </summary>
    public GameObject tab1;

    public GameObject tab2;

    public GameObject tab3;
    /// <summary>
    /// 当前项的数据
    /// </summary>
    ShopCenterConfig curconfig;
    /// <summary>
    /// 当前场景皮肤转换成服务器的Id
    /// </summary>
    int skinId;
    /// <summary>
    /// 点击次数该变量保证不能购物
    /// </summary>
    int mClickTimes = 0;
    /// <summary>
    /// 等待服务器返回的同时进行遮蔽
    /// </summary>
    bool mNetEvening = false;
    /// <summary>
    /// 道具的现金支付信息
    /// </summary>
    CashGoodsInfo curGoodInfo;
    /// <summary>
    /// Callback handed on to ChangeSceneSkinOfId when a skin is applied; ShopUIController passes
    /// its Close here.
    /// </summary>
    SystemDelegate.VoidDelegate _closeDel;
    /// <summary>
    /// Buy button sprite captured on the first Init, so later Init calls on the same row can
    /// restore it after the owned-guest branch set Button4.
    /// </summary>
    string buyBtnSpriteName;
    /// <summary>
    /// OnDestroy removes this handler, so the manager keeps no reference to a destroyed row.
    /// </summary>
    void Start() {
        ShopCenterManager.GetInstance().OnBuyEvent += OnBuyCallBack;
        UIEventListener.Get(buyBtn.gameObject).onClick = OnBuy;
        UIEventListener.Get(useBtn.gameObject).onClick = OnUseSkin;
    }
    /// <summary>
    /// 初始化 item
    /// </summary>
    public void Init(ShopCenterConfig config, SystemDelegate.VoidDelegate closeDel = null) {
        curconfig = config;
        _closeDel = closeDel;
        if (buyBtnSpriteName == null) {
            buyBtnSpriteName = buyBtn.GetComponent<UISprite>().spriteName;
        }
        tab1.SetActive(curconfig.tab == 1);
        tab2.SetActive(curconfig.tab == 2);
        tab3.SetActive(curconfig.tab == 3);
        if (curconfig.tab == 1) {
            icon1.spriteName = curconfig.iconName;
        }
        else if (curconfig.tab == 2) {
            icon2.spriteName = curconfig.iconName;
        }
        else if (curconfig.tab == 3) {
            icon3.spriteName = curconfig.iconName;
        }
        icon1.MakePixelPerfect();
        icon2.MakePixelPerfect();
        icon3.MakePixelPerfect();
        name.text = GlobalFormat.GetShopItemName(config.id);
        desc.text = GlobalFormat.GetShopItemDesc(config.id);
        skinId = ShopCenterManager.GetInstance().TransformSceneSkinClientToServer(curconfig.id);
        int currentUseId = ShopCenterManager.GetInstance().GetCurrentUseSceneSkinId();
        // Owned scene skin: cost and buy are hidden, and the row shows either a disabled using
        // marker when this is the current skin or an enabled use button.
        if (curconfig.tab == 2 && ShopCenterManager.GetInstance().isExistSceneSkinOfId(skinId)) {
            costItem.gameObject.SetActive(false);
            buyBtn.gameObject.SetActive(false);
            useBtn.gameObject.SetActive(false);
            selectBtn.gameObject.SetActive(false);
            if (currentUseId == skinId) {
                selectBtn.gameObject.SetActive(true);
                selectDesc.text = LanguageManager.GetInstance().GetText("shop_center_using");
                selectBtn.gameObject.GetComponent<BoxCollider>().enabled = false;
            }
            else {
                useBtn.gameObject.SetActive(true);
                useBtn.GetComponent<UISprite>().spriteName = "Button3";
                useDesc.text = LanguageManager.GetInstance().GetText("shop_center_use");
                useDesc.effectColor = new Color32(17, 146, 41, 255);
                useBtn.gameObject.GetComponent<BoxCollider>().enabled = true;
            }
        }
        else if (curconfig.tab == 3 && ShopManager.GetInstance().IsHaveGuest((SpecialGuest)curconfig.guestId)) {
            costItem.gameObject.SetActive(false);
            useBtn.gameObject.SetActive(false);
            selectBtn.gameObject.SetActive(false);
            buyBtn.gameObject.SetActive(true);
            buyDesc.gameObject.SetActive(true);
            buyDesc.text = LanguageManager.GetInstance().GetText("owned");
            buyDesc.effectColor = new Color(211f / 255f, 121f / 255f, 38f / 255f);
            buyBtn.GetComponent<UISprite>().spriteName = "Button4";
            buyBtn.GetComponent<BoxCollider>().enabled = false;
        }
        else {
            selectBtn.gameObject.SetActive(false);
            useBtn.gameObject.SetActive(false);
            buyBtn.gameObject.SetActive(true);
            buyBtn.GetComponent<UISprite>().spriteName = buyBtnSpriteName;
            if (curconfig.IsCashGood) {
                buyDesc.gameObject.SetActive(true);
                CashGoodsInfo info = ShopManager.GetInstance().GetCashGoodByType((int)curconfig.shopType);
                // The price text comes from the platform using the goods price and IAP id; the
                // return skips the cost item setup below.
                buyDesc.text = GamePlatform.GetInstance().GetPriceText(info.price_, info.iapId_);
                buyBtn.gameObject.GetComponent<BoxCollider>().enabled = true;
                costItem.gameObject.SetActive(false);
                return;
            }
            buyDesc.gameObject.SetActive(false);
            buyBtn.gameObject.GetComponent<BoxCollider>().enabled = true;
            costItem.gameObject.SetActive(true);
            // Only the first cost item is shown; with an empty list the cost widget stays active
            // with whatever it showed before.
            if (config.costInfo.GetCostItems().Count > 0) {
                costItem.Refresh(config.costInfo.GetCostItems()[0]);
            }
        }
    }
    /// <summary>
    /// 现金支付的监听事件
    /// </summary>
    void ClickBuy(CashGoodsInfo goodsInfo) {
        // Ignores clicks while an order request is pending; both order callbacks clear the flag.
        if (mNetEvening) {
            return;
        }
        mNetEvening = true;
        curGoodInfo = goodsInfo;
        ShopManager.GetInstance().CreateOrder(goodsInfo.id_, OnSuccess, OnFail);
    }
    /// <summary>
    /// 生成支付订单信息的成功回调
    /// </summary>
    void OnSuccess(JsonValue json) {
        mNetEvening = false;
        string orderNo = json.Get("orderNo").GetString();
        // The whole order JSON and the goods info stored by ClickBuy go to the platform payment.
        GamePlatform.GetInstance().Pay(json, curGoodInfo);
    }
    /// <summary>
    /// 生成支付订单信息的失败回调
    /// </summary>
    void OnFail(JsonValue json) {
        mNetEvening = false;
        int errorCode = json.Get("sc").GetInt();
        // The error text key is server_sc_ followed by the sc code, e.g. code 5 reads server_sc_5.
        ConfirmDlg.CreateTitleDlg(LanguageManager.GetInstance().GetText("wrong_lab"), LanguageManager.GetInstance().GetText("server_sc_" + errorCode.ToString()));
    }

    /// <summary>
    /// 点击购买的回调
    /// </summary>
    public void OnBuy(GameObject ob) {
        // Item-paid goods first check the first cost item; GotoBuy then runs inside the callback
        // given to IsItemEnough.
        if (curconfig.IsCashGood) {
            GotoBuy();
        }
        else {
            KnapsackManager.GetInstance().IsItemEnough(curconfig.costInfo.GetCostItems()[0], true, (GameObject g) => {
                GotoBuy();
            });
        }
    }

    void GotoBuy() {
        // The first call on a row only shows a click-again tip and counts it; mClickTimes is only
        // ever incremented, so from the second call on every click buys.
        if (mClickTimes < 1) {
            WeakTip.CreateTip(TipOffset.Center, GlobalFormat.GetAgainClickTips("dialog_button_enter"));
            mClickTimes++;
            return;
        }
        if (!curconfig.IsCashGood) {
            ShopCenterManager.GetInstance().BuyShop(curconfig.id);
        }
        else {
            // The cash goods info is looked up by shopType, and OnShopItemClick gets ClickBuy as
            // the step that creates the order.
            curGoodInfo = ShopManager.GetInstance().GetCashGoodByType((int)curconfig.shopType);
            ShopManager.GetInstance().OnShopItemClick(curGoodInfo, ClickBuy);
        }
    }

    /// <summary>
    /// 点击使用的回调
    /// </summary>
    void OnUseSkin(GameObject ob) {
        int currentOfId = ShopCenterManager.GetInstance().GetCurrentUseSceneSkinId();
        if (skinId == currentOfId) {
            return;
        }
        // Stores the new current skin before switching the scene, then refreshes the tab so every
        // row re-runs Init and the using and use buttons swap.
        ShopCenterManager.GetInstance().SetCurrentUseSceneSkinId(skinId);
        QuavaNix.QuavaNixObjManager.instance.ChangeSceneSkinOfId(skinId, _closeDel);
        if (ShopUIController.instance != null) {
            ShopUIController.instance.Refrash(curconfig.tab);
        }
    }
    void OnDestroy() {
        ShopCenterManager.GetInstance().OnBuyEvent -= OnBuyCallBack;
    }
    /// <summary>
    /// 购买回调
    /// </summary>
    public void OnBuyCallBack(int id) {
        // Every row receives each purchase event; only the row whose config id matches reacts.
        if (curconfig.id == id) {
            // A bought scene skin is recorded as owned and applied at once, a bought guest is
            // recorded by guestId, and other tabs only refresh.
            if (curconfig.tab == 2) {
                //购买场景皮肤
                ShopCenterManager.GetInstance().AddNewSceneSkinOfId(skinId);
                //购买之后使用
                ShopCenterManager.GetInstance().SetCurrentUseSceneSkinId(skinId);
                QuavaNix.QuavaNixObjManager.instance.ChangeSceneSkinOfId(skinId, _closeDel);
            }
            else if (curconfig.tab == 3) {
                ShopManager.GetInstance().SetSprcialGuest(curconfig.guestId);
            }
            // Refreshing re-runs Init on each row of the tab, so this row switches to its owned
            // layout.
            if (ShopUIController.instance != null) {
                ShopUIController.instance.Refrash(curconfig.tab);
            }
            BJDebug.LogWarning("购买了" + name.text);
        }
    }
}
