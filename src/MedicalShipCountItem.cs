/*
 * Fills one row of the statistics ranking. Refresh chooses a background sprite and a rank label
 * from the zero-based index: indexes 0, 1 and 2 each get their own background and medal label, and
 * every later index shares one background and prints its one-based rank. It then writes the
 * player's name, completed-out-of-total count and score.
 */
using UnityEngine;
public class MedicalShipCountItem : MonoBehaviour
{
    /// <summary>
    /// 排名底图
    /// </summary>
    public UISprite rankBg;
    /// <summary>
    /// 金牌label
    /// </summary>
    public UILabel firstLab;
    /// <summary>
    /// 银牌label
    /// </summary>
    public UILabel secondLab;
    /// <summary>
    /// 铜牌label
    /// </summary>
    public UILabel thirdLab;
    /// <summary>
    /// 其他label
    /// </summary>
    public UILabel otherLab;
    /// <summary>
    /// 玩家名字label
    /// </summary>
    public UILabel roleNameLab;
    /// <summary>
    /// 玩家完成数量label
    /// </summary>
    public UILabel goodNumLab;
    /// <summary>
    /// 玩家成绩label
    /// </summary>
    public UILabel gradeNumLab;

    MedicakShipCountInfo mPlayerInfo;
    int mRankIndex;
    public static MedicalShipCountItem Create(GameObject preItem, GameObject parent, MedicakShipCountInfo currentInfo,int rankIndex,int count)
    {

        // The template is left untouched; only the clone is activated, after it has been parented.
        GameObject item = (GameObject)GameObject.Instantiate(preItem);
        NGUIUtility.SetParent(item, parent);
        item.SetActive(true);
        MedicalShipCountItem controller = item.GetComponent<MedicalShipCountItem>();
        controller.Refresh(currentInfo, rankIndex,count);
        return controller;

    }

    public void Refresh(MedicakShipCountInfo playerInfo,int rankIndex,int count)
    {
        mPlayerInfo = playerInfo;
        mRankIndex = rankIndex;
        // Exactly one of the four rank labels is active after each branch, so a reused row never
        // shows two ranks.
        if (mRankIndex == 0)
        {
            rankBg.spriteName = "PHB-floor-y";
            firstLab.gameObject.SetActive(true);
            secondLab.gameObject.SetActive(false);
            thirdLab.gameObject.SetActive(false);
            otherLab.gameObject.SetActive(false);
        }
        else if(mRankIndex == 1)
        {
            rankBg.spriteName = "PHB-floor-b";
            firstLab.gameObject.SetActive(false);
            secondLab.gameObject.SetActive(true);
            thirdLab.gameObject.SetActive(false);
            otherLab.gameObject.SetActive(false);
        }
        else if (mRankIndex == 2)
        {
            rankBg.spriteName = "PHB-floor-g";
            firstLab.gameObject.SetActive(false);
            secondLab.gameObject.SetActive(false);
            thirdLab.gameObject.SetActive(true);
            otherLab.gameObject.SetActive(false);
        }
        else
        {
            rankBg.spriteName = "PHB-floor-gr";
            firstLab.gameObject.SetActive(false);
            secondLab.gameObject.SetActive(false);
            thirdLab.gameObject.SetActive(false);
            otherLab.gameObject.SetActive(true);
            // Later ranks print the one-based position, e.g. index 3 shows "4".
            otherLab.text = (mRankIndex+1)+"";
        }

        // Names longer than 15 characters are replaced by the localized default name followed by
        // the one-based rank, e.g. a 20-character name at index 4 shows the default name then "5".
        if (mPlayerInfo.mName.Length <= 15)
        {
            roleNameLab.text = mPlayerInfo.mName;
        }
        else
        {
            roleNameLab.text = LanguageManager.GetInstance().GetText("default_name") + (mRankIndex + 1);
        }
        // Completed tasks over the total, e.g. mTaskCount 3 with count 10 gives "3/10".
        goodNumLab.text = mPlayerInfo.mTaskCount+"/" + count;
        gradeNumLab.text = mPlayerInfo.mScore + "";

    }
}
