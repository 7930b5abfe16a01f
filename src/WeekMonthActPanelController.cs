/*
 * Runs the week and month card panel: each half shows a price and description, then either the
 * owned card's rewards with a claim button or the gift's cost items with a buy button. Create
 * refuses to open below the WeekMonth building's open level; otherwise it instantiates the prefab
 * and calls Init, which wires the buttons, listens for "buy_month_week" and fills both halves.
 * Buying passes through ShopManager's item click, an order request and GamePlatform.Pay, with
 * mNetEvening blocking repeat orders until the server answers. Claiming calls GetGift and, on
 * success, records today's claim and rebuilds that half.
 */
using System.Collections.Generic;
using UnityEngine;
public class WeekMonthActPanelController : MonoBehaviour
{
    private const string PREFAB_PATH = "GuiPrefab/Activity/Panel_WeekMonAct";


    //UI控件
    public GameObject mCloseBtn;
    public GameObject mWeekBuyBtn;
    public GameObject mWeekGetBtn;
    public GameObject mMonthBuyBtn;
    public GameObject mMonthGetBtn;
    public UILabel mWeekBuyLab;
    public UILabel mWeekGetLab;
    public UILabel mMonthBuyLab;
    public UILabel mMonthGetLab;

    public UILabel mWeekTitleLab;
    public UILabel mMonthTltleLab;

    public UILabel mWeekCon1Lab;
    public UILabel mWeekCon2Lab;
    public UILabel mWeekCon3Lab;
    public UILabel mMonthCon1Lab;
    public UILabel mMonthCon2Lab;
    public UILabel mMonthCon3Lab;
    public UIScrollView weekScrollViewRev;
    public UIGrid weekGridRev;
    public KnapsackItemController mWeekRewardNow;

    public UIScrollView monthScrollViewRev;
    public UIGrid monthGridRev;
    public KnapsackItemController mMonthRewardNow;

    //数据
    private CashGoodsInfo weekGoods;
    private CashGoodsInfo monthGoods;
    //不同按钮购买，不同消息处理
    private CashGoodsInfo thisGoods;
    private GoodInfo mWeekGoodInfo;
    private GoodInfo mMonthGoodInfo;
    private List<CashGoodsInfo> weekGoodsList = new List<CashGoodsInfo>();
    private List<CashGoodsInfo> monthGoodsList = new List<CashGoodsInfo>();

    private bool mNetEvening;//网络延迟，防止连点多购买

    public static WeekMonthActPanelController Create()
    {
        // The tip is hidden even when the level check below refuses to open the panel; Create then
        // returns null, so callers must handle null.
        BuildingFuncTipController.instance.HideTip(FixBuildingType.WeekMonth);
        //等级判断
        int requireLv = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.WeekMonth).openLevel_;
        if (PlayerInfo.GetInstance().GetLevel() < requireLv)
        {
            // The message is formatted with requireLv and the name GlobalFormat gives for -12.
            WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("building_level_not_enough"),requireLv, GlobalFormat.GetBuildingName(-12, false)));
            return null;
        }

        GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load(PREFAB_PATH));
        NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
        WeekMonthActPanelController controller = obj.GetComponent<WeekMonthActPanelController>();
        controller.Init();
        return controller;

    }
    private void Init()
    {
        UIEventListener.Get(mCloseBtn).onClick = OnClickClose;
        UIEventListener.Get(mWeekBuyBtn).onClick = OnClickWeekBuy;
        UIEventListener.Get(mMonthBuyBtn).onClick = OnClickMonthBuy;
        UIEventListener.Get(mWeekGetBtn).onClick = OnClickWeekGet;
        UIEventListener.Get(mMonthGetBtn).onClick = OnClickMonthGet;


        EventNotificationCenter.GetInstance().AddListener("buy_month_week",OnBuySuccess);

        InitWeek();
        InitMonth();
    }
    private void InitWeek()
    {

        // The list and GoodInfo are read again on every call, which lets InitWeek also serve as
        // the refresh after a claim or purchase.
        weekGoodsList = ShopManager.GetInstance().GetCashGoods(CashShopType.Weeks);

         mWeekGoodInfo = ShopManager.GetInstance().GetWeekGoodInfo();
        // The loop leaves weekGoods as the last entry of the list; earlier entries are
        // overwritten.
        for (int i = 0; i < weekGoodsList.Count; i++)
        {        
             weekGoods = weekGoodsList[i];
        }

        mWeekBuyLab.text = GamePlatform.GetInstance().GetPriceText(weekGoods.price_, weekGoods.iapId_);

        mWeekGetLab.text = GetText("week_month_get_lab");


        mWeekTitleLab.text = GetText("week_title_lab");
        mWeekCon1Lab.text = string.Format(GetText("week_content1_lab"), weekGoods.continueDays_);
        mWeekCon2Lab.text = string.Format(GetText("week_content2_lab"), weekGoods.continueDays_);

        // A non-null GoodInfo means the card is owned: buy is hidden, the claim button shows
        // exactly when GetIsTodayFinish() is true, and the remaining-days label shows otherwise.
        if (mWeekGoodInfo != null)
        {



            // Seconds to days: an end_ 172800 seconds after the current time gives 2.
            mWeekCon3Lab.text = string.Format(GetText("week_content3_lab"), (mWeekGoodInfo.end_ - GameManager.GetInstance().GetCurrentTime()) / 60 / 60 / 24);
            mWeekBuyBtn.SetActive(false);
            mWeekGetBtn.SetActive(mWeekGoodInfo.GetIsTodayFinish());

            mWeekCon3Lab.gameObject.SetActive(!mWeekGoodInfo.GetIsTodayFinish());

            // Old icons are cleared before new ones are added, so repeated refreshes do not stack
            // items.
            BJUtility.PurgeChildren(weekGridRev.gameObject, true, false);
            //奖励内容
            if (mWeekGoodInfo != null)
            {
                List<KnapsackItem> itemList = mWeekGoodInfo.rewardInfo_.GetItems();
                for (int i = 0; i < itemList.Count; i++)
                {
                    KnapsackItem item = mWeekGoodInfo.rewardInfo_.GetItems()[i];


                    // Each item clones the mWeekRewardNow template under the grid and activates
                    // the copy.
                    GameObject go = NGUITools.AddChild(weekGridRev.gameObject, mWeekRewardNow.gameObject);
                    go.SetActive(true);
                    go.GetComponent<KnapsackItemController>().RefreshLotteryItem(item,0f,false);
                    // The icon is first sized to its sprite, then shrunk to 45% in x and y with z
                    // unchanged.
                    go.GetComponent<KnapsackItemController>().Icon.GetComponent<UISprite>().MakePixelPerfect();
                    go.GetComponent<KnapsackItemController>().Icon.transform.localScale = new Vector3(go.GetComponent<KnapsackItemController>().Icon.transform.localScale.x * 0.45f, go.GetComponent<KnapsackItemController>().Icon.transform.localScale.y * 0.45f, go.GetComponent<KnapsackItemController>().Icon.transform.localScale.z);

                    
                }

                // Reposition lays the newly added children out in the grid.
                weekGridRev.Reposition();
            }
           
        }
        else
        {
            // When the card is not owned the grid shows the gift's cost items; old icons are
            // cleared first.
            BJUtility.PurgeChildren(weekGridRev.gameObject, true, false);
            // Without week goods there are no cost items, so the grid stays empty.
            if (weekGoods != null)
            {
                List<KnapsackItem> itemList = weekGoods.giftInfo_.GetCostItems();
                for (int i = 0; i < itemList.Count; i++)
                {
                    KnapsackItem item = weekGoods.giftInfo_.GetCostItems()[i];


                    GameObject go = NGUITools.AddChild(weekGridRev.gameObject, mWeekRewardNow.gameObject);
                    go.SetActive(true);
                    go.GetComponent<KnapsackItemController>().RefreshLotteryItem(item, 0f, false);
                    go.GetComponent<KnapsackItemController>().Icon.GetComponent<UISprite>().MakePixelPerfect();
                    go.GetComponent<KnapsackItemController>().Icon.transform.localScale = new Vector3(go.GetComponent<KnapsackItemController>().Icon.transform.localScale.x * 0.45f, go.GetComponent<KnapsackItemController>().Icon.transform.localScale.y * 0.45f, go.GetComponent<KnapsackItemController>().Icon.transform.localScale.z);


                }

                weekGridRev.Reposition();
            }
            
        }

    }
    /// <summary>
    /// Mirrors InitWeek, using the month goods, month GoodInfo, month labels and month grid.
    /// </summary>
    private void InitMonth()
    {

        monthGoodsList = ShopManager.GetInstance().GetCashGoods(CashShopType.Month);

        mMonthGoodInfo = ShopManager.GetInstance().GetMonthGoodInfo();
        for (int i = 0; i < monthGoodsList.Count; i++)
        {
            monthGoods = monthGoodsList[i];
        }

        mMonthBuyLab.text = GamePlatform.GetInstance().GetPriceText(monthGoods.price_, monthGoods.iapId_);

        mMonthGetLab.text = GetText("week_month_get_lab");

        mMonthTltleLab.text = GetText("month_title_lab");
        mMonthCon1Lab.text = string.Format(GetText("month_content1_lab"), monthGoods.continueDays_);
        mMonthCon2Lab.text = string.Format(GetText("month_content2_lab"), monthGoods.continueDays_);
        if (mMonthGoodInfo != null)
        {



            mMonthCon3Lab.text = string.Format(GetText("month_content3_lab"), (mMonthGoodInfo.end_ - GameManager.GetInstance().GetCurrentTime()) / 60 / 60 / 24);
            mMonthBuyBtn.SetActive(false);
            mMonthGetBtn.SetActive(mMonthGoodInfo.GetIsTodayFinish());

            mMonthCon3Lab.gameObject.SetActive(!mMonthGoodInfo.GetIsTodayFinish());

            BJUtility.PurgeChildren(monthGridRev.gameObject, true, false);
            //奖励内容
            if (mMonthGoodInfo != null)
            {
                List<KnapsackItem> itemList = mMonthGoodInfo.rewardInfo_.GetItems();
                for (int i = 0; i < itemList.Count; i++)
                {
                    KnapsackItem item = mMonthGoodInfo.rewardInfo_.GetItems()[i];


                    GameObject go = NGUITools.AddChild(monthGridRev.gameObject, mMonthRewardNow.gameObject);
                    go.SetActive(true);
                    go.GetComponent<KnapsackItemController>().RefreshLotteryItem(item,0f,false);
                    go.GetComponent<KnapsackItemController>().Icon.GetComponent<UISprite>().MakePixelPerfect();
                    go.GetComponent<KnapsackItemController>().Icon.transform.localScale = new Vector3(go.GetComponent<KnapsackItemController>().Icon.transform.localScale.x * 0.45f, go.GetComponent<KnapsackItemController>().Icon.transform.localScale.y * 0.45f, go.GetComponent<KnapsackItemController>().Icon.transform.localScale.z);

                }

                monthGridRev.Reposition();
            }

        }
        else
        {
            BJUtility.PurgeChildren(monthGridRev.gameObject, true, false);
            if (monthGoods != null)
            {
                List<KnapsackItem> itemList = monthGoods.giftInfo_.GetCostItems();
                for (int i = 0; i < itemList.Count; i++)
                {
                    KnapsackItem item = monthGoods.giftInfo_.GetCostItems()[i];


                    GameObject go = NGUITools.AddChild(monthGridRev.gameObject, mMonthRewardNow.gameObject);
                    go.SetActive(true);
                    go.GetComponent<KnapsackItemController>().RefreshLotteryItem(item, 0f, false);
                    go.GetComponent<KnapsackItemController>().Icon.GetComponent<UISprite>().MakePixelPerfect();
                    go.GetComponent<KnapsackItemController>().Icon.transform.localScale = new Vector3(go.GetComponent<KnapsackItemController>().Icon.transform.localScale.x * 0.45f, go.GetComponent<KnapsackItemController>().Icon.transform.localScale.y * 0.45f, go.GetComponent<KnapsackItemController>().Icon.transform.localScale.z);


                }

                monthGridRev.Reposition();
            }
           
        }

    }
    private void OnClickClose(GameObject go)
    {

        // Closing is handed to the UIComponent on the same object.
        GetComponent<UIComponent>().End();
    }
    private void OnClickWeekBuy(GameObject go)
    {
        BJDebug.Log("买周卡");
        // thisGoods is set before OnBuy so the later payment uses this card.
        thisGoods = weekGoods;
        OnBuy(weekGoods);
    }
    private void OnClickMonthBuy(GameObject go)
    {
        BJDebug.Log("买月卡");
        thisGoods = monthGoods;
        OnBuy(monthGoods);
    }

    //vip月卡的购买
    private void OnBuy(CashGoodsInfo goodsInfo)
    {
        // ShopManager gets ClickBuy as a callback; the order is only created when it calls back.
        ShopManager.GetInstance().OnShopItemClick(goodsInfo, ClickBuy);

    }
    private void ClickBuy(CashGoodsInfo goodsInfo)
    {
        // mNetEvening is set before the request and cleared in both OnSuccess and OnFail, so a
        // click in between does nothing.
        if (mNetEvening)
        {
            //网络延迟
            return;
        }
        mNetEvening = true;

        ShopManager.GetInstance().CreateOrder(goodsInfo.id_, OnSuccess, OnFail);
    }
    private void OnSuccess(JsonValue json)
    {
        mNetEvening = false;

        string orderId = json.Get("orderNo").GetString();

        // Pays for thisGoods, the card of the last buy button clicked, passing along the server's
        // order JSON.
        GamePlatform.GetInstance().Pay(json, thisGoods);
    }

    private void OnFail(JsonValue json)
    {
        mNetEvening = false;
        // The error code selects a localized message: sc 3, for example, reads key "server_sc_3".
        int sc = json.Get("sc").GetInt();
        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc));
    }

    private void OnClickWeekGet(GameObject go)
    {
        // mWeekGoodInfo is read without a null check; InitWeek activates this button only in the
        // branch where it is non-null.
        ShopManager.GetInstance().GetGift(mWeekGoodInfo.giftId_, OnweekSuccess, OnWeekFail);
    }
    private void OnweekSuccess(JsonValue json)
    {
       // Credits the response's rewards, then records today's claim on ShopManager's week info
       // before InitWeek rebuilds this half from it.
       KnapsackManager.GetInstance().ProcessCurrency(json,true);
        ShopManager.GetInstance().GetWeekGoodInfo().SetIsTodayFinish(1);

        InitWeek();
    }
    private void OnWeekFail(JsonValue json)
    {
        int sc = json.Get("sc").GetInt();
        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc));
    }

    private void OnClickMonthGet(GameObject go)
    {
        // Same flow as the week claim, using the month GoodInfo and rebuilding through InitMonth.
        ShopManager.GetInstance().GetGift(mMonthGoodInfo.giftId_, OnMonthSuccess, OnMonthFail);
    }
    private void OnMonthSuccess(JsonValue json)
    {
        KnapsackManager.GetInstance().ProcessCurrency(json, true);
        ShopManager.GetInstance().GetMonthGoodInfo().SetIsTodayFinish(1);
        InitMonth();
    }
    private void OnMonthFail(JsonValue json)
    {
        int sc = json.Get("sc").GetInt();
        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc));
    }
    /// <summary>
    /// Handler for "buy_month_week": rebuilds both halves so they reflect the shop state after a
    /// purchase.
    /// </summary>
    private void OnBuySuccess()
    {
        InitWeek();
        InitMonth();
    }
    public string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }


}
