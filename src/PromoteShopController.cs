/*
 * Shows a one-item promotional cash-shop panel and starts its purchase. Create loads the prefab
 * under the UI anchor and calls Init. Init takes the last promote-shop goods entry, fills the
 * reward grid and the labels, and keeps that entry in promoteGoods. OnBuy hands that entry to
 * ShopManager with ClickBuy as the callback. ClickBuy creates a server order, and OnSuccess passes
 * the reply to the platform payment. The mNetEvening flag, set in ClickBuy and cleared by either
 * reply, stops a second order while one is pending.
 */
using System.Collections.Generic;
using UnityEngine;

public class PromoteShopController : MonoBehaviour
{
    private const string PREFAB_PATH = "GuiPrefab/Panel_PromoteShop";

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it refers to the live panel only while one exists.
    /// </summary>
    public static PromoteShopController instance = null;

    public UIButton GetBtn;
    public UILabel priceLab;

    public UIGrid RewardGrid;
    public UILabel title;
    public UILabel desc;
    public UILabel oldPrice;
    public UILabel diamondLab;

    public GameObject rewardItem;
    private CashGoodsInfo promoteGoods;
    private List<CashGoodsInfo> promoteGoodsList = new List<CashGoodsInfo>();
    private GoodInfo mpromoteGoodInfo;
    /// <summary>
    /// True from the moment an order request is sent until OnSuccess or OnFail runs.
    /// </summary>
    private bool mNetEvening = false;

    public static PromoteShopController Create()
    {
        GameObject go = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(go, UIManager.GetInstance().GetUIAnchor());
        PromoteShopController controller = go.GetComponent<PromoteShopController>();

        controller.Init();
        return controller;
    }

    private void Awake()
    {
        instance = this;
        UIEventListener.Get(GetBtn.gameObject).onClick = OnBuy;
    }

    private void Init()
    {
        // Clears any reward items left in the grid from the prefab before new ones are added.
        NGUITools.DestroyChildren(RewardGrid.transform);
        this.promoteGoodsList = ShopManager.GetInstance().GetCashGoods(CashShopType.PromoteShop);
        // After this loop, promoteGoods holds the last entry of the list, so only one goods item
        // is displayed.
        for (int i = 0; i < promoteGoodsList.Count; i++)
        {
            this.promoteGoods = this.promoteGoodsList[i];
        }
        // The diamond amount is shown as the first reward, ahead of the goods' own reward items.
        this.CreateReward(new KnapsackItem(KnapsackType.Diamond, this.promoteGoods.money_));
        for (int i = 0; i < this.promoteGoods.rewardInfo_.GetItems().Count; i++)
        {
            this.CreateReward(this.promoteGoods.rewardInfo_.GetItems()[i]);
        }

        priceLab.text = LanguageManager.GetInstance().GetText("promote_shop_buy_money_lab") + GamePlatform.GetInstance().GetPriceText(promoteGoods.price_, promoteGoods.iapId_);
        title.text = LanguageManager.GetInstance().GetText("promote_shop_title");
        desc.text = LanguageManager.GetInstance().GetText("promote_shop_desc");
        // The struck-through original price comes from a global config value, not from the goods
        // entry.
        oldPrice.text = LanguageManager.GetInstance().GetText("promote_shop_old_price") + GamePlatform.GetInstance().GetDefaultPrice(GlobalConfig.GetInstance().promoteShopOriginalPrice);
        diamondLab.text = this.promoteGoods.money_ + string.Empty;
    }


    private void CreateReward(KnapsackItem item)
    {
        // Each reward is a clone of the rewardItem template, activated because the template may be
        // inactive.
        GameObject go = NGUITools.AddChild(RewardGrid.gameObject, rewardItem);
        go.SetActive(true);
        KnapsackItemController controller = go.GetComponent<KnapsackItemController>();
        UISprite sprite = controller.Icon;
        controller.RefreshLotteryItem(item, 0, false, KnapsackItemController.NumMod.None);
        sprite.MakePixelPerfect();
        // Shrinks the icon to 55% of its pixel-perfect size on x and y, keeping z; for example,
        // 100×80 becomes 55×44.
        sprite.transform.localScale = new Vector3(sprite.transform.localScale.x * 0.55f, sprite.transform.localScale.y * 0.55f, sprite.transform.localScale.z);
    }

	public void OnBuy(GameObject go)
	{		
        ShopManager.GetInstance().OnShopItemClick(this.promoteGoods, this.ClickBuy);
        GetComponent<UIComponent>().End();
	}
    
    private void ClickBuy(CashGoodsInfo goodsInfo)
    {
        // A second click while an order request is in flight is ignored.
        if (mNetEvening)
        {
            return;
        }

        mNetEvening = true;
        ShopManager.GetInstance().CreateOrder(goodsInfo.id_, this.OnSuccess, this.OnFail);
    }

    private void OnSuccess(JsonValue json)
    {
        mNetEvening = false;
        string orderNo = json.Get("orderNo").GetString();
        GamePlatform.GetInstance().Pay(json, this.promoteGoods);
    }

    private void OnFail(JsonValue json)
    {
        // The flag is cleared before the dialog is shown so that the player can try again.
        mNetEvening = false;
        int sc = json.Get("sc").GetInt();
        // The error text key is built from the server status code, for example sc 12 looks up
        // "server_sc_12".
        ConfirmDlg.CreateTitleDlg(LanguageManager.GetInstance().GetText("wrong_lab"), LanguageManager.GetInstance().GetText("server_sc_" + sc), null, null, string.Empty, string.Empty);
    }

    void OnDestroy()
    {
        instance = null;
    }
}
