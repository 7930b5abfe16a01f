/*
 * Persistent MonoBehaviour that keeps the game clock and runs the daily reset. Each frame Update
 * advances curTime_ by frame time, moves nextDayTime_ forward a day once it is passed, and counts
 * chatCountDown down. When isStartResetCheck is set and curTime_ reaches nextResetTime, Update
 * sends a reset request. The reply reloads daily data across many managers and then broadcasts
 * "new_day". Other code sets the clock through SetCurrentTime and SetNextDayTime and reads derived
 * spans such as GetTimeSpanOfNextDay and GetWorldTime.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class GameManager : MonoBehaviour
{
    static GameManager instance_;

    int day_;                           //用来判断日期是否改变
    double curTime_;                    //当前时间（单位秒）
	double nextDayTime_;				//下一次刷新时间（单位秒）
    int timeZone_;                      //时区
    int dayOfWeek_;						//用来判断星期是否改变

	//systems
	bool isInPause_;								//暂时隐藏游戏
	bool isModelFinished_;							//模型制作好没有
    bool mIsPlayVideo;

    public bool openGuide = false;
    [HideInInspector]
    public bool isShowLockTask;
    public bool isPlayNewMapGuide { get; set; }

    public bool isStartResetCheck = false;//是否启动定时检测
    public int nextResetTime = 0;//下次执行 (s)

    public float chatCountDown { get; set; } //聊天报告倒计时（医院看新的病例,点开报告倒计时）

    public bool stopQuavaNixUpdate = false;
    public Vector3 mTouchPos;

    void Awake()
    {
        // A second instance only logs an error and then replaces instance_, so GetInstance returns
        // the most recent one.
        if (instance_)
            Debug.LogError("Constructor twice!!!");

        instance_ = this;

        Init();
        
        DontDestroyOnLoad(gameObject);

		// Outside debug mode the guide is switched on regardless of the inspector value.
		if(!PlatformMetaData.Instance.isDebugMode)
			openGuide = true;

		chatCountDown = 0;
    }

    public static GameManager GetInstance()
    {
        return instance_;
    }

    void Init()
    {
		isModelFinished_ = false;
        isInPause_ = false;
    }
    
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            mTouchPos = Input.mousePosition;
        }

		RefreshNextDayTime();

        curTime_ += Time.deltaTime;

		// Stops at the first frame where it reaches zero or below, so it can end slightly
		// negative: 0.01 minus a 0.016 frame gives -0.006.
		if (chatCountDown > 0) {
			chatCountDown -= Time.deltaTime;
		}
            
        // The flag is cleared before sending so the request goes out once; only _ResetSuccess sets
        // it again, together with the next reset time from the reply.
        if (isStartResetCheck && curTime_ >= nextResetTime)
        {
            isStartResetCheck = false;
            _ResetGameData();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            GamePlatform.GetInstance().ConfirmExit(GamePlatform.GetInstance().IsExitBox()?1:0);
        }
        #region 各种类Update
        if (!isModelFinished_)
        {
            return;
        }
        #endregion
    }
    #region 时间相关
    /// <summary>
    /// 刷新下个刷新时间
    /// </summary>
	void RefreshNextDayTime()
	{
        // Moves at most one day per call. Update calls this every frame, so a jump of several days
        // through SetCurrentTime catches up over several frames: next 86400 with cur 90000 becomes
        // 172800. The second branch holds only when curTime_ is negative, since nextDayTime_ -
        // curTime_ > nextDayTime_ reduces to curTime_ < 0.
        long nSecADay = 3600 * 24;

		if (curTime_ >= nextDayTime_) 
        {
			nextDayTime_ += nSecADay;
		} 
        else if(nextDayTime_ - curTime_ > nextDayTime_)
        {
			nextDayTime_ -= nSecADay;
		}
	}
	#endregion
    #region 游戏状态相关

	public void LockRecoveryFromBackground() 
	{
		isInPause_ = true;
	}

	public void UnLockRecoveryFromBackground() 
	{
		isInPause_ = false;
	}

	public bool IsInPause()
	{
		return isInPause_;
	}

    public void SetDay(int d)
    {
        if (d != day_ && day_ != 0)
        {
            day_ = d;
        }
        else
        {
            day_ = d;
        }
    }

	public long GetCurrentTime()
	{
		// The cast truncates toward zero, so 12.9 seconds reads as 12.
		return (long)curTime_;
	}

	public long GetNextDayTime()
	{
		return (long)nextDayTime_;	
	}

	public long GetTimeSpanOfNextDay()
	{
		//防止误差累积
		return (long)(nextDayTime_ - curTime_);
	}

    /// <summary>
    /// Seconds elapsed in the current day, counted back from the next rollover: with 3600 s left it
    /// returns 86400 - 3600 = 82800.
    /// </summary>
    public long GetWorldTime()
    {
        return 24 * 60 * 60 - GetTimeSpanOfNextDay();
    }

    public void SetCurrentTime(long curTime)
    {
        curTime_ = curTime;

		RefreshNextDayTime();
    }

	/// <summary>
	/// No rollover check runs here; the next Update moves it forward a day if it is already behind
	/// curTime_.
	/// </summary>
	public void SetNextDayTime(long nextDay)
	{
		nextDayTime_ = nextDay;
	}

    public void SetTimeZone(int timeZone) 
	{
		timeZone_ = timeZone;
	}
    
	public int GetTimeZone()
	{
		return timeZone_;
	}

	public void SetWeekDay(int day)
	{
		dayOfWeek_ = day;
	}

	public int GetWeekDay()
	{
		return dayOfWeek_;
	}

	public void SetIsModelFinished(bool isModelFinish)
	{
		isModelFinished_ = isModelFinish;
	}
	 
	public bool IsModelFinished()
	{
		return isModelFinished_;
	}

    public void SetIsPlayVideo(bool isPlayVideo)
    {
        mIsPlayVideo = isPlayVideo;
    }

    public bool IsPlayVideo()
    {
        return mIsPlayVideo;
    }

	public int GetDay()		//返回日期
	{
		return this.day_;
	}
	#endregion

    /// <summary>
    /// isStartResetCheck stays false until _ResetSuccess runs, so no further reset is attempted
    /// before a reply arrives.
    /// </summary>
    private void _ResetGameData()
    {
        var cmd = new SocketNetCommand(20015,_ResetSuccess,null);
        SocketDelayManager.Instance.SendDelay(cmd, true);
    }

    private void _ResetSuccess(JsonValue json)
    {
        // This value is compared against curTime_ in seconds, so it must be on the same clock that
        // SetCurrentTime sets.
        nextResetTime = json.Get("nextResetTime").GetInt(); //下次重置时间（s）
        isStartResetCheck = true;


        DailyManager.GetInstance().NetLoadInfo(json);

        LotteryManager.GetInstance().NetLoadInfo(json);

        PatientManager.GetInstance().ResetNewData(json);

        PlayerInfo.GetInstance().SetLikedHospitalCount(json.Get("likedHospitalCount").GetInt());    //喜欢医院数量置零
        OverviewManager.GetInstance().SetPatientNum(json.Get("addedPatientCount").GetInt());        //添加病人数量置零
        PlayerInfo.GetInstance().setReplaceEquipAttrFreeCounts(json.Get("refreshedEquipAttrFreeCount").GetInt());//装备洗练次数重置
        //医院医生信息显示(医生科室 医院限制数)重置
        OverviewManager.GetInstance().ResetDailyReportInfo(json);

        // The ad counters are read from the reply only when the platform is not domestic.
        if (!GamePlatform.GetInstance().IsDomesticPlayform())                                         //领取广告金币数量置0
        {
            AdsManager.GetInstance().SetWatchedAdvCount(json.Get("watchedAdvCount").GetInt());
            AdsManager.GetInstance().SetAdvReplaceMoneyTimes(json.Get("advReplaceMoneyTimes").GetInt());

        }

        #region 挑战关重置
		PlayerInfo.GetInstance().SetLetterOfThanksCount(json.Get("letterOfThanksCount").GetInt());
		ChallengeManager.GetInstance().SetChallengeTaskCount(json.Get("challangeTaskCount").GetInt());
		#endregion

		#region 活动管理
		MedicalShipManager.GetInstance().NetLoadInfo(json);
		#endregion

		#region 社交记录
		SocialManager.GetInstance().SetShareCount(json.Get("shareAppCount").GetInt());
		FriendPanelManager.GetInstance().ResetData(json);
		#endregion

        //主线挑战重置打死boss次数
        MainLineManager.SetSkipTimes(0);

        DailySignManager.GetInstance().NetInit(json);

        // Broadcast last, after every manager has loaded the reply, so "new_day" listeners see the
        // reset values.
        EventNotificationCenter.GetInstance().Broadcast("new_day");
    }



}
