/*
 * Drives startup and teardown of the game's singleton managers from one MonoBehaviour. PreLoad
 * starts the config file manager. The LoadConfigs coroutine builds an ordered manager list, runs
 * BaseInit and then Init on each, reports integer progress through a callback, and broadcasts
 * "Manager_All_Init_Complete" at the end. Clear resets the player and the session, then calls
 * Clear on each manager and the socket layers, then ClearData on each. The managers are named in
 * three separate places, so adding one means adding it to all three.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class GameModuleManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so GetInstance returns null until the component has woken, and the instance
	/// that wakes last wins.
	/// </summary>
	protected static GameModuleManager instance_ = null;

	/// <summary>
	/// Rebuilt on every LoadConfigs call.
	/// </summary>
	List<IBaseManager> _managerList = new List<IBaseManager>();

	/*
	 *	Access the singleton instance.
	 */
	public GameModuleManager() {}

	void Awake () {
		// Global singleton instance.
        instance_ = this;
	}

	public static GameModuleManager GetInstance () {
		return instance_;
	}

	public virtual void PreLoad() {
		BJDebug.Log ("[GameModule] PreLoad");

		ConfigFileManager.GetInstance ().Init ();
	}

	public virtual void PreUnLoad() {
		BJDebug.Log ("[GameModule] PreUnLoad");
	}

	public virtual void UnLoad() {
		BJDebug.Log ("[GameModule] UnLoad");
	}

	/// <summary>
	/// Must be run as a coroutine, because each manager's Init is yielded and a frame passes
	/// between managers.
	/// </summary>
	public virtual IEnumerator LoadConfigs(SystemDelegate.IntDelegate updateCallback) {
		// Paired with StopPreData at the end, once every manager has finished Init.
		LanguageManager.GetInstance ().UsePreData ();

		// Ads are set up only on non-domestic platforms, the same condition ClearManagerModule
		// checks before clearing them.
		if(!GamePlatform.GetInstance().IsDomesticPlayform())
			AdsManager.GetInstance().Init ();
		
		// Emptied first so that running LoadConfigs again does not initialise the managers twice.
		_managerList.Clear ();

		// The order of the adds is the order in which the managers are initialised.
		_managerList.Add (LanguageManager.GetInstance ());
        _managerList.Add(PathCode.instance);
		_managerList.Add (KnapsackManager.GetInstance ());
		_managerList.Add (PlayerInfo.GetInstance());
		_managerList.Add (GlobalConfig.GetInstance());
		_managerList.Add (PatientManager.GetInstance ());
        
        _managerList.Add (BuildingManager.GetInstance ());
        _managerList.Add (ClerkManager.GetInstance ());
		_managerList.Add (LotteryManager.GetInstance ());
		_managerList.Add (DailyManager.GetInstance ());
		_managerList.Add (EquipManager.GetInstance ());
		_managerList.Add (DonateExpManager.GetInstance ());
		_managerList.Add (ShopManager.GetInstance ());
        _managerList.Add (GoodsManager.GetInstance ());
		_managerList.Add (TechnologyManager.GetInstance());
		_managerList.Add (MainLineManager.GetInstance());
		_managerList.Add (SocietyManager.GetInstance());
		_managerList.Add (ChatManager.GetInstance());
		_managerList.Add (OverviewManager.GetInstance());
		_managerList.Add (MsgCenter.GetInstance ());
		_managerList.Add (GuideManager.GetInstance ());
		_managerList.Add (OffilineModeManager.GetInstance ());
        _managerList.Add (StateManager.GetInstance());
        _managerList.Add(WorkerSaleManager.GetInstance());
		_managerList.Add (FriendPanelManager.GetInstance ());
		_managerList.Add (SocialManager.GetInstance ());
		_managerList.Add (TrickyManager.GetInstance ());
		_managerList.Add (ActivityManager.GetInstance ());
		_managerList.Add (ShopCenterManager.GetInstance ());
		_managerList.Add (GateManager.GetInstance ());
		_managerList.Add (ChallengeManager.GetInstance ());
		_managerList.Add (MedicalShipManager.GetInstance ());
		_managerList.Add (LogManager.GetInstance());
        _managerList.Add(SaveManager.GetInstance());
        _managerList.Add (DailySignManager.GetInstance());
        

        int progressValue = 0;
		// Integer division: 100/35 gives 2, so progress reaches 70 after the loop and then jumps
		// to 100 below.
		int progressStep = 100/_managerList.Count;
		updateCallback (progressValue);
		for(int index= 0; index < _managerList.Count; index++) {
            IBaseManager im = _managerList[index];
            // start init all steup manager
            if (im != null) {
                // Listeners for the login's player data go on before it arrives.
                if (im is BaseManager) ((BaseManager)im).BaseInit ();
                // Whatever Init returns is yielded, so the coroutine runner waits on it before the
                // next manager.
                yield return im.Init ();
            } else {
                // A null entry is logged and skipped, but progress still advances for it.
                BJDebug.LogCG("[GameModuleManager] Index "+ index + " is null!!");
            }

            // Forces garbage collection after indexes 0, 3, 6 and so on.
            if (index % 3 == 0) {
                System.GC.Collect();
            }

            progressValue += progressStep;
			updateCallback(progressValue);
            // Yields one frame between managers.
            yield return 1;
		}

		EventNotificationCenter.GetInstance ().Broadcast("Manager_All_Init_Complete");

        System.GC.Collect();

        progressValue = 100;
		updateCallback(progressValue);

        
		// Waits one more frame after the broadcast before turning the delay listener on.
		yield return 0;

		// ClearManagerModule turns this back off.
		SocketDelayManager.Instance.openDelayListener = true;

		LanguageManager.GetInstance ().StopPreData ();

	}

	/// <summary>
	/// Pass ignoreNet true to keep the socket connection and its queued commands.
	/// </summary>
	public virtual void Clear(bool ignoreNet=false) {
		PlayerInfo.GetInstance().Clear();
		SessionManager.GetInstance().Clear();

		ClearManagerModule(ignoreNet);
		ClearData ();
	}
	/// <summary>
	/// Public, so a caller can wipe data without clearing the modules.
	/// </summary>
	public void ClearData() {
		PatientManager.GetInstance ().ClearData ();
        BuildingManager.GetInstance ().ClearData ();
        ClerkManager.GetInstance ().ClearData ();
		LotteryManager.GetInstance().ClearData();
		PlayerInfo.GetInstance().ClearData();
		DailyManager.GetInstance().ClearData();
		EquipManager.GetInstance().ClearData();
		DonateExpManager.GetInstance().ClearData();
		GoodsManager.GetInstance().ClearData();
		KnapsackManager.GetInstance().ClearData();
		TechnologyManager.GetInstance().ClearData();
		MainLineManager.GetInstance().ClearData();
		SocietyManager.GetInstance().ClearData();
		ChatManager.GetInstance().ClearData();
		OverviewManager.GetInstance().ClearData();
		MsgCenter.GetInstance ().ClearData ();
		GuideManager.GetInstance().ClearData();
		ShopManager.GetInstance().ClearData();
		OffilineModeManager.GetInstance().ClearData();
		SaveManager.GetInstance().ClearData();
		FriendPanelManager.GetInstance ().ClearData ();
		ShopCenterManager.GetInstance ().ClearData ();
		StateManager.GetInstance().ClearData();
		GateManager.GetInstance().ClearData();
		ChallengeManager.GetInstance ().ClearData ();
		MedicalShipManager.GetInstance ().ClearData ();
		WorkerSaleManager.GetInstance ().ClearData ();
		ActivityManager.GetInstance().ClearData();
        DailySignManager.GetInstance().ClearData();
        TrickyManager.GetInstance().ClearData();
	}
	
	void ClearManagerModule(bool ignoreNet=false) {
		if(!GamePlatform.GetInstance().IsDomesticPlayform())
		    AdsManager.GetInstance().Clear ();
		
		PatientManager.GetInstance ().Clear ();
		BuildingManager.GetInstance ().Clear ();
		ClerkManager.GetInstance ().Clear ();
		LotteryManager.GetInstance().Clear();
		// PlayerInfo gets ConfigClear here, because Clear already called its Clear.
		PlayerInfo.GetInstance().ConfigClear();
		DailyManager.GetInstance().Clear();
		EquipManager.GetInstance().Clear();
		DonateExpManager.GetInstance().Clear();
		GoodsManager.GetInstance().Clear();
		KnapsackManager.GetInstance().Clear();
		TechnologyManager.GetInstance().Clear();
		MainLineManager.GetInstance().Clear();
		SocietyManager.GetInstance().Clear();
		ChatManager.GetInstance().Clear();
		OverviewManager.GetInstance().Clear();
		MsgCenter.GetInstance ().Clear ();
		GuideManager.GetInstance().Clear();
		ShopManager.GetInstance().Clear();
		OffilineModeManager.GetInstance().Clear();
		SaveManager.GetInstance().Clear();
		FriendPanelManager.GetInstance ().Clear ();
		ShopCenterManager.GetInstance ().Clear ();
		StateManager.GetInstance().Clear();
		GateManager.GetInstance().Clear();
		ChallengeManager.GetInstance ().Clear ();
		MedicalShipManager.GetInstance ().Clear ();
		WorkerSaleManager.GetInstance ().Clear ();
		// The path pool is cleared only here and has no ClearData counterpart.
		QuavaNix.PathPool.GetInstance().Clear();
		ActivityManager.GetInstance().Clear();
        DailySignManager.GetInstance().Clear();
        TrickyManager.GetInstance().Clear();

		if (!ignoreNet) {
			SocketDelayManager.Instance.Clear ();
			SocketManager.GetInstance ().ClearCommands ();
			SocketManager.GetInstance ().Clear ();
		}
		
		// Stops the coroutines on GameManager's MonoBehaviour.
		GameManager.GetInstance ().StopAllCoroutines ();

		SocketDelayManager.Instance.openDelayListener = false;
	}
}
