/*
 * Fills one cash-shop product tile from a CashGoodsInfo with labels, an icon, a price and
 * promotional overlays. Each Init overload stores the product, and the four-argument form also
 * stores the third-party pay type, before calling InitComponent, which reads that stored state.
 * Optional widgets are checked before use, so a prefab may leave them unassigned. Later steps
 * override earlier ones: the first-pay and recharge-discount overlays hide the badge set up at the
 * start.
 */
using UnityEngine;

public class CashGoodItemControl : MonoBehaviour
{
    public UILabel Name;
    public UILabel Desc;
    public UILabel Price;
    public UILabel Money;
    public UISprite Icon;
    public UILabel ContinueDays;
    public UISprite mMoneyUnit;
    public UISprite mOffIcon;
    public UILabel mOffLab;
    public UILabel hotlab;
    public UILabel firstLab;
    public UILabel activityExtraNum;
    public UILabel activityExtraHotlab;
    public GameObject FirstyPayObj;
    public GameObject activityExtraIncomeObj;
    public UILabel extraNumLab;

    private const string HotSpr = "GMZSXI-Promotion-r";
    private const string BestSpr = "GMZSXI-Promotion-b";

    private CashGoodsInfo mInfo;
    /// <summary>
    /// Only the four-argument Init sets this; the other overloads leave the value it already holds,
    /// which is the enum default on a fresh component.
    /// </summary>
    private ThirdPayType mType;

    public void Init(CashGoodsInfo info)
    {
        mInfo = info;
        InitComponent(0);
    }

    public void Init(CashGoodsInfo info, int index, bool isThirdPay = false)
    {
        mInfo = info;
        InitComponent(index, isThirdPay);
    }

    public void Init(CashGoodsInfo info, int index, bool isThirdPay, ThirdPayType type)
    {
        mInfo = info;
        mType = type;
        InitComponent(index, isThirdPay);
    }

    private void InitComponent(int index, bool isThirdPay = false)
    {
        // Reset first so a reused tile does not keep the first-pay overlay from a previous
        // product.
        FirstyPayObj.SetActive(false);

        if (mOffIcon)
        {
            mOffIcon.gameObject.SetActive(true);
            // Badge by list position: index 2 shows the hot sprite, index 5 the best-value sprite,
            // and any other index hides the badge.
            if (index == 2)
            {
                mOffIcon.spriteName = HotSpr;
                mOffLab.text = GetText("hot");
            }
            else if (index == 5)
            {
                mOffIcon.spriteName = BestSpr;
                mOffLab.text = GetText("best_value");
            }
            else
            {
                mOffIcon.gameObject.SetActive(false);
            }
        }

        if (Name)
        {
            Name.text = mInfo.name_;
        }

        if (Desc)
        {
            Desc.text = mInfo.desc_;
        }

        if (Price)
        {
            // The default price string is set first and stays unless a better value is found
            // below.
            Price.text = GamePlatform.GetInstance().GetDefaultPrice(mInfo.price_);
            //获得 iap 的 iapId 信息，转换成当地的真实价格
            if (!isThirdPay)
            {
                // For store purchases the iapId is turned into the local store price; an empty
                // result keeps the default.
                string localPrice = GamePlatform.GetInstance().GetLocalizedPrice(mInfo.iapId_);
                if (!string.IsNullOrEmpty(localPrice))
                    Price.text = localPrice;
            }
            else
            {
                // Third-party prices use a per-region format string from GlobalConfig: coda_id and
                // bluepay_id both show the Indonesian price, coda_my shows the Malaysian one, and
                // any other type keeps the default.
                switch (mType)
                {
                    case ThirdPayType.coda_id:
                    case ThirdPayType.bluepay_id:
                        Price.text = string.Format(GlobalConfig.GetInstance().priceUnitIndonesia, mInfo.idPrice_);
                        break;
                    case ThirdPayType.coda_my:
                        Price.text = string.Format(GlobalConfig.GetInstance().priceUnitMalaysia, mInfo.myPrice_);
                        break;
                    default:
                        break;
                }
            }
        }

        if (Money)
        {
            Money.text = mInfo.money_ + string.Empty;
        }

        if (Icon)
        {
            // The sprite name is a prefix chosen by shop type plus icon_, so a diamond-shop item
            // with icon_ "3" uses "GMZSXT-diamond3".
            if (mInfo.type_ == CashShopType.DiamondShop)
                Icon.spriteName = "GMZSXT-diamond" + mInfo.icon_;
            else
                Icon.spriteName = "GMZSXT-money" + mInfo.icon_;

            Icon.MakePixelPerfect();
        }

        if (ContinueDays)
        {
            ContinueDays.text = mInfo.continueDays_ + string.Empty;
        }

        if (hotlab)
        {
            hotlab.text = LanguageManager.GetInstance().GetText("first_pay_effect");
        }
        if (activityExtraHotlab)
        {
            activityExtraHotlab.text = LanguageManager.GetInstance().GetText("first_pay_effect");
        }
        if (firstLab)
        {
            firstLab.text = LanguageManager.GetInstance().GetText("first_pay_desc");
        }
        // The first-pay overlay shows only while the event is open, the product has
        // firstPayDouble_ equal to 1, and its iapId has not been bought yet.
        if (ShopManager.GetInstance().IsFirstPayOpen() && mInfo.firstPayDouble_ == 1 && !ShopManager.GetInstance().IsHaveBuyIap(mInfo.iapId_))
        {
            FirstyPayObj.SetActive(true);
            mOffIcon.gameObject.SetActive(false);
        }
        if (activityExtraIncomeObj)
        {
            if (ActivityManager.GetInstance().ContainActivity(ActivityEffectType.RechargeDiscount))
            {
                activityExtraIncomeObj.SetActive(true);
                mOffIcon.gameObject.SetActive(false);
                // The bonus is money_ times the effect value minus one, cut to an int: an effect
                // of 1.5 on 100 gives "+50", and 1.1 on 95 gives about 9.5 and shows "+9".
                float num = (ActivityManager.GetInstance().GetEffect(ActivityEffectType.RechargeDiscount).effectValue - 1) * mInfo.money_;
                activityExtraNum.text = "+" + (int)num;
            }
            else
            {
                activityExtraIncomeObj.SetActive(false);
            }
        }
        if (extraNumLab != null)
        {
            // When the product carries reward items, the diamond amount is shown on an extra line
            // and Money moves up to make room. Otherwise Money sits at a middle height. The
            // two-argument Vector3 sets z to 0.
            if (mInfo.rewardInfo_.GetItems().Count > 0)
            {
                extraNumLab.gameObject.SetActive(true);
                extraNumLab.text = GetText("extra_give_diamond_tip") + mInfo.rewardInfo_.GetItem(KnapsackType.Diamond).num;
                extraNumLab.transform.localPosition = new Vector3(extraNumLab.transform.localPosition.x, -93.2f);
                Money.transform.localPosition = new Vector3(Money.transform.localPosition.x, -53.7f);
            }
            else
            {
                extraNumLab.gameObject.SetActive(false);
                Money.transform.localPosition = new Vector3(Money.transform.localPosition.x, -65.7f);
            }
        }
    }

    private string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}
