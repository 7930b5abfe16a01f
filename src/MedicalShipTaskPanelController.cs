/*
 * Drives a task board panel built with NGUI, with three stacked areas: a grid of tasks the player
 * can take or that are cooling down, a grid holding the player's own running task and other teams'
 * running tasks, and a list of task logs. A coroutine polls the server at a configured interval,
 * and OnTaskSuccess stores the reply in MedicalShipManager. It then rebuilds the grids with
 * RefreshItem and restores the selection through ShowSelectSpr, which records which list the
 * chosen item sits in. RefreshRight and ShowTime read that list code to fill the detail area on
 * the right, and Update counts down timers and handles expiry, completion and automatic task
 * deletion. Button handlers send commands through SocketDelayManager, and their success callbacks
 * update the manager and then rebuild the panel, so the manager's data is read again rather than
 * patched in place. InitStart must run before any rebuild, because the layout math offsets every
 * element from the positions it caches.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
public class MedicalShipTaskPanelController : MonoBehaviour
{
	private const int ZERO_TASK = 0;
	public GameObject mTaskGridTopItem;
	public GameObject mTaskGridBottonItem;
	public UIPanel mUIPanel;
    public UIScrollView mScrollView;
	public GameObject mGridTop;
	public GameObject mGridMiddle;
	public GameObject mGridBotton;
	public GameObject mObjBotton;
	public GameObject mLineOne;
	public GameObject mLineTwo;
	public GameObject showCountBt;
	public UILabel showCountBtLabel;
	public GameObject mGetBt;
	public GameObject mGetGrayBt;
	public UILabel mGetGrayLabel;
	public GameObject mDeleteBt;
	public GameObject mGiveUpBt;
	public GameObject mCompeleteBt;
	public GameObject mRefreshCdBt;
	public UILabel taskLogLab;
	public UISprite mSocietyBg;
	public UISprite mSocietyIcon;

	public UILabel mTaskTimeLab;
	public UILabel mTaskScoreLab;
	public UILabel mTaskNumLab;

	private int mOneNum = 7;
	private int mTwoNum = 5;
	private int mThreeNum = 5;
	private bool mIsShowOne = false;
	
	//基础三个初始位置
	private Vector3 mLineOneVec3;
	private Vector3 mLineTwoVec3;
	private Vector3 mGridMiddleVec3;
	private Vector3 mGridBottonVec3;
	private Vector3 mObjBottonVec3;

	public UILabel mTaskRightLab;//无任务的文字
	public GameObject mTaskRightGet;//有任务的容器

	public UISprite mTaskRightIcon;
	public UISprite mTaskRightPatientIcon;
	public UISprite mTaskRightOtherIcon;
	public UILabel mTaskRightTopLab;

	public GameObject mTaskRightBottonTime;
	public GameObject mTaskRightBottonRev;
	public GameObject mTaskRightBottonCompeleteRev;
	public UILabel mTaskRightBottonTimeLab;
	public UILabel mTaskRightBottonRevLab;
	public UILabel mTaskRightBottonCompeleteRevLab;

	public UILabel mGetBtnLab;
	public UILabel mGiveUpBtnLab;
	public UILabel mCompeleteBtnLab;
	
	public UILabel mSelfBgUpLeftLab;
	public UILabel mSelfBgUpRightLab;

	public GameObject mTaskRightGetBg1;//状态切换的时候切换这个
	public GameObject mTaskRightGetBg2;//状态切换的时候切换这个

	public GameObject mTaskRightGetBgSmall1;//状态切换的时候切换这个
	public GameObject mTaskRightGetBgSmall2;//状态切换的时候切换这个
	public GameObject mTaskRightGetBgSmall3;//状态切换的时候切换这个

	public GameObject mTaskRightCd;
	public UILabel mTaskRightCdLab;
	public UILabel mTaskRightCdTimeLab;
	public UILabel mRefreshBtnLab;
	public UILabel mRefreshBtnDiaLab;

	//自动删除
	public UILabel autoDelTipLab;
	public UILabel autoDelValLab;
	public GameObject autoDelLeftBtn;
	public GameObject autoDelRightBtn;
	public GameObject autoDelConfirmBtn;
	public UILabel autoDelConfirmLab;

	//想要领取的任务的信息
	private string mTaskIdSelect = string.Empty;
	/// <summary>
	/// Kind of the selected task; ShowSelectSpr overwrites it from the item only when the selection
	/// is in the takeable list, and RefreshRight checks it to grey out the take button for locked
	/// tasks.
	/// </summary>
	private MedicalTaskkind mTaskSelectKind = MedicalTaskkind.open;
	/// <summary>
	/// Which list the selection belongs to: 1 takeable or locked, 2 cooling down, 3 the player's
	/// own running task, 4 another team's running task, 0 nothing selected. RefreshRight, ShowTime
	/// and Update branch on this value.
	/// </summary>
	private int mTaskSelectKindInt = 1;
	//任务刷新次数
	private int maxSocietyTaskCount = 0;
	/// <summary>
	/// These lists are cleared and refilled on every RefreshItem and are used to find an item by
	/// uId and to drive the per-frame timers; mCanGetTopItemList holds only locked tasks, which
	/// also appear in mGetTopItemList.
	/// </summary>
	private List<MedicalShipTopItemController> mGetTopItemList = new List<MedicalShipTopItemController>();
	private List<MedicalShipTopItemController> mCdTopItemList = new List<MedicalShipTopItemController>();
	private List<MedicalShipTopItemController> mCanGetTopItemList = new List<MedicalShipTopItemController>();
	private List<MedicalShipTopItemController> mSelfTopItemList = new List<MedicalShipTopItemController>();
	private List<MedicalShipTopItemController> mOtherTopItemList = new List<MedicalShipTopItemController>();

	/// <summary>
	/// Top-grid items keyed by task uId; it keeps items across rebuilds so RefreshItem can refresh
	/// or reuse them instead of destroying them.
	/// </summary>
	private Dictionary<string,MedicalShipTopItemController> mAllTopItemDic = new Dictionary<string, MedicalShipTopItemController>();
	/// <summary>
	/// Log entries taken from the manager in Refresh; RefreshItem reads it for the bottom list and
	/// for the remaining-task count, so Refresh must run before the first rebuild.
	/// </summary>
	private List<TaskLogsInfo> maskLogsInfo;
	private long curShowTime;
	/// <summary>
	/// Record of how a top item was built: task info, kind, whether it is cooling down and a retain
	/// flag. The constructor and Refresh overwrite all four values, while SetIsRetain changes only
	/// the flag.
	/// </summary>
	protected class TopItemCreateRecord
	{
		public TopItemCreateRecord(MedicakShipTaskInfo info_, MedicalTaskkind kind_, bool isCd_, bool isRetain_)
		{
			Refresh(info_, kind_, isCd_, isRetain_);
		}
		public MedicakShipTaskInfo info{get; private set;}
		public MedicalTaskkind kind{get; private set;}
		public bool isCd{get; private set;}
		public bool isRetain{get; private set;}
		public void Refresh(MedicakShipTaskInfo info_, MedicalTaskkind kind_, bool isCd_, bool isRetain_)
		{
			info = info_;
			kind = kind_;
			isCd = isCd_;
			isRetain = isRetain_;
		}
		public void SetIsRetain(bool b)
		{
			isRetain = b;
		}
	}
	private bool mIsShowTwo = true;
	private bool mIsShowThree = true;
	/// <summary>
	/// Starts the timer that allows automatic deletion once 5 seconds have passed.
	/// </summary>
	private void Start()
	{

		StartCoroutine (DelayOperator ());

	}
    /// <summary>
    /// uId of the selected task, kept across server polls so the same item can be selected again
    /// after each rebuild; an empty string means nothing is selected.
    /// </summary>
    private string curTaskId = string.Empty;
	/// <summary>
	/// True until the first Refresh call, which leaves enabling automatic deletion to the
	/// DelayOperator timer.
	/// </summary>
	private bool isStart = true;
	public void InitStart()
	{
		// Records the starting local positions of the movable layout pieces; RefreshItem always
		// places them relative to these values, so repeated rebuilds do not push them further
		// down.
		mLineOneVec3 = new Vector3(mLineOne.GetComponent<Transform>().localPosition.x, mLineOne.GetComponent<Transform>().localPosition.y, mLineOne.GetComponent<Transform>().localPosition.z);
		mLineTwoVec3 = new Vector3(mLineTwo.GetComponent<Transform>().localPosition.x, mLineTwo.GetComponent<Transform>().localPosition.y, mLineTwo.GetComponent<Transform>().localPosition.z);
		mGridMiddleVec3 = new Vector3(mGridMiddle.GetComponent<Transform>().localPosition.x, mGridMiddle.GetComponent<Transform>().localPosition.y, mGridMiddle.GetComponent<Transform>().localPosition.z);
		mGridBottonVec3 = new Vector3(mGridBotton.GetComponent<Transform>().localPosition.x, mGridBotton.GetComponent<Transform>().localPosition.y, mGridBotton.GetComponent<Transform>().localPosition.z);
		mObjBottonVec3 = new Vector3(mObjBotton.GetComponent<Transform>().localPosition.x, mObjBotton.GetComponent<Transform>().localPosition.y, mObjBotton.GetComponent<Transform>().localPosition.z);

		mTaskRightLab.gameObject.SetActive(true);
		mTaskRightGet.SetActive(false);
		mTaskRightCd.SetActive(false);
		RefreshText();

		// Shows the time left on the board-wide timer, in seconds, as the manager's target time
		// minus the current game time.
		MedicalShipManager.GetInstance().CdOrOther(mTaskTimeLab,MedicalShipManager.GetInstance().GetTime() -  GameManager.GetInstance().GetCurrentTime());
		UIEventListener.Get(showCountBt).onClick = OnShowCount;

		UIEventListener.Get(mGetBt).onClick = OnGetTaskBtn;
		UIEventListener.Get(mDeleteBt).onClick = OnDeleteBtn;
		UIEventListener.Get(mGiveUpBt).onClick = OnGiveUpBtn;
		UIEventListener.Get(mCompeleteBt).onClick = OnmCompeleteBtn;
		UIEventListener.Get(mRefreshCdBt).onClick = OnRefreshCdBtn;
		//自动刷新任务
		UIEventListener.Get(autoDelLeftBtn).onClick = OnAutoDelLeftBtn;
		UIEventListener.Get(autoDelRightBtn).onClick = OnAutoDelRightBtn;
		UIEventListener.Get(autoDelConfirmBtn).onClick = OnAutoDelConfirmBtn;
	}


	/// <summary>
	/// Shows the panel, loads the logs and starts the polling loop. Each call starts another loop,
	/// and StopRefreshTask stops all of them.
	/// </summary>
	public void Refresh()
	{
		gameObject.SetActive(true);
		maskLogsInfo = MedicalShipManager.GetInstance().GetTaskLogsInfo();

		StartCoroutine (RefreshTask ());

		//自动删除任务分数刷新
		mMySocietyInfo = SocietyManager.GetInstance().GetSocietyInfo();
		// The automatic-deletion score is raised to at least the configured minimum before
		// display; for example a stored 0 with a minimum of 100 shows 100.
		curTaskMinScore = mMySocietyInfo.minTaskScore;
		if(curTaskMinScore < GlobalConfig.GetInstance().medicalAutoDelMin)
		{
			curTaskMinScore = GlobalConfig.GetInstance().medicalAutoDelMin;
		}
		autoDelValLab.text = curTaskMinScore.ToString();

		// Calls after the first one allow automatic deletion at once, while the first call leaves
		// it to the 5-second timer started in Start.
		if(!isStart)
		{
			canAutoDelTask = true;
		}
		else
		{
			isStart = false;
		}
	}

	/// <summary>
	/// Polls the server forever: it requests immediately and then after each wait. The interval is
	/// read only once, so a change to the config takes effect only on the next Refresh.
	/// </summary>
	private IEnumerator RefreshTask()
	{
		float interval = GlobalConfig.GetInstance().medicalMatchRefreshInterval;
		while(true)
		{
			GetTaskOnline ();
			yield return new WaitForSeconds(interval);
		}
	}

	/// <summary>
	/// Stops every coroutine on this component, including the polling loop and the pending
	/// DelayOperator timer.
	/// </summary>
	public void StopRefreshTask()
	{
		StopAllCoroutines ();
	}

	private void RefreshText()
	{
		taskLogLab.text = GetText("medical_ship_task_log_lab");;
		mGetGrayLabel.text = mGetBtnLab.text = GetText("get_task_btn_label");
		mGiveUpBtnLab.text = GetText("give_up_task_btn_label");
		mCompeleteBtnLab.text = GetText("complete_task_btn_label");
		mRefreshBtnLab.text = GetText("refresh_immediate_btn_label");
		//任务与队伍同服
		showCountBtLabel.text = GetText("medical_ship_show_count_label");
		mTaskRightLab.text = GetText("medical_ship_none_task_tip");
		//自动删除任务
		autoDelTipLab.text = GetText("medical_ship_auto_del_tip");
		autoDelConfirmLab.text = GetText("confirm_lab");
	}

	/// <summary>
	/// Hides both detail views and shows the "no task" text instead.
	/// </summary>
	private void ShowRightNull()
	{
		mTaskRightLab.gameObject.SetActive(true);
		mTaskRightGet.SetActive(false);
		mTaskRightCd.SetActive(false);
	}
	MedicakShipTaskInfo mInfoNow;
	MedicakShipCurrentTaskInfo mCurrentInfoNow;
	MedicalShipTopItemController mItemConNow;
	/// <summary>
	/// Called by a top item when the player picks a task that has full task info; both select
	/// methods set the shared selection, then let ShowSelectSpr work out which list the uId belongs
	/// to.
	/// </summary>
	public void SetTaskIdSelect(MedicalShipTopItemController ctr,MedicakShipTaskInfo info,MedicalTaskkind kind)
	{
		BJDebug.Log("选择了这个任务： "+info.mTaskId);
		mTaskIdSelect = info.uId;
		mInfoNow = info;
		mTaskSelectKind = kind;
        curTaskId = info.uId;
        ShowSelectSpr(curTaskId);
	}
	
	/// <summary>
	/// Same as SetTaskIdSelect for another team's running task, which carries current-task info
	/// instead; RefreshRight reads it from mCurrentInfoNow when the list code is 4.
	/// </summary>
	public void SetTaskIdCurrentSelect(MedicalShipTopItemController ctr,MedicakShipCurrentTaskInfo info,MedicalTaskkind kind)
	{
		BJDebug.Log("选择了这个任务： "+info.mTaskId);
		mTaskIdSelect = info.uId;
		mCurrentInfoNow = info;
		mTaskSelectKind = kind;
        curTaskId = info.uId;
        ShowSelectSpr(curTaskId);
	}
    /// <summary>
    /// Highlights the item whose uId matches and clears the highlight on the rest, in four passes.
    /// A match in a later list overwrites the list code and mItemConNow set by an earlier one. If
    /// nothing matches, the list code keeps its previous value, and RefreshRight then redraws the
    /// detail area from it.
    /// </summary>
    private void ShowSelectSpr(string uId)
    {
        for (int i = 0; i < mGetTopItemList.Count; i++)
        {
            if (mGetTopItemList[i].uId == uId)
            {
                mGetTopItemList[i].SetSelectSpr(true);
                mTaskSelectKindInt = 1;
                mItemConNow = mGetTopItemList[i];
                // Only takeable or locked items update the selected kind here, which is what
                // decides between the normal and the grey take button.
                mTaskSelectKind = mItemConNow.GetKind();
            }
            else
            {
                mGetTopItemList[i].SetSelectSpr(false);
            }
            
        }
        for (int i = 0; i < mCdTopItemList.Count; i++)
        {
            if (mCdTopItemList[i].uId == uId)
            {
                mCdTopItemList[i].SetSelectSpr(true);
                mTaskSelectKindInt = 2;
                mItemConNow = mCdTopItemList[i];
            }
            else
            {
                mCdTopItemList[i].SetSelectSpr(false);
            }

        }
        for (int i = 0; i < mSelfTopItemList.Count; i++)
        {
            if (mSelfTopItemList[i].uId == uId)
            {
                mSelfTopItemList[i].SetSelectSpr(true);
                mTaskSelectKindInt = 3;
                mItemConNow = mSelfTopItemList[i];
            }
            else
            {
                mSelfTopItemList[i].SetSelectSpr(false);
            }

        }
        for (int i = 0; i < mOtherTopItemList.Count; i++)
        {
            if (mOtherTopItemList[i].uId == uId)
            {
                mOtherTopItemList[i].SetSelectSpr(true);
                mTaskSelectKindInt = 4;
                mItemConNow = mOtherTopItemList[i];
            }
            else
            {
                mOtherTopItemList[i].SetSelectSpr(false);
            }

        }
        RefreshRight();
        
    }
	/// <summary>
	/// Seconds left on the selected cooldown, from the last Update frame; OnRefreshCdBtn prices the
	/// skip from this value.
	/// </summary>
	long timesCd;
	long timesSelf;
	long timesOther;
	
	//左边选择任务
	private void RefreshRight()
	{
		// Each branch turns on the detail pieces for its list and turns off the others, because
		// the pieces are shared between the four views. Code 0 matches no branch, so the view
		// stays as it was last drawn.
		if(mTaskSelectKindInt == 1)
		{
			mTaskRightLab.gameObject.SetActive(false);
			mTaskRightGet.SetActive(true);
			mTaskRightCd.SetActive(false);
			
			mTaskRightGetBg1.SetActive(true);
			mTaskRightGetBgSmall1.SetActive(true);
			mTaskRightGetBgSmall2.SetActive(false);
			mTaskRightGetBgSmall3.SetActive(false);
			mTaskRightGetBg2.SetActive(false);
			mTaskRightBottonTime.SetActive(true);
			mTaskRightBottonRev.SetActive(true);
			mTaskRightBottonCompeleteRev.SetActive(false);
			//能领取没有领取 任务的时候如果是没有开启的任务那么就显示灰色标签
			if(mTaskSelectKind == MedicalTaskkind.Unopen)
			{
				mGetGrayBt.SetActive(true);
				mGetBt.SetActive(false);
			}
			else
			{
				mGetGrayBt.SetActive(false);
				mGetBt.SetActive(true);
			}
			mGetGrayBt.transform.localScale = Vector3.one;
			mGetBt.transform.localScale = Vector3.one;
			mDeleteBt.SetActive(false);
			// With no member info the delete button stays hidden, because it was set inactive just
			// above; only lords and vice lords see it.
			MemberInfo myMemberInfo = SocietyManager.GetInstance ().GetMyMemberInfo ();
			if(myMemberInfo != null)
			{
				if(myMemberInfo.duty_ == SocietyDuty.vice_lord || myMemberInfo.duty_ == SocietyDuty.lord)
				{
					mDeleteBt.SetActive(true);
				}
				else
				{
					mDeleteBt.SetActive(false);
				}
			}
			mGiveUpBt.SetActive(false);
			mCompeleteBt.SetActive(false);
			TextShowOne();
			ShowTime();
			RefreshSpr(mTaskRightIcon,mTaskRightPatientIcon,mInfoNow);
		}
		else if(mTaskSelectKindInt == 2)
		{
			mTaskRightGet.SetActive(false);
			mTaskRightCd.SetActive(true);
			mTaskRightLab.gameObject.SetActive(false);
			mTaskRightCdLab.text = GetText("medical_ship_task_cd");
			ShowTime();
		}
		else if(mTaskSelectKindInt == 3)
		{
			mTaskRightGet.SetActive(true);
			mTaskRightCd.SetActive(false);
			mTaskRightGetBg1.SetActive(false);
			mTaskRightGetBgSmall1.SetActive(false);
			mTaskRightGetBg2.SetActive(true);
			mTaskRightGetBgSmall2.SetActive(false);
			mTaskRightGetBgSmall3.SetActive(false);
			mTaskRightLab.gameObject.SetActive(false);
			mGetBt.SetActive(false);
			mGetGrayBt.SetActive(false);
			mDeleteBt.SetActive(false);
			BJDebug.Log("mInfoNow.mEndTime: "+mInfoNow.mEndTime+"  .GetCurrentTime: "+GameManager.GetInstance().GetCurrentTime());

			// Config type 1 measures progress by treat count, and every other type by mValue;
			// either one reaching mNum switches the view to the finished layout with the complete
			// button.
			MedicakShipConfig config = MedicalShipManager.GetInstance ().GetMedicakShipConfigById (mInfoNow.mTaskId);
			if(config.mType == 1)
			{
				mTaskRightGetBgSmall3.SetActive (true);
				if(mInfoNow.mTreatCount >= config.mNum)
				{
					mGiveUpBt.SetActive(false);
					mCompeleteBt.SetActive(true);
					mCompeleteBt.transform.localScale = Vector3.one;
					mTaskRightBottonTime.SetActive(false);
					mTaskRightBottonRev.SetActive(false);
					mTaskRightBottonCompeleteRev.SetActive(true);

					mTaskRightGetBgSmall1.SetActive (false);
					mTaskRightGetBgSmall2.SetActive (true);
				}
				else
				{
					mGiveUpBt.SetActive(true);
					mGiveUpBt.transform.localScale = Vector3.one;
					mCompeleteBt.SetActive(false);
					mTaskRightBottonTime.SetActive(true);
					mTaskRightBottonRev.SetActive(true);
					mTaskRightBottonCompeleteRev.SetActive(false);
					ShowTime();
				}
			}
			else
			{
				mTaskRightGetBgSmall3.SetActive (false);
				if(mInfoNow.mValue >= config.mNum)
				{
					mGiveUpBt.SetActive(false);
					mCompeleteBt.SetActive(true);
					mCompeleteBt.transform.localScale = Vector3.one;
					mTaskRightBottonTime.SetActive(false);
					mTaskRightBottonRev.SetActive(false);
					mTaskRightBottonCompeleteRev.SetActive(true);
					
					mTaskRightGetBgSmall1.SetActive (false);
					mTaskRightGetBgSmall2.SetActive (true);
				}
				else
				{
					mGiveUpBt.SetActive(true);
					mGiveUpBt.transform.localScale = Vector3.one;
					mCompeleteBt.SetActive(false);
					mTaskRightBottonTime.SetActive(true);
					mTaskRightBottonRev.SetActive(true);
					mTaskRightBottonCompeleteRev.SetActive(false);
					ShowTime();
				}
			}
			TextShow();
			RefreshSpr(mTaskRightIcon,mTaskRightPatientIcon,mInfoNow);
		}
		else if(mTaskSelectKindInt == 4)
		{
			mTaskRightGet.SetActive(true);
			mTaskRightCd.SetActive(false);
			mTaskRightGetBg1.SetActive(false);
			mTaskRightGetBgSmall1.SetActive(false);
			mTaskRightGetBg2.SetActive(true);
			mTaskRightGetBgSmall2.SetActive(true);
			mTaskRightGetBgSmall3.SetActive(false);
			mTaskRightLab.gameObject.SetActive(false);
			mGetBt.SetActive(false);
			mGetGrayBt.SetActive(false);
			mDeleteBt.SetActive(false);
			mGiveUpBt.SetActive(false);
			mCompeleteBt.SetActive(false);
			mTaskRightBottonTime.SetActive(true);
			mTaskRightBottonRev.SetActive(true);
			mTaskRightBottonCompeleteRev.SetActive(false);
			// Other teams' tasks use a separate icon, so both of the own-task icons are hidden
			// here instead of calling RefreshSpr.
			mTaskRightPatientIcon.gameObject.SetActive(false);
			mTaskRightIcon.gameObject.SetActive(false);
			mTaskRightOtherIcon.gameObject.SetActive(true);
			TextCurrentShow();
		}
	}

	/// <summary>
	/// Fills the detail text for a task not yet taken: the reward, plus a description chosen by
	/// config type. Types 1 and 5 insert the count and a patient name, 2 and 6 to 11 the count
	/// only, 3 uses a text key that ends with the subtype, and 4 the subtype then the count. Any
	/// other type leaves the description unchanged.
	/// </summary>
	private void TextShowOne()
	{
		mTaskRightBottonRevLab.text = MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mRewardPoints.ToString();
		mTaskRightBottonCompeleteRevLab.text =  MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mRewardPoints.ToString();
		int type = MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mType;
		switch(type)
		{
		case 1:
		case 5:
			mTaskRightTopLab.text = string.Format(GetText("medical_ship_task_item_lab_"+type ),MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mNum,PatientManager.GetInstance().GetPatientConfig((QuavaNixObjType)MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mSubType,1).name);
			break;
		case 2:
		case 6:
		case 7:
		case 8:
		case 9:
		case 10:
		case 11:
			mTaskRightTopLab.text = string.Format(GetText("medical_ship_task_item_lab_"+type ),MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mNum);
			break;
		case 3:
			mTaskRightTopLab.text = string.Format(GetText("medical_ship_task_item_lab_"+type +"_"+MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mSubType),MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mNum);
			break;
		case 4:
			mTaskRightTopLab.text = string.Format(GetText("medical_ship_task_item_lab_"+type),MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mSubType,MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mNum);
			break;
		}
	}
	/// <summary>
	/// Same layout as TextShowOne for the player's running task, with the current progress and
	/// target added to each description.
	/// </summary>
	private void TextShow()
	{
		if (MedicalShipManager.GetInstance ().GetMedicakShipConfigById (mInfoNow.mTaskId).mType == 1) {
			// Type 1 pays in proportion to progress, shown as earned/total; for example mValue 3,
			// mNum 10 and reward 100 give floor(3*100/10) = 30, shown as "30/100".
			mTaskRightBottonRevLab.text = ((int)Mathf.Floor(mInfoNow.mValue * MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mRewardPoints / MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mNum)).ToString() + "/"+  MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mRewardPoints.ToString();
			mTaskRightBottonCompeleteRevLab.text = ((int)Mathf.Floor(mInfoNow.mValue * MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mRewardPoints / MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mNum)).ToString()  + "/"+ MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mRewardPoints.ToString();
		}
		else {
			mTaskRightBottonRevLab.text = MedicalShipManager.GetInstance ().GetMedicakShipConfigById (mInfoNow.mTaskId).mRewardPoints.ToString ();
			mTaskRightBottonCompeleteRevLab.text = MedicalShipManager.GetInstance ().GetMedicakShipConfigById (mInfoNow.mTaskId).mRewardPoints.ToString ();
		}
		int type = MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mType;
		switch(type)
		{
		case 1:
		case 5:
			// This test is always true for type 1 and false for type 5, so only type 1 also fills
			// the two upper labels with treat count and value.
			if (MedicalShipManager.GetInstance ().GetMedicakShipConfigById (mInfoNow.mTaskId).mType == 1) {
				mTaskRightTopLab.text = string.Format(GetText("medical_ship_task_lab_"+type ),MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mNum,PatientManager.GetInstance().GetPatientConfig((QuavaNixObjType)MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mSubType,1).name,mInfoNow.mValue,MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mNum );
				mSelfBgUpLeftLab.text = string.Format (GetText ("task_right_self_bg_up_left_lab"), mInfoNow.mTreatCount);
				mSelfBgUpRightLab.text = string.Format (GetText ("task_right_self_bg_up_right_lab"), mInfoNow.mValue);
			}
			else {
				mTaskRightTopLab.text = string.Format(GetText("medical_ship_task_lab_"+type ),MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mNum,PatientManager.GetInstance().GetPatientConfig((QuavaNixObjType)MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mSubType,1).name,mInfoNow.mValue,MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mNum );
			}
			break;
		case 2:
		case 6:
		case 7:
		case 8:
		case 9:
		case 10:
		case 11:
			mTaskRightTopLab.text = string.Format(GetText("medical_ship_task_lab_"+type ),MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mNum,mInfoNow.mValue,MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mNum );
			break;
		case 3:
			mTaskRightTopLab.text = string.Format(GetText("medical_ship_task_lab_"+type +"_"+ MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mSubType),MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mNum,mInfoNow.mValue,MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mNum);
			break;
		case 4:
			mTaskRightTopLab.text = string.Format(GetText("medical_ship_task_lab_"+type ),MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mSubType,MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mNum,mInfoNow.mValue,MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mNum);
			break;
		}
	}

	/// <summary>
	/// Detail text for another team's running task, using mCurrentInfoNow; it matches TextShow's
	/// key choice but has no proportional reward.
	/// </summary>
	private void TextCurrentShow()
	{
		mTaskRightBottonRevLab.text = MedicalShipManager.GetInstance().GetMedicakShipConfigById(mCurrentInfoNow.mTaskId).mRewardPoints.ToString();
		mTaskRightBottonCompeleteRevLab.text = MedicalShipManager.GetInstance().GetMedicakShipConfigById(mCurrentInfoNow.mTaskId).mRewardPoints.ToString();
		int type = MedicalShipManager.GetInstance().GetMedicakShipConfigById(mCurrentInfoNow.mTaskId).mType;
		switch(type)
		{
		case 1:
		case 5:
			mTaskRightTopLab.text = string.Format(GetText("medical_ship_task_lab_"+type ),MedicalShipManager.GetInstance().GetMedicakShipConfigById(mCurrentInfoNow.mTaskId).mNum,PatientManager.GetInstance().GetPatientConfig((QuavaNixObjType)MedicalShipManager.GetInstance().GetMedicakShipConfigById(mCurrentInfoNow.mTaskId).mSubType,1).name,mCurrentInfoNow.mValue,MedicalShipManager.GetInstance().GetMedicakShipConfigById(mCurrentInfoNow.mTaskId).mNum );
			break;
		case 2:
		case 6:
		case 7:
		case 8:
		case 9:
		case 10:
		case 11:
			mTaskRightTopLab.text = string.Format(GetText("medical_ship_task_lab_"+type ),MedicalShipManager.GetInstance().GetMedicakShipConfigById(mCurrentInfoNow.mTaskId).mNum,mCurrentInfoNow.mValue,MedicalShipManager.GetInstance().GetMedicakShipConfigById(mCurrentInfoNow.mTaskId).mNum );
			break;
		case 3:
			mTaskRightTopLab.text = string.Format(GetText("medical_ship_task_lab_"+type +"_"+ MedicalShipManager.GetInstance().GetMedicakShipConfigById(mCurrentInfoNow.mTaskId).mSubType),MedicalShipManager.GetInstance().GetMedicakShipConfigById(mCurrentInfoNow.mTaskId).mNum,mCurrentInfoNow.mValue,MedicalShipManager.GetInstance().GetMedicakShipConfigById(mCurrentInfoNow.mTaskId).mNum);
			break;
		case 4:
			mTaskRightTopLab.text = string.Format(GetText("medical_ship_task_lab_"+type ),MedicalShipManager.GetInstance().GetMedicakShipConfigById(mCurrentInfoNow.mTaskId).mSubType,MedicalShipManager.GetInstance().GetMedicakShipConfigById(mCurrentInfoNow.mTaskId).mNum,mCurrentInfoNow.mValue,MedicalShipManager.GetInstance().GetMedicakShipConfigById(mCurrentInfoNow.mTaskId).mNum);
			break;
		}
	}

	/// <summary>
	/// Writes the remaining or required time for the selection. Code 1 shows the task's full
	/// duration, so 2 required hours become 7200 seconds. Codes 3 and 4 show end time minus the
	/// current game time. Code 2 writes nothing here, because Update draws the cooldown every
	/// frame.
	/// </summary>
	private void ShowTime()
	{
		long totalTime = 0;
		
		if(mTaskSelectKindInt == 1)
		{
			totalTime = MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfoNow.mTaskId).mRequireHours*60*60;
			MedicalShipManager.GetInstance().CdOrOther(mTaskRightBottonTimeLab,totalTime);
		}
		else if(mTaskSelectKindInt == 2)
		{
		}
		else if(mTaskSelectKindInt == 3)
		{
			timesSelf = mInfoNow.mEndTime- GameManager.GetInstance().GetCurrentTime();
			MedicalShipManager.GetInstance().CdOrOther(mTaskRightBottonTimeLab,timesSelf );
		}
		else if(mTaskSelectKindInt == 4)
		{
			timesSelf = mCurrentInfoNow.mEndTime - GameManager.GetInstance().GetCurrentTime();
			MedicalShipManager.GetInstance().CdOrOther(mTaskRightBottonTimeLab,timesSelf );
		}
	}
    /// <summary>
    /// Set once the running task meets its target, so Update stops checking it; the take, give-up
    /// and complete success handlers clear it again.
    /// </summary>
    private bool mIsCompelete = false;
	/// <summary>
	/// Runs every frame and handles four things: the selected cooldown, the player's own task,
	/// other teams' tasks and the board timer. It also triggers automatic deletion when allowed.
	/// </summary>
	void Update()
	{
		if(mCdTopItemList.Count > 0 && mTaskSelectKindInt == 2)
		{
			// The cooldown is timed from mInfoNow, which the selection set when this item was
			// chosen.
			timesCd = mInfoNow.mCdTime - GameManager.GetInstance().GetCurrentTime();
            if (timesCd >= 0)
            {
                TimeSpan span = TimeSpan.FromSeconds(timesCd);
                mTaskRightCdTimeLab.text = String.Format(" {0:D2}:{1:D2}:{2:D2}", span.Hours, span.Minutes, span.Seconds);
                // Diamond cost to skip the cooldown, rounded up; for example 130 seconds at 60
                // seconds per diamond give ceil(2.17) = 3.
                mRefreshBtnDiaLab.text = ((int)Mathf.Ceil((float)timesCd / GlobalConfig.GetInstance().societySkipTimePerDiamond)).ToString();
            }
            else
            {
                // On expiry the item is dropped, the manager's task data is updated and the grid
                // rebuilt, and the selection is cleared to 0, so this branch runs once per expiry.
                for (int i = 0; i < mCdTopItemList.Count; i++)
                {
                    if (mCdTopItemList[i].mTaskId == mInfoNow.mTaskId)
                    {
                        mCdTopItemList.RemoveAt(i);
                        break;
                    }
                }
                MedicalShipManager.GetInstance().UpdateedicakShipTaskInfAll();
                RefreshItem(false);
                ShowRightNull();
                mTaskSelectKindInt = 0;
                //关闭cd的任务 ...
                WeakTip.CreateTip(GetText("medical_ship_task_has_cd_has_refresh"));
            }
        }
        //刷新自己正在做的任务
        if (mSelfTopItemList.Count > 0)
        {
            for (int i = 0; i < mSelfTopItemList.Count; i++)
            {
                // Once mIsCompelete is set, this check is skipped until a new task is taken or the
                // current one is finished or given up.
                if (mSelfTopItemList[i].GetInfo() != null && !mIsCompelete)
                {
                    timesSelf = mSelfTopItemList[i].GetInfo().mEndTime - GameManager.GetInstance().GetCurrentTime();
                    MedicakShipTaskInfo tempInfo = mSelfTopItemList[i].GetInfo();
                    MedicakShipConfig tempConfig = MedicalShipManager.GetInstance().GetMedicakShipConfigById(tempInfo.mTaskId);
                    if (tempConfig.mType == 1)
                    {
                        if (tempInfo.mTreatCount >= tempConfig.mNum)
                        {
                            mIsCompelete = true;
                            mGiveUpBt.SetActive(false);
                            mCompeleteBt.SetActive(true);
                            mTaskRightBottonTime.SetActive(false);
                            mTaskRightBottonRev.SetActive(false);
                            mTaskRightBottonCompeleteRev.SetActive(true);

                            mTaskRightGetBgSmall1.SetActive(false);
                            mTaskRightGetBgSmall2.SetActive(true);
                        }
                        else if (timesSelf <= 0)
                        {
                            mIsCompelete = false;
                            MedicalShipManager.GetInstance().SetTaskLogsTimeOut(mSelfTopItemList[i].GetInfo().mTaskId);
                            MedicalShipManager.GetInstance().SetMedicakShipTaskInfoNowNull();
                            RefreshItem(false);
                            ShowRightNull();
                            mScrollView.ResetPosition();
                            //发广播
                            EventNotificationCenter.GetInstance().Broadcast<bool>("medical_task_show", false);
                            
                            
                        }
                    }
                    else
                    {

                        if (tempInfo.mValue >= tempConfig.mNum)
                        {
                            mIsCompelete = true;
                            mGiveUpBt.SetActive(false);
                            mCompeleteBt.SetActive(true);
                            mTaskRightBottonTime.SetActive(false);
                            mTaskRightBottonRev.SetActive(false);
                            mTaskRightBottonCompeleteRev.SetActive(true);

                            mTaskRightGetBgSmall1.SetActive(false);
                            mTaskRightGetBgSmall2.SetActive(true);
                            mTaskRightGetBgSmall3.SetActive(false);
                        }
                        else if (timesSelf <= 0)
                        {
                            mIsCompelete = false;
                            MedicalShipManager.GetInstance().SetTaskLogsTimeOut(mSelfTopItemList[i].GetInfo().mTaskId);
                            MedicalShipManager.GetInstance().SetMedicakShipTaskInfoNowNull();
                            RefreshItem(false);
                            ShowRightNull();
                            mScrollView.ResetPosition();
                            //发广播
                            EventNotificationCenter.GetInstance().Broadcast<bool>("medical_task_show", false);
                            
                        }
                    }
                    
                    // The index guard is needed because a timeout above rebuilds the panel and can
                    // empty the list during this loop.
                    if(mTaskSelectKindInt == 3 && i <= mSelfTopItemList.Count - 1)
                    {
                        timesSelf = mSelfTopItemList[i].GetInfo().mEndTime- GameManager.GetInstance().GetCurrentTime();
                        if(timesSelf >= 0)
                        {
                            MedicalShipManager.GetInstance().CdOrOther(mTaskRightBottonTimeLab,timesSelf);
                        }
                    }
                }
            }
        }
		
		//刷新societyCurrentTaskInfo中其他队伍的
		if(mOtherTopItemList.Count > 0)
		{
			for(int i=0; i<mOtherTopItemList.Count; i++)
			{
				if(mOtherTopItemList[i].GetCurrentInfo() != null)
				{
					timesOther = mOtherTopItemList[i].GetCurrentInfo().mEndTime - GameManager.GetInstance().GetCurrentTime();
					if(timesOther <= 0)
					{
						// The item is held in a local so its info can still be read for the
						// manager call after it leaves the list.
						MedicalShipTopItemController expiredItem = mOtherTopItemList[i];
						mOtherTopItemList.Remove(expiredItem);
						MedicalShipManager.GetInstance().RemoveMedicakShipCurrentTaskInfoNow(expiredItem.GetCurrentInfo().mName);
						RefreshItem(false);
						ShowRightNull();
						WeakTip.CreateTip(GetText("medical_ship_task_has_other_has_refresh"));
					}
					// The guard covers the same case as the own-task loop, since a removal just
					// above can make the list shorter than the index.
					if(mTaskSelectKindInt == 4 && i <= mOtherTopItemList.Count - 1)
					{
						timesOther = mCurrentInfoNow.mEndTime - GameManager.GetInstance().GetCurrentTime();
						if(timesOther >= 0)
						{
							MedicalShipManager.GetInstance().CdOrOther(mTaskRightBottonTimeLab,timesOther);
						}
					}
				}
			}
		}

		// Time left on the board timer; the label is redrawn only when the manager reports an
		// update is due and time is still positive.
		long time = MedicalShipManager.GetInstance().GetTime()  - GameManager.GetInstance().GetCurrentTime();
		if(MedicalShipManager.GetInstance().IsNeedUpdate(time) && time>0)
		{
			MedicalShipManager.GetInstance().CdOrOther(mTaskTimeLab,time);
		}
        //自动刷新任务
        if(canAutoDelTask && mMySocietyInfo.minTaskScore != GlobalConfig.GetInstance().medicalAutoDelMin 
		   && MedicalShipManager.GetInstance().CheckNeedAutoDelTask(mMySocietyInfo.minTaskScore))
        {
            AutoDelTask();
			
        }
		
	}

	/// <summary>
	/// Waits 5 seconds after Start and then allows automatic deletion.
	/// </summary>
	private IEnumerator DelayOperator()
	{
		yield return new WaitForSeconds(5);
		canAutoDelTask = true;
	}

	/// <summary>
	/// Types 1 and 5 show the patient sprite at its pixel-perfect size, then scale it by 1.5 on
	/// each axis. Other types show the plain task sprite, named from mInfoNow's task id. The
	/// other-team icon is hidden in both cases.
	/// </summary>
	private void RefreshSpr(UISprite spr1,UISprite spr2,MedicakShipTaskInfo Info)
	{
		if(MedicalShipManager.GetInstance().GetMedicakShipConfigById(Info.mTaskId).mType == 1 || MedicalShipManager.GetInstance().GetMedicakShipConfigById(Info.mTaskId).mType == 5)
		{
			spr2.gameObject.SetActive(true);
			spr1.gameObject.SetActive(false);
			mTaskRightOtherIcon.gameObject.SetActive(false);
			spr2.spriteName = MedicalShipManager.GetInstance().GetTaskSpriteName(Info.mTaskId);
			spr2.MakePixelPerfect();
			spr2.GetComponent<Transform>().localScale = new Vector3(spr2.GetComponent<Transform>().localScale.x*1.5f,spr2.GetComponent<Transform>().localScale.y*1.5f,spr2.GetComponent<Transform>().localScale.z*1.5f);
		}
		else
		{
			spr2.gameObject.SetActive(false);
			spr1.gameObject.SetActive(true);
			mTaskRightOtherIcon.gameObject.SetActive(false);
			spr1.spriteName = MedicalShipManager.GetInstance().GetTaskSpriteName(mInfoNow.mTaskId);
		}
	}
	/// <summary>
	/// Rebuilds all three areas from the manager's current data. Existing top items are refreshed
	/// in place, and items whose uId has left the task data are reused for new entries. Only the
	/// remaining new entries create new items.
	/// </summary>
	public void RefreshItem(bool isResetPosition)
	{
        // The middle and bottom grids are destroyed and built again every time; only the top grid
        // reuses its items.
        BJUtility.PurgeChildren(mGridMiddle.gameObject,true,false);
		BJUtility.PurgeChildren(mGridBotton.gameObject,true,false);
		mGetTopItemList.Clear();
		mCdTopItemList.Clear();
		mCanGetTopItemList.Clear();
		mSelfTopItemList.Clear();
		mOtherTopItemList.Clear ();
		Dictionary<string,MedicakShipTaskInfo> mGetTaskDic =null;
		Dictionary<string,MedicakShipTaskInfo> mCdDic =null;
		Dictionary<string,MedicakShipTaskInfo> mCanGetDic=null;

		mGetTaskDic = MedicalShipManager.GetInstance().GetMedicakShipTaskInfoCanGet();
		mCdDic = MedicalShipManager.GetInstance().GetMedicakShipTaskInfoCd();
		mCanGetDic = MedicalShipManager.GetInstance().GetMedicakShipTaskInfoUnLock();

		Dictionary<string,MedicakShipTaskInfo> tempAllDic = MedicalShipManager.GetInstance().GetMedicakShipTaskInfo ();
		Dictionary<MedicakShipTaskInfo,bool> mCreateList = new Dictionary<MedicakShipTaskInfo, bool> ();
		List<string> deleteKeyList = new List<string> ();
		// Collects items whose uId is gone from the full task data, so the loops below can give
		// them to new tasks.
		foreach(string teamKey in mAllTopItemDic.Keys)
		{
			if(!tempAllDic.ContainsKey(teamKey))
			{
				deleteKeyList.Add(teamKey);
			}
		}
		foreach(KeyValuePair<string,MedicakShipTaskInfo> kv in mGetTaskDic)
		{
			if(mAllTopItemDic.ContainsKey(kv.Key))
			{
				mAllTopItemDic[kv.Key].Refresh(MedicalTaskkind.open,kv.Value,null,false);
				mGetTopItemList.Add(mAllTopItemDic[kv.Key]);
			}
			else if(deleteKeyList.Count > 0)
			{
				// A reused item takes the next stale slot: its dictionary key moves to the new uId
				// and its highlight is cleared, so the old selection does not carry over.
				MedicalShipTopItemController con = mAllTopItemDic[deleteKeyList[0]];
				con.Refresh(MedicalTaskkind.open,kv.Value,null,false);
				con.mItemSelect.SetActive(false);
				mAllTopItemDic.Remove(deleteKeyList[0]);
				mAllTopItemDic.Add(kv.Key,con);
				mGetTopItemList.Add(con);
				deleteKeyList.RemoveAt(0);
			}
			else
			{
				mCreateList.Add(kv.Value,false);
			}

		}
		foreach(KeyValuePair<string,MedicakShipTaskInfo> kv in mCdDic)
		{
			if(mAllTopItemDic.ContainsKey(kv.Key))
			{
				// Cooling tasks are refreshed with kind open and the cooldown flag true; the flag
				// is what routes them into mCdTopItemList.
				mAllTopItemDic[kv.Key].Refresh(MedicalTaskkind.open,kv.Value,null,true);
				mCdTopItemList.Add(mAllTopItemDic[kv.Key]);
			}
			else if(deleteKeyList.Count > 0)
			{
				MedicalShipTopItemController con = mAllTopItemDic[deleteKeyList[0]];
				con.Refresh(MedicalTaskkind.open,kv.Value,null,true);
				con.mItemSelect.SetActive(false);
				mAllTopItemDic.Remove(deleteKeyList[0]);
				mAllTopItemDic.Add(kv.Key,con);
				mCdTopItemList.Add(con);
				deleteKeyList.RemoveAt(0);
			}
			else
			{
				// The value is the cooldown flag for the new item: true for cooling tasks, false
				// for takeable or locked ones.
				mCreateList.Add(kv.Value,true);
			}

		}
		foreach(KeyValuePair<string,MedicakShipTaskInfo> kv in mCanGetDic)
		{

			if(mAllTopItemDic.ContainsKey(kv.Key))
			{
				mAllTopItemDic[kv.Key].Refresh(MedicalTaskkind.Unopen,kv.Value,null,false);
				mGetTopItemList.Add(mAllTopItemDic[kv.Key]);
				mCanGetTopItemList.Add(mAllTopItemDic[kv.Key]);
			}
			else if(deleteKeyList.Count > 0)
			{
				MedicalShipTopItemController con = mAllTopItemDic[deleteKeyList[0]];
				con.Refresh(MedicalTaskkind.Unopen,kv.Value,null,false);
				con.mItemSelect.SetActive(false);
				mAllTopItemDic.Remove(deleteKeyList[0]);
				mAllTopItemDic.Add(kv.Key,con);
				mGetTopItemList.Add(con);
				mCanGetTopItemList.Add(con);
				deleteKeyList.RemoveAt(0);
			}
			else
			{
				mCreateList.Add(kv.Value,false);
			}

		}
		foreach(KeyValuePair<MedicakShipTaskInfo,bool> kv in mCreateList)
		{
			MedicalTaskkind tempKin;
			if(kv.Value)
			{
				tempKin = MedicalTaskkind.open;
			}
			else
			{
				// Cooling items are always treated as open, and other new items are checked
				// against the player's level.
				tempKin = GetIsOpen(kv.Key);
			}

			MedicalShipTopItemController con = MedicalShipTopItemController.Create(mTaskGridTopItem,mGridTop,this,kv.Key,null,tempKin,kv.Value);
			mAllTopItemDic.Add(kv.Key.uId,con);
			if(tempKin == MedicalTaskkind.open)
			{
				if(kv.Value)
				{
					mCdTopItemList.Add(con);
				}
				else
				{
					mGetTopItemList.Add(con);
				}
			}
			else
			{
				mGetTopItemList.Add(con);
				mCanGetTopItemList.Add(con);
			}



		}

		// Number of rows the top grid needs, rounded up; for example 7 tasks at 4 per row give 2
		// rows, so the middle grid moves down by 2 cell heights plus 9.
		float line = Mathf.Ceil((float)(mGetTaskDic.Count+mCdDic.Count+mCanGetDic.Count)/mGridTop.GetComponent<UIGrid>().maxPerLine);
		mGridMiddle.GetComponent<Transform>().localPosition = new Vector3(mGridMiddleVec3.x, mGridMiddleVec3.y-mGridTop.GetComponent<UIGrid>().cellHeight*line - 9, mGridMiddleVec3.z);
		mLineOne.SetActive(true);
		mLineOne.GetComponent<Transform>().localPosition = new Vector3(mLineOneVec3.x, mLineOneVec3.y-mGridTop.GetComponent<UIGrid>().cellHeight*line, mLineOneVec3.z);

		MedicakShipTaskInfo mySelfInfo = MedicalShipManager.GetInstance().GetMedicakShipTaskInfoNow();//自己
		Dictionary<string,MedicakShipCurrentTaskInfo>  otherInfo = MedicalShipManager.GetInstance().GetMedicakShipCurrentTaskInfoNow();//其他队伍

		// The player's own task and other teams' running tasks go into the middle grid as new
		// items each time.
		if(mySelfInfo != null)
		{
			MedicalShipTopItemController con = MedicalShipTopItemController.Create(mTaskGridTopItem,mGridMiddle,this,mySelfInfo,null,MedicalTaskkind.openSelf,false);
			mSelfTopItemList.Add(con);
		}

		foreach(MedicakShipCurrentTaskInfo Value in otherInfo.Values)
		{
			MedicalShipTopItemController con = MedicalShipTopItemController.Create(mTaskGridTopItem,mGridMiddle,this,null,Value,MedicalTaskkind.other,false);
			mOtherTopItemList.Add(con);
		}

		// The second divider is shown only when the middle grid has anything in it.
		mLineTwo.SetActive(mySelfInfo != null || otherInfo.Count > 0);
		int i = mySelfInfo != null?1:0;
		// Middle rows use the middle grid's row width but the top grid's cell height, both here
		// and for the bottom block below.
		float line2 = Mathf.Ceil((float)(i+mOtherTopItemList.Count)/mGridMiddle.GetComponent<UIGrid>().maxPerLine);
		mLineTwo.GetComponent<Transform>().localPosition = new Vector3(mLineTwoVec3.x, mLineTwoVec3.y-mGridTop.GetComponent<UIGrid>().cellHeight*line-mGridTop.GetComponent<UIGrid>().cellHeight*line2-9, mLineTwoVec3.z);
		mObjBotton.GetComponent<Transform>().localPosition = new Vector3(mObjBottonVec3.x, mObjBottonVec3.y-9-mGridTop.GetComponent<UIGrid>().cellHeight*line-mGridTop.GetComponent<UIGrid>().cellHeight*line2-20, mObjBottonVec3.z);

		// Logs are added from the last entry to the first.
		for (int i2 = maskLogsInfo.Count - 1; i2 >= 0; i2--) 
        {
            MedicalShipBottonItemController.Create(mTaskGridBottonItem, mGridBotton, maskLogsInfo[i2]);
        }
		if(maskLogsInfo.Count > 0){
			showCountBt.SetActive(true);
			taskLogLab.gameObject.SetActive(true);
		}else{
			showCountBt.SetActive(false);
			taskLogLab.gameObject.SetActive(false);
		}
		mGridTop.GetComponent<UIGrid>().Reposition();
		mGridMiddle.GetComponent<UIGrid>().Reposition();
		mGridBotton.GetComponent<UIGrid>().Reposition();
		// 最大刷新任务栏数  - 当前领取任务数
		int task = maxSocietyTaskCount - maskLogsInfo.Count;
		if(task < 0){
			task = 0;
		}
		mTaskNumLab.text = string.Format(GetText("medical_ship_task_can_get_task"), task, maxSocietyTaskCount);

		// On the first poll and after taking a task, the view scrolls so the middle grid is
		// visible. The distance is the top rows plus one, times the cell height, minus the panel
		// height: 2 rows at 100 with a 250 view move 50. The panel transform moves up by that
		// amount and the clip offset moves down by the same amount, so the content stays in place
		// while the visible window shifts.
		if(mSelfTopItemList.Count > 0 && isResetPosition)
		{
			float moveDis = (Mathf.Ceil((float)(mGetTaskDic.Count+mCdDic.Count + mCanGetDic.Count)/mGridTop.GetComponent<UIGrid>().maxPerLine)+1)*mGridTop.GetComponent<UIGrid>().cellHeight - mUIPanel.GetViewSize().y;
			mScrollView.GetComponent<Transform>().localPosition = new Vector3(mScrollView.GetComponent<Transform>().localPosition.x, mScrollView.GetComponent<Transform>().localPosition.y+moveDis, mScrollView.GetComponent<Transform>().localPosition.z);
			Vector2 vec2 = mUIPanel.clipOffset;
			vec2.y -= moveDis;
			mUIPanel.clipOffset = vec2;
			mScrollView.UpdateScrollbars(false);
		}
	}
	/// <summary>
	/// A task is open once the player's level has reached its unlock level, and locked otherwise.
	/// </summary>
	private MedicalTaskkind GetIsOpen(MedicakShipTaskInfo info)
	{
		if(MedicalShipManager.GetInstance().GetMedicakShipConfigById(info.mTaskId).mUnlockLevel <= PlayerInfo.GetInstance().GetLevel())
		{
			return MedicalTaskkind.open;
		}
		else
		{
			return MedicalTaskkind.Unopen;
		}
	}
	//-------获取任务-------------------
	bool isFirst = true;//刷新任务需要用到
	/// <summary>
	/// Requests the full task state; OnTaskSuccess handles the reply, and other handlers call this
	/// again to resynchronise after a failure.
	/// </summary>
	private void GetTaskOnline()
	{
		SocketNetCommand command = new SocketNetCommand(NetProtocol.ON_GET_MEDICAL_TASK, OnTaskSuccess, OntaskFail);
		SocketDelayManager.Instance.SendDelay(command, true);
	}
	/// <summary>
	/// Applies whichever sections the reply carries and skips the rest, then rebuilds the panel and
	/// restores the selection. SetMinScoreSuccess and AutoDelTaskSuccess also pass their replies
	/// here.
	/// </summary>
	private void OnTaskSuccess(JsonValue json)
	{
        if (json.HasKey("maxSocietyTaskCount"))
        {
            maxSocietyTaskCount = json.Get("maxSocietyTaskCount").GetInt();
        }
        //任务
		if(json.HasKey("taskInfo"))
		{
            MedicalShipManager.GetInstance().SetMedicakShipTaskInfo(json);
		}

		//出发中的任务
		if(json.HasKey("societyCurrentTaskInfo"))
		{
			MedicalShipManager.GetInstance().UpdateCurrentSocietyCurrentTaskInfo(json.Get("societyCurrentTaskInfo"));
		}
		//积分
		if(json.HasKey("score"))
		{
			MedicalShipManager.GetInstance().SetScore(json.Get("score").GetInt());
			mTaskScoreLab.text = json.Get("score").GetString();
		}
		//社团图标
		if(json.HasKey("societyInfo"))
		{
//			"logoInfo":{"sign":3,"shape":"shield_02","color":"blue_dark"},                
//			"minTaskScore" : 00 设置最小分数.
			var info = json.Get("societyInfo");
			if(info.HasKey("logoInfo"))
			{
				JsonValue logoInfo = info.Get("logoInfo");
				MedicalShipManager.GetInstance().SetLogoInfo(logoInfo);
				
				// Pads the sign text with leading zeros to four characters, so "3" becomes "0003"
				// and the icon name becomes "badge_icon_0003".
				string tempStr = string.Empty;
				for(int i=0; i<4-logoInfo.Get("sign").ToString().Length; i++)
				{
					tempStr += "0";
				}
				tempStr += logoInfo.Get("sign").ToString();
				mSocietyIcon.spriteName = string.Format("badge_icon_{0}", tempStr);
				mSocietyBg.spriteName = string.Format("badge_{0}_{1}", logoInfo.Get("shape"), logoInfo.Get("color"));
			}

			if(info.HasKey("minTaskScore"))
			{
				// A changed minimum from the server is stored and shown at once, which also
				// replaces any unconfirmed value picked with the arrow buttons.
				int tempScore = info.Get("minTaskScore").GetInt();
				//不相等的时候才刷新
				if(mMySocietyInfo.minTaskScore != tempScore)
				{
					//先更新本地一下
					SocietyManager.GetInstance().SetSocietyMinTaskScore(tempScore);
					curTaskMinScore = tempScore;
					autoDelValLab.text = curTaskMinScore.ToString();
				}
			}
		}

		// Only the first poll scrolls the view to the player's own task; later polls keep the
		// player's scroll position.
		if (isFirst)
		{
			RefreshItem(true);
		}
		else 
		{
			RefreshItem(false);
		}
		isFirst = false;

		// Set to 3 as a default; ShowSelectSpr below replaces it with the list that actually holds
		// curTaskId.
		mTaskSelectKindInt = 3;
		//刷新选中页面
		if (curTaskId == string.Empty)
		{
			if (mSelfTopItemList.Count > 0)
			{
				curTaskId = mSelfTopItemList[0].uId;
				mInfoNow = MedicalShipManager.GetInstance().GetMedicakShipTaskInfoNowOne();
			}

		}
		else
		{
			// If the remembered task is gone, the selection falls back to the player's running
			// task; if that is also missing, the selection is cleared.
			mInfoNow = MedicalShipManager.GetInstance().GetMedicakShipTaskInfoById(curTaskId);
			if (mInfoNow == null)
			{
				mInfoNow = MedicalShipManager.GetInstance().GetMedicakShipTaskInfoNowOne();
			}
			if (mInfoNow == null)
			{
				curTaskId = string.Empty;
				ShowRightNull();
			}
		}
		if (curTaskId != string.Empty)
		{
			ShowSelectSpr(curTaskId);
		}
	}
	//-------获取一条任务--------
	private void OnGetTaskBtn(GameObject go)
	{
		// Checks before taking a task: the player may have only one own task, and a type 1 task
		// cannot be taken while a challenge is in progress. When the log count has reached the
		// maximum, the task costs diamonds, and the callback passed to IsItemEnough opens a
		// confirmation that calls GetTask.
		BJDebug.Log("领取任务");

		if (mSelfTopItemList.Count > 0)
		{
			WeakTip.CreateTip(GetText("medical_ship_task_has_self"));
			return;
		}
		//领取任务时如果手里正在执行一个挑战任务则不能领取一个医院任务
		if(ChallengeManager.GetInstance().isChallenging)
		{
			MedicakShipTaskInfo info = MedicalShipManager.GetInstance().GetMedicakShipTaskInfoById(mTaskIdSelect);
			if(MedicalShipManager.GetInstance().GetMedicakShipConfigById(info.mTaskId).mType == 1)
			{
				WeakTip.CreateTip(GetText("already_start_challenge_task"));
				return;
			}
		}
		//当前的任务>= 最大可刷新任务栏数，那么手动刷新需要，钻石，小于 则 直接刷新
		if (MedicalShipManager.GetInstance().GetTaskLogsInfo().Count >= maxSocietyTaskCount) {
			int costNum = GlobalConfig.GetInstance().extraSocietyTaskCost;
			if (!KnapsackManager.GetInstance().IsItemEnough (KnapsackType.Diamond, costNum, true, g => {
				BasicWidgetFactory.GetInstance().CreateConfirmDlg(GetTask, null, string.Format(LanguageManager.GetInstance().GetText("medical_ship_task_get_dia"), costNum));}))
			{
				return;
			}
		} else {
			GetTask (go);
		}
		
	}
	/// <summary>
	/// Sends the selected task's config id and creation time; both are looked up again from
	/// mTaskIdSelect when the command is built.
	/// </summary>
	private void GetTask(GameObject go)
	{
		SocketNetCommand command = new SocketNetCommand(NetProtocol.ON_START_MEDICAL_TASK, OnGetTaskSuccess,GetTaskFail);
		command.AddField("taskId", MedicalShipManager.GetInstance().GetMedicakShipTaskInfoById(mTaskIdSelect).mTaskId);
		command.AddField ("createTime", MedicalShipManager.GetInstance ().GetMedicakShipTaskInfoById (mTaskIdSelect).mCreateTime);
		SocketDelayManager.Instance.SendDelay(command, true);
	}
	/// <summary>
	/// Applies the take result. A replacement task from the server takes the taken task's place in
	/// the board data, and the log and team data are updated. The panel is then rebuilt with the
	/// view scrolled to the new own task, which becomes selected.
	/// </summary>
	private void OnGetTaskSuccess(JsonValue json)
	{
		KnapsackManager.GetInstance().ProcessCurrency(json,true);
		if(!json.Get("replaceTask").IsNull())
		{
			MedicalShipManager.GetInstance().DeleteMedicakShipTaskInfo(mTaskIdSelect);
			MedicalShipManager.GetInstance().RefreshMedicakShipTaskInfo(json.Get("replaceTask"), null);

		}

		if(!json.Get("addLog").IsNull())
		{
			MedicalShipManager.GetInstance().AddTaskLog(json);
		}

		if(!json.Get("updateCurrentSocietyTask").IsNull())
		{
			MedicalShipManager.GetInstance().UpdateCurrentSocietyTaskInfo(json.Get("updateCurrentSocietyTask"),true);
		}

		if(!json.Get("societyCurrentTaskInfo").IsNull())
		{
			MedicalShipManager.GetInstance().UpdateCurrentSocietyCurrentTaskInfo(json.Get("societyCurrentTaskInfo"));
		}

		RefreshItem(true);

		mTaskSelectKindInt = 3;

		if (mSelfTopItemList.Count > 0)
		{
			curTaskId = mSelfTopItemList[0].uId;
			ShowSelectSpr(curTaskId);
			mInfoNow = MedicalShipManager.GetInstance().GetMedicakShipTaskInfoNowOne();
		}
        // A new task starts unfinished, so Update checks its progress again.
        mIsCompelete = false;

		//发广播
		EventNotificationCenter.GetInstance().Broadcast<bool>("medical_task_show", true);
	}
	
	//---删除任务---
	void OnDeleteBtn(GameObject go)
	{
		// The delete button is shown only to lords and vice lords; the actual request is sent
		// after confirmation.
		BasicWidgetFactory.GetInstance().CreateConfirmDlg(Delete,null,string.Format(LanguageManager.GetInstance().GetText("medical_ship_task_delete")));
	}
	void Delete(GameObject go)
	{
		BJDebug.Log("删除");
		SocketNetCommand command = new SocketNetCommand(NetProtocol.ON_GET_MEDICAL_SCHEDULE_DELETE, OnDeleteSuccess,OntaskFail);
		command.AddField("taskId", MedicalShipManager.GetInstance().GetMedicakShipTaskInfoById(mTaskIdSelect).mTaskId);
			command.AddField ("createTime", MedicalShipManager.GetInstance ().GetMedicakShipTaskInfoById (mTaskIdSelect).mCreateTime);
		SocketDelayManager.Instance.SendDelay(command, true);

	}
	/// <summary>
	/// Swaps in the replacement task if one came back, rebuilds the panel, and then selects the
	/// player's running task or clears the selection.
	/// </summary>
	void OnDeleteSuccess(JsonValue json)
	{
		if(json.Get("replaceTask")!= null)
		{
			MedicalShipManager.GetInstance().DeleteMedicakShipTaskInfo(mTaskIdSelect);
			MedicalShipManager.GetInstance().RefreshMedicakShipTaskInfo(json.Get("replaceTask"), null);
		}


		RefreshItem(false);

		MedicakShipTaskInfo tempInfo = MedicalShipManager.GetInstance().GetMedicakShipTaskInfoNowOne();

		if(tempInfo == null)
		{
			curTaskId = string.Empty;
			ShowRightNull();
		}
		else
		{
			curTaskId = tempInfo.uId;
			mInfoNow = tempInfo;
			ShowSelectSpr(curTaskId);
		}
	}
	
	//---放弃任务---
	void OnGiveUpBtn(GameObject go)
	{
		BasicWidgetFactory.GetInstance().CreateConfirmDlg(OnGiveUp,null,string.Format(LanguageManager.GetInstance().GetText("medical_ship_task_give_up")));
	}
	/// <summary>
	/// Give-up and complete share one command; status 3 marks a give-up and status 2 a completion.
	/// </summary>
	void OnGiveUp(GameObject go)
	{
		BJDebug.Log("放弃");
		SocketNetCommand command = new SocketNetCommand(NetProtocol.ON_COMPELETE_MEDICAL_TASK, OnGiveUpSuccess,OntaskFail);
		command.AddField("status", 3);
		SocketDelayManager.Instance.SendDelay(command, true);
	}
	/// <summary>
	/// Clears the running task and its selection, rebuilds the panel and resets the scroll, then
	/// broadcasts false so listeners know no task is running.
	/// </summary>
	void OnGiveUpSuccess(JsonValue json)
	{
		if(!json.Get("societyCurrentTaskInfo").IsNull())
		{
			MedicalShipManager.GetInstance().UpdateCurrentSocietyCurrentTaskInfo(json.Get("societyCurrentTaskInfo"));
		}
		if(!json.Get("logInfo").IsNull())
		{
			MedicalShipManager.GetInstance().AddTaskLog(json);
		}

		MedicalShipManager.GetInstance().SetMedicakShipTaskInfoNowNull();
        mIsCompelete = false;
        curTaskId = string.Empty;
        RefreshItem(false);
        ShowRightNull();
        mScrollView.ResetPosition();
        //发广播
        EventNotificationCenter.GetInstance().Broadcast<bool>("medical_task_show", false);
	}
	
	//---完成任务---
	void OnmCompeleteBtn(GameObject go)
	{
		BJDebug.Log("完成");
		SocketNetCommand command = new SocketNetCommand(NetProtocol.ON_COMPELETE_MEDICAL_TASK, OnCompeleteSuccess,OntaskFail);
		command.AddField("status", 2);
		SocketDelayManager.Instance.SendDelay(command, true);
	}
	/// <summary>
	/// Adds the reward to the local score before the running task is cleared, because
	/// mSelfTopItemList[0] is read here and RefreshItem rebuilds that list further down. Type 1
	/// adds the proportional amount that TextShow displays.
	/// </summary>
	void OnCompeleteSuccess(JsonValue json)
	{
		if(!json.Get("logInfo").IsNull())
		{
			MedicalShipManager.GetInstance().AddTaskLog(json);
		}
		if (MedicalShipManager.GetInstance ().GetMedicakShipConfigById (mSelfTopItemList [0].GetInfo ().mTaskId).mType == 1) {
			MedicalShipManager.GetInstance().AddtScore((int)Mathf.Floor(mSelfTopItemList[0].GetInfo().mValue * MedicalShipManager.GetInstance().GetMedicakShipConfigById(mSelfTopItemList[0].GetInfo().mTaskId).mRewardPoints / MedicalShipManager.GetInstance().GetMedicakShipConfigById(mSelfTopItemList[0].GetInfo().mTaskId).mNum));
			mTaskScoreLab.text = MedicalShipManager.GetInstance().GetScore().ToString();
		}else
		{
			MedicalShipManager.GetInstance().AddtScore(MedicalShipManager.GetInstance().GetMedicakShipConfigById(mSelfTopItemList[0].GetInfo().mTaskId).mRewardPoints);
			mTaskScoreLab.text = MedicalShipManager.GetInstance().GetScore().ToString();
		}
		MedicalShipManager.GetInstance().SetMedicakShipTaskInfoNowNull();
		if(!json.Get("societyCurrentTaskInfo").IsNull())
		{
			MedicalShipManager.GetInstance().UpdateCurrentSocietyCurrentTaskInfo(json.Get("societyCurrentTaskInfo"));
		}
        mIsCompelete = false;
        curTaskId = string.Empty;
		RefreshItem(false);
		ShowRightNull();
        mScrollView.ResetPosition();
		
        //发广播
        EventNotificationCenter.GetInstance().Broadcast<bool>("medical_task_show", false);
	}


	//---刷新任务cd---
	void OnRefreshCdBtn(GameObject go)
	{
		// The price comes from timesCd, the cooldown as last counted by Update, rounded up to
		// whole diamonds.
		int costNum = (int)Mathf.Ceil((float)timesCd/GlobalConfig.GetInstance().societySkipTimePerDiamond);
		if(!KnapsackManager.GetInstance().IsItemEnough (KnapsackType.Diamond, costNum, true, g => {
			BasicWidgetFactory.GetInstance().CreateConfirmDlg(RefreshCd, null, string.Format(LanguageManager.GetInstance().GetText("medical_ship_task_refresh_dia"), costNum));}))
		{
			return;
		}
	}

	void RefreshCd(GameObject go)
	{
		BJDebug.Log("刷新");
		SocketNetCommand command = new SocketNetCommand(NetProtocol.ON_GET_MEDICAL_SCHEDULE_REFRESH, OnRefreshTaskSuccess, OnRefreshTaskFail);
		command.AddField("taskId", MedicalShipManager.GetInstance().GetMedicakShipTaskInfoById(mTaskIdSelect).mTaskId);
		command.AddField ("createTime", MedicalShipManager.GetInstance ().GetMedicakShipTaskInfoById (mTaskIdSelect).mCreateTime);
		SocketDelayManager.Instance.SendDelay(command, true);

	}
	/// <summary>
	/// Success is signalled by an "updateTask" section. The cooled task is replaced in the manager
	/// and in mInfoNow, and the panel is rebuilt with the same selection. Without that section the
	/// player sees a tip and the board is reloaded.
	/// </summary>
	void OnRefreshTaskSuccess(JsonValue json)
	{
		if(!json.Get("updateTask").IsNull())
		{
			KnapsackManager.GetInstance().ProcessCurrency (json, true);
			ShowRightNull ();
			MedicalShipManager.GetInstance().DeleteMedicakShipTaskInfo(mTaskIdSelect);
			MedicalShipManager.GetInstance().RefreshMedicakShipTaskInfo(json.Get("updateTask"), null);
			mInfoNow.Init(json.Get("updateTask"));
			RefreshItem(false);

			WeakTip.CreateTip(GetText("medical_ship_task_is_refresh"));

			ShowSelectSpr(curTaskId);
		}
		else
		{
			WeakTip.CreateTip(GetText("medical_refresh_task_fail_tip"));
			GetTaskOnline();
		}
	}

	//------查看任务日志------
	private void OnShowCount(GameObject go)
	{
		// Requests the log summary and opens it in its own window.
		SocketNetCommand command = new SocketNetCommand(NetProtocol.ON_GET_MEDICAL_COUNT, OnShowCountTaskSuccess,OntaskFail);
		SocketDelayManager.Instance.SendDelay(command, true);
	}

	private void OnShowCountTaskSuccess(JsonValue json)
	{
		MedicalShipCountController.Create(json);
	}
	//------------------------------------------------------
	private void OntaskFail(JsonValue json)
	{
		// Generic failure handler: shows the text for the server's status code under a common
		// error title.
		int scKey = json.Get("sc").GetInt();
		ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_"+scKey),null,null,string.Empty,string.Empty,false);
	}
	/// <summary>
	/// A failed take or skip reloads the board first, so the panel matches the server before the
	/// error dialog shows.
	/// </summary>
	private void GetTaskFail(JsonValue json)
	{
		GetTaskOnline();
		ConfirmDlg.CreateTitleDlg(GetText("medical_get_task_fail_title"), GetText("medical_get_task_fail_tip"),null,null,string.Empty,string.Empty,false);
	}
	private void OnRefreshTaskFail(JsonValue json)
	{
		GetTaskOnline();
		ConfirmDlg.CreateTitleDlg(GetText("medical_refresh_task_fail_title"), GetText("medical_refresh_task_fail_tip"),null,null,string.Empty,string.Empty,false);
	}

	//自动删除任务
	private SocietyInfo mMySocietyInfo;
	/// <summary>
	/// Score the player is editing with the arrow buttons; it is sent only when confirmed, and
	/// reset to the stored value when the request fails.
	/// </summary>
	private int curTaskMinScore = 0;
	/// <summary>
	/// Allows automatic deletion from Update; it is set by the 5-second timer or by any Refresh
	/// after the first.
	/// </summary>
	private bool canAutoDelTask;
	//自动删除任务部分
	private void OnAutoDelLeftBtn(GameObject go)
	{
        // Only lords may change the score. Stepping down below the minimum wraps to the maximum;
        // for example with a minimum of 100, a maximum of 500 and a step of 50, 100 becomes 500.
        if (SocietyManager.GetInstance().mMyMember.duty_ != SocietyDuty.lord)
        {
            WeakTip.CreateTip(GetText("just_lord_tip"));
            return;
        }
		curTaskMinScore -= GlobalConfig.GetInstance().medicalAutoDelSpace;
		if(curTaskMinScore < GlobalConfig.GetInstance().medicalAutoDelMin)
		{
			curTaskMinScore = GlobalConfig.GetInstance().medicalAutoDelMax;
		}
		autoDelValLab.text = curTaskMinScore.ToString();
	}
	/// <summary>
	/// Stepping up past the maximum wraps to the minimum, so with the same values 500 becomes 100.
	/// </summary>
	private void OnAutoDelRightBtn(GameObject go)
	{
        if (SocietyManager.GetInstance().mMyMember.duty_ != SocietyDuty.lord)
        {
            WeakTip.CreateTip(GetText("just_lord_tip"));
            return;
        }
		curTaskMinScore += GlobalConfig.GetInstance().medicalAutoDelSpace;
		if(curTaskMinScore > GlobalConfig.GetInstance().medicalAutoDelMax)
		{
			curTaskMinScore = GlobalConfig.GetInstance().medicalAutoDelMin;
		}
		autoDelValLab.text = curTaskMinScore.ToString();
	}
	/// <summary>
	/// Sends the edited score only when it differs from the society's stored value, so confirming
	/// an unchanged value does nothing.
	/// </summary>
	private void OnAutoDelConfirmBtn(GameObject go)
	{
        if (SocietyManager.GetInstance().mMyMember.duty_ != SocietyDuty.lord)
        {
            WeakTip.CreateTip(GetText("just_lord_tip"));
            return;
        }
		//和原来一样不进通讯
		if(mMySocietyInfo.minTaskScore == curTaskMinScore)
		{
			return;
		}
		SocketNetCommand command = new SocketNetCommand(NetProtocol.ON_SET_MIN_MEDICAL_TASK_SCORE, SetMinScoreSuccess,SetMinScoreFail);
		command.AddField("minScore", curTaskMinScore);
		SocketDelayManager.Instance.SendDelay(command, true);
	}
	/// <summary>
	/// Stores the returned society detail, then runs the reply through OnTaskSuccess, so task data
	/// carried in the same reply refreshes the board too.
	/// </summary>
	private void SetMinScoreSuccess(JsonValue json)
	{
		SocietyManager.GetInstance().SetSocietyInfo(json.Get("societyDetail"));
		OnTaskSuccess(json);

		WeakTip.CreateTip(GetText("setting_success"));
	}
	//设置最低积分失败后，界面恢复原先的显示
	private void SetMinScoreFail(JsonValue json)
	{
		// Shows the server error, then puts the edited score back to the society's stored value.
		int scKey = json.Get("sc").GetInt();
		ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_"+scKey),null,null,string.Empty,string.Empty,false);

		curTaskMinScore = mMySocietyInfo.minTaskScore;
		autoDelValLab.text = curTaskMinScore.ToString();
	}
    //自动删除任务
    private void AutoDelTask()
    {
        // No failure callback is passed, so a failed automatic deletion shows nothing; on success
        // the reply refreshes the board like a poll.
        SocketNetCommand command = new SocketNetCommand(NetProtocol.ON_AUTO_DEL_MEDICAL_TASK, AutoDelTaskSuccess,null);
        SocketDelayManager.Instance.SendDelay(command, true);
	}
    private void AutoDelTaskSuccess(JsonValue json)
    {
        OnTaskSuccess(json);
    }

	/// <summary>
	/// Returns the localised text for a key from LanguageManager.
	/// </summary>
	private string GetText(string key)
	{
		return LanguageManager.GetInstance().GetText(key);
	}
}
