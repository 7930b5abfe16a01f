using UnityEngine;

public class ThirdPaySelectItem : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel priceLabel;
    public GameObject btnObj;
    public UISprite payType;
    public GameObject moreSelect;
    public UISprite payArrow;
    public Transform moreSelectFrame;
    public UISprite moreSelectBg;
    public UIGrid moreSelectGrid;
    public GameObject moreSelectIconPre;
    public GameObject continueBtn;
    public UILabel continueBtnLab;

    private ThirdPayType type_;
    private CashGoodsInfo mGood = null;
    private bool NetEvening = false;
    private ThirdPaySelectController mControl;
    private bool isDirectPayment_;
    private TweenScale ts;
    private bool isOpen = false;

    void Start()
    {
        UIEventListener.Get(btnObj).onClick = this.OnClickBtn;
    }

    public void Init(string name,ThirdPayType type, CashGoodsInfo goodsInfo, bool isDirectPayment, ThirdPaySelectController control, JsonValue imagesJson = null)
    {
        type_ = type;
        mGood = goodsInfo;
        mControl = control;
        isDirectPayment_ = isDirectPayment;

        payType.spriteName = type.ToString();
        if (type == ThirdPayType.purchase)
        {
#if UNITY_ANDROID
            payType.spriteName = "google";
#else
        payType.spriteName = "apple";
#endif
        }

        //if direct pay then show price;
        if (isDirectPayment_)
        {
            payType.transform.localPosition =  new Vector3(0, 15.9f, 0);
            switch (type)
            {
                case ThirdPayType.purchase:
                    priceLabel.text = GamePlatform.GetInstance().GetDefaultPrice(mGood.price_);
                    string price = GamePlatform.GetInstance().GetLocalizedPrice(mGood.iapId_);
                    if (!string.IsNullOrEmpty(price))
                    {
                        priceLabel.text = price;
                    }
                    break;
                case ThirdPayType.web:
                    priceLabel.text = GamePlatform.GetInstance().GetDefaultPrice(mGood.price_);
                    break;
                case ThirdPayType.coda_id:
                case ThirdPayType.bluepay_id:
                    priceLabel.text = string.Format(GlobalConfig.GetInstance().priceUnitIndonesia, mGood.idPrice_);
                    break;
                case ThirdPayType.coda_my:
                    priceLabel.text = string.Format(GlobalConfig.GetInstance().priceUnitMalaysia, mGood.myPrice_);
                    break;
                case ThirdPayType.mol:
                    priceLabel.text = GamePlatform.GetInstance().GetDefaultPrice(mGood.price_);
                    break;
                default:
                    priceLabel.text = GamePlatform.GetInstance().GetDefaultPrice(mGood.price_);
                    break;
            }
        }
        else{
            priceLabel.text = string.Empty;
            payType.transform.localPosition = Vector3.zero;
        }
        if (imagesJson != null && !imagesJson.IsNull())
        {
            moreSelect.SetActive(true);
            moreSelectFrame.localScale = Vector3.one;
            for (int i = 0; i < imagesJson.GetLength(); ++i)
            {
                var icon = NGUITools.AddChild(moreSelectGrid.gameObject, moreSelectIconPre);
                icon.GetComponent<UISprite>().spriteName = imagesJson.Get(i).GetString();
            }
            moreSelectGrid.Reposition();
            int moreSelectHeight = (int)(((imagesJson.GetLength()-1)/3+1) * moreSelectGrid.cellHeight);
            moreSelectBg.height = moreSelectHeight + 120;
            continueBtn.transform.localPosition = new Vector3(0, -84 - moreSelectHeight, 0);
            continueBtnLab.text = LanguageManager.GetInstance().GetText("continue_pay");
            UIEventListener.Get(continueBtn).onClick = this.OnClickBtn;
            UIEventListener.Get(payArrow.gameObject).onClick = this.OnClickArrow;

            moreSelectFrame.localScale = new Vector3(1, 0, 1);
            ts = TweenScale.Begin(moreSelectFrame.gameObject,0.5f,Vector3.one);
            ts.enabled = false;
            isOpen = false;
        }
        else
        {
            moreSelect.SetActive(false);
        }

        nameLabel.gameObject.SetActive(false);
        string typeStr = string.Empty;
        if (type == ThirdPayType.purchase)
        {
#if UNITY_ANDROID
            typeStr = "google";
#else
                typeStr = "apple";
#endif            
        }
        else
        {
            typeStr = type.ToString();
        }
        if (payType.atlas != null && !payType.atlas.GetListOfSprites().Contains(typeStr))
        {
            nameLabel.gameObject.SetActive(true);
            nameLabel.transform.localPosition = payType.transform.localPosition;
            nameLabel.text = name;
        }

    }


    void OnClickArrow(GameObject go)
    {
        isOpen = !isOpen;
        ts.enabled = true;
        if (isOpen)
        {
            payArrow.flip = UIBasicSprite.Flip.Vertically;
            ts.PlayForward();
            this.gameObject.GetComponent<UIPanel>().depth++;
        }
        else
        {
            payArrow.flip = UIBasicSprite.Flip.Nothing;
            ts.PlayReverse();
            this.gameObject.GetComponent<UIPanel>().depth--;
        }
    }

    void OnClickBtn(GameObject go)
    {
        if (isDirectPayment_)
        {
            switch (type_)
            {
                case ThirdPayType.purchase:
                    CallOrderCode(GamePlatform.GetInstance().GetStoreId());
                    break;
                case ThirdPayType.web:
                    ShopManager.GetInstance().CallOrderCode(mGood);
                    mControl.GetComponent<UIComponent>().End();
                    break;
                case ThirdPayType.coda_id:
                case ThirdPayType.coda_my:
                case ThirdPayType.mol:
                case ThirdPayType.bluepay_id:
                    CallOrderCode(type_.ToString());
                    break;
                default:
                    break;
            }
        }
        else
        {
            BJMoreDiamondShopController.PanelCreate(type_.ToString(), type_);
            mControl.GetComponent<UIComponent>().End();
        }
    }

    private void CallOrderCode(string storeId)
    {
        if (NetEvening)
            return;
        NetEvening = true;
        ShopManager.GetInstance().CreateOrder(mGood.id_,
            json =>
            {
                NetEvening = false;
                if (storeId.Equals(GamePlatform.GetInstance().GetStoreId()))
                {
                    string orderNo = json.Get("orderNo").GetString();
                    GamePlatform.GetInstance().Pay(json, mGood);
                }
                else
                {
                    string openUrl = json.Get("openUrl").GetString();
                    GamePlatform.GetInstance().GoToURL(openUrl);
                }
                mControl.GetComponent<UIComponent>().End();
            }, OnFail);
    }

    private void OnFail(JsonValue json)
    {
        NetEvening = false;
        int sc = json.Get("sc").GetInt();
        ConfirmDlg.CreateTitleDlg(LanguageManager.GetInstance().GetText("wrong_lab"), LanguageManager.GetInstance().GetText("server_sc_" + sc));
    }
}
