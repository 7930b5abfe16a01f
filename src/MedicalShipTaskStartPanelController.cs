/*
 * Shows the medical ship task start panel in one of two states and keeps its countdown text
 * current. InitStart with state 1 shows the record button and the time left until the next start,
 * then asks the server for record data (command 25203). With state 2 it shows the started text and
 * turns off countdown refreshing. The success callback stores the reply, which the record button
 * needs before it opens anything, and in the start state it sums the entry scores into
 * MedicalShipManager. A failed request shows an error dialog chosen by the returned sc code.
 */
using UnityEngine;
using Newtonsoft.Json;
using enums;

/// <summary>
/// 医院船任务开始界面
/// </summary>
public class MedicalShipTaskStartPanelController : MonoBehaviour
{
    private const int ZERO_TASK = 0;
    public GameObject mShowCountBt;
    public UILabel mShowBtLabel;
    public UILabel  taskLogLab1;
    public UILabel taskLogTimeLab;
    /// <summary>
    /// stat == 1;  未开始状态;     stat == 2;  已开始状态
    /// </summary>
    private int mStat;
    //战绩数据Json
    private JsonValue countJson;
    //标记是否刷新时间
    private bool isRefreshTime = true;
    /// <summary>
    /// Both localized labels are set for either state; a stat other than 1 or 2 changes no
    /// visibility and sends no request, but still binds the button.
    /// </summary>
    public  void InitStart (int stat) {
        mStat = stat;
        taskLogLab1.text = GetText("medical_ship_task_start1_lab");
        mShowBtLabel.text = GetText("medical_ship_show_count_label");

        if (stat == 1 ) {
            mShowCountBt.SetActive (true);
            taskLogLab1.gameObject.SetActive (false);
            taskLogTimeLab.gameObject.SetActive (true);
            // Remaining time is the next start time minus the current time, turned into display
            // text by CdOrOther.
            string shipCD = MedicalShipManager.GetInstance ().CdOrOther (MedicalShipManager.GetInstance().GetNextStartTime() - GameManager.GetInstance().GetCurrentTime());
            taskLogTimeLab.text = string.Format (GetText ("medical_ship_task_start_lab"), shipCD);
            // The record request is sent only in state 1, so in state 2 countJson stays null until
            // some other call fills it.
            OnGetCountTask ();
        } else if (stat == 2) {
            mShowCountBt.SetActive (false);
            taskLogLab1.gameObject.SetActive (true);
            taskLogTimeLab.gameObject.SetActive (false);
            isRefreshTime = false;
        }
        // Bound after the branches, so the handler is set whichever state was passed.
        UIEventListener.Get (mShowCountBt).onClick  = OnShowCount;
    }

    /// <summary>
    /// Recomputes the countdown each frame while isRefreshTime is true.
    /// </summary>
    private void Update () {
        if (!isRefreshTime)
        {
            return;
        }
        long countDown = MedicalShipManager.GetInstance().GetNextStartTime() - GameManager.GetInstance().GetCurrentTime();
        // The label changes only when the manager's IsNeedUpdate agrees and time is left; at zero
        // or below it keeps its last text.
        if (MedicalShipManager.GetInstance().IsNeedUpdate(countDown) && countDown > 0)
        {
            taskLogTimeLab.text = string.Format(GetText("medical_ship_task_start_lab"), MedicalShipManager.GetInstance().CdOrOther(countDown));
        }
    }
    
    /// <summary>
    /// Only reactivates the object; it does not re-read the state or restart the countdown.
    /// </summary>
    public void Refresh () {
        gameObject.SetActive (true);
    }

    /// <summary>
    /// 展示战绩
    /// </summary>
    /// <param name="go"></param>
    private void OnShowCount (GameObject go) {
        // Until the record reply arrives, clicks do nothing.
        if (countJson == null)
        {
            return;
        }
        MedicalShipCountController.Create(countJson);
    }
    
    /// <summary>
    /// 获取战绩数据请求
    /// </summary>
    private void OnGetCountTask () {
        SocketNetCommand command = new SocketNetCommand(25203, OnShowCountTaskSuccess, OntaskFail);
        SocketDelayManager.Instance.SendDelay(command, true);
    }
    /// <summary>
    /// 获取战绩数据成功
    /// </summary>
    /// <param name="json"></param>
    private void OnShowCountTaskSuccess(JsonValue json) {
        countJson = json;
        //当前状态为开始的算积分
        if (mStat == (int)MedicalTaskStatStat.meidtaskStatStart) {
            SetCountScoreByJson();
        }
    }

    /// <summary>
    /// Adds the score field of each entry in matchStatisticsInfo, e.g. scores 10, 25 and 5 give
    /// SetScore(40). An empty array gives SetScore(0); without the key no score is set.
    /// </summary>
    private void SetCountScoreByJson () {
        if (countJson == null) {
            return;
        }
        if (countJson.HasKey ("matchStatisticsInfo")) {
            int score = 0;
            JsonValue jsonTask = countJson.Get ("matchStatisticsInfo");
            for (int i = 0; i < jsonTask.GetLength (); i++) {
                score += jsonTask.Get (i).Get ("score").GetInt ();
            }
            MedicalShipManager.GetInstance ().SetScore (score);
        }
    }

    /// <summary>
    /// 获取战绩数据失败
    /// </summary>
    private void OntaskFail (JsonValue json) {
        // The sc code picks the message key, e.g. sc 3 reads "server_sc_3".
        int sc = json.Get ("sc").GetInt ();
        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc), null, null, string.Empty, string.Empty, false);
    }

    private string GetText (string key) {
        return LanguageManager.GetInstance ().GetText (key);
    }
}
