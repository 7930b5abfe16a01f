/*
 * Builds the shop panel for one pay type. PanelCreate loads and parents the prefab, then Init
 * labels it for the chosen pay type and asks the server for the store's goods. When the reply
 * arrives, each good is recorded both locally and in ShopManager. One item row is then cloned per
 * good and laid out in the grid. Item rows read and set NetEvening on this controller to keep
 * orders one at a time, and RefrashCd separately shows or hides the first-pay countdown.
 */
using UnityEngine;
using System.Collections.Generic;

public class BJMoreDiamondShopController : MonoBehaviour 
{
    private const string PREFAB_PATH = "GuiPrefab/Shop/BJMoreDiamonShop";
    List<CashGoodsInfo> goods = new List<CashGoodsInfo>();
    ThirdPayType type_;
    public UILabel mTitle = null;
    public UILabel mTip = null;
    public GameObject mChild = null;
    public UIGrid mParent = null;
    public UILabel cdTime = null;
    public UILabel backLabel = null;
    public GameObject backGo = null;
    public UISprite paySprite;
 
    [HideInInspector]
    public bool NetEvening = false;

    public static BJMoreDiamondShopController PanelCreate(string storeId,ThirdPayType type = ThirdPayType.purchase)
    {
        GameObject prefab = Object.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(prefab, UIManager.GetInstance().GetUIAnchor());
        BJMoreDiamondShopController handler = prefab.GetComponent<BJMoreDiamondShopController>();
        handler.Init(storeId,type);
        return handler;
    }

    private void Init(string storeId,ThirdPayType type = ThirdPayType.purchase)
    {
        type_ = type;
        // The sprite is looked up by the ThirdPayType value's name, so coda_my selects the sprite
        // named "coda_my".
        paySprite.spriteName = type.ToString();
        paySprite.MakePixelPerfect();
        mTitle.text = LanguageManager.GetInstance().GetText("pay_type");
        backLabel.text = LanguageManager.GetInstance().GetText("return");
        mTip.text = LanguageManager.GetInstance().GetText(string.Empty);
        UIEventListener.Get(backGo).onClick = OnBack;
        RequestGoods(storeId);

    }

    void OnBack(GameObject go)
    {
        GetComponent<UIComponent>().End();
    }

    void RequestGoods(string storeId)
    {
        // Command 301 goes signed to the SLB address and port from SocketManager, with the store
        // id as its only field; only a success callback is given.
        SocketNetCommand netCommand = new SocketNetCommand((short)301, RequestGoodsSuccess, null);
        netCommand.SetHost(SocketManager.GetInstance().GetSLBIPAddress());
        netCommand.SetPort(SocketManager.GetInstance().GetSLBPort());

        netCommand.UseSign();
        netCommand.AddField("storeId",storeId);
        SocketManager.GetInstance().Send(netCommand);
    }

    void RequestGoodsSuccess(JsonValue jsonData)
    {
        JsonValue goodsList = jsonData.Get("goods");
        // Goods are appended in server order, and that order becomes each row's index passed to
        // the item.
        for(int i=0;i<goodsList.GetLength();i++)
        {
            CashGoodsInfo goodInfo = new CashGoodsInfo();
            goodInfo.Init(goodsList.Get(i));
            goods.Add(goodInfo);
            ShopManager.GetInstance().AddThirdCashGoods(goodInfo);
        }
        InitChild();
    }

    void InitChild()
    {
        for(int i=0;i<goods.Count;i++)
        {
            CashGoodsInfo good = goods[i];
            GameObject temp = NGUITools.AddChild(mParent.gameObject,mChild);
            temp.GetComponent<BJMoreDiamondItemControl>().Init(good,this,i,type_);
        }
        // Reposition runs once, after every clone has been added under the grid.
        mParent.Reposition();
    }

    public void RefrashCd(float time)
    {
        if(!ShopManager.GetInstance().IsFirstPayOpen())
        {
            cdTime.gameObject.SetActive(false);
            return;
        }
        cdTime.gameObject.SetActive(true);
        long remain = ShopManager.GetInstance().mFirstPayEndTime - GameManager.GetInstance().GetCurrentTime();

        // Above one whole day the label shows whole days, rounded down: 200000 seconds left gives
        // 200000 / 86400 = 2. Exactly 86400 or less falls to the else branch and shows a formatted
        // clock time instead.
        if(remain > 24*3600)
        {
            string tipDay = string.Format(LanguageManager.GetInstance().GetText("surplus_time"), remain / (24L*3600L));
            
            cdTime.text = string.Format(LanguageManager.GetInstance().GetText("first_pay_event"), tipDay);
        }
        else
        {
            cdTime.text = string.Format(LanguageManager.GetInstance().GetText("first_pay_event"), Timer.GetFormatTime(remain, false));
        }
    }
}
