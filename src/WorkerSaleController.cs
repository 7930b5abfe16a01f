/*
 * Promotion panel for a discounted clerk. Create instantiates it under the UI anchor, and Init
 * fills the description, discount, price and animation from WorkerSaleManager's current
 * PromoteInfo, then starts an endless back-and-forth walk of the animated sprite. Buying hands the
 * good to ShopManager and closes the panel; the order step is guarded by mNetEvening so that only
 * one order request is pending at a time, success starts platform payment and failure shows an
 * error dialog. The static instance refers to the live panel between Awake and OnDestroy.
 */
using DG.Tweening;
using UnityEngine;

public class WorkerSaleController : MonoBehaviour
{
    public static WorkerSaleController instance = null;
    private const string PREFAB_PATH = "GuiPrefab/Panel_WorkerAct";

	public UISpriteAnimation animation;
	public UILabel priceLab;
	public GameObject anim;
	public UIButton buyBtn;
	public UILabel desc;
	public UILabel tips;
	public UILabel saleOffLab;
    public float animtime;
	
	private Tweener tween;
	private PromoteInfo Info;
	private CashGoodsInfo cashGood;
	private bool mNetEvening = false;
		
    public static WorkerSaleController Create()
    {
        GameObject prefabItem = (GameObject)Instantiate(Resources.Load(PREFAB_PATH));
        NGUIUtility.SetParent(prefabItem, UIManager.GetInstance().GetUIAnchor());
        WorkerSaleController panel = prefabItem.GetComponent<WorkerSaleController>();
        panel.Init();
        return panel;
    }

    void Awake()
    {
        instance = this;       
    }

    void Init()
    {
        UIEventListener.Get(buyBtn.gameObject).onClick = OnBuy;
        Info = WorkerSaleManager.GetInstance().GetPromoteInfo();
		// The leading full-width spaces indent the first line of the description; the text key is
		// chosen by the good type.
		desc.text = "　　　" + LanguageManager.GetInstance().GetText("worker_sale_desc_" + Info.goodType) ;
        tips.text = LanguageManager.GetInstance().GetText("worker_sale_lab");
		saleOffLab.text = GlobalFormat.GetSuperClerkOff(Info.goodType);
		// The sprite animation plays the frames whose names begin with the good's icon name.
		animation.namePrefix = Info.goodInfo.icon_;
		cashGood = Info.goodInfo;
		priceLab.text = GamePlatform.GetInstance().GetPriceText(cashGood.price_, cashGood.iapId_);
		Refresh();
		PlayForward();
    }

    void PlayForward()
    {
        animation.gameObject.transform.localRotation = Quaternion.identity;
        // Moves linearly to x = 211 over animtime seconds; on completion PlayReverse flips the
        // sprite and walks it back to x = -211, and each completion starts the other leg.
        tween = animation.gameObject.transform.DOLocalMove(new Vector3(211F, 115F, 0), animtime, false).SetEase(Ease.Linear);
        tween.OnComplete(PlayReverse);
        tween.Play();
    }

    void PlayReverse()
    {
       animation.gameObject.transform.localRotation = new Quaternion(0f, 180f, 0f, 0f);
       tween = animation.gameObject.transform.DOLocalMove(new Vector3(-211F, 115F, 0), animtime, false).SetEase(Ease.Linear);
       tween.OnComplete(PlayForward);
       tween.Play();
    }

	public void Refresh() {

	}

    void OnDestroy()
    {
        instance = null;
    }

    public void OnBuy(GameObject ob)
    {      
        ShopManager.GetInstance().OnShopItemClick(cashGood, ClickBuy);
		// The panel is closed right after the click is handed to ShopManager.
		base.gameObject.GetComponent<UIComponent>().End();
    }

    private void ClickBuy(CashGoodsInfo goodsInfo)
    {
        // Repeat clicks are ignored while an order request is pending; both result callbacks clear
        // the flag.
        if (mNetEvening)
        {
            return;
        }
        mNetEvening = true;
        ShopManager.GetInstance().CreateOrder(goodsInfo.id_, OnSuccess, OnFail);
    }

    private void OnSuccess(JsonValue json)
    {
        mNetEvening = false;
        string tradeNo = json.Get("orderNo").GetString();
        // The whole order reply is passed to the platform payment along with the good.
        GamePlatform.GetInstance().Pay(json, cashGood);
    }

    private void OnFail(JsonValue json)
    {
        mNetEvening = false;
        // The sc code picks the localized message key, so code 5 reads server_sc_5.
        int errorCode = json.Get("sc").GetInt();
        ConfirmDlg.CreateTitleDlg(
            LanguageManager.GetInstance().GetText("wrong_lab"),
            LanguageManager.GetInstance().GetText("server_sc_" + errorCode),
            null, null, string.Empty, string.Empty, false);
    }
}
