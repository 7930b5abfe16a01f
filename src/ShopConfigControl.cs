/*
 * Shows a shop good's quantity and cost; each label is written only if it is assigned, so a prefab
 * may leave either one out.
 */
using UnityEngine;

public class ShopConfigControl : MonoBehaviour
{
    public UILabel mDiamond;
    public UILabel mMoney;
    public UISprite mMoneyUnit;
    public UISprite mIcon;

    public void Init(ShopGoodConfig good)
    {
        if (mDiamond)
        {
            mDiamond.text = good.num_ + string.Empty;
        }
        if (mMoney)
        {
            float number = good.costMoney_;
            mMoney.text = number + string.Empty;
        }
    }
}
