/*
 * Builds and fills one leaderboard row for a match entry. Create clones a prefab row under a
 * parent and passes the entry to Refresh, which can be called again later to reuse the same row
 * for another entry. Refresh picks the own-row or other-row background and shows one of four rank
 * labels. It also builds both badge sprite names and stacks the row vertically by its index.
 */
using DG.Tweening;
using UnityEngine;


public class MedicalShipMatchItem : MonoBehaviour
{
    public GameObject mSelfBg;
    public GameObject mOtherBg;

    public UISprite rankBg;
    public UISprite mSocietyBg;
    public UISprite mSocietyIcon;

    public UILabel firstLab;
    public UILabel secondLab;
    public UILabel thirdLab;
    public UILabel otherLab;

    private MedicakShipMatckInfo mMatchInfo;

    public static MedicalShipMatchItem Create(
        GameObject preItem,
        GameObject parent,
        MedicakShipMatckInfo info,
        int index,
        bool isSelf = false)
    {
        GameObject obj = GameObject.Instantiate(preItem);
        NGUIUtility.SetParent(obj, parent);
        obj.SetActive(true);
        // The prefab must carry this component, otherwise item is null and the Refresh call below
        // throws.
        MedicalShipMatchItem item = obj.GetComponent<MedicalShipMatchItem>();
        item.Refresh(info, index, isSelf);
        return item;
    }

    public void Refresh(MedicakShipMatckInfo info, int index, bool isSelf = false)
    {
        mMatchInfo = info;
        if (isSelf)
        {
            rankBg.spriteName = "PHB-floor-y";
            mSelfBg.SetActive(true);
            mOtherBg.SetActive(false);
        }
        else
        {
            rankBg.spriteName = "PHB-floor-b";
            mSelfBg.SetActive(false);
            mOtherBg.SetActive(true);
        }

        // rank is zero-based: 0, 1 and 2 each have their own label, and any other value shows
        // otherLab with the one-based number, so rank 5 shows "6".
        if (mMatchInfo.rank == 0)
        {
            firstLab.gameObject.SetActive(true);
            secondLab.gameObject.SetActive(false);
            thirdLab.gameObject.SetActive(false);
            otherLab.gameObject.SetActive(false);
        }
        else if (mMatchInfo.rank == 1)
        {
            firstLab.gameObject.SetActive(false);
            secondLab.gameObject.SetActive(true);
            thirdLab.gameObject.SetActive(false);
            otherLab.gameObject.SetActive(false);
        }
        else if (mMatchInfo.rank == 2)
        {
            firstLab.gameObject.SetActive(false);
            secondLab.gameObject.SetActive(false);
            thirdLab.gameObject.SetActive(true);
            otherLab.gameObject.SetActive(false);
        }
        else
        {
            firstLab.gameObject.SetActive(false);
            secondLab.gameObject.SetActive(false);
            thirdLab.gameObject.SetActive(false);
            otherLab.gameObject.SetActive(true);
            otherLab.text = (mMatchInfo.rank + 1).ToString();
        }

        string str = string.Empty;
        // Left-pads sign with zeros to four characters, so sign 7 becomes "0007" and the sprite is
        // "badge_icon_0007"; a sign already four or more characters long gets no padding.
        for (int i = 0; i < 4 - mMatchInfo.sign.ToString().Length; i++)
        {
            str += "0";
        }
        str += mMatchInfo.sign.ToString();
        mSocietyIcon.spriteName = string.Format("badge_icon_{0}", str);
        mSocietyBg.spriteName = string.Format("badge_{0}_{1}", mMatchInfo.shape, mMatchInfo.color);
        // Rows are stacked 110 units apart going down and keep their x, so index 3 sits at y =
        // -330.
        transform.localPosition = new Vector3(transform.localPosition.x, -index * 110, 0);
    }
}
