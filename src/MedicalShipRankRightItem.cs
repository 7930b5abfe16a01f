/*
 * Draws one row of the reward table, which shows a starting rank or a rank range and the reward
 * amount for it. Create instantiates the prefab under the grid and hands its values to Refresh
 * through Init. Refresh labels the range and turns on the trophy and background that match the
 * 1-based starting rank. Ranks 1 to 3 each get their own trophy and background, and all other
 * ranks get the fourth background with no trophy.
 */
using UnityEngine;
using SmileUtil;

public class MedicalShipRankRightItem : MonoBehaviour
{
    public UILabel rankLab;
    public UILabel coinLab;
    public GameObject cup1;
        public GameObject cup2;
        public GameObject cup3;

        public GameObject rankBg1;
        public GameObject rankBg2;
        public GameObject rankBg3;
        public GameObject rankBg4;

        int mRankIndex;   //承接排名
        int mCount;   //累计钞票
           int mRepeatNum;  //重复次数

       
        /// <summary>
        /// count is the reward amount. rankIndex is the 1-based first rank of the band. repeatNum
        /// is how many further ranks share the same amount.
        /// </summary>
        public static MedicalShipRankRightItem Create(GameObject preItem, GameObject parent, int count, int rankIndex,int repeatNum)
        {
            GameObject tmpGameObject = MonoBehaviour.Instantiate(preItem) as GameObject;
            NGUIUtility.SetParent(tmpGameObject, parent);
            tmpGameObject.SetActive(true);
            MedicalShipRankRightItem item = tmpGameObject.GetComponent<MedicalShipRankRightItem>();
            item.Init(count, rankIndex,repeatNum);
            return item;
        }

        void Init(int count,int rankIndex,int repeatNum)
        {
            Refresh(count, rankIndex,repeatNum);

        }
        public void Refresh(int count,int rankIndex,int repeatNum)
        { 
            mCount=count;
             mRankIndex =rankIndex;
             mRepeatNum=repeatNum;
           
             // With no repeats the label is just the rank. Otherwise it spans from rankIndex to
             // rankIndex + repeatNum, so rank 2 with repeatNum 1 reads "2-3".
             if (repeatNum == 0)
             {
                 rankLab.text = mRankIndex + "";
             }
             else
             {
                 int laststr = rankIndex + repeatNum;
                 rankLab.text = mRankIndex + "-" + laststr;
             }

            coinLab.text = mCount + "";

            // Only the starting rank picks the style. A band labelled "3-5" therefore gets the
            // third-place trophy and background.
            if (rankIndex == 1)
            {
                cup1.SetActive(true);
                cup2.SetActive(false);
                cup3.SetActive(false);

                rankBg1.SetActive(true);
                rankBg2.SetActive(false);
                rankBg3.SetActive(false);
                rankBg4.SetActive(false);

            }
            else if (rankIndex == 2)
            {
                cup1.SetActive(false);
                cup2.SetActive(true);
                cup3.SetActive(false);

                rankBg1.SetActive(false);
                rankBg2.SetActive(true);
                rankBg3.SetActive(false);
                rankBg4.SetActive(false);
            }
            else if (rankIndex == 3)
            {
                cup1.SetActive(false);
                cup2.SetActive(false);
                cup3.SetActive(true);
                rankBg1.SetActive(false);
                rankBg2.SetActive(false);
                rankBg3.SetActive(true);
                rankBg4.SetActive(false);
            }
            else
            {
                cup1.SetActive(false);
                cup2.SetActive(false);
                cup3.SetActive(false);
                rankBg1.SetActive(false);
                rankBg2.SetActive(false);
                rankBg3.SetActive(false);
                rankBg4.SetActive(true);
            }
        }
     
}
