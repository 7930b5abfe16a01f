/*
 * Builds the coin shop panel and the buttons inside it. CoinShopController.Create instantiates the
 * prefab under the UI anchor, loads the coin-shop goods and clones one CoinItemControl per good
 * into the grid. Clicking a good shows a confirmation with its diamond cost and coin amount,
 * checks the diamond cost, then sends order command 23000. Every button shares the controller's
 * NetEvening flag, so only one order is in flight at a time, and both server callbacks clear it.
 */
using UnityEngine;

public class CoinItemControl : MonoBehaviour
{
    public GoodItemControl infoControl;

    private CoinShopController mControl;
    private ShopGoodConfig mGood;

    public void Init(ShopGoodConfig good, CoinShopController control, int index)
    {
        mGood = good;
        mControl = control;

        infoControl.Init(good, index);

        // The click handler sits on the whole tile object.
        UIEventListener.Get(gameObject).onClick = OnBuy;
    }

    private void OnBuy(GameObject go)
    {
        string content = string.Format(GetText("buy_coin_confirm_tip"), mGood.costMoney_,
            mGood.num_);
        ConfirmDlg.CreateConfirmAndCancel(content, OnBuy_, null);
    }

    private void OnBuy_(GameObject go)
    {
        RewardInfo rewards = new RewardInfo();
        rewards.AddCostItem(new KnapsackItem(KnapsackType.Diamond, mGood.costMoney_));

        // The order is sent only from this callback, after the diamond cost has been checked.
        KnapsackManager.GetInstance().IsCostInfoEnough(rewards, true, (g) =>
        {
            CallOrderCode();
        });
    }

    private void CallOrderCode()
    {
        // Ignores a second click while a request is pending.
        if (mControl.NetEvening)
            return;
        mControl.NetEvening = true;

        var cmd = new SocketNetCommand(23000, OnSuccess, OnFail);
        cmd.AddField("id", mGood.id_);
        SocketManager.GetInstance().Send(cmd);
    }

    private void OnSuccess(JsonValue json)
    {
        mControl.NetEvening = false;

        // Currency totals are updated from the reply first. Then the num of the first rewardInfo
        // entry is taken as the coins gained and broadcast only when positive, and finally the
        // panel's UIComponent is ended.
        KnapsackManager.GetInstance().ProcessCurrency(json, true);
        JsonValue info = json.Get("rewardInfo");
        int changeMoney = info.Get(0).Get("num").GetInt();
        if (changeMoney > 0)
        {
            EventNotificationCenter.GetInstance().Broadcast<int>("overview_income", changeMoney);
        }
        var uiComponent = mControl.GetComponent<UIComponent>();
        uiComponent.End();
    }

    private void OnFail(JsonValue json)
    {
        mControl.NetEvening = false;
        int sc = json.Get("sc").GetInt();
        // The error text key is built from the server status code, so sc 5 reads "server_sc_5".
        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"),
                                    GetText("server_sc_" + sc));
    }

    private string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}

public class CoinShopController : MonoBehaviour
{
    private const string PREFAB_PATH = "GuiPrefab/Shop/CoinShop";
    public UILabel mTitle;
    public UILabel mTip;
    public GameObject mChild;
    public UIGrid mParent;

    [HideInInspector]
    public bool NetEvening;

    private System.Collections.Generic.List<ShopGoodConfig> goods = new System.Collections.Generic.List<ShopGoodConfig>();

    public static CoinShopController Create(bool tipNotEnough = false)
    {
        CoinShopController control = null;
        if (tipNotEnough)
        {
            // With tipNotEnough the panel is built only after the player confirms the
            // not-enough-money dialog; the cancel callback is null.
            ConfirmDlg.CreateConfirmAndCancel(LanguageManager.GetInstance().GetText("money_not_enough"), (go) =>
            {
                control = PanelCreate();
            }, null);
        }
        else
        {
            control = PanelCreate();
        }

        return control;
    }

    private static CoinShopController PanelCreate()
    {
        GameObject panel = Object.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(panel, UIManager.GetInstance().GetUIAnchor());
        var control = panel.GetComponent<CoinShopController>();
        control.Init();

        return control;
    }

    private void Init()
    {
        mTitle.text = LanguageManager.GetInstance().GetText("get_more_money");
        mTip.text = LanguageManager.GetInstance()
            .GetText(string.Empty);
        goods = ShopManager.GetInstance().GetShopGoods(ShopType.CoinShop);

        InitChild();
    }

    private void InitChild()
    {
        for (int i = 0; i < goods.Count; ++i)
        {
            ShopGoodConfig good = goods[i];

            // Each clone of the mChild template gets its list position, which GoodItemControl uses
            // for the hot and best-value badges.
            GameObject child = NGUITools.AddChild(mParent.gameObject, mChild);

            var ctrl = child.GetComponent<CoinItemControl>();
            ctrl.Init(good, this, i);
        }

        // Lays out the grid once all children exist.
        mParent.Reposition();
    }
}
