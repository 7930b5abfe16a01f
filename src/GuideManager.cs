/*
 * Runs the game's hard-guide tutorial as a singleton. Init subscribes to the player-info and
 * level-up events; the first player-info event loads step and task configs and the ids of finished
 * guides, and each level-up or StartGuide call picks an unfinished hard task whose condition
 * holds. That task's steps run as coroutines on GameManager: NextStep chooses the step, DoGuide
 * waits on the pause flag and the step's waitTime, then refreshes the guide panel, and callers
 * advance with _NextStep. After the last step the task is reported to the server, added to the
 * local end list, and the next task is sought. A separate list tracks open page names with the
 * newest last.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuavaNix;

public class GuideManager : BaseManager, IBaseManager
{
	private static GuideManager instance;
	const string GUIDE_STEP_CONFIG = "GameConfigGuideStep";
	const string GUIDE_TASK_CONFIG = "GameConfigGuideTask";
	public const string GUIDE_NEXT_CLEAR = "guide_next_clear";
	const string EVENT_FETCH_PLAYER_INFO = "fetch_player_info";
	const string EVENT_UPGRADE_LEVEL = "upgrade_level";
	const short MSG_GUIDE_END = 20011;

	/// <summary>
	/// Ids of finished guide tasks. Seeded from the server on the first player-info load, then
	/// grown only by AddEndTask; GetNextTask skips every id in it.
	/// </summary>
	private List<int> mGuideEndList = new List<int>();
	/// <summary>
	/// Page names in opening order. ClosePage removes the first match, so after opening A, B, A and
	/// closing A the list is B, A and GetNowPage still returns A.
	/// </summary>
	private List<string> mOpenPageNames = new List<string>();
	/// <summary>
	/// Steps grouped by task id in config order. GetNextStep indexes these lists with step_ + 1, so
	/// each step_ must equal its position, starting at 0.
	/// </summary>
	private Dictionary<int,List<GuideStep>> mGuideStepConfigs = new Dictionary<int,List<GuideStep>>();
	private Dictionary<int,GuideTask> mHardGuideConfigs = new Dictionary<int,GuideTask>();
	private Dictionary<int,GuideTask> mSoftGuideConfig = new Dictionary<int,GuideTask>();

	/// <summary>
	/// Set by StartHardGuide; null when no hard task qualifies.
	/// </summary>
	private GuideTask mCureentTask;
	/// <summary>
	/// NextStep stores whatever GetNextStep returns, so this is null after a task's last step, and
	/// the next task starts at index 0.
	/// </summary>
	private GuideStep mCureentStep;

	/// <summary>
	/// -1 after InitData until a task is reported ended or SetPreTaskId is called.
	/// </summary>
	private int preTaskId;
	private bool isGuiding;

	/// <summary>
	/// Live pause flag, copied from the step in DoGuide and polled every frame there; other code
	/// must clear it for the step to continue.
	/// </summary>
	public bool isPause;
	public bool isGuidePause;
	

	private bool isInit = false;

	/// <summary>
	/// These properties read the current step's start data, falling back to false or empty when no
	/// step is active.
	/// </summary>
	public bool IsClickDoor{ get{return mCureentStep != null ? mCureentStep.startData_.isClickDoor:false;}}
	public bool IsDoorBuild{ get{return mCureentStep != null ? mCureentStep.startData_.isDoorBuild:false;}}
	public bool IsSpeedUp{ get{return mCureentStep != null ? mCureentStep.startData_.isSpeedUp:false;}}
	public bool OpenUIEvent{ get{return mCureentStep != null ? mCureentStep.startData_.openUIEvent:false;}}
	public bool OpenMapEvent{ get{return mCureentStep != null ? mCureentStep.startData_.openMapEvent:false;}}
	public bool OpenMapDrag{ get{return mCureentStep != null ? mCureentStep.startData_.openMapDrag:false;}}
	public bool IsPause{ get{return mCureentStep != null ? mCureentStep.startData_.isPause:false;}}

	/// <summary>
	/// With no step, each call returns a new empty list, so adding to it changes nothing.
	/// </summary>
	public List<string> LimitClickName{ get{ return mCureentStep != null  ? mCureentStep.startData_.limitClick : new List<string>();}}
	public List<string> LimitDragName{ get{ return mCureentStep != null  ? mCureentStep.startData_.limitDrag : new List<string>();}}
	public List<string> EnableClick{ get{ return mCureentStep != null  ? mCureentStep.startData_.enableClick : new List<string>();}}
	public string speedUpTarget { get{return mCureentStep != null ? mCureentStep.startData_.speedUpTarget:string.Empty;}}

	public static GuideManager GetInstance()
	{
		if(instance == null)
		{
			instance = new GuideManager();
		} 
		return instance;
	}

	public override void Clear()
	{
		mCureentStep = null;
		mCureentTask = null;
		mGuideEndList.Clear();
		mOpenPageNames.Clear();
		mGuideStepConfigs.Clear();
		mHardGuideConfigs.Clear();
		mSoftGuideConfig.Clear();
		preTaskId = 0;
		isGuiding = false;
		// The singleton is dropped as well, so the next GetInstance builds a fresh manager. That
		// manager has to be initialized again; this one stops listening, or a later level-up would
		// run its emptied guide and end the new manager's one.
		EventNotificationCenter.GetInstance().RemoveListener<JsonValue>(EVENT_FETCH_PLAYER_INFO, LoadGuideData);
		EventNotificationCenter.GetInstance().RemoveListener(EVENT_UPGRADE_LEVEL, StartGuide);
		instance = null;
	}

	public override void ClearData()
	{

	}

	private void InitData()
	{
		preTaskId = -1;
		isGuiding = false;
	}

	private void InitConfig()
	{
		InitStepConfig();
		InitTaskConfig();
	}

	private void InitStepConfig()
	{
		JsonValue configObj = BJUtility.LoadJsonConfig(GUIDE_STEP_CONFIG);
		if (configObj == null || configObj.IsNull()) 
		{  
			return;  
		}
		// Entries are read from the "root" array of the loaded config.
		configObj = configObj.Get("root");
		for(int i =0 ; i < configObj.GetLength(); i++) 
		{
			JsonValue part = configObj.Get(i);
			GuideStep guideStep = new GuideStep();
			guideStep.Init(part);
			if(!mGuideStepConfigs.ContainsKey(guideStep.taskId_))
			{
				mGuideStepConfigs[guideStep.taskId_] = new List<GuideStep>();
			}
			mGuideStepConfigs[guideStep.taskId_].Add(guideStep);
		}
	}

	private void InitTaskConfig()
	{
		JsonValue configObj = BJUtility.LoadJsonConfig(GUIDE_TASK_CONFIG);
		if (configObj == null || configObj.IsNull()) 
		{  
			return;  
		}
		configObj = configObj.Get("root");
		for(int i =0 ; i < configObj.GetLength(); i++) 
		{
			JsonValue part = configObj.Get(i);
			GuideTask guideTask = new GuideTask();
			guideTask.Init(part);
			// Tasks of any other type are dropped, and a repeated taskId_ replaces the earlier
			// entry.
			switch(guideTask.type_)
			{
			case GuideType.HardGuide:
				mHardGuideConfigs[guideTask.taskId_] = guideTask;
				break;
			case GuideType.SoftGuide:
				mSoftGuideConfig[guideTask.taskId_] = guideTask;
				break;
			}
		}
	}

	public bool TaskEnd(int taskId_)
	{
		return mGuideEndList.Contains(taskId_);
	}
	public int GetEndListCount()
	{
		return mGuideEndList.Count;
	}

	public void OpenPage(string pageName_)
	{
		if(string.IsNullOrEmpty(pageName_))
			return;
		mOpenPageNames.Add(pageName_);
	}

	public void ClosePage(string pageName_)
	{
		if(string.IsNullOrEmpty(pageName_))
			return;
		if(mOpenPageNames.Contains(pageName_))
		{
			mOpenPageNames.Remove(pageName_);
		}
	}

	public string GetNowPage()
	{
		int count = mOpenPageNames.Count;
		if(count <= 0 )
			return string.Empty;
		return mOpenPageNames[count-1];
	}

	public bool IsGuiding()
	{
		return isGuiding;
	}

	public int GetPreTaskId()
	{
		return preTaskId;
	}

	public GuideStep GetCureentStep()
	{
		return mCureentStep;
	}

	public GuideTask GetCureentTask()
	{
		return mCureentTask;
	}


	public void SetPreTaskId(int oldId)
	{
		preTaskId = oldId;
	}

	public void GuideContinue()
	{
		isGuidePause = false;
	}
	
	#region STARTGUDIE

	public override IEnumerator Init()
	{
		InitData();

		// Removing before adding means a repeated Init does not register the handlers twice.
		EventNotificationCenter.GetInstance().RemoveListener<JsonValue>(EVENT_FETCH_PLAYER_INFO, LoadGuideData);
		EventNotificationCenter.GetInstance().RemoveListener(EVENT_UPGRADE_LEVEL, StartGuide);
		EventNotificationCenter.GetInstance().AddListener<JsonValue>(EVENT_FETCH_PLAYER_INFO, LoadGuideData);
		EventNotificationCenter.GetInstance().AddListener(EVENT_UPGRADE_LEVEL, StartGuide);

		yield return 1;
	}

	private void LoadGuideData(JsonValue userData)
	{	
		// Only the first player-info event loads configs and end states. Later fetches are
		// ignored, so the end list is kept locally from then on.
		if(isInit)
			return;
		isInit = true;

		InitConfig();

		mGuideEndList.Clear();
		// With no guideInfo the end list stays empty, making every hard task eligible once configs
		// are loaded.
		JsonValue guideInfoList = userData.Get("guideInfo");
		if(guideInfoList.IsNull())
		{
			return;
		}
	
		for(int i =0; i < guideInfoList.GetLength();i++)
		{
			GuideInfo info = new GuideInfo();
			info.Init(guideInfoList.Get(i));
			if(info.isEnd)
				mGuideEndList.Add(info.guideId);
		}
	}

	public void StartGuide(){
		// A level-up during a running guide does not start a second one.
		if(isGuiding) return;
		_NextTask();
	}

	public void _NextTask()
	{
		GameManager.GetInstance().StartCoroutine(StartHardGuide());
	}

	public void _NextStep() 
	{
		BJDebug.LogWarning("_NextStep" );
		GameManager.GetInstance().StartCoroutine(NextStep());
	}

	private IEnumerator StartHardGuide()
	{
		// When nothing qualifies, the panel is told the guide has ended and guiding stops.
		mCureentTask = GetNextTask();
		if(mCureentTask == null)
		{
			if(GuidePanelController.GetInstance() != null ) GuidePanelController.GetInstance().GuideEnd();
			isGuiding = false;
			yield break;
		}
		isGuiding = true;
		GameManager.GetInstance().StartCoroutine(NextStep());
		yield return 1;
	}

	public bool SpeedUpCheck(){
		if(!IsGuiding()) return false;

		// 建筑升级
		var buildings = BuildingManager.GetInstance().GetBuildingInfoCollection();
		foreach (var bd in buildings) {
			if(bd.currentState == QuavaNixObjState.Normal) {
				// Matches a building whose config type, as a string, equals the current step's
				// speedUpTarget; if one is already in Normal state, the step is skipped by
				// advancing.
				if(bd.config.type.ToString() == GuideManager.instance.speedUpTarget) {
					GetInstance()._NextStep();
					return true;
				}
			}
		}

		return false;
	}

	private GuideTask GetNextTask()
	{
		foreach(GuideTask task in mHardGuideConfigs.Values)
		{
			// Picks the first unfinished task, in dictionary enumeration order, whose condition
			// passes.
			if(!TaskEnd(task.taskId_) && GuideCondition.MeetTheCondition(task))
			{
				return task;
			}
		}
		return null;
	}

	private IEnumerator NextStep()
	{
		if(!GameManager.GetInstance().openGuide)
		{
			if(GuidePanelController.GetInstance() != null ) GuidePanelController.GetInstance().GuideEnd();
			isGuiding = false;
			yield break;
		}
		mCureentStep = GetNextStep();
		if(mCureentStep == null){
			_NextTask();
			yield break;
		}
		// For step 1 of task 12, if SpeedUpCheck already advanced the guide, only the panel
		// background is shown and this step is not run.
		if (mCureentStep.taskId_ == 12
		    && mCureentStep.step_ == 1
		    && SpeedUpCheck()) 
		{

			if (GuidePanelController.GetInstance() != null)
			{
				GuidePanelController.GetInstance().ActiveBG(true);
			}
			
			yield break;
		}

		// Registers the named object under the scene's object container with the HUD manager, if
		// it exists.
		if(!string.IsNullOrEmpty(mCureentStep.startData_.speedUpTarget)){
			var s = GameObject.Find("Canvas/QuavaNix/Obj/"+mCureentStep.startData_.speedUpTarget);
			if(s) {
				QuavaNixHUDManager.instance.RegisterBuilding(s.GetComponent<QuavaNixClickableObj>());
			}
		}
		if(GuidePanelController.GetInstance() == null ) GuidePanelController.Create();
		GameManager.GetInstance().StartCoroutine(DoGuide());
		yield return 1;
	}

	private IEnumerator DoGuide()
	{
		// A step configured with isPause holds here until outside code clears the field.
		isPause = mCureentStep.startData_.isPause;
		GuidePanelController.GetInstance().RefreshEmpth();
		while(isPause){
			yield return 1;
		}

		BJDebug.LogWarning("   waitTime in:" + mCureentStep.startData_.waitTime);

		// For example, a waitTime of 1.5 delays the panel refresh by 1.5 seconds after any pause
		// ends.
		yield return new WaitForSeconds(mCureentStep.startData_.waitTime);

		BJDebug.LogWarning("   waitTime out  " );

		GuidePanelController.GetInstance().RefreshData();

		yield return 1;
	}

	private GuideStep GetNextStep()
	{
		GuideStep tmpGuideStep;
		if(!mGuideStepConfigs.ContainsKey(mCureentTask.taskId_)) 
		{
			return null;
		}
		List<GuideStep> gsList = mGuideStepConfigs[mCureentTask.taskId_];
		// 这里如果是已经到最后一步了，直接return null
		if (mCureentStep != null &&( mCureentStep.step_+1) >= gsList.Count) {
			BJDebug.LogCG("GuideTaskId:"+ mCureentTask.taskId_+"有执行过吗？有执行过就没问题");
			// Only action 0 reports the end. With another action the task stays out of the end
			// list, so GetNextTask can pick it again if its condition still holds.
			if (mCureentStep.action_ == 0)
			{
				SendGuideEnd();
			}
			return null;
		}
		if (mCureentStep == null) {
			tmpGuideStep = gsList[0];
		} else {
			tmpGuideStep = gsList[mCureentStep.step_+1];
		}
		return tmpGuideStep;
	}

	public  void SendGuideEnd(bool isImmediately = true)
	{
		if(mCureentTask == null){
			return;
		}
		preTaskId = mCureentTask.taskId_;
		// A task already in the end list is not sent again, though preTaskId is still updated.
		if(TaskEnd(preTaskId)){
			return;
		}
		SocketNetCommand send = new SocketNetCommand(MSG_GUIDE_END,delegate(JsonValue jsonResult) { 
		},null);
		
		send.AddField("guideId",preTaskId);
		if(mCureentStep !=null)
		{
			send.AddField("guideStep",mCureentStep.step_);
		}
		send.AddField("guideIsEnd",1);
		// isImmediately is passed through to the delayed-send manager to choose between sending
		// now and later.
		SocketDelayManager.Instance.SendDelay(send,isImmediately);
		// Recording the end locally right away keeps GetNextTask from choosing this task again
		// before the server replies.
		AddEndTask();
	}

	public void AddEndTask()
	{
		preTaskId = mCureentTask.taskId_;
		mGuideEndList.Add(preTaskId);
	}

	private string GetText(string key)
	{
		return LanguageManager.GetInstance().GetText(key);
	}

	public void CloseGuiding()
	{
		isGuiding = false;
	}
	#endregion
}
