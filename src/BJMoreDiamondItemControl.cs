/*
 * Shows one good in the more-diamond shop and turns a click into an order request. Init binds the
 * good, the owning shop controller and the pay type. OnBuy then routes the click by pay type; for
 * the listed third-party types, CreateOrder reports back to OnSuccess or OnFail. The controller's
 * NetEvening flag is shared by every item, so while one order is pending, clicks on any item in
 * that panel are ignored.
 */
using UnityEngine;

public class BJMoreDiamondItemControl : MonoBehaviour 
{
    public CashGoodItemControl infoControl;
    private BJMoreDiamondShopController mControl;
    private CashGoodsInfo mGood;
    ThirdPayType type_;
    public void Init(CashGoodsInfo good,BJMoreDiamondShopController control,int index,ThirdPayType type = ThirdPayType.purchase)
    {
        mGood = good;
        mControl = control;
        type_ = type;
        infoControl.Init(good,index,true,type);
        UIEventListener.Get(gameObject).onClick = OnBuy;
    }

    /// <summary>
    /// Any pay type not named here, including the default purchase, makes the click do nothing.
    /// </summary>
    void OnBuy(GameObject go)
    {
        if(type_ == ThirdPayType.coda_id
            || type_ == ThirdPayType.coda_my
            || type_ == ThirdPayType.mol
            || type_ == ThirdPayType.bluepay_id)
        {
            CallOrderCode(type_.ToString());
        }
        else if(type_ == ThirdPayType.web)
        {
            ShopManager.GetInstance().CallOrderCode(mGood);
        }
    }

    void CallOrderCode(string storeId)
    {
        if(mControl.NetEvening)
        {
            return;
        }
        mControl.NetEvening = true;
        ShopManager.GetInstance().CreateOrder(mGood.id_,OnSuccess,OnFail);
    }



    void OnSuccess(JsonValue json)
    {
        mControl.NetEvening = false;

        string url = json.Get("openUrl").GetString();
        GamePlatform.GetInstance().GoToURL(url);

        UIManager.GetInstance().CloseAllUI(true, true);
    }

    void OnFail(JsonValue json)
    {
        mControl.NetEvening = false;
        // The server status code picks the message key, so sc 7 shows the text stored under
        // "server_sc_7".
        int sc = json.Get("sc").GetInt();
        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc), null, null, string.Empty, string.Empty, false);
    }

    string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}
