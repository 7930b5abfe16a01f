/*
 * Shows the overview tab: the overview item, current and next level, experience text and the level
 * progress bar. Refresh activates the page and starts a loop that redraws everything once a
 * second, until the object is inactive or destroyed.
 */
using UnityEngine;
using System.Collections;

public class HospitalTogTotalController : MonoBehaviour {
     /// <summary>
    /// 当前是否是晚上
    /// </summary>
    private bool NetEvening;

     public UILabel mNowLevel;
     public UILabel mNextLevel;
     public UILabel mExpValue;
     public UIProgressBar mLevelBar;
     public OverviewInfoItemController mOverControl;

     public void Refresh()
     {
         gameObject.SetActive(true);
         StartCoroutine(RefreshInfo());
     }

     IEnumerator RefreshInfo()
     {
         // The loop ends once the page is deactivated or destroyed; each Refresh starts a new
         // loop.
         while (gameObject && gameObject.activeSelf)
         {
             RefreshMsg();
             yield return new WaitForSeconds(1.0f);
         }
     }

     public void RefreshMsg()
     {
         mOverControl.InitHasHead(OverviewManager.GetInstance().GetOverviewInfo(), PlayerInfo.GetInstance().GetLevel());
         int totalExp = KnapsackManager.GetInstance().GetItemNum(KnapsackType.Exp);
         int nowExp = PlayerInfo.GetInstance().GetCurrentStepExp();
         int maxExp = PlayerInfo.GetInstance().GetCurTotalExp();
         // Fraction of the current level's experience: 30 of 120 gives 0.25. Multiplying by 1.0f
         // avoids integer division, which would give 0.
         float expPercen = 1.0f * nowExp / maxExp;
         mNowLevel.text = PlayerInfo.GetInstance().GetLevel() + string.Empty;
         // At max level, the next-level label is empty, the text shows the max-level tip and the
         // bar is full.
         mNextLevel.text = PlayerInfo.GetInstance().IsLevelMax() ? string.Empty : (PlayerInfo.GetInstance().GetLevel() + 1) + string.Empty;
         mExpValue.text = PlayerInfo.GetInstance().IsLevelMax() ? GetText("tip_level_max") : GlobalFormat.GetComparison(nowExp + string.Empty, maxExp + string.Empty);
         mLevelBar.value = PlayerInfo.GetInstance().IsLevelMax() ? 1.0f : expPercen;
     }

     private string GetText(string key)
     {
         return LanguageManager.GetInstance().GetText(key);
     }
}
