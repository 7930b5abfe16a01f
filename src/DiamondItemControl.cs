/*
 * Shows one diamond purchase entry and turns a click on it into an order request. The shop
 * controller's NetEvening flag blocks further requests until the success or failure callback
 * clears it. On success, the reply goes to the platform payment step and the shop UI is ended.
 */
using UnityEngine;

/// <summary>
/// 钻石充值,商品条目控制
/// </summary>
public class DiamondItemControl : MonoBehaviour
{
    #region Component
    public CashGoodItemControl infoControl;
    
    #endregion

    #region Property

    /// <summary>
    /// Set only by Init, which must run before any click, since the buy path dereferences it.
    /// </summary>
    private DiamondShopController mControl;
    private CashGoodsInfo mGood;

    #endregion

    #region Initialize

    /// <summary>
    /// 初始化商品
    /// </summary>
    public void Init( CashGoodsInfo good, DiamondShopController control, int index )
    {
        this.mGood = good;
        this.mControl = control;
        infoControl.Init(good, index, false);
        // Assignment replaces any earlier handler, so calling Init again does not stack clicks.
        UIEventListener.Get(this.gameObject).onClick = OnBuy;
    }
    #endregion

    #region UI Event

    /// <summary>
    /// 点击购买按钮
    /// </summary>
    private void OnBuy( GameObject go )
    {
        // 获取订单
        CallOrderCode();
    }

    #endregion

    #region UI Control

    #endregion

    #region Logic Control

    /// <summary>
    /// 获取下单Id
    /// </summary>
    private void CallOrderCode()
    {
        // 网络通讯中
        if (mControl.NetEvening)
            return;
        // Raised before the request so a second tap meanwhile returns early.
        mControl.NetEvening = true;
        // 商品下单
        ShopManager.GetInstance().CreateOrder(mGood.id_, OnSuccess, OnFail);
    }
    // 下单成功
    private void OnSuccess( JsonValue json )
    {
        mControl.NetEvening = false;

        string order = json.Get("orderNo").GetString();
        GamePlatform.GetInstance().Pay(json, mGood);
        mControl.GetComponent<UIComponent>().End();
    }

    // 下单失败
    private void OnFail( JsonValue json )
    {
        mControl.NetEvening = false;
        int sc = json.Get("sc").GetInt();
        // The failure code picks the message key, e.g. sc 3 reads "server_sc_3".
        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc), null, null, string.Empty, string.Empty, false);
    }

    private string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }

    #endregion
}
