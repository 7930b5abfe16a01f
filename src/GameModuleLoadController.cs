/*
 * Runs the config-sync step of login on a panel loaded from Resources. Create instantiates the
 * panel and calls Init, which unloads and preloads game modules, refreshes config MD5s and asks
 * the server for its config info. On success a coroutine downloads each listed file in turn while
 * showing progress. It then loads the configs and moves login to PlayerLogin. A failure shows a
 * dialog that moves login back to Idle. Either way the panel destroys itself.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;




public class GameModuleLoadController : MonoBehaviour
{

    public enum State
    {
        None,

        UpdateConfig,

        LoadConfig,

        Finish
    }

    State state_;
    public bool isDone_;
    private bool isError_;

    //允許同步的最大數目
    public int maxSyncNum = 10;
    public float updateConfigValue = 0.8f;
    public float loadManagerValue = 1;

    public static GameModuleLoadController Create()
    {
        // The Base/GameModuleLoadPanel prefab must carry this component; otherwise GetComponent
        // returns null and the Init call throws.
        GameObject module = Instantiate(Resources.Load("Base/GameModuleLoadPanel")) as GameObject;
        GameModuleLoadController moduleLoadPanel = module.GetComponent<GameModuleLoadController>();
        moduleLoadPanel.Init();

        return moduleLoadPanel;
    }

    public void Init()
    {
        isDone_ = false;

        // Old modules are pre-unloaded and unloaded before PreLoad, and all of this happens before
        // the server request is sent.
        GameModuleManager.GetInstance().PreUnLoad();
        GameModuleManager.GetInstance().UnLoad();
        GameModuleManager.GetInstance().PreLoad();

        ConfigFileManager.GetInstance().UpdateConfigMD5();
        ConfigFileManager.GetInstance().isLoginOut = false;
        SendGetSeverConfigInfo();

        isDone_ = false;
    }

    private void SendGetSeverConfigInfo()
    {
        SocketNetCommand cmd = new SocketNetCommand((short)20006, GetServerConfigInfoSuccess, GetServerConfigInfoFail);
        cmd.SetDoGlobalHandle(false);
        cmd.UnAddGID();
        SocketDelayManager.Instance.SendDelay(cmd, true);
    }

    private void GetServerConfigInfoSuccess(JsonValue jsonValue)
    {
        isDone_ = false;
        StartCoroutine(SyncConfigFiles(jsonValue));
    }

    private IEnumerator SyncConfigFiles(JsonValue jsonValue)
    {
        isDone_ = false;
        // Progress is counted per file: with 4 files the bar shows 0.25, 0.5, 0.75 and 1, each set
        // before that file's download starts. An empty list skips straight to the load step.
        List<string> downloadConfigList = ConfigFileManager.GetInstance().GetDownloadList(jsonValue);


        int i = 0;
        foreach (string downloadFile in downloadConfigList)
        {
            i++;
            string configProgressTxt = string.Format(LanguageManager.GetInstance().GetText(LanguageBasicKey.sync_config_progress.ToString()), i, downloadConfigList.Count);
            SetProgress(i * 1f / downloadConfigList.Count, configProgressTxt);
            yield return StartCoroutine(ConfigFileManager.GetInstance().DownLoadConfigFile(downloadFile));

            // Checked after each file; the first error ends the coroutine, so FinishSyncConfigs,
            // both events and the load step are skipped.
            if (ConfigFileManager.GetInstance().IsError())
            {
                BasicWidgetFactory.GetInstance().CreateInfoDlg((GameObject go) =>
                {
                    ModuleLoadFail();
                }, LanguageManager.GetInstance().GetText(LanguageErrorKey.sync_config_error.ToString()));
                yield break;
            }
        }

        ConfigFileManager.GetInstance().FinishSyncConfigs();
        EventNotificationCenter.GetInstance().Broadcast("sync_config_finish");
        // Waits for LoadConfigs, which reports a percent that SetLoadManagerProgress turns into a
        // 0 to 1 value.
        yield return StartCoroutine(GameModuleManager.GetInstance().LoadConfigs(SetLoadManagerProgress));

        EventNotificationCenter.GetInstance().Broadcast("load_config_finish");

        isDone_ = true;
        ModuleLoadSuccess();
    }

    private void GetServerConfigInfoFail(JsonValue jsonValue)
    {
        // Marks done and error together, so IsDone alone does not tell success from failure.
        isError_ = true;
        isDone_ = true;
        string msg = LanguageErrorKey.sync_config_error.ToString();
        BasicWidgetFactory.GetInstance().CreateInfoDlg((GameObject go) =>
        {
            ModuleLoadFail();
        }, LanguageManager.GetInstance().GetText(msg));
    }


    private void SetLoadManagerProgress(int percent)
    {
        // Example: 40 percent becomes 0.4.
        float progressValue = (1f * percent / 100);

        SetProgress(progressValue, LanguageManager.GetInstance().GetText(LanguageBasicKey.load_config_progress.ToString()));
    }

    //設置載入的進度
    private void SetProgress(float slide, string txt)
    {
        int percent = Convert.ToInt32(slide * 100);
        LoginManager.GetInstance().SetProgressValue(txt, slide);
    }

    private void ModuleLoadSuccess()
    {
        LoginManager.GetInstance().UpdateState(LoginState.PlayerLogin);
        this.End();
    }

    // 載入失敗，需要重新開啟遊戲客戶端
    private void ModuleLoadFail()
    {
        LoginManager.GetInstance().UpdateState(LoginState.Idle);

        this.End();
    }


    public void End()
    {
        UnityEngine.Object.Destroy(this.gameObject);
    }

    public bool IsDone()
    {
        return isDone_;
    }

    public bool IsError()
    {
        return isError_;
    }

}
