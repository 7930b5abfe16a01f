/*
 * Drives one emergency-task entry, with a start button for a new task and a paid retry button once
 * the task has been started. Init fills the patient icon, name and description from the patient
 * config, and it shows one of the two buttons depending on info.started. Both buttons end in
 * StartTask, which sends command 22304. StartSuccess updates the shared current emergency info in
 * PatientManager, switches this entry to the retry button and calls closeDel.
 */
using UnityEngine;

public class RescueTaskItemController : MonoBehaviour
{
    public UISprite patientIcon;
    public UILabel patientName;
    public UILabel taskContent;

    public GameObject startBtn;
    public UILabel startBtnLabel;

    public GameObject againBtn;
    public UILabel againBtnLabel;

    public UILabel costNumLabel;

    /// <summary>
    /// The diamond cost of a retry, read from the global config in Init.
    /// </summary>
    private int mAgainCostNum;

    private EmergencyInfo.ListInfo info;

    public SystemDelegate.VoidDelegate closeDel;

    public void Init(EmergencyInfo.ListInfo info)
    {
        this.info = info;
        this.mAgainCostNum = GlobalConfig.GetInstance().emergencySingleRefreshCost;
        // The patient config is looked up at level 1; the icon sprite name is the numeric patient
        // id.
        PatientConfig patientConfig = PatientManager.GetInstance().GetPatientConfig((QuavaNixObjType)info.patientId, 1);
        patientIcon.spriteName = info.patientId.ToString();
        patientIcon.MakePixelPerfect();
        patientName.text = patientConfig.name;
        string key = "emergency_desc_" + patientConfig.emergencyDesc;
        // The description text takes two arguments: {0} is the total patient count and {1} is the
        // patient name.
        taskContent.text = string.Format(LanguageManager.GetInstance().GetText(key), info.totalCount, patientConfig.name);
        costNumLabel.text = mAgainCostNum.ToString();

        if (info.started)
        {
            startBtn.SetActive(false);
            againBtn.SetActive(true);
            againBtnLabel.text = LanguageManager.GetInstance().GetText("again_challenge");
            UIEventListener.Get(againBtn).onClick = OnAgainBtn;
        }
        else
        {
            startBtn.SetActive(true);
            againBtn.SetActive(false);
            startBtnLabel.text = LanguageManager.GetInstance().GetText("start");
            UIEventListener.Get(startBtn).onClick = OnStartBtn;
        }

    }

    private void OnStartBtn(GameObject go)
    {
        // A non-zero patient id in the current emergency info means a task is already running.
        if (PatientManager.GetInstance().emergencyInfo.currentInfo.patientId != 0)
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("already_start_emergency_task"), true);
            return;
        }
        // A patient level of 0 means the hospital is closed, so no task can start.
        if (OverviewManager.GetInstance().GetPatientLv() == 0)
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("cant_start_emergency_task_because_close_hospital"), true);
            return;
        }
        if (ChallengeManager.GetInstance().isChallenging)
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("already_start_challenge_task"), true);
            return;
        }

        StartTask();
    }

    private void OnAgainBtn(GameObject go)
    {
        if (PatientManager.GetInstance().emergencyInfo.currentInfo.patientId != 0)
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("already_start_emergency_task"), true);
            return;
        }
        if (OverviewManager.GetInstance().GetPatientLv() == 0)
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("cant_start_emergency_task_because_close_hospital"), true);
            return;
        }

        // The confirm dialog opens only through the callback that IsItemEnough is given for the
        // retry cost; on confirm, StartTask runs.
        KnapsackManager.GetInstance().IsItemEnough(KnapsackType.Diamond, mAgainCostNum, true, delegate(GameObject g)
        {
            BasicWidgetFactory.GetInstance().CreateConfirmDlg(StartTask, null, string.Format(LanguageManager.GetInstance().GetText("emergency_again_cost_tip"),mAgainCostNum));
        });

        
    }

    /// <summary>
    /// The unused GameObject parameter lets the confirm dialog call this method as its callback.
    /// </summary>
    private void StartTask(GameObject go = null)
    {
        SocketNetCommand command = new SocketNetCommand(22304, StartSuccess, StartFail);
        command.AddField("patientId", info.patientId);
        SocketDelayManager.Instance.SendDelay(command);
    }

    private void StartSuccess(JsonValue json)
    {
        KnapsackManager.GetInstance().ProcessCurrency(json);
        
        PatientManager.GetInstance().emergencyInfo.currentInfo.Refresh(json.Get("currentEmergencyInfo"));
        // Sets the callback that the current task info uses to open the end-of-task panel when the
        // task is over.
        PatientManager.GetInstance().emergencyInfo.currentInfo.emergencyTaskOver = PatientManager.GetInstance().OpenEmergencyEndPanel;
        PatientManager.GetInstance().ClearEmergencyPatient();
        // Marks the entry as started, so that a later Init shows the retry button.
        info.started = true;

        startBtn.SetActive(false);
        againBtn.SetActive(true);
        againBtnLabel.text = LanguageManager.GetInstance().GetText("again_challenge");
        Audio2DManager.instance.PlaySound(Resources.Load<AudioClip>("Audio/sound_effect/sound_hospital"));
        UIEventListener.Get(againBtn).onClick = OnAgainBtn;
        if (closeDel != null)
        {
            closeDel();
        }
    }

    private void StartFail(JsonValue json)
    {
        // Failures that carry no "er" text show nothing.
        if (json.HasKey("er"))
        {
            WeakTip.CreateTip(json.Get("er").GetString());
        }
    }
}
