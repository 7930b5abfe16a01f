/// <summary>
/// Status of a medical ship task log entry; the values line up with MedicalTaskStatus, and a log
/// that times out is set to 0 (MedicalShipManager.SetTaskLogsTimeOut).
/// </summary>
public enum E_MEDICAL_SHIP_TASK_STATUS
{
    E_SHIP_TASK_STATUS_FAIL = 0, //失败/超时
    E_SHIP_TASK_STATUS_CURRENT_TASK = 1, //当前任务
    E_SHIP_TASK_STATUS_SUCCESS = 2, //完成
    E_SHIP_TASK_STATUS_ABORT = 3, //放弃
}
