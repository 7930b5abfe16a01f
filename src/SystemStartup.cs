/*
 * Starts the game: initializes platform services, audio mute settings, logging, cached config and
 * language, then loads the login scene from a coroutine. Start does the synchronous setup and
 * keeps this object alive across the level load. StartUpImpl waits for the platform SDK and then
 * runs the scene hand-off hooks in order: pre-unload and pre-load in EnterLoadScene, then
 * post-unload and post-load once the async load is done. After that it destroys this object.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using SystemDelegate;

using System.Collections.Generic;

using Newtonsoft.Json;
using AdColony;

public class SystemStartup : MonoBehaviour {

	private float stayTime_ = 0;
	private AsyncOperation loadValue_ = null;

	private HTScene curScene_;
	private HTScene nextScene_;
	void Start()
	{
		BJDebug.Log("[SystemStartup] Start Game");

		Loom.noop();
		MobileUMPSDKManager.noop();
		GamePlatform.GetInstance().Startup();

		Audio2DManager.instance.muteBGM = !SessionManager.GetInstance().GetIsMusicOn();
		Audio2DManager.instance.muteSound = !SessionManager.GetInstance().GetIsSoundOn();

		if (!GamePlatform.GetInstance().IsYijie())
		{
			SplashController.Create();
		}

		DOTween.Init();

		BJDebug.EnableDebug = PlatformMetaData.Instance.isEnableLog;

		BJDebug.LogCR("load common finish ");
		// When the stored config version differs from the build's version code, the new version is
		// saved before the cached configs are removed, so this runs once per new version.
		if (SessionManager.GetInstance().GetConfigVersion() != PlatformMetaData.Instance.versionCode)
		{ // clear cache
			SessionManager.GetInstance().SetConfigVersion(PlatformMetaData.Instance.versionCode);
			SessionManager.GetInstance().Save();
			BJUtility.RemoveConfigs();
		}
		// A saved language file takes priority; without one, the language is fetched.
		JsonValue json = BJUtility.ReadJsonFromFile("LanguageName");
		if (json != null)
		{
			LanguageManager.GetInstance().SetLanguage(json.Get("language").ToString());
		}
		else
		{
			LanguageManager.GetInstance().FetchLanguage();
		}

		// The coroutine runs on this object, so it must survive the level load that StartUpImpl
		// starts.
		DontDestroyOnLoad(gameObject);
		
		// -1 is Unity's SleepTimeout.NeverSleep, so the screen stays on.
		Screen.sleepTimeout = -1;
		SetSystemQuality();
		GamePlatform.GetInstance().EnableLockScreen(false);
		this.StartCoroutine(StartUpImpl());
	}

	private System.Collections.IEnumerator StartUpImpl()
	{
		Shader.SetGlobalInt("_IsPositiveRimLight", -1);	
		// Yielding any value other than a wait object resumes on the next frame.
		yield return 1;
		LanguageManager.GetInstance().InitImmediately ();
		if (GamePlatform.GetInstance ().IsDomesticPlayform() && !GamePlatform.GetInstance().IsYijie())
		{
			// Domestic non-Yijie builds wait 3 seconds, show the health notice, then wait 2 more,
			// adding 5 seconds in all.
			yield return new WaitForSeconds(3f);
			HealthNoticePanelController.Create();
			yield return new WaitForSeconds(2f);
		}

		// Polls once per frame; startup cannot continue until the SDK reports initialized.
		while (!GamePlatform.GetInstance().IsInitSDK()) 
		{
			yield return 1; 
		}

		EnterLoadScene();
		// The null check covers the frame before EnterLoadScene has set loadValue_.
		while (loadValue_ == null || !loadValue_.isDone)
		{
			yield return 1;
		}
		// The old scene's post-unload runs before the new scene's post-load, which receives the
		// old scene as its argument.
		curScene_.OnPostUnLoad();
		nextScene_.OnPostLoad(curScene_);
		HTSceneManager.GetInstance().LoadFinished();
		
		GameObject.Destroy(gameObject);

		ApplicationManager.GetInstance().UnloadUnusedAssets();
		
		BJDebug.Log("[SystemStartup] Destroy Startup Scene");
	}

	void EnterLoadScene()
	{
		nextScene_ = new LoginScene();
		nextScene_.Init();
		
		HTSceneManager.GetInstance().SetWaitScene(nextScene_);
		loadValue_ = Application.LoadLevelAsync(nextScene_.GetName());
		
		curScene_ = HTSceneManager.GetInstance().GetCurrentScene();
		// The old scene's pre-unload gets the new scene and runs before the new scene's pre-load.
		curScene_.OnPreUnLoad(nextScene_);
		nextScene_.OnPreLoad();
	}

    private void SetSystemQuality()
    {
        // Asks Unity for a 35 fps target.
        Application.targetFrameRate = 35;
    }
}
