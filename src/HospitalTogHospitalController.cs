/*
 * Edits three management settings: patient level, worker rest level and worker move. On the first
 * Refresh, it collects the UIToggles under three parent objects and wires each click to record
 * that toggle's index as the matching enum value. It also fills the toggle labels from the enum
 * names, loads the current settings from OverviewManager and switches the matching toggles on.
 * Clicks change only local fields. Nothing is stored until confirm, which shows a tip, refreshes
 * the closed sign from the patient level and passes all three values to
 * OverviewManager.SettingChange.
 */
using UnityEngine;

public class HospitalTogHospitalController : MonoBehaviour {
    
     /// <summary>
    /// 当前是否是晚上
    /// </summary>
    private bool NetEvening;

     public UILabel mPatientLab;
     public UILabel mWorkerLab;
     public UILabel mMoveLab;
     public UILabel mConfirmLab;

     public GameObject mPatientTogsParent;
     public GameObject mWorkerTogsParent;
     public GameObject mMoveTogsParent;
     public GameObject mConfirmBtn;
     public UILabel mPatientDesc;
     public UILabel mWorkerDesc;
     /// <summary>
     /// Guards Init so toggles and handlers are set up once, however often Refresh is called.
     /// </summary>
     private bool mInit;

     private PatientLevel mPatientLv;
     private RestLevel mResetLv;
     private WorkerMove mWorkMv;

     /// <summary>
     /// Toggle arrays are indexed in enum order: toggle i stands for the enum member at position i.
     /// </summary>
     private UIToggle[] mPatientTogs;
     private UIToggle[] mWorkerTogs;
     private UIToggle[] mMoveTogs;

     /// <summary>
     /// Called by the info panel each time this tab turns on; it activates the page and then runs
     /// the one-time setup.
     /// </summary>
     public void Refresh()
     {
         gameObject.SetActive(true);
         Init();
     }

     private void Init()
     {
         if (mInit)
         {
             return;
         }
         mInit = true;
         InitTog();
         mPatientDesc.text = LanguageManager.GetInstance().GetText("patient_control_desc");
         mWorkerDesc.text = LanguageManager.GetInstance().GetText("worker_control_desc");
         mPatientLab.text = GetText("patient_control");
         mWorkerLab.text = GetText("worker_control");
         mMoveLab.text = GetText("move_control");
         mConfirmLab.text = GetText("confirm_lab");
     }

     private void InitTog()
     {
         mPatientTogs = mPatientTogsParent.GetComponentsInChildren<UIToggle>();
         mWorkerTogs = mWorkerTogsParent.GetComponentsInChildren<UIToggle>();
         mMoveTogs = mMoveTogsParent.GetComponentsInChildren<UIToggle>();
         
         for (int i = 0; i < mPatientTogs.Length; i++)
         {
             // Copies the loop variable so each handler keeps its own index; a for-loop variable
             // is shared across iterations, so every lambda would otherwise see the final value.
             int typeIndex = i;
             UIEventListener.Get(mPatientTogs[i].gameObject).onClick = (GameObject go) => { 
                // Group code 0 is patient level, 1 is worker rest and 2 is worker move, as read by
                // OnChangeSetting.
                OnChangeSetting(0, typeIndex);
             };
         }
         for (int i = 0; i < mWorkerTogs.Length; i++)
         {
             int typeIndex = i;
             UIEventListener.Get(mWorkerTogs[i].gameObject).onClick = (GameObject go) => {
                 OnChangeSetting(1, typeIndex);
             };
         }
         for (int i = 0; i < mMoveTogs.Length; i++)
         {
             int typeIndex = i;
             UIEventListener.Get(mMoveTogs[i].gameObject).onClick = (GameObject go) => {
                 OnChangeSetting(2, typeIndex);
             };
         }
         UIEventListener.Get(mConfirmBtn).onClick = OnConfirm;

         // The toggle arrays must already be filled at this point, because InitTogValue indexes
         // into them.
         InitTogText();
         mPatientLv = OverviewManager.GetInstance().GetPatientLv();
         mResetLv = OverviewManager.GetInstance().GetRestLv();
         mWorkMv = OverviewManager.GetInstance().GetWorkerMv();
         InitTogValue();
     }

     private void InitTogText()
     {
         // The loops treat labels 2k and 2k+1, in hierarchy order, as one toggle's pair and give
         // both the text for enum name k; for example, labels 4 and 5 get the text keyed by the
         // third PatientLevel name.
         UILabel[] levels = mPatientTogsParent.GetComponentsInChildren<UILabel>();
         UILabel[] workerRest = mWorkerTogsParent.GetComponentsInChildren<UILabel>();
         UILabel[] workerWork = mMoveTogsParent.GetComponentsInChildren<UILabel>();
         // Enum member names double as localization keys.
         string[] keys = System.Enum.GetNames(typeof(PatientLevel));
         string value;
         for (int i = 0; i < levels.Length; i += 2)
         {
             UILabel label = levels[i];
             value = GetText(keys[i / 2]);
             levels[i + 1].text = value;
             label.text = value;
         }
         keys = System.Enum.GetNames(typeof(RestLevel));
         for (int i = 0; i < workerRest.Length; i += 2)
         {
             UILabel label = workerRest[i];
             value = GetText(keys[i / 2]);
             workerRest[i + 1].text = value;
             label.text = value;
         }
         {
             // The move group is filled by fixed positions: labels 0 and 1 get the "not" text and
             // labels 2 and 3 get the "yes" text, so that group needs at least four labels.
             UILabel label = workerWork[0];
             value = GetText("not");
             workerWork[1].text = value;
             label.text = value;
         }
         {
             UILabel label = workerWork[2];
             value = GetText("yes");
             workerWork[3].text = value;
             label.text = value;
         }
     }

     /// <summary>
     /// Finds the stored value by comparing enum names and turns on the toggle at that position;
     /// for example, if mPatientLv is the third PatientLevel member, mPatientTogs[2] is switched
     /// on. If no name matches, no toggle changes.
     /// </summary>
     private void InitTogValue()
     {
         for (int i = 0; i < System.Enum.GetNames(typeof(PatientLevel)).Length; i++)
         {
             if (System.Enum.GetNames(typeof(PatientLevel))[i].Equals(mPatientLv.ToString()))
             {
                 mPatientTogs[i].value = true;
             }
         }
         for (int i = 0; i < System.Enum.GetNames(typeof(RestLevel)).Length; i++)
         {
             if (System.Enum.GetNames(typeof(RestLevel))[i].Equals(mResetLv.ToString()))
             {
                 mWorkerTogs[i].value = true;
             }
         }
         for (int i = 0; i < System.Enum.GetNames(typeof(WorkerMove)).Length; i++)
         {
             if (System.Enum.GetNames(typeof(WorkerMove))[i].Equals(mWorkMv.ToString()))
             {
                 mMoveTogs[i].value = true;
             }
         }
     }

     /// <summary>
     /// Enum.GetValues and Enum.GetNames list members in the same order (by underlying value), so
     /// an index means the same member here as in InitTogValue; a mod outside 0 to 2 changes
     /// nothing.
     /// </summary>
     private void OnChangeSetting(int mod, int index)
     {
         if (mod == 0)
         {
             mPatientLv = (PatientLevel)System.Enum.GetValues(typeof(PatientLevel)).GetValue(index);
         }
         else if (mod == 1)
         {
             mResetLv = (RestLevel)System.Enum.GetValues(typeof(RestLevel)).GetValue(index);
         }
         else if (mod == 2)
         {
             mWorkMv = (WorkerMove)System.Enum.GetValues(typeof(WorkerMove)).GetValue(index);
         }
     }

     private void OnConfirm(GameObject go)
     { 
         // The success tip is shown before SettingChange is called.
         WeakTip.CreateTip(TipOffset.Center, GetText("save_success"));
         // The closed sign receives true exactly when patient_control_0 is the chosen patient
         // level.
         QuavaNix.QuavaNixObjManager.instance.RefreshClosedSign((mPatientLv == PatientLevel.patient_control_0));
         OverviewManager.GetInstance().SettingChange(mResetLv, mPatientLv, mWorkMv, true);
     }

     private string GetText(string key)
     {
         return LanguageManager.GetInstance().GetText(key);
     }
}
