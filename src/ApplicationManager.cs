/*
 * Keeps app-wide state on a singleton component: a device unique id and the last top SLB host and
 * port, saved as JSON under AppData, plus a server list loaded from ApplicationConfig. Awake
 * restores or creates the saved values and loads the list. SwitchTopSLB then walks that list in a
 * circle, and Save writes the current values back. Start hooks Unity's log stream, either showing
 * errors on screen in developer mode or forwarding them to the SLB as error-log commands.
 * GetInstance returns the instance whose Awake ran last, so it is null before any Awake.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//聯運當前環境的Host
//從這裡可以獲得應用程式的屬性

//1.deviceId
public class ApplicationManager : MonoBehaviour
{

    /// <summary>
    /// Text of the last error that errorLog sent; repeats of it only raise errorTime_ instead of
    /// being sent again.
    /// </summary>
    private string lastErrorString_;
    /// <summary>
    /// Count of consecutive identical errors, set to 1 when a new error is sent.
    /// </summary>
    private int errorTime_;
    private const string CONFIG_PATH = "AppData";

    private const string APP_CONFIG_PATH = "ApplicationConfig";
    /// <summary>
    /// Used both as the logType of forwarded errors and as the "[911]" message prefix that
    /// DevelopLog also treats as an error.
    /// </summary>
    private const int LOG_TYPE_CLIENT_ERROR = 911;
    private static ApplicationManager instance_;
    /// <summary>
    /// Only raised by AddAssistId and never saved, so it starts from 0 with each instance.
    /// </summary>
    private int assistId;

    /// <summary>
    /// Saved together with the unique id; an empty host and port 0, as ResetLastTopServer sets
    /// them, mean no saved server.
    /// </summary>
    private string lastTopSLBHost = string.Empty;
    private int lastTopSLBPort;

    private string uniqueId_;

    private ApplicationConfig applicationConfig;

    /// <summary>
    /// Index of the server that SwitchTopSLB picks next; reset to 0 in Awake and wrapped around the
    /// list.
    /// </summary>
    private int currentTopSLBServerIndex;

    private void Awake()
    {
        instance_ = this;

        JsonValue data = BJUtility.ReadJsonFromFile(CONFIG_PATH);
        // With no saved file, the MAC address becomes the unique id and is written at once, so the
        // next launch reads the same id.
        if (ReferenceEquals(data, null))
        {
            uniqueId_ = PlatformUtility.GetMacAddress();
            Save();
        }
        else
        {
            uniqueId_ = data.Get("uniqueId").GetString();
            lastTopSLBHost = data.Get("lastTopSLBHost").GetString();
            lastTopSLBPort = data.Get("lastTopSLBPort").GetInt();


            // A saved id that is null, empty or only spaces is also replaced by the MAC address
            // and saved.
            if (uniqueId_ == null || string.IsNullOrEmpty(uniqueId_.Trim()))
            {
                uniqueId_ = PlatformUtility.GetMacAddress();
                Save();
            }
        }

        Debug.Log("Read ApplicationConfig");
        currentTopSLBServerIndex = 0;
        // A null result leaves applicationConfig null, which SwitchTopSLB checks for; Init runs
        // only when loading worked, so after it the list is non-null.
        applicationConfig = DorberioDataManager.GetInstance().LoadConfig<ApplicationConfig>(APP_CONFIG_PATH);
        if (applicationConfig != null)
        {
            Debug.Log("Read ApplicationConfig is successfully");
            applicationConfig.Init();
        }
    }

    private void Start()
    {

        // Only one handler is registered: the developer one shows errors on screen, the other
        // forwards them to the server.
        if (PlatformMetaData.Instance.IsErrorTip())
        {
            Application.logMessageReceived += DevelopLog;
        }
        else
        {
            Application.logMessageReceived += HandleLog;
        }
    }

    public static ApplicationManager GetInstance()
    {
        return instance_;
    }

    public bool HasLastTopServer()
    {
        return false;
    }

    public void ResetLastTopServer()
    {
        lastTopSLBHost = string.Empty;
        lastTopSLBPort = 0;
        Save();
    }

    public string GetLastTopSLBHost()
    {
        return lastTopSLBHost;
    }

    public int GetLastTopSLBPort()
    {
        return lastTopSLBPort;
    }

    public void SwitchTopSLB()
    {
        // With no config or an empty list, the saved host and port stay as they were.
        if (applicationConfig == null || applicationConfig.topSLBServers.Count <= 0)
        {
            Debug.Log("[SwitchTopSLB] ApplicationConfig is null");
            return;
        }
        try
        {

            // Example: with three servers, successive calls pick indexes 0, 1, 2 and then wrap to
            // 0. The picked server is kept in memory only, since Save is not called here.
            TopSLBServerConfig topSLBServerConfig = applicationConfig.topSLBServers[currentTopSLBServerIndex];
            lastTopSLBHost = topSLBServerConfig.topSLBHost;
            lastTopSLBPort = topSLBServerConfig.topSLBPort;

            Debug.Log(string.Format("[SwitchTopSLB] Host:{0} Port:{1}", lastTopSLBHost, lastTopSLBPort));
            currentTopSLBServerIndex++;
            if (currentTopSLBServerIndex >= applicationConfig.topSLBServers.Count)
            {
                currentTopSLBServerIndex = 0;
            }
        }
        catch (Exception e)
        {
            BJDebug.Log(string.Format("SwitchTopSLB Error:{0}", e.Message));
        }
    }

    public int GetAssistId()
    {
        return assistId;
    }

    public void AddAssistId()
    {
        assistId++;
    }

    public string GetUniqueId()
    {
        return uniqueId_;
    }

    public void Save()
    {
        JsonValue data = new JsonValue();
        data.Add("uniqueId", uniqueId_);

        data.Add("lastTopSLBHost", lastTopSLBHost);
        data.Add("lastTopSLBPort", lastTopSLBPort);
        BJUtility.WriteJsonToFile(data, CONFIG_PATH);
    }

    public void UnloadUnusedAssets()
    {
        StartCoroutine(UnloadUnusedAssetsCallback());
    }

    public System.Collections.IEnumerator UnloadUnusedAssetsCallback()
    {
        AsyncOperation unloader = Resources.UnloadUnusedAssets();

        // Polls once per frame until Unity reports the unload complete, logging on each frame.
        while (!unloader.isDone)
        {
            BJDebug.Log("unloading now");
            yield return 1;
        }

    }

    //處理全局的Debug.Log()
    //開發使用的
    public void DevelopLog(string logString, string stackTrace, LogType type)
    {
        // Accepts exceptions, errors and messages starting with "[911]"; the on-screen tip is made
        // only while a UIManager exists.
        if (type == LogType.Exception || type == LogType.Error || logString.StartsWith("[" + LOG_TYPE_CLIENT_ERROR + "]"))
        {
            string log = "LogString:" + logString;

            log = log + "\nStackTrace:" + stackTrace;

            if (UIManager.HasInstance())
            {
                BasicWidgetFactory.GetInstance().CreateLightTip(log, Vector3.zero, 25);
            }
        }
    }

    //線上的
    public void HandleLog(string logString, string stackTrace, LogType type)
    {
        errorLog(logString, stackTrace, type);
    }

    private void errorLog(string logString, string stackTrace, LogType type)
    {
        // Only Exception and Error entries are forwarded; warnings and plain logs are dropped.
        if (type == LogType.Exception || type == LogType.Error)
        {

            JsonValue jsonValue = JsonValue.Object();

            //是連續出現的同一個錯誤
            if (lastErrorString_ == logString)
            {
                errorTime_++;
            }
            else
            {
                // When a different error arrives after a run of more than 10 repeats, the run is
                // reported first, with the count put before the old text, for example "12_" plus
                // the text.
                if (lastErrorString_ != null && errorTime_ > 10)
                {

                    jsonValue.Add("logString", errorTime_ + "_" + lastErrorString_);
                    jsonValue.Add("stackTrace", stackTrace);
                    jsonValue.Add("logType", ((int)type));

                    SendErrorLog(jsonValue,LOG_TYPE_CLIENT_ERROR);

                }

                jsonValue.Add("logString", logString);
                jsonValue.Add("stackTrace", stackTrace);
                jsonValue.Add("logType", ((int)type));
                SendErrorLog(jsonValue,LOG_TYPE_CLIENT_ERROR);

                // The new error becomes the one that later errors are compared with, and its count
                // starts at 1.
                lastErrorString_ = logString;

                errorTime_ = 1;
            }
        }
    }

    public void SendErrorLog(JsonValue jsonData,int logType)
    {
        // The log goes to the SLB, so nothing is sent before its address is known.
        if (!SocketManager.GetInstance().HasSLBIPAddress())
        {
            return;
        }
        // Sent without blocking and without the global handler, straight to the SLB host and port;
        // the success callback ignores the reply.
        SocketNetCommand cmd = new SocketNetCommand((short)306, SendErrorLogSuccess, null);
        cmd.SetNoBlock();
        cmd.SetDoGlobalHandle(false);
        cmd.SetHost(SocketManager.GetInstance().GetSLBIPAddress());
        cmd.SetPort(SocketManager.GetInstance().GetSLBPort());
        cmd.UnAddGID();
        // The cusParam fields carry the login id, the GetGpId value, the last area id and the
        // store id, and content holds the error JSON as a string.
        cmd.AddField("cusParam1", SessionManager.GetInstance().GetLoginId().ToString());
        cmd.AddField("cusParam2", PlayerInfo.GetInstance().GetGpId().ToString());
        cmd.AddField("cusParam3", SessionManager.GetInstance().GetLastAreaId().ToString());
        cmd.AddField("cusParam4", GamePlatform.GetInstance().GetStoreId());
        cmd.AddField("logType", logType);
        cmd.AddField("content", JsonUtility.ToStringForJS(jsonData));
        cmd.AddField("deviceModel", SystemInfo.deviceModel);
        SocketManager.GetInstance().SendAsyncCMD(cmd);
    }

    private void SendErrorLogSuccess(JsonValue jsonData)
    {

    }


}
