/*
 * Builds and fills the mischief panel, which has three tabs: a log of past thefts, the security
 * status and a ranking. Create checks the player's level, instantiates the prefab and runs Init,
 * which sets the localized labels, fills each tab and then wires the toggles and the call-security
 * button. The log and the ranking arrive later from two socket requests, and their replies add
 * rows to the grids. The security tab is filled at once from TrickyManager and GlobalConfig, and a
 * coroutine keeps its countdown current. Both requests report failure through the same error
 * dialog.
 */
using UnityEngine;
using System.Collections;

public class TrickyPanelController : MonoBehaviour
{
	const string PREFAB_PATH = "GuiPrefab/Panel_Tricky";
	//防盗榜页面
	public UIToggle mRecord;
	public UIToggle mSecurity;
	public UIToggle mTrickyRank;
	//Toggle描边上的文字
	public UILabel mRecordLabel;
	public UILabel mSecurityLabel;
	public UILabel mTrickyRankLabel;
	//Toggle按下去的文字
	public UILabel mRecordLabel1;
	public UILabel mSecurityLabel1;
	public UILabel mTrickyRankLabel1;
	//记录
	public UIGrid mRecordGrid;
	public GameObject mRecordItem;
	//安保
	public UISprite mBuildSprite;
	public UILabel mBuildNameLabel;
	public UILabel mContinueTitleLabel;
	public UILabel mContinueLabel;
	public UILabel mSuccessRateTitleLabel;
	public UILabel mSuccessRateLabel;
	public UILabel mRetrieveRateTitleLabel;
	public UILabel mRetrieveRateLabel;
	//呼叫安保按钮
	public GameObject mCallSecurityBtn;
	public UILabel mCallSecurityLabel;
	public UISpriteAnimation mSecurityAnim;
	//安保数据
	public UILabel mTrickyTimesTitle;
    public UILabel mCatchTimesTitle;
    public UILabel mTotalCatchRateTitle;
    public UILabel mCurrentStateTitle;
	public UILabel mCdTimeTitle;
    public UILabel mTrickyTimes;
    public UILabel mCatchTimes;
    public UILabel mTotlaCatchRate;
    public UILabel mCurrentState;
	public UILabel mcdTime;
	//榜单
	public UIGrid mTrickyRankGrid;
	public GameObject mTrickyRankItem;
	public UILabel mMyRank;
	
	/// <summary>
	/// Holds the time of the previous log request. It is sent with the next request and then
	/// overwritten, so a new instance sends its default of 0.
	/// </summary>
	private int lastLoadLogTime;
	private System.Collections.Generic.Dictionary<string, ThiefAttackInfo>.ValueCollection mBeAttackList;

	/// <summary>
	/// Returns null without creating anything when the player's level is below the building's open
	/// level, so callers must check the result. At exactly the open level the panel opens.
	/// </summary>
	public static TrickyPanelController Create()
	{
		if(BuildingFuncTipController.instance != null)
		{
			BuildingFuncTipController.instance.HideTip(FixBuildingType.Tricky);
		}

		int openLevel = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.Tricky).openLevel_;
		if(PlayerInfo.GetInstance().GetLevel() < openLevel)
		{
			WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("unlock_after_level"), openLevel));
			return null;
		}

		// The panel is parented under the shared UI anchor before Init, so it is already in the UI
		// hierarchy when its labels and requests are set up.
		GameObject obj = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
		NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
		TrickyPanelController controller = obj.GetComponent<TrickyPanelController>();
		controller.Init();

		return controller;
	}

	/// <summary>
	/// Labels come first, then the tab contents, and the handlers are attached last, after the data
	/// requests have been sent.
	/// </summary>
	private void Init()
	{
		InitLabel();
		InitPanel();
		InitEvent();
	}

	private void InitLabel()
	{
		mRecordLabel.text = mRecordLabel1.text = LanguageManager.GetInstance().GetText("tricky_record");
		mSecurityLabel.text = mSecurityLabel1.text = LanguageManager.GetInstance().GetText("tricky_security");
		mTrickyRankLabel.text = mTrickyRankLabel1.text = LanguageManager.GetInstance().GetText("tricky_rank");
		mContinueTitleLabel.text = LanguageManager.GetInstance().GetText("tricky_continue");
		mSuccessRateTitleLabel.text = LanguageManager.GetInstance().GetText("tricky_success_rate");
		mRetrieveRateTitleLabel.text = LanguageManager.GetInstance().GetText("tricky_retrieve_rate");
		mTrickyTimesTitle.text=LanguageManager.GetInstance().GetText("tricky_security_times");
        mCatchTimesTitle.text=LanguageManager.GetInstance().GetText("tricky_security_catch_times");
        mTotalCatchRateTitle.text=LanguageManager.GetInstance().GetText("tricky_security_catch_rate");
        mCurrentStateTitle.text=LanguageManager.GetInstance().GetText("tricky_security_current_state");
		mCdTimeTitle.text=LanguageManager.GetInstance().GetText("tricky_Security_cd_time");
		mBuildNameLabel.text = LanguageManager.GetInstance().GetText("security");
		mCallSecurityLabel.text = LanguageManager.GetInstance().GetText("tricky_call_security");
	}

	private void InitPanel()
	{
		InitRecord();
		InitSecurity();
		InitTrickyRank();
	}

	private void InitEvent()
	{
		EventDelegate.Add(mRecord.onChange, OnEventRecord);
		EventDelegate.Add(mSecurity.onChange, OnEventSecurity);
		EventDelegate.Add(mTrickyRank.onChange, OnEventTrickyRank);
		UIEventListener.Get(mCallSecurityBtn).onClick = OnCallSecurity;
	}

	private void InitTrickyRank()
	{
		// The reply goes to loadRank and any failure goes to _OnNetFailed; the request carries no
		// fields.
		SocketNetCommand cmd = new SocketNetCommand((short)NetProtocol.LOAD_TRICKY_RANK,loadRank,_OnNetFailed);
		SocketManager.GetInstance().Send(cmd);
	}
	
	private void InitSecurity()
	{
		//设置安保界面各个字段
		TrickySecurityInfo info = TrickyManager.GetInstance().GetSecurityInfo();
		// Expects an integer hour count, which the format pads to two digits: 8 becomes
		// "08:00:00".
		mContinueLabel.text = string.Format("{0:D2}:00:00",GlobalConfig.GetInstance().securityWorkHours);
		mSuccessRateLabel.text = GlobalConfig.GetInstance().catchThiefRate*100+"%";
		mRetrieveRateLabel.text = GlobalConfig.GetInstance().thiefEscapeDropRate*100+"%";
		mTrickyTimes.text=info.stolenCount.ToString();
		mCatchTimes.text = info.catchCount.ToString();
		// A theft count of zero would divide by zero, so the rate shows a plain "0" with no
		// percent sign.
		if(info.stolenCount==0){
		mTotlaCatchRate.text = "0";
		}else {
		// The rate is catches over thefts as a percentage rounded to two decimals: 3 catches in 7
		// thefts gives 42.857..., shown as "42.86%".
		float temp=(float)info.catchCount/(float)info.stolenCount*100;
		mTotlaCatchRate.text =System.Math.Round(temp,2)+"%";  
		} 
		//根据cd时间判断当前状态  true为正在呼叫安保，否则返回工作状态
		if(TrickyManager.GetInstance().securityCdTime - GameManager.GetInstance().GetCurrentTime() > 0)
		{
			// Each branch sets the state text and the guard animation together.
			mCurrentState.text = LanguageManager.GetInstance().GetText("tricky_security_continue");
			mSecurityAnim.enabled = true;
		}
		else
		{
			mCurrentState.text = LanguageManager.GetInstance().GetText("tricky_security_end");
			mSecurityAnim.enabled = false;
		}
		
		// The coroutine runs on this component, so it stops when the panel object is destroyed.
		StartCoroutine(GetTime());
	}
	
	//获取剩余安保时间
	private IEnumerator GetTime()
	{
		// Recomputes the remaining seconds on each pass and refreshes the label once a second.
		// When the cooldown has run out, or had already run out at the start, the label switches
		// to the fixed text.
		while(TrickyManager.GetInstance().securityCdTime - GameManager.GetInstance().GetCurrentTime() > 0)
		{
			mcdTime.text = Timer.GetFormatTime(TrickyManager.GetInstance().securityCdTime - GameManager.GetInstance().GetCurrentTime(), false);
			yield return new WaitForSeconds(1f);
		}
		
		mcdTime.text = LanguageManager.GetInstance().GetText("tricky_security_surplustime");
	}
	
	//记录
	private void InitRecord()
	{
		SocketNetCommand cmd = new SocketNetCommand((short)NetProtocol.LOAD_TRICKY_LOG,LoadLog,_OnNetFailed);
		// The field is read before it is overwritten below, so the request carries the previous
		// value and not the current time.
		cmd.AddField("lastLoadTime",lastLoadLogTime);
		lastLoadLogTime = (int)GameManager.GetInstance().GetCurrentTime();
		SocketManager.GetInstance().Send(cmd);
	}

	private void OnEventTrickyRank()
	{
	}
	
	private void OnEventSecurity()
	{		
	}
	
	private void OnEventRecord()
	{		
	}

	void OnCallSecurity(GameObject go)
	{
		// The panel closes right after the request is sent, without waiting for the callback.
		TrickyManager.GetInstance().AwakenPolice(CallBackRefresh);
		gameObject.GetComponent<UIComponent>().End();
	}

	void CallBackRefresh(JsonValue json)
	{
		
	}
	/// <summary>
	/// Each rankInfo entry becomes a cloned row that receives its 1-based position, so the first
	/// entry is rank 1.
	/// </summary>
	private void loadRank(JsonValue json)
	{
		for(int i=0;i<json.Get("rankInfo").GetLength();i++)
		{
			GameObject go = NGUITools.AddChild(mTrickyRankGrid.gameObject,mTrickyRankItem);
			go.GetComponent<TrickyRankItem>().Init(json.Get("rankInfo").Get(i),i+1);
		}
		// The server's myRank is 0-based, so 0 shows as rank 1. A null value shows the "no rank"
		// text, and a missing key leaves the label unchanged.
		if(json.HasKey("myRank"))
		{
			if(json.Get("myRank").IsNull())
			{
				mMyRank.text = LanguageManager.GetInstance().GetText("my_rank_none");
			}
			else
			{
				mMyRank.text = string.Format(LanguageManager.GetInstance().GetText("my_rank"),(json.Get("myRank").GetInt()+1));
			}
		}
		// The template row is hidden only after cloning, so the clones stay active; the grid is
		// then laid out again.
		mTrickyRankItem.SetActive(false);
		mTrickyRankGrid.Reposition();
	}

	private void LoadLog(JsonValue json)
	{
		// Follows the same pattern as the ranking: one cloned TrickyRecordItem per logInfo entry,
		// then the template is hidden and the grid repositioned.
		for(int i=0;i<json.Get("logInfo").GetLength();i++)
		{
			GameObject go = NGUITools.AddChild(mRecordGrid.gameObject,mRecordItem);
			go.GetComponent<TrickyRecordItem>().Init(json.Get("logInfo").Get(i));
		}
		mRecordItem.SetActive(false);
		mRecordGrid.Reposition();
	}
	
	void _OnNetFailed(JsonValue json)
	{
		// The status code picks the message key, so sc 3 looks up "server_sc_3".
		int sc = json.Get("sc").GetInt();
		ConfirmDlg.CreateTitleDlg(
			LanguageManager.GetInstance().GetText("wrong_lab"),
			LanguageManager.GetInstance().GetText("server_sc_"+sc),
			null,null,string.Empty, string.Empty, false);
	}
}
