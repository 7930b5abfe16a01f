/*
 * Shows the patient statistics tab: a localized header row plus one child row per
 * PatientStatistics entry from OverviewManager, sorted by income from highest to lowest. Refresh
 * activates the page and runs Init, which writes the headers and builds the rows. Building clears
 * the grid, adds one row per entry and repositions the grid. Each row then works out its own rank
 * from its position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HospitalTogPatientController : MonoBehaviour {
     /// <summary>
    /// 当前是否是晚上
    /// </summary>
    private bool NetEvening;
     public UILabel mNO;
     public UILabel mName;
     public UILabel mVisitorNum;
     public UILabel mCureNum;
     public UILabel mDeadPercen;
     public UILabel mCurePercen;
     public UILabel mCashNum;

     public UIGrid mParent;
     public GameObject mChild;

     private List<HospitalTogPatientChildController> mPatientChilds;
     private bool mInit;

     public void Refresh()
     {
         gameObject.SetActive(true);
         Init();
     }

     /// <summary>
     /// Rebuilds the rows once a second for as long as the object exists and is active.
     /// </summary>
     IEnumerator RefreshInfo()
     {
         while (gameObject && gameObject.activeSelf)
         {
             RefreshMsg();
             yield return new WaitForSeconds(1.0f);
         }
     }

     void RefreshMsg()
     {
         InitChild();
     }

     private void Init()
     {
         if (mInit)
         {
             return;
         }
         mPatientChilds = new List<HospitalTogPatientChildController>();
         mNO.text = GetText("rank_lab");
         mName.text = GetText("illness_name");
         mVisitorNum.text = GetText("visitor_num");
         mCureNum.text = GetText("cure_num");
         mDeadPercen.text = GetText("dead_num");
         mCurePercen.text = GetText("curepercen");
         mCashNum.text = GetText("cash_lab");
         InitChild();
     }

     private void InitChild()
     {
         List<PatientStatistics> infos = OverviewManager.GetInstance().GetPatientStatisticsInfo();
         // The comparison y minus x sorts in descending order; incomes 50, 200 and 120 become 200,
         // 120 and 50.
         infos.Sort(delegate(PatientStatistics x, PatientStatistics y) { return y.income_ - x.income_; });
         // Old rows are cleared before new ones are added, since each row reads its rank from its
         // sibling index.
         NGUIUtility.ClearChildren(mParent.gameObject, 0);
         for (int i = 0; i < infos.Count; i++)
         {
             GameObject ui = NGUITools.AddChild(mParent.gameObject, mChild);
             HospitalTogPatientChildController control = ui.GetComponent<HospitalTogPatientChildController>();
             mPatientChilds.Add(control);
             control.Refresh(infos[i]);
         }
         // Reposition lays the rows out immediately rather than on the next update.
         mParent.Reposition();
     }

     private string GetText(string key)
     {
         return LanguageManager.GetInstance().GetText(key);
     }
}
