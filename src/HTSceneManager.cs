/*
 * Keeps the current scene and the scene being loaded, and drives the switch between them.
 * LoadScene marks loading and broadcasts "preload_new_scene". A scene that loads directly then
 * runs through LoadSceneAsync and OnPostLoad, which call the scene hooks in order and end in
 * LoadFinished. Pause and quit events pass through OnBackgroundImpl, which notifies the platform
 * and, once the model is ready, records the leave time. On return it sends that time to the
 * server, and RestoreCallback applies the returned profile to the game managers. Logout tears down
 * the modules and UI before loading LoginScene.
 */
using UnityEngine;
using System;
using System.Collections;
using SystemDelegate;
using VirtualHospitalManagerSystem;

/// <summary>
/// 负责场景管理（当前场景状态、切换场景、保存场景信息）
/// </summary>
public class HTSceneManager : MonoBehaviour
{
    public const string sceneStartup = "StartupScene";
    public const string sceneLoading = "LoadingScene";
    public const string sceneLogin = "LoginScene";
    public const string sceneMain = "MainScene";
    public const string sceneVisit = "VisitScene";

    /// <summary>
    /// Scene that is live now; it is replaced only in LoadFinished.
    /// </summary>
    private HTScene curScene_;

    /// <summary>
    /// Target scene of the switch in progress; GetCurrentScene reports it while the loading flag is
    /// set.
    /// </summary>
    private HTScene sceneToWait_;

    private bool isLoadingScene_;

    protected static HTSceneManager instance_;

    private BoolDelegate onBackGroundFunc_;

    public static HTSceneManager GetInstance()
    {
        return instance_;
    }

    public void Awake()
    {
        // The memory size is in megabytes. For example, 512 gives quality level 0, 1024 gives
        // level 1, and 2048 gives level 2.
        if (SystemInfo.systemMemorySize < 550)
        {
            QualitySettings.SetQualityLevel(0, true);
        }
        else if (SystemInfo.systemMemorySize < 1050)
        {
            QualitySettings.SetQualityLevel(1, true);
        }
        else
        {
            QualitySettings.SetQualityLevel(2, true);
        }

        instance_ = this;

        // Gives curScene_ a non-null starting value, so the first LoadSceneAsync can call its
        // hooks.
        HTScene scene = new HTScene();
        scene.Init(HTSceneManager.sceneStartup);
        curScene_ = scene;

        // Keeps this manager, and the state above, alive across scene loads.
        DontDestroyOnLoad(this.gameObject);

        // 加载标志
        isLoadingScene_ = false;
    }

    public void AddBackgroundFunc(BoolDelegate func)
    {
        onBackGroundFunc_ += func;
    }

    public void RemoveBackgroundFunc(BoolDelegate func)
    {
        onBackGroundFunc_ -= func; 
    }

    public bool IsScene(string name)
    {
        HTScene scene = GetCurrentScene();
        if (scene == null)
        {
            return false;
        }
        // Because GetCurrentScene returns the waiting scene during a load, this already matches
        // the target scene while it is still loading.
        return scene.GetName() == name;
    }

    /// <summary>
    /// 是否正在加载下一个场景
    /// </summary>
    /// <returns></returns>
    public bool IsLoadingScene()
    {
        return isLoadingScene_;
    }

    /// <summary>
    /// 设置是否加载下一个场景
    /// </summary>
    /// <returns></returns>
    public void SetLoadingScene(bool val)
    {
        isLoadingScene_ = val;
    }

    public HTScene GetCurrentScene()
    {
        if (isLoadingScene_)
        {
            return sceneToWait_;
        }
        else
        {
            return curScene_;
        }
    }
    public HTScene GetCurSceneBeforeLoad()
    {
        return curScene_;
    }


    public void SetWaitScene(HTScene scene)
    {
        sceneToWait_ = scene;
    }

    public HTScene GetWaitScene()
    {
        return sceneToWait_;
    }

    public void LoadFinished()
    {
        // The current scene is swapped before the loading flag is cleared, so GetCurrentScene
        // never returns the old scene after the load.
        curScene_ = sceneToWait_;
        SetLoadingScene(false);

        BJDebug.LogCR("******scene start *****");
        EventNotificationCenter.GetInstance().Broadcast("scene_load_finish");
    }

    public void LoadScene(HTScene scene)
    {
        // Set before PreLoadScene raises the loading flag, so GetCurrentScene reports the new
        // scene from the moment of the broadcast.
        sceneToWait_ = scene;

        PreLoadScene(scene);

        if (!scene.IsLoadDirect())
        {
            // On this path, curScene_ is not updated here; LoadFinished is not called in this
            // branch.
            UnityEngine.SceneManagement.SceneManager.LoadScene(HTSceneManager.sceneLoading);

            LoadSceneImpl();
        }
        else
        {
            StartCoroutine(LoadSceneAsync(scene));
        }
    }

    public void OnApplicationPause(bool pause)
    {
        OnBackgroundImpl(pause);
        // The platform handling runs first, then any registered listeners receive the pause state.
        if (onBackGroundFunc_ != null)
        {
            onBackGroundFunc_(pause);
        }
    }

    public void OnApplicationQuit() {
        // Quitting is handled as entering the background, so the same SDK and socket steps run.
        OnBackgroundImpl(true);
        if (onBackGroundFunc_ != null) {
            onBackGroundFunc_(true);
        }
    }

    public void Logout()
    {
        StartCoroutine(DelayLogout());
    }

    IEnumerator DelayLogout()
    {
        // Yielding a non-null value waits one frame before the teardown starts.
        yield return 1;
        ConfigFileManager.GetInstance().isLoginOut = true;
        GameModuleManager.GetInstance().Clear(false);
        QuavaNix.FriendManager.instance.Clear();
        HTScene scene = new LoginScene();
        scene.Init();
        // LoginScene initializes itself as load-direct, so this call takes the asynchronous path.
        LoadScene(scene);
        // Disables every active camera except the UI manager's 2D camera, so only the UI layer
        // keeps rendering during the switch.
        foreach (Camera c in Camera.allCameras)
        {
            if (UIManager.GetInstance() != null && UIManager.GetInstance().camera2D != c)
            {
                c.enabled = false;
            }
        }
        UIManager.GetInstance().RemoveAllUI();
        StartCoroutine(DelayRemoveAll());
        NetHeartBeatManager.Instance.StopHeartBeat();
    }
    /// <summary>
    /// Waits three frames before broadcasting "logout".
    /// </summary>
    IEnumerator DelayRemoveAll() {
        yield return 1;
        yield return 1;
        yield return 1;
        EventNotificationCenter.GetInstance().Broadcast("logout");
    }
    IEnumerator LoadSceneAsync(HTScene scene)
    {
        if (HospitalManagerSystem.instance != null)
        {
            HospitalManagerSystem.instance.StopAllAI();
        }
        // Runs before the new scene's OnPreLoad, so the outgoing scene releases its state first.
        curScene_.OnPreUnLoad(scene);

        scene.OnPreLoad();
        sceneToWait_ = scene;

        AsyncOperation isDone = null;
        isDone = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(scene.GetName());

        yield return isDone;

        // The post-load hooks start only after the async load reports done.
        StartCoroutine(OnPostLoad());
    }

    IEnumerator OnPostLoad()
    {
        curScene_.OnPostUnLoad();

        // Receives curScene_ before LoadFinished replaces it, so lastScene is the outgoing scene.
        sceneToWait_.OnPostLoad(this.curScene_);

        LoadFinished();

        BJDebug.Log("[HTSceneManager] UnloadUnusedAssets .....");
        Resources.UnloadUnusedAssets();
		// Yields for one frame between the asset unload request and the garbage collection.
		yield return 2;
        System.GC.Collect(); 
        BJDebug.Log("[HTSceneManager] UnloadUnusedAssets End");
    }

    void PreLoadScene(HTScene scene)
    {
        SetLoadingScene(true);

        EventNotificationCenter.GetInstance().Broadcast("preload_new_scene", scene);
    }

    void LoadSceneImpl()
    {
        StartCoroutine(ApplicationManager.GetInstance().UnloadUnusedAssetsCallback());
    }

    void OnBackgroundImpl(bool isBackground)
    {
        BJDebug.Log("[HTSceneManager] Enter Background");
        // Ad pause handling runs only on platforms that are not domestic.
        if (!GamePlatform.GetInstance().IsDomesticPlayform())
        {
            AdsManager.GetInstance().OnApplicationPause(isBackground);
        }

        if (isBackground)
        {
            // SDK暂停支付
            GamePlatform.GetInstance().Pause();
            // SDK开启游戏锁屏
            GamePlatform.GetInstance().EnableLockScreen(true);
        }
        else
        {
            // SDK设置
            GamePlatform.GetInstance().EnableLockScreen(false);
        }   
        // Until the model is marked finished, the socket and timing steps below are skipped;
        // MainScene sets this flag and LoginScene clears it.
        if (!GameManager.GetInstance().IsModelFinished())
        {
            return;
        }
        if (isBackground)
        {
            BJDebug.Log("[HTSceneManager] Enter Background");
            SocketManager.GetInstance().OnEnterBackground();

            // Set only when the background entry passed the model check, so a resume sends a
            // restore request only for a matching recorded leave.
            isback = true;

            enterBackgroundTime = Time.realtimeSinceStartup;
            enterTime = GameManager.GetInstance().GetCurrentTime();
        }
        else
        {
            BJDebug.Log("[HTSceneManager] Recovery from Background");
            SocketManager.GetInstance().OnRecoveryFromBackground();

            if (!GameManager.GetInstance().IsInPause())
            {
                GameManager.GetInstance().LockRecoveryFromBackground();
            }

            if (isback)
            {
                isback = false;

                // Elapsed real time in seconds. The cast to long truncates, so 12.7 s after an
                // enterTime of 1000 gives an operaTime of 1012.
                float time = Time.realtimeSinceStartup - enterBackgroundTime;
                SocketNetCommand command = new SocketNetCommand(20018, RestoreCallback);
                command.AddField("leaveTime", enterTime);
                command.AddField("operaTime", enterTime + (long)time);
                // 新Socket处理.
                SocketDelayManager.Instance.SendDelay(command, true);
            }
        }
    }
    bool isback = false;
    private float enterBackgroundTime;
    private long enterTime;

    /// <summary>
    /// Applies the server profile after a resume. It does nothing while visiting a friend or when
    /// the "gameProfile" object is missing. Optional sections are applied only when their keys are
    /// present.
    /// </summary>
    public void RestoreCallback(JsonValue json)
    {
        if (QuavaNix.FriendManager.instance.IsVisiting())
        {
            return;
        }
        json = json.Get("gameProfile");
        if (json == null)
        {
            return;
        }
        //游戏数据
        PlayerInfo.GetInstance().RefreshData(json);
        //内购商品
        ShopManager.GetInstance().InitBoughtIapInfo(json.Get("boughtIapInfo"));
        //背包数据
        KnapsackManager.GetInstance().BuySuccess(json);
        //建筑数据
        if (json.HasKey("buildingInfo"))
        {
            BuildingManager.GetInstance().ResetBuildingInfoJson(json.Get("buildingInfo"));
        }
        //捐赠仓库
        DonateExpManager.GetInstance().UpdateDonateData(json.Get("donateCoinBoxInfo"));
        DonateExpManager.GetInstance().UpdateExpBoxData(json.Get("donateExpBoxInfo"));
        if (json.HasKey("challangeTaskInfo"))
        {
            ChallengeManager.GetInstance().RefreshChallengeTaskInfo(json.Get("challangeTaskInfo"));
        }
        if (json.HasKey("championshipInfo"))
        {
            // Receives the whole profile rather than the championship sub-object.
            MedicalShipManager.GetInstance().SetChampionshipInfo(json);
        }
        if (json.HasKey("championshipStageRewardList"))
        {
            MedicalShipManager.GetInstance().SetRewardList(json);
        }
        //观看广告VIP
		//海外可能不包含广告，这里默认了有广告平台。
		if(!GamePlatform.GetInstance().IsDomesticPlayform())
			AdsManager.GetInstance().InitWatchedAdv(json);
        //Clerk
        ClerkManager.GetInstance().ResetWorkerJson(json.Get("workerInfo"));
        if (json.HasKey("currentEmergencyInfo")
            && PatientManager.GetInstance().emergencyInfo != null
            && PatientManager.GetInstance().emergencyInfo.currentInfo != null)
        {
            PatientManager.GetInstance().emergencyInfo.currentInfo.Refresh(json.Get("currentEmergencyInfo"));
        }
        if (json.HasKey("currentChallengeTaskInfo")
            && ChallengeManager.GetInstance().isChallenging)
        {
            ChallengeManager.GetInstance().RefreshCurrentTaskInfo(json.Get("currentChallengeTaskInfo"));
        }
    }

    /// <summary>
    /// 切后台后同步X好数据
    /// </summary>
    public void SyncBasicData(bool dontAddGpId = false)
    {
        SocketNetCommand command = new SocketNetCommand(20002, SyncBasicOver);
        // With the flag set, the request drops "gpId" and identifies the account by type, login id
        // and server instead; otherwise it is sent as a config request.
        if (dontAddGpId)
        {
            // 清除"gpId"字段
            command.UnAddGID();
            command.AddField("accountType", SessionManager.GetInstance().GetAccountType());
            command.AddField("loginId", SessionManager.GetInstance().GetLoginId());
            command.AddField("areaId", SessionManager.GetInstance().GetCurrentServerId());
            command.AddField("isUpdateMac", 1);
        }
        else
        {
            command.SetIsConfigRequest(true);
        }

        // 新Socket处理.
        SocketDelayManager.Instance.SendDelay(command, true);
    }
    void SyncBasicOver(JsonValue json)
    {
        // A missing "exist" key counts as 1, so the profile events are still broadcast.
        int exist = JsonUtility.GetInt(json, "exist", 1);
        if (exist == 1)
        {
            BJDebug.LogCR("back from" + Time.realtimeSinceStartup);
            if (json.HasKey("offlineInfo"))
            {
                EventNotificationCenter.GetInstance().Broadcast("off_linei_nfo", json.Get("offlineInfo"));
            }

            EventNotificationCenter.GetInstance().Broadcast("fetch_player_info", json.Get("gameProfile"));

            BJDebug.LogCR("back to" + Time.realtimeSinceStartup);
        }
        // Runs whether or not the profile existed, so the recovery lock is always released here.
        GameManager.GetInstance().UnLockRecoveryFromBackground();
    }
}
