/*
 * Fills one row of the patient ranking from a PatientStatistics entry. The row's rank comes from
 * its sibling index under the grid, so rows must be added in ranked order. Indexes 0 to 2 get a
 * medal sprite and white rank text, later rows hide the medal and use a blue rank color, and odd
 * rows show the alternate background.
 */
using UnityEngine;

public class HospitalTogPatientChildController : MonoBehaviour {
    
    private const string NO_1_SPRITE = "YYXXZL-Ranking-Y";
    private const string NO_2_SPRITE = "YYXXZL-Ranking-b";
    private const string NO_3_SPRITE = "YYXXZL-Ranking-G";
     
     public UISprite mNoBG;
     public UISprite mBG;
     public UILabel mName;
     public UILabel mNO;
     public UILabel mVisitorNum;
     public UILabel mCureNum;
     public UILabel mDeadPercen;
     public UILabel mCurePercen;
     public UILabel mCashNum;
     
     public void Refresh(PatientStatistics data)
     {
         int index = transform.GetSiblingIndex();
         mNoBG.enabled = true;
         if (index == 0)
         {
             mNoBG.spriteName = NO_1_SPRITE;
         }
         else if (index == 1)
         {
             mNoBG.spriteName = NO_2_SPRITE;
         }
         else if (index == 2)
         {
             mNoBG.spriteName = NO_3_SPRITE;
         }
         else
         {
             mNoBG.enabled = false;
         }
         // The displayed rank is the index plus one; sibling index 3 shows 4 in the color (61,
         // 137, 239)/255.
         mNO.color = index > 2 ? new Color(61f / 255f, 137f / 255f, 239f / 255f) : Color.white;
         mBG.enabled = index % 2 == 1;
         mNO.text = (index + 1) + string.Empty;
         mName.text = GlobalFormat.GetPatientName(data.patientId_, false);
         mVisitorNum.text = data.visitCount_ + string.Empty;
         mCureNum.text = data.cureCount_ + string.Empty;
         // mDeadPercen shows the raw death count, and mCurePercen takes totalCureRate_ as
         // ready-made text.
         mDeadPercen.text = data.deathCount_ + string.Empty;
         mCurePercen.text = data.totalCureRate_;
         mCashNum.text = data.income_ + string.Empty;
     }
}
