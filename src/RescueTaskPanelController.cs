/*
 * Shows the ambulance rescue-task panel. Create hides the building's floating tip; during a
 * challenge it shows a tip and returns null, otherwise it instantiates the prefab and calls Init.
 * Init fills the static labels and buttons, shows reward amounts from the current level config,
 * and builds one row per entry of the emergency info held by PatientManager. The refresh button
 * checks that no emergency patient is active and that diamonds suffice, then asks for confirmation
 * and sends a socket command. On success the list, the currencies and the rows are rebuilt. Rows
 * can close the panel through a delegate.
 */
using UnityEngine;
using Newtonsoft.Json;

public class RescueTaskPanelController : MonoBehaviour {

    public const string GUI_PATH = "GuiPrefab/Panel_RescueTask";

    public UILabel refreshTimeTip;
    public UILabel rewardTip;
    public UILabel refreshBtnLabel;
    public UILabel refreshAllCostNumLabel;
    public UILabel moneyNum;
    public UILabel expNum;

    public GameObject refreshBtn;
    public GameObject closeBtn;

    public GameObject taskPre;
    public UIGrid taskParent;

    public GameObject activityAddObj;
    public UILabel activityAddTip;
    public UILabel activityAddVal;

    /// <summary>
    /// Taken from PatientManager in InitTask; RefreshSuccess updates it through RefreshList, and
    /// RefreshTaskInfo reads its listInfo.
    /// </summary>
    EmergencyInfo info;
    string[] emergencyCase;
    /// <summary>
    /// Diamond cost of refreshing all tasks, read from GlobalConfig; it feeds both the
    /// affordability check and the confirm text.
    /// </summary>
    int mRefreshAllCostNum = 0;

    public static RescueTaskPanelController Create(){
        BuildingFuncTipController.instance.HideTip(FixBuildingType.Ambulance);
        // 救护车的悬浮灯 点开以后要消失
        if (ChallengeManager.GetInstance().isChallenging) {
            WeakTip.CreateTip (LanguageManager.GetInstance ().GetText ("already_start_challenge"));
            return null;
        }

        GameObject panelObject = Instantiate (Resources.Load (GUI_PATH) as GameObject);

        RescueTaskPanelController res = panelObject.GetComponent<RescueTaskPanelController>();

        res.Init();
        return res;
    }

    void Init(){
        InitStaticPart ();
        InitReward ();
        InitTask ();
    }

    void InitStaticPart(){
        rewardTip.text = LanguageManager.GetInstance().GetText("reward_title") + "：";
        refreshTimeTip.text = LanguageManager.GetInstance().GetText("refresh_time_tip");
        refreshBtnLabel.text = LanguageManager.GetInstance().GetText("refresh_label");
        mRefreshAllCostNum = GlobalConfig.GetInstance().emergencyAllRefreshCost;
        refreshAllCostNumLabel.text = mRefreshAllCostNum + "";
        UIEventListener.Get (refreshBtn).onClick = OnRefreshBtn;
        UIEventListener.Get (closeBtn).onClick = OnCloseBtn;
        if (ActivityManager.GetInstance().ContainActivity(ActivityEffectType.AmbulanceBonusPlus)){
            activityAddObj.SetActive(true);
            activityAddTip.text = LanguageManager.GetInstance().GetText("reward_title");
            // The effect value is read as a multiplier: 1.25 gives (1.25 - 1) * 100 = 25, shown as
            // "+25%", and the int cast drops any fraction.
            int per = (int)((ActivityManager.GetInstance().GetEffect(ActivityEffectType.AmbulanceBonusPlus).effectValue - 1) * 100);
            activityAddVal.text = "+" + per + "%";
        }else{
            activityAddObj.SetActive(false);
        }
    }
        
    void InitReward(){
        moneyNum.text = PlayerInfo.GetInstance().GetCurrentLevelConfig().emergencyCoin.ToString();
        expNum.text = PlayerInfo.GetInstance().GetCurrentLevelConfig().emergencyExp.ToString();
    }

    void InitTask(){

        info = PatientManager.GetInstance ().emergencyInfo;
        RefreshTaskInfo ();
        return;
    }

    void RefreshTask(GameObject go){
        // The command goes through SocketDelayManager; the server's JSON reply is passed to
        // RefreshSuccess or RefreshFail.
        SocketNetCommand comand = new SocketNetCommand(22305, RefreshSuccess, RefreshFail);
        SocketDelayManager.Instance.SendDelay(comand, true);
    }

    void RefreshSuccess(JsonValue json){
        // The list is updated before the rows are rebuilt from it, and currency changes in the
        // same reply are applied in between.
        info.RefreshList(json);
        KnapsackManager.GetInstance().ProcessCurrency(json, true);
        RefreshTaskInfo ();
    }

    void RefreshFail(JsonValue json)
    {
        // Only replies carrying an "er" key produce a tip; any other failure shows nothing.
        if (json.HasKey("er")) {
            WeakTip.CreateTip(json.Get ("er").GetString());
        }
    }

    // 刷新所有按钮
    void RefreshTaskInfo(){
        // Old rows are removed first so a refresh shows exactly listInfo.Length rows; Reposition
        // then lays out the new children.
        BJUtility.ClearChild (taskParent.gameObject);

        for (int i = 0 ; i < info.listInfo.Length ; i++){
            RescueTaskItemController tmp = NGUITools.AddChild (taskParent.gameObject, taskPre).GetComponent <RescueTaskItemController>();
            tmp.Init (info.listInfo [i]);
            // Each row gets ClosePanel so it can end this panel from its own handlers.
            tmp.closeDel = ClosePanel;
        }
        taskParent.Reposition ();
    }

    void OnRefreshBtn(GameObject go){
        // A non-zero patientId in the current emergency means a task is underway, so the refresh
        // is refused with a tip.
        if (PatientManager.GetInstance().emergencyInfo.currentInfo.patientId != 0){
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("already_start_emergency_task"), true);
            return;
        }

        // The confirm dialog opens from IsItemEnough's callback with the cost formatted into its
        // text; confirming calls RefreshTask.
        KnapsackManager.GetInstance().IsItemEnough(KnapsackType.Diamond, mRefreshAllCostNum, true, delegate(GameObject g){
            BasicWidgetFactory.GetInstance().CreateConfirmDlg(RefreshTask, null, 
                string.Format(LanguageManager.GetInstance().GetText("refresh_all_task_cost_confirm"),
                    mRefreshAllCostNum));
        });
    }

    void ClosePanel(){
        OnCloseBtn (null);
    }

    void OnCloseBtn(GameObject go){
        // ClosePanel also ends up here, with a null sender.
        gameObject.GetComponent<UIComponent> ().End ();
    }
}
