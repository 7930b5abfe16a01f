/*
 * Builds modal confirmation dialogs from one prefab. Each static Create* factory instantiates the
 * prefab through Create, optionally raises it to a top layer, then calls Init. Init takes a
 * DlgType that decides which buttons, labels, cost icon and reward grid are shown. Confirm-style
 * clicks go to OnConfirm, which for cost or reward dialogs first asks KnapsackManager whether the
 * player has enough, passing OnConfirmFin as the follow-up. Cancel and close clicks go to OnClose.
 * A DiamondBuyItem dialog's buy button goes to OnCost, which checks diamonds and sends a buy
 * request whose success handler fires the confirm delegate and ends the dialog.
 */
using UnityEngine;

public class ConfirmDlg : MonoBehaviour {
    /// <summary>
    /// Reward grid position when fewer than five rewards are shown; SetRewards pairs it with a
    /// centred pivot, and MoreFivePos with a top-left pivot.
    /// </summary>
    private Vector3 LessFivePos {  get { return new Vector3(186, -2, 0); } }
    private Vector3 MoreFivePos { get { return new Vector3(0, -2, 0); } }

    /// <summary>
    /// Content label position when a title is present; Init chooses between this and
    /// NoTitleContentPos by whether the title string is empty.
    /// </summary>
    private Vector3 HasTitleContentPos { get { return new Vector3(0, 18, 0); } }
    private Vector3 NoTitleContentPos { get { return new Vector3(0, 36.4f, 0); } }

    private const string PREFAB_PATH = "GuiPrefab/panel_ConfirmDlg";

    /// <summary>
    /// Background sprite names; Init uses HAS_TITLE_BG when a title is given and NO_TITLE_BG
    /// otherwise.
    /// </summary>
    private const string HAS_TITLE_BG = "Pop-ups(blue)";
    private const string NO_TITLE_BG = "Pop-ups(blue)1";

    public GameObject mConfirmBtn;
    public GameObject mCancelBtn;
    public GameObject mBuyItemBtn;
    public GameObject mADDiamondBtn;
    public GameObject mCloseBtn;

    public UILabel mConfirmLab;
    public UILabel mCancelLab;
    public UILabel mTitle;
    public UILabel mContent;
    public UILabel mCostItemLab;

    public UIGrid mBtnGrid;
    public UIGrid mRewardGrid;
    public UISprite mBG;

    public GameObject mRewardChild;
    public UISprite mCostIcon;
    public UILabel mCostNum;

    /// <summary>
    /// Set by Init. A non-null reward blanks the content text, and OnConfirm checks the reward's
    /// costs when no mCost is set.
    /// </summary>
    private RewardInfo mReward;
    /// <summary>
    /// Set by Init. When non-null, the cost icon and amount are drawn, and OnConfirm checks this
    /// item before confirming, except for ADCheck dialogs.
    /// </summary>
    private KnapsackItem mCost;


    /// <summary>
    /// Guards CallBuy so repeated buy clicks send nothing until BuySuccess or Fail clears it.
    /// </summary>
    private bool NetEvening;
    /// <summary>
    /// Each dialog keeps its own callbacks, so opening a second dialog leaves the handlers of one
    /// that is still open in place.
    /// </summary>
    private UIEventListener.VoidDelegate mCancelDel = null;
    /// <summary>
    /// Invoked with null rather than the dialog object, both from OnConfirmFin and from BuySuccess.
    /// </summary>
    private UIEventListener.VoidDelegate mConfirmDel = null;
    /// <summary>
    /// Static, so shared by every dialog; when non-null, OnCost adds its amount to the diamonds
    /// required.
    /// </summary>
    private static KnapsackItem mDiamondCost;

    //显示类型
    private DlgType mDlgT;

    #region 运行方法
    //传入关闭按钮回调
    public static GameObject CreateOnlyConfirm(string content, UIEventListener.VoidDelegate confirmDel = null, bool top= true)
    {
        // Only this factory defaults top to true. confirmDel is also passed as the cancel
        // delegate, so OnClose and the MaskLayerProducer close delegate receive the same callback
        // as confirm.
        ConfirmDlg ret = Create(top);
        ret.Init(DlgType.Confirm, string.Empty, content, string.Empty, string.Empty, null, null, confirmDel, confirmDel);
        return ret.gameObject;
    }

    public static GameObject CreateConfirmAndCancel(string content, UIEventListener.VoidDelegate confirmDel = null, UIEventListener.VoidDelegate cancelDel = null, string confirmLab = "", string cancelLab = "", bool top=false)
    {
        ConfirmDlg ret = ConfirmDlg.Create(top);
        ret.Init(DlgType.ConfirmAndCancel, string.Empty, content, confirmLab, cancelLab, null, null, confirmDel, cancelDel);
        return ret.gameObject;
    }

    #region 钻石AD校验提示
    public static GameObject CreateDiamondNeed(KnapsackItem needDiamond, UIEventListener.VoidDelegate confirmDel = null, UIEventListener.VoidDelegate cancelDel = null, string confirmLab = "", string cancelLab = "", bool top = false)
    {
        ConfirmDlg ret = ConfirmDlg.Create(top);
        // needDiamond is stored as the cost so its icon and amount show, but OnConfirm skips the
        // item check for ADCheck and confirms directly.
        ret.Init(DlgType.ADCheck, string.Empty, LanguageManager.GetInstance().GetText("diamond_not_enough"), confirmLab, cancelLab, null, needDiamond, confirmDel, cancelDel);
        return ret.gameObject;
    }

    public static GameObject CreateTitleDlg(string title, string content, UIEventListener.VoidDelegate confirmDel = null, UIEventListener.VoidDelegate cancelDel = null, string confirmLab = "", string cancelLab = "", bool top = false)
    {
        ConfirmDlg ret = ConfirmDlg.Create(top);
        // ConfirmAndClose shows the confirm and close buttons but no cancel button; the close
        // button still runs cancelDel.
        ret.Init(DlgType.ConfirmAndClose, title, content, confirmLab, cancelLab, null, null, confirmDel, cancelDel);
        return ret.gameObject;
    }

    public static GameObject CreateRewardDlg(string title, RewardInfo reward, UIEventListener.VoidDelegate confirmDel = null, UIEventListener.VoidDelegate cancelDel = null, string confirmLab = "", string cancelLab = "", bool top = false)
    {
        ConfirmDlg ret = ConfirmDlg.Create(top);
        // Content is passed empty; Init would blank it anyway because a reward is set.
        ret.Init(DlgType.ConfirmAndClose, title, string.Empty, confirmLab, cancelLab, reward, null, confirmDel, cancelDel);
        return ret.gameObject;
    }
    #endregion

    #region consume 本地消耗
    public static GameObject CreateTitleCostDlg(string title, string content, KnapsackItem cost, UIEventListener.VoidDelegate confirmDel = null, string confirmLab = "")
    {
        // There is no top parameter here, so this dialog is never raised to the top layer.
        // ItemConfirm hides the confirm button and shows the buy button, which calls OnConfirm and
        // so checks the cost item.
        ConfirmDlg ret = ConfirmDlg.Create();
        string lab = string.Empty;
        if (string.IsNullOrEmpty(confirmLab))
        {
            lab = LanguageManager.GetInstance().GetText("buy_lab");
        }
        else
        {
            lab = confirmLab;
        }
        ret.Init(DlgType.ItemConfirm, title, content, lab, string.Empty, null, cost, confirmDel, null);
        return ret.gameObject;
    }

    public static GameObject CreateNeedItem(RewardInfo reward, UIEventListener.VoidDelegate confirmDel, UIEventListener.VoidDelegate cancelDel = null, bool top = false)
    {
        ConfirmDlg ret = ConfirmDlg.Create(top);
        string title = LanguageManager.GetInstance().GetText("reward_not_enough");
        string content = LanguageManager.GetInstance().GetText("cost_to_do");
        int gemNum = 0;
        // The diamond price is the sum of each item's buyMoney times its count. For example, items
        // priced 5 and 3 with counts 2 and 1 give 5*2 + 3*1 = 13.
        for (int i = 0; i < reward.GetItems().Count; i++)
        {
            GoodsConfig gc = GoodsManager.GetInstance().GetGoodsConfigOfId(reward.GetItems()[i].type);
            gemNum += gc.buyMoney * reward.GetItems()[i].num;
        }
        KnapsackItem cost = new KnapsackItem(KnapsackType.Diamond, gemNum);
        // The "cost_to_do" text goes into the confirm-label slot, so it labels the buy button. The
        // content label stays empty because a reward is supplied.
        ret.Init(DlgType.DiamondBuyItem, title, string.Empty, content, string.Empty, reward, cost, confirmDel, cancelDel);
        return ret.gameObject;
    }
    #endregion

    /// <summary>
    /// Exposes every Init parameter. The button layout still follows the DlgType rules in Init,
    /// whatever title or reward is passed.
    /// </summary>
    public static GameObject CreateCustom(bool top, DlgType dlgT, string title, string content, string confirmLab, string cancelLab, RewardInfo reward,KnapsackItem costItem, UIEventListener.VoidDelegate confirmDel, UIEventListener.VoidDelegate cancelDel)
    {
        ConfirmDlg ret = ConfirmDlg.Create(top);
        ret.Init(dlgT, title, content, confirmLab, cancelLab, reward,costItem, confirmDel, cancelDel);
        return ret.gameObject;
    }
    #endregion

    #region 创建
    /// <summary>
    /// When top is set, the panel moves into the top layer with a fixed sorting order and depth.
    /// Otherwise it keeps the prefab's values.
    /// </summary>
    private void CreateTop(bool top)
    {
        if (top)
        {
            UIManager.GetInstance().CreateTopLayer(this.transform);
            this.gameObject.GetComponent<UIPanel>().sortingOrder = 4;
            this.gameObject.GetComponent<UIPanel>().depth = 1100;
        }
    }

    private static ConfirmDlg Create(bool top = false)
    {
        // The prefab is loaded from Resources on every call. Other methods fetch UIPanel,
        // MaskLayerProducer and UIComponent from it with GetComponent.
        GameObject go = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(go, UIManager.GetInstance().GetUIAnchor());
        ConfirmDlg dlg = go.GetComponent<ConfirmDlg>();
        dlg.CreateTop(top);
        return dlg;
    }

    private void Init(DlgType dlgT, string title, string content, string confirmLab, string cancelLab, RewardInfo reward,KnapsackItem costItem, UIEventListener.VoidDelegate confirmDel, UIEventListener.VoidDelegate cancelDel)
    {
        mDlgT = dlgT;
        mCost = costItem;
        mReward = reward;
        // The same text goes to both the confirm and buy-button labels, falling back to the
        // "confirm_lab" string when empty.
        mCostItemLab.text = mConfirmLab.text = string.IsNullOrEmpty(confirmLab) ? LanguageManager.GetInstance().GetText("confirm_lab") : confirmLab;
        if (mCost != null)
        {
            // Keeps the prefab's icon width and takes the new sprite's aspect ratio via
            // MakePixelPerfect, then sets height = width / ratio. For example, width 40 with a 2:1
            // sprite gives height 20.
            int iconWidth = mCostIcon.width;
            mCostIcon.spriteName = mCost.GetIconName();
            mCostIcon.MakePixelPerfect();
            float aspectRation = mCostIcon.aspectRatio;
            mCostIcon.width = iconWidth;
            mCostIcon.height = Mathf.RoundToInt(iconWidth / aspectRation);

            mCostNum.text = mCost.num.ToString();
            // Coin and diamond costs get their own text and outline colours; other cost types keep
            // the label's current colours.
            if (mCost.type == KnapsackType.Coin)
            {
                mCostNum.color = new Color(0, 1, 0, 1);
                mCostNum.effectColor = new Color(0, 0.5254902f, 0.03529412f, 1);
            }
            else if (mCost.type == KnapsackType.Diamond)
            {
                mCostNum.color = new Color(1, 1, 1, 1);
                mCostNum.effectColor = new Color(0, 0.36862746f, 0.6901961f, 1);
            }
        }
        // The grid is filled only for a non-empty reward. mReward is still stored, though, so an
        // empty reward also blanks the content and is checked through IsCostInfoEnough.
        if (reward != null&&reward.GetItems().Count>0)
        {
            SetRewards();
        }
        mCancelLab.text = string.IsNullOrEmpty(cancelLab) ? LanguageManager.GetInstance().GetText("cancel_lab") : cancelLab;
        mTitle.text = title;
        mContent.text = mReward == null ? content : string.Empty;


        mConfirmDel = confirmDel;
        mCancelDel = cancelDel;
        // The cancel delegate is also handed to the mask layer component.
        gameObject.GetComponent<MaskLayerProducer>().mCloseDel = cancelDel;
        // Listeners are assigned with =, so each Init replaces any earlier handler on these
        // buttons.
        UIEventListener.Get(mConfirmBtn).onClick = OnConfirm;
        UIEventListener.Get(mCancelBtn).onClick =  OnClose;
        UIEventListener.Get(mCloseBtn).onClick = OnClose;

        // Only DiamondBuyItem sends the buy button to OnCost; ItemConfirm's buy button acts like
        // confirm.
        if (dlgT == DlgType.DiamondBuyItem)
        {
            UIEventListener.Get(mBuyItemBtn).onClick = OnCost;
        }
        else
        {
            UIEventListener.Get(mBuyItemBtn).onClick = OnConfirm;
        }

        //功能展示
        mCancelBtn.gameObject.SetActive(dlgT == DlgType.ConfirmAndCancel||dlgT== DlgType.ADCheck);
        // Cancel shows only for ConfirmAndCancel and ADCheck. Buy shows for DiamondBuyItem and
        // ItemConfirm, and close for those two plus ConfirmAndClose. Confirm shows for every type
        // except DiamondBuyItem and ItemConfirm, and the AD button stays hidden.
        mBuyItemBtn.gameObject.SetActive(dlgT == DlgType.DiamondBuyItem|| dlgT == DlgType.ItemConfirm);
        mCloseBtn.gameObject.SetActive(dlgT == DlgType.ConfirmAndClose || dlgT == DlgType.DiamondBuyItem || dlgT == DlgType.ItemConfirm);
        mADDiamondBtn.SetActive(false);
        mConfirmBtn.gameObject.SetActive(dlgT != DlgType.DiamondBuyItem && dlgT != DlgType.ItemConfirm);
        //背景变化
        bool hasTitle = !string.IsNullOrEmpty(title);
        mBG.spriteName = !hasTitle ? NO_TITLE_BG : HAS_TITLE_BG;
        mContent.transform.localPosition = !hasTitle ? NoTitleContentPos : HasTitleContentPos;

        // Re-lays out the button grid after the visibility changes above.
        mBtnGrid.Reposition();

    }

    /// <summary>
    /// Shared by the cancel and close buttons. It passes the dialog object to the cancel delegate,
    /// then ends the dialog.
    /// </summary>
    private void OnClose(GameObject go)
    {
        if (mCancelDel != null)
        {
            mCancelDel(gameObject);
        }

        gameObject.GetComponent<UIComponent>().End();
    }

    private void OnConfirm(GameObject go)
    {
        // ADCheck confirms at once. Otherwise the cost item is checked before the reward, so when
        // both are set only the cost is checked.
        if (mDlgT == DlgType.ADCheck)
        {
            OnConfirmFin(go);
        }
        else if (mCost != null)
        {
            KnapsackManager.GetInstance().IsItemEnough(mCost, true, OnConfirmFin);
        }
        else if (mReward != null)
        {
            KnapsackManager.GetInstance().IsCostInfoEnough(mReward, true, OnConfirmFin);
        }
        else
        {
            OnConfirmFin(go);
        }
    }

    private void OnConfirmFin(GameObject go)
    {
        if (mConfirmDel != null)
        {
            mConfirmDel(null);
        }
        OnEnd();
    }

    private void OnEnd()
    {
        // The Unity null check skips End if the dialog was already destroyed before this runs, for
        // example by the confirm delegate.
        if (gameObject)
        {
            gameObject.GetComponent<UIComponent>().End();
        }
    }

    //构建奖励界面
    private void SetRewards()
    {
        // 奖励数量按5结算
        bool lessFive = mReward.GetItems().Count < 5;
        // The layout switches at five rewards. Three rewards are centred at LessFivePos; five or
        // more start top-left at MoreFivePos.
        mRewardGrid.transform.localPosition = lessFive ? LessFivePos : MoreFivePos;
        mRewardGrid.pivot = lessFive ? UIWidget.Pivot.Center : UIWidget.Pivot.TopLeft;

        for (int i = 0; i < mReward.GetItems().Count; i++)
        {
            KnapsackItem info = mReward.GetItems()[i];
            // Each reward clones the mRewardChild template under the grid and fills it through
            // KnapsackItemController.
            GameObject go = NGUITools.AddChild(mRewardGrid.gameObject, mRewardChild);
            go.GetComponent<KnapsackItemController>().Refresh(info, 0f, false, KnapsackItemController.NumMod.None, false);
        }
        mRewardGrid.Reposition();
    }

    private void OnCost(GameObject go)
    {
        // Diamonds needed are mDiamondCost (if set) plus mCost.num, checked silently. If enough,
        // CallBuy sends the purchase; otherwise the diamond shop opens and the dialog stays open.
        int num = 0;
        if (mDiamondCost != null)
        {
            num += mDiamondCost.num;
        }
        num += mCost.num;
        KnapsackItem item = new KnapsackItem(KnapsackType.Diamond, num);
        if (KnapsackManager.GetInstance().IsItemEnough(item, false, null))
        {
            CallBuy();
        }
        else
        {
            int havedGem = KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond);

            DiamondShopController.Create(false);

        }
    }
    #endregion

    #region 通讯
    //买
    private void CallBuy()
    {
        // A buy request is already pending, so this click is dropped.
        if (NetEvening)
        {
            return;
        }
        NetEvening = true;
        SocketNetCommand cmd = new SocketNetCommand(22700,
            BuySuccess, Fail);
        // The reward's "rewardInfo" JSON is sent as buyInfo. mReward must be non-null, which
        // CreateNeedItem guarantees for DiamondBuyItem dialogs.
        cmd.AddField("buyInfo", mReward.ToJson().Get("rewardInfo"));
        SocketDelayManager.Instance.SendDelay(cmd, true);

    }

    private void BuySuccess(JsonValue json)
    {
        NetEvening = false;
        // Applies the currency change from the reply and calls RemoveReward on the result before
        // showing it as a reward-and-cost tip.
        RewardInfo info = KnapsackManager.GetInstance().ProcessCurrency(json, false);
        info.RemoveReward();
        WeakTip.CreateRewardAndCostTip(info);
        if (mConfirmDel != null)
        {
            mConfirmDel(null);
        }
        // Ends directly rather than through OnEnd's existence check.
        gameObject.GetComponent<UIComponent>().End();

    }

    private void Fail(JsonValue json)
    {
        // Clearing the flag lets the player retry; the dialog stays open and only the server code
        // is logged.
        NetEvening = false;
        BJDebug.LogWarning("sc:" + json.Get("sc").GetInt());
    }
    #endregion

}
