/*
 * Opens the diamond shop panel. Create may first show a diamond-need dialog, then instantiates the
 * prefab under the UI anchor and calls Init. Init fills the labels, loads the diamond-shop cash
 * goods and decides whether the other-payment button shows. InitChild then clones one
 * DiamondItemControl per good and starts a timer that drives RefrashCd. Start wires the
 * other-payment button to the third-party pay selection.
 */
using UnityEngine;

public class DiamondShopController : MonoBehaviour
{
    const string PREFAB_PATH = "GuiPrefab/Shop/DiamonShop";
    public UILabel mTitle;
    public UILabel mTip;
    public GameObject mChild;
    public UIGrid mParent;
    public UILabel cdTime;
    public GameObject moreBtn;
    public UILabel moreBtnLab;
    public GameObject weakOrMouthBtn;
    public UILabel weakOrMouthLabel;
    [HideInInspector]
    public bool NetEvening;

    static UIEventListener.VoidDelegate vw;
    System.Collections.Generic.List<CashGoodsInfo> goods = new System.Collections.Generic.List<CashGoodsInfo>();

    public static void Create(bool tipNotEnough = false, KnapsackItem diamondNeed = null, UIEventListener.VoidDelegate onSuccess = null)
    {
        if (tipNotEnough)
        {
            ConfirmDlg.CreateDiamondNeed(diamondNeed, (go) =>
            {
                PanelCreate();
            }, null, LanguageManager.GetInstance().GetText("buy_item_info"));
        }
        else
        {
            PanelCreate();
        }
    }

    private static void PanelCreate()
    {
        GameObject panel = Object.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(panel, UIManager.GetInstance().GetUIAnchor());
        var control = panel.GetComponent<DiamondShopController>();
        control.Init();
    }
    void Start()
    {
        UIEventListener.Get(moreBtn).onClick = OnMoreRecharge;
    }

    private void Init()
    {
        mTitle.text = LanguageManager.GetInstance().GetText("get_more_diamond");
        mTip.text = LanguageManager.GetInstance().GetText(string.Empty);
        moreBtnLab.text = LanguageManager.GetInstance().GetText("other_payment_tip");
        weakOrMouthLabel.text = LanguageManager.GetInstance().GetText("weak_or_mouth");
        goods = ShopManager.GetInstance().GetCashGoods(CashShopType.DiamondShop);
        moreBtn.SetActive(false);
        // The other-payment button appears only when the player level has reached
        // moreRechargeLevel, the session is not a QA one, the third-party pay server is open and
        // isAndroidThirdPay is positive.
        if (GlobalConfig.GetInstance().moreRechargeLevel <= PlayerInfo.GetInstance().GetLevel() && !SessionManager.GetInstance().IsForQA()
            && SessionManager.GetInstance().IsOpenThirdPayServer() && GlobalConfig.GetInstance().isAndroidThirdPay > 0)
        {
            moreBtn.SetActive(true);
        }
        InitChild();
    }

    void InitChild()
    {
        for (int i = 0; i < goods.Count; ++i)
        {
            CashGoodsInfo good = goods[i];

            GameObject child = NGUITools.AddChild(mParent.gameObject, mChild);

            var ctrl = child.GetComponent<DiamondItemControl>();
            ctrl.Init(good, this, i);
        }

        mParent.Reposition();
        // The timer keeps the first-pay countdown label current through RefrashCd.
        Timer.Create(gameObject, RefrashCd, 0, 1).StartTimer();
    }

    public void RefrashCd(float time)
    {
        // When the first-pay event is closed, the countdown label is hidden and nothing else is
        // done.
        if (!ShopManager.GetInstance().IsFirstPayOpen())
        {
            cdTime.gameObject.SetActive(false);
            return;
        }
        cdTime.gameObject.SetActive(true);
        // This is the number of seconds until the event ends. Above one day (86400 s) only whole
        // days are shown, so 200000 s gives 2. Exactly 86400 or less uses the Timer.GetFormatTime
        // text instead.
        long seconds = ShopManager.GetInstance().mFirstPayEndTime - GameManager.GetInstance().GetCurrentTime();
        string cdText = string.Empty;
        if (seconds > 86400)
        {
            string str = string.Format(LanguageManager.GetInstance().GetText("surplus_time"), seconds / 86400);
            cdText = string.Format(LanguageManager.GetInstance().GetText("first_pay_event"), str);
        }
        else
        {
            cdText = string.Format(LanguageManager.GetInstance()
        .GetText("first_pay_event"), Timer.GetFormatTime(seconds, false));
        }
        cdTime.text = cdText;
    }

    private void OnMoreRecharge(GameObject go)
    {
        ThirdPaySelectController.Create(null, false, true);
    }
}
