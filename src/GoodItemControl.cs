/*
 * Fills a coin-shop tile from a ShopGoodConfig: a hot or best-value badge by list position, a
 * localized name keyed by id, the diamond cost as the price, the coin amount, and an icon picked
 * from the id. Widgets that are not assigned are skipped.
 */
using UnityEngine;

public class GoodItemControl : MonoBehaviour
{
    public UILabel Name;
    public UILabel Price;
    public UILabel Money;
    public UISprite Icon;
    public UILabel ContinueDays;
    public UISprite mMoneyUnit;
    public UISprite mOffIcon;
    public UILabel mOffLab;

    private const string HotSpr = "GMZSXI-Promotion-r";
    private const string BestSpr = "GMZSXI-Promotion-b";

    private ShopGoodConfig mInfo;

    public void Init(ShopGoodConfig info, int index)
    {
        mInfo = info;
        InitComponent(index);
    }

    public void Init(ShopGoodConfig info)
    {
        mInfo = info;
        InitComponent();
    }

    private void InitComponent(int index = 0)
    {
        if (mOffIcon)
        {
            // Index 2 shows the hot badge, index 5 the best-value badge, and any other index hides
            // it.
            mOffIcon.gameObject.SetActive(true);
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
            // The key is looked up in the current language.
            Name.text = GetText("good_money_" + mInfo.id_);
        }

        if (Price)
        {
            Price.text = mInfo.costMoney_ + string.Empty;
        }

        if (Money)
        {
            Money.text = mInfo.num_ + string.Empty;
        }

        if (Icon)
        {
            // The icon suffix is the last digit of id_ minus one, so id 23 gives "GMZSXT-money2".
            Icon.spriteName = "GMZSXT-money" + (mInfo.id_ % 10 - 1);
            Icon.MakePixelPerfect();
        }
    }

    private string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}
