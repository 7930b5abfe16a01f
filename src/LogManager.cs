/*
 * Lazily created singleton manager that holds folder-name and message-limit constants; its Init
 * coroutine yields once and finishes, and both clear methods do nothing.
 */
using UnityEngine;
using System.Collections;

public class LogManager : BaseManager, IBaseManager
{
    public const string FOLDER_NAME = "HospitalLog/";
    public const string USER_FOLDER_NAME = "LogData_";
    public const int MAX_MSG_NUM = 10;

    private static LogManager _instance = null;
    public static LogManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new LogManager();
        }

        return _instance;
    }

    public override IEnumerator Init()
    {
        // Yielding 0 makes the coroutine resume on the next frame and then end.
        yield return 0;
    }

    public override void Clear()
    {
    }

    public override void ClearData()
    {
    }
}
