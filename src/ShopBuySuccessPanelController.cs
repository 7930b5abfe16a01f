/*
 * Shows the reward summary after a cash-shop purchase. Create builds the panel from a prefab, and
 * Init looks up the bought good's id from the JSON in each cash-shop catalogue and in the worker
 * promotion, storing any match in a field per category. A worker or guest match also takes effect
 * right there in Init. InitGoods then clears the reward grid and draws only the first non-null
 * category, in this order: diamond, third-party diamond, week, month, promote, worker, guest,
 * build speed-up. The close button ends the panel through its UIComponent.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopBuySuccessPanelController : MonoBehaviour
{
    private const string PREFAB_PATH = "GuiPrefab/Shop/Panel_Shop_Buy_Success";
    public GameObject mCloseBtn;
    public UILabel mcontent3Lab;
    public UILabel[] mcontent1Lab = new UILabel[2];
    public UILabel[] mcontent2Lab = new UILabel[2];
    public UIScrollView ScrollViewRev;
    public UIGrid GridRev;

    /// <summary>
    /// Serves both as the single diamond display and as the template cloned into the grid for week,
    /// month, promote and build speed-up items.
    /// </summary>
    public KnapsackItemController mRewardNow;

    /// <summary>
    /// Worker rewards are cloned from workerRewardTemp and guest rewards from guestRewardTemp
    /// instead of mRewardNow.
    /// </summary>
    public GameObject workerRewardTemp;
    public GameObject guestRewardTemp;

    /// <summary>
    /// The activity bonus slot and its tip are shown only by the two diamond branches while a
    /// RechargeDiscount activity is running.
    /// </summary>
    public KnapsackItemController activityAddReward;
    public UILabel activityAddTip;

    private List<CashGoodsInfo> GoodsListDiamond = new List<CashGoodsInfo>();
    private List<CashGoodsInfo> GoodsListWeek = new List<CashGoodsInfo>();
    private List<CashGoodsInfo> GoodsListmonth = new List<CashGoodsInfo>();
    private List<CashGoodsInfo> GoodsListpromote = new List<CashGoodsInfo>();
    private List<CashGoodsInfo> GoodsListguest = new List<CashGoodsInfo>(); 
    private List<CashGoodsInfo> GoodsListBuildSpeedUp = new List<CashGoodsInfo>();
    /// <summary>
    /// Third-party goods keyed by good id, searched separately from the regular diamond list.
    /// </summary>
    private Dictionary<int, CashGoodsInfo> ThirdGoodsListDiamond = new Dictionary<int, CashGoodsInfo>();

    /// <summary>
    /// Each field holds the matching good from one catalogue, or null if the id was not found
    /// there; InitGoods reads them as an else-if chain, so only one category is drawn even when
    /// several are set.
    /// </summary>
    private CashGoodsInfo DiamondInfo;
    private CashGoodsInfo ThirdDiamondInfo;
    private CashGoodsInfo WeekInfo;
    private CashGoodsInfo MonthInfo;
    private CashGoodsInfo PromoteInfo;
    private CashGoodsInfo WorkerInfo;
    private CashGoodsInfo GuestInfo;
    private CashGoodsInfo BuildSpeedUpItemInfo;

    /// <summary>
    /// Returns null without creating anything when the base panel is not open, so callers must
    /// check the result; the JSON must carry an integer "goodId".
    /// </summary>
    public static ShopBuySuccessPanelController Create(JsonValue json)
    {
        if (!UIManager.GetInstance().IsOpenBasePanel())
        {
            return null;
        }
        GameObject go = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        // The panel is parented under the UI anchor before Init runs, so it is in the hierarchy
        // when its labels and grid are filled.
        NGUIUtility.SetParent(go, UIManager.GetInstance().GetUIAnchor());

        var ctrl = go.GetComponent<ShopBuySuccessPanelController>();
        ctrl.Init(json);

        return ctrl;
    }

    private void Init(JsonValue json)
    {
        // Both labels of each pair receive the same localized string.
        UILabel mcontent1Lab0 = mcontent1Lab[0];
        string text = GetText("shop_buy_success_title_lab");
        mcontent1Lab[1].text = text;
        mcontent1Lab0.text = text;
        UILabel mcontent2Lab0 = mcontent2Lab[0];
        text = GetText("shop_buy_success_middle_lab");
        mcontent2Lab[1].text = text;
        mcontent2Lab0.text = text;
        mcontent3Lab.text = GetText("shop_buy_success_close_lab");
        GoodsListDiamond = ShopManager.GetInstance().GetCashGoods(CashShopType.DiamondShop);
        GoodsListWeek = ShopManager.GetInstance().GetCashGoods(CashShopType.Weeks);
        GoodsListmonth = ShopManager.GetInstance().GetCashGoods(CashShopType.Month);
        GoodsListpromote = ShopManager.GetInstance().GetCashGoods(CashShopType.PromoteShop);
        GoodsListguest = ShopManager.GetInstance().GetCashGoods(CashShopType.UFO);
        GoodsListBuildSpeedUp = ShopManager.GetInstance().GetCashGoods(CashShopType.BuildSpeedUp);
        ThirdGoodsListDiamond = ShopManager.GetInstance().GetThirdCashGoods();
        // The list lookups do not stop at a match, so if an id appeared twice the later entry
        // would win; an id that is not found leaves the field null.
        for (int i = 0; i < GoodsListDiamond.Count; i++)
        {
            if (GoodsListDiamond[i].id_ == json.Get("goodId").GetInt())
            {
                DiamondInfo = GoodsListDiamond[i];
            }
        }
        // Keys in a dictionary are unique, so the first matching key is the only one and the loop
        // can stop there.
        foreach (var thirdGoodsListDiamond in ThirdGoodsListDiamond)
        {
            if (thirdGoodsListDiamond.Key == json.Get("goodId").GetInt())
            {
                ThirdDiamondInfo = thirdGoodsListDiamond.Value;
                break;
            }
        }
        for (int i = 0; i < GoodsListWeek.Count; i++)
        {
            if (GoodsListWeek[i].id_ == json.Get("goodId").GetInt())
            {
                WeekInfo = GoodsListWeek[i];
            }
        }
        for (int i = 0; i < GoodsListmonth.Count; i++)
        {
            if (GoodsListmonth[i].id_ == json.Get("goodId").GetInt())
            {
                MonthInfo = GoodsListmonth[i];
            }
        }
        for (int i = 0; i < GoodsListpromote.Count; i++)
        {
            if (GoodsListpromote[i].id_ == json.Get("goodId").GetInt())
            {
                this.PromoteInfo = GoodsListpromote[i];
            }
        }
        // Checked only while the worker promotion has a good; a match records it and ends the
        // promotion immediately, before anything is drawn.
        if (null != WorkerSaleManager.GetInstance().GetPromoteInfo().goodInfo
          && json.Get("goodId").GetInt()
          == WorkerSaleManager.GetInstance().GetPromoteInfo().goodInfo.id_)
        {
            WorkerInfo = WorkerSaleManager.GetInstance().GetPromoteInfo().goodInfo;
            WorkerSaleManager.GetInstance().EndPromote();
        }
        // A guest purchase is applied here: the guest id from the config for the good's type is
        // marked special, and an open shop screen is refreshed to show it.
        for (int i = 0; i < GoodsListguest.Count; i++)
        {
            if (GoodsListguest[i].id_ == json.Get("goodId").GetInt())
            {
                GuestInfo = GoodsListguest[i];
                ShopManager.GetInstance().SetSprcialGuest(
                    ShopCenterManager.GetInstance().GetCfgByGoodType((int)GuestInfo.type_).guestId);
                if (ShopUIController.instance != null)
                {
                    ShopUIController.instance.OnRefrash();
                }
            }
        }
        for (int i = 0; i < GoodsListBuildSpeedUp.Count; i++)
        {
            if (GoodsListBuildSpeedUp[i].id_ == json.Get("goodId").GetInt())
            {
                BuildSpeedUpItemInfo = GoodsListBuildSpeedUp[i];
            }
        }
        // InitGoods has to run after every lookup above, because it only reads the fields they
        // set.
        UIEventListener.Get(mCloseBtn).onClick = OnClickClose;
        InitGoods();
    }

    private void InitGoods()
    {
        // Old entries are purged first so that repeated rendering never stacks items in the grid.
        BJUtility.PurgeChildren(GridRev.gameObject,true,false);
        // A diamond good whose type_ is not DiamondShop shows nothing and still blocks all later
        // branches, because the chain tests only for null.
        if (DiamondInfo != null)
        {
            if (DiamondInfo.type_ == CashShopType.DiamondShop)
            {
                mRewardNow.gameObject.SetActive(true);
                mRewardNow.GetComponent<KnapsackItemController>().Icon.spriteName = ((int)KnapsackType.Diamond).ToString();
                // Example: money 100, first-pay doubling open with rateReward 2 and this IAP never
                // bought gives 200, plus 10 reward diamonds gives 210 on the main label; with a
                // RechargeDiscount effectValue of 1.5 the bonus slot shows 50 and the medical-ship
                // task is credited 260.
                int num = DiamondInfo.money_;
                if (ShopManager.GetInstance().IsFirstPayOpen()
                    && DiamondInfo.firstPayDouble_ == 1
                    && !ShopManager.GetInstance().IsHaveBuyIap(DiamondInfo.iapId_))
                {
                    num = (int)(num * ShopManager.GetInstance().rateReward);
                }
                // Reward diamonds are added after the first-pay multiplier, so they are never
                // doubled.
                num += DiamondInfo.rewardInfo_.GetItem(KnapsackType.Diamond).num;
                int addValue = 0;
                if (ActivityManager.GetInstance().ContainActivity(ActivityEffectType.RechargeDiscount))
                {
                    activityAddReward.gameObject.SetActive(true);
                    // The main item moves left to make room for the bonus slot beside it; without
                    // the activity it stays centred at x 0.
                    mRewardNow.transform.localPosition = new Vector3(-55, -77, 0);
                    float value =
                        ActivityManager.GetInstance().GetEffect(ActivityEffectType.RechargeDiscount).effectValue;
                    // The bonus is based on the base money only, ignoring doubling and reward
                    // diamonds, and floors fractions: money 99 at 1.5 gives 49.
                    addValue = Mathf.FloorToInt(DiamondInfo.money_ * (value - 1));
                    activityAddReward.Num.text = addValue.ToString();
                    activityAddTip.text = LanguageManager.GetInstance().GetText("activity_bonus");
                }
                else
                {
                    mRewardNow.transform.localPosition = new Vector3(0, -77, 0);
                    activityAddReward.gameObject.SetActive(false);
                }
                mRewardNow.GetComponent<KnapsackItemController>().Num.text = num.ToString();
                // The task is credited with the total including the activity bonus, which the main
                // label leaves out.
                MedicalShipManager.GetInstance().AddMedicalShipTask(MedicalShipTaskAllType.buyDiamond,0,num+addValue);
            }
        }
        else if (ThirdDiamondInfo != null)
        {
            if (ThirdDiamondInfo.type_ == CashShopType.DiamondShop)
            {
                mRewardNow.gameObject.SetActive(true);
                mRewardNow.GetComponent<KnapsackItemController>().Icon.spriteName = ((int)KnapsackType.Diamond).ToString();
                int num = ThirdDiamondInfo.money_;
                if (ShopManager.GetInstance().IsFirstPayOpen()
                    && ThirdDiamondInfo.firstPayDouble_ == 1
                    && !ShopManager.GetInstance().IsHaveBuyIap(ThirdDiamondInfo.iapId_))
                {
                    num = (int)(num * ShopManager.GetInstance().rateReward);
                }
                num += ThirdDiamondInfo.rewardInfo_.GetItem(KnapsackType.Diamond).num;
                int addValue = 0;
                if (ActivityManager.GetInstance().ContainActivity(ActivityEffectType.RechargeDiscount))
                {
                    activityAddReward.gameObject.SetActive(true);
                    mRewardNow.transform.localPosition = new Vector3(-55, -77, 0);
                    float value =
                        ActivityManager.GetInstance().GetEffect(ActivityEffectType.RechargeDiscount).effectValue;
                    addValue = Mathf.FloorToInt(ThirdDiamondInfo.money_ * (value - 1));
                    activityAddReward.Num.text = addValue.ToString();
                    activityAddTip.text = LanguageManager.GetInstance().GetText("activity_bonus");
                }
                else
                {
                    mRewardNow.transform.localPosition = new Vector3(0, -77, 0);
                    activityAddReward.gameObject.SetActive(false);
                }
                mRewardNow.GetComponent<KnapsackItemController>().Num.text = num.ToString();
                MedicalShipManager.GetInstance().AddMedicalShipTask(MedicalShipTaskAllType.buyDiamond,0,num+addValue);
            }
        }
        else if (WeekInfo != null)
        {
            if (WeekInfo.type_ == CashShopType.Weeks)
            {
                // Each gift item is cloned from mRewardNow into the grid; the icon is first sized
                // to its sprite and then shrunk to 40 percent.
                List<KnapsackItem> TItemall2 = WeekInfo.giftInfo_.GetCostItems();
                for (int j = 0; j < TItemall2.Count; j++)
                {
                    var TItemOne2 = WeekInfo.giftInfo_.GetCostItems()[j];
                    GameObject add2 = NGUITools.AddChild(GridRev.gameObject, mRewardNow.gameObject);
                    add2.SetActive(true);
                    add2.GetComponent<KnapsackItemController>().RefreshLotteryItem(TItemOne2, 0, false, KnapsackItemController.NumMod.None);
                    add2.GetComponent<KnapsackItemController>().Icon.GetComponent<UISprite>().MakePixelPerfect();
                    add2.GetComponent<KnapsackItemController>().Icon.transform.localScale = new Vector3(add2.GetComponent<KnapsackItemController>().Icon.transform.localScale.x * 0.4f, add2.GetComponent<KnapsackItemController>().Icon.transform.localScale.y * 0.4f, add2.GetComponent<KnapsackItemController>().Icon.transform.localScale.z);
                }
                // The grid lays out the clones only once all of them have been added.
                GridRev.Reposition(); 
            }
        }
        else if (MonthInfo != null)
        {
            if (MonthInfo.type_ == CashShopType.Month)
            {
                List<KnapsackItem> TItemall2 = MonthInfo.giftInfo_.GetCostItems();
                for (int j = 0; j < TItemall2.Count; j++)
                {
                    var TItemOne2 = MonthInfo.giftInfo_.GetCostItems()[j];
                    GameObject add2 = NGUITools.AddChild(GridRev.gameObject, mRewardNow.gameObject);
                    add2.SetActive(true);
                    add2.GetComponent<KnapsackItemController>().RefreshLotteryItem(TItemOne2, 0, false, KnapsackItemController.NumMod.None);
                    add2.GetComponent<KnapsackItemController>().Icon.GetComponent<UISprite>().MakePixelPerfect();
                    add2.GetComponent<KnapsackItemController>().Icon.transform.localScale = new Vector3(add2.GetComponent<KnapsackItemController>().Icon.transform.localScale.x * 0.4f, add2.GetComponent<KnapsackItemController>().Icon.transform.localScale.y * 0.4f, add2.GetComponent<KnapsackItemController>().Icon.transform.localScale.z);
                }
                GridRev.Reposition(); 
            }
        }
        else if (this.PromoteInfo != null)
        {
            if (this.PromoteInfo.type_ == CashShopType.PromoteShop)
            {
                // The good's base money is appended as a diamond entry so it shows next to the
                // reward items.
                List<KnapsackItem> TItemall2 = this.PromoteInfo.rewardInfo_.GetItems();
                TItemall2.Add(new KnapsackItem(KnapsackType.Diamond,this.PromoteInfo.money_));
                for (int j = 0; j < TItemall2.Count; j++)
                {
                    var TItemOne2 = TItemall2[j];
                    GameObject add2 = NGUITools.AddChild(GridRev.gameObject, mRewardNow.gameObject);
                    add2.SetActive(true);
                    add2.GetComponent<KnapsackItemController>().RefreshLotteryItem(TItemOne2, 0, false, KnapsackItemController.NumMod.None);
                    add2.GetComponent<KnapsackItemController>().Icon.GetComponent<UISprite>().MakePixelPerfect();
                    add2.GetComponent<KnapsackItemController>().Icon.transform.localScale = new Vector3(add2.GetComponent<KnapsackItemController>().Icon.transform.localScale.x * 0.4f, add2.GetComponent<KnapsackItemController>().Icon.transform.localScale.y * 0.4f, add2.GetComponent<KnapsackItemController>().Icon.transform.localScale.z);
                }
                GridRev.Reposition(); 
                // Only the base money counts toward the task here, with no first-pay or activity
                // bonus applied.
                MedicalShipManager.GetInstance().AddMedicalShipTask(MedicalShipTaskAllType.buyDiamond,0,this.PromoteInfo.money_);
            }
        }
        else if (WorkerInfo != null)
        {
            // The WorkerSaleItem receives the item type minus a fixed offset rather than the item
            // itself.
            List<KnapsackItem> TItemall = WorkerInfo.rewardInfo_.GetItems();
            for (int i =0;i<TItemall.Count;i++)
            {
                var TItemOne = TItemall[i];
                GameObject add = NGUITools.AddChild(GridRev.gameObject, workerRewardTemp);
                add.SetActive(true);
                add.GetComponent<WorkerSaleItem>().Refresh((int)TItemOne.type - 400000);
            }
            // The scroll view returns to its start before the grid lays out the new entries.
            ScrollViewRev.ResetPosition();
            GridRev.Reposition();
        }
        else if (GuestInfo!=null)
        {
            // A guest purchase always shows exactly one entry, using the icon name from the config
            // for the good's type.
            GameObject add = NGUITools.AddChild(GridRev.gameObject, guestRewardTemp);
            add.SetActive(true);
            add.GetComponent<GuestItem>().Refresh(
                ShopCenterManager.GetInstance().GetCfgByGoodType((int)GuestInfo.type_).iconName);
            ScrollViewRev.ResetPosition();
            GridRev.Reposition();
        }
        else if (BuildSpeedUpItemInfo!=null)
        {
            // Build speed-up items reuse the mRewardNow template but scale their icons to 70
            // percent instead of 40.
            List<KnapsackItem> itemAll = BuildSpeedUpItemInfo.rewardInfo_.GetItems();
            for (int i = 0; i < itemAll.Count; i++)
            {
                var itemOne = itemAll[i];
                GameObject add = NGUITools.AddChild(GridRev.gameObject, mRewardNow.gameObject);
                add.SetActive(true);
                add.GetComponent<KnapsackItemController>().RefreshLotteryItem(itemOne, 0, false, KnapsackItemController.NumMod.None);
                add.GetComponent<KnapsackItemController>().Icon.GetComponent<UISprite>().MakePixelPerfect();
                add.GetComponent<KnapsackItemController>().Icon.transform.localScale = new Vector3(add.GetComponent<KnapsackItemController>().Icon.transform.localScale.x * 0.7f, add.GetComponent<KnapsackItemController>().Icon.transform.localScale.y * 0.7f, add.GetComponent<KnapsackItemController>().Icon.transform.localScale.z);
            }
            GridRev.Reposition();
        }
    }
    
    /// <summary>
    /// Ends the panel through its UIComponent; no state set in Init is undone here.
    /// </summary>
    private void OnClickClose(GameObject go)
    {
        GetComponent<UIComponent>().End();
    }

    /// <summary>
    /// Looks up localized text for Init's labels.
    /// </summary>
    public string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}
