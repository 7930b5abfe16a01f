/*
 * Keeps the client-side state of a timed medical-ship task event: the task config table read from
 * json, the player's task list split into available, cooling-down and level-locked buckets, the
 * single current task and its progress, task logs, staged point rewards and a ranking dictionary.
 * Server json comes in through NetLoadInfo (run on the fetch_player_info event),
 * SetChampionshipInfo, SetRewardList, SetMedicakShipTaskInfo and RefreshMedicakShipTaskInfo, and
 * UI code reads the results through the getters. Gameplay events reach AddMedicalShipTask, which
 * raises the current task's progress only when the event matches that task's configured type. Init
 * must run first so the config table exists, because progress, bucketing and sprite lookups all
 * resolve task ids through it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;
using System.Linq;

public class MedicalShipManager : BaseManager, IBaseManager
{
    public const int mNumOne1 = 1;
    public const int mNumOne2 = 5;
    public const int mNumThreeFour1 = 31001;
    public const int mNumThreeFour2 = 33999;
    public const int mNumThreeCount = 100000;
    /// <summary>
    /// Derived by adding the offset to the four-part bounds: 31001 + 100000 = 131001, and 33999 +
    /// 100000 = 133999 for the next constant.
    /// </summary>
    public const int mNumThree1 = (mNumThreeFour1+mNumThreeCount);
    public const int mNumThree2 = (mNumThreeFour2+mNumThreeCount);

    private const string GAME_CONFIG_SOCIETY_TASK = "GameConfigSocietyTask";

    /// <summary>
    /// Config rows keyed by their mId, filled once by InitMedicalShipConfig; every task id in the
    /// other collections is resolved through this table.
    /// </summary>
    private Dictionary<int, MedicakShipConfig> mMedicakShipConfig = new Dictionary<int, MedicakShipConfig>();//公会任务listConf
    /// <summary>
    /// Master task list keyed by uId; the three dictionaries below are rebuilt from it and together
    /// hold each of its entries in exactly one bucket.
    /// </summary>
    private Dictionary<string, MedicakShipTaskInfo> mMedicakShipTaskInfo = new Dictionary<string, MedicakShipTaskInfo>();//公会任务list
    private Dictionary<string, MedicakShipTaskInfo> mMedicakShipTaskInfoGet = new Dictionary<string, MedicakShipTaskInfo>();//公会任务listKuo
    private Dictionary<string, MedicakShipTaskInfo> mMedicakShipTaskInfoCd = new Dictionary<string, MedicakShipTaskInfo>();//公会任务listKuo
    private Dictionary<string, MedicakShipTaskInfo> mMedicakShipTaskInfoUnLock = new Dictionary<string, MedicakShipTaskInfo>();//公会任务listKuo
    /// <summary>
    /// The task currently in progress; null means no active task, which turns AddMedicalShipTask
    /// into a no-op and hides the main-UI entry.
    /// </summary>
    private MedicakShipTaskInfo mMedicakShipTaskInfoNow;//公会任务
    private Dictionary<string, MedicakShipCurrentTaskInfo> mMedicakShipCurrentTaskInfoNow = new Dictionary<string, MedicakShipCurrentTaskInfo>();//当前公会任务

    private List<TaskLogsInfo> mTaskLogsInfo = new List<TaskLogsInfo>();//日志
    private int mMaxTaskCount;//每日最大任务数
    private long mBeginTime;
    private long mEndTime;
    private int mMark;
    private int mScore;
    private int mStatus;
    private long mNextStartTime;
    /// <summary>
    /// UI refresh callback stored by RefreshMedicakShipTaskInfo; a later call replaces the earlier
    /// one, and UpdateedicakShipTaskInfAll invokes it after each rebuild.
    /// </summary>
    private SystemDelegate.VoidDelegate mDele = null;//回调

    /// <summary>
    /// Keyed by the reward's point threshold, so two stages with the same points share one entry
    /// and the later one wins.
    /// </summary>
    private Dictionary<int, StageRewardInfo> mStageRewardInfo = new Dictionary<int, StageRewardInfo>();//阶段奖励
    private int mRewardCount;
    private int isGetNum;
    private List<int> mRewardScore = new List<int>();
    /// <summary>
    /// Claimed reward markers: NetLoadInfo fills it with the list indices of claimed stages, and
    /// the medicalship_isget_value event appends further values.
    /// </summary>
    private List<int> isGetValue = new List<int>();

    /// <summary>
    /// Patient count seeded from the current task's mVisitCount on a full load and then raised by
    /// AddMedicalPatientNum.
    /// </summary>
    private int mMedicalPatientNum = 0;
    //匹配信息
    private Dictionary<string, MedicakShipMatckInfo> mMatchInfoDic = new Dictionary<string, MedicakShipMatckInfo>();
    SystemDelegate.VoidDelegate refreshMatchInfoSuccessDel;

    JsonValue logoInfo;
    
    public MedicalShipManager()
    {
    }

    /// <summary>
    /// Drops the config table and unhooks every listener this class registers, including the coin
    /// and diamond ones added by CoinAddListener; task data is left for ClearData.
    /// </summary>
    public override void Clear()
    {
        mMedicakShipConfig.Clear();
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", NetLoadInfo);
        EventNotificationCenter.GetInstance().RemoveListener<int>("coin_add", UpdateUserCoin);
        EventNotificationCenter.GetInstance().RemoveListener<int>("diamond_desc", UpdateConsumeDiamond);
        EventNotificationCenter.GetInstance().RemoveListener<int>("medicalship_isget_value", AddValue);
    }

    /// <summary>
    /// Resets only the task collections and the current task; config, logs, rewards, score and
    /// status keep their values.
    /// </summary>
    public override void ClearData()
    {
        mMedicakShipTaskInfo.Clear();
        mMedicakShipTaskInfoGet.Clear();
        mMedicakShipTaskInfoCd.Clear();
        mMedicakShipTaskInfoUnLock.Clear();
        mMedicakShipCurrentTaskInfoNow.Clear();
        mMedicakShipTaskInfoNow = null;
    }

    protected static MedicalShipManager instance;

    /// <summary>
    /// Created on first call and shared afterwards, so every caller sees the same task and reward
    /// state.
    /// </summary>
    public static MedicalShipManager GetInstance()
    {
        if (instance == null)
        {
            instance = new MedicalShipManager();
        }

        return instance;
    }

    public override IEnumerator Init()
    {
        // Config is loaded synchronously before the first yield, so it is ready as soon as the
        // coroutine has been started.
        InitMedicalShipConfig();
        //监听读取
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", NetLoadInfo);
        EventNotificationCenter.GetInstance().AddListener<int>("medicalship_isget_value", AddValue);
        yield return 1;
    }

    /// <summary>
    /// 单独监听只用于支付和兑换
    /// </summary>
    public void CoinAddListener()
    {
        // Removing before adding keeps a second call from registering the same handler twice,
        // which would double the coin and diamond progress.
        EventNotificationCenter.GetInstance().RemoveListener<int>("diamond_desc", UpdateConsumeDiamond);
        EventNotificationCenter.GetInstance().RemoveListener<int>("coin_add", UpdateUserCoin);
        EventNotificationCenter.GetInstance().AddListener<int>("coin_add", UpdateUserCoin);
        EventNotificationCenter.GetInstance().AddListener<int>("diamond_desc", UpdateConsumeDiamond);
    }

    private void AddValue(int process)
    {
        isGetValue.Add(process);
    }

    public List<int> GetGetRewardValue()
    {
        return isGetValue;
    }
        
    public bool IsClose()
    {
        // Strictly after mEndTime; before any server load mEndTime is 0, so any positive current
        // time already reports the event as closed.
        return GameManager.GetInstance().GetCurrentTime() > mEndTime ? true : false;
    }

    public bool isGotRewardValue(int value)
    {
        if (isGetValue.Contains(value))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 更新玩家金币信息
    /// </summary>
    /// <param name="coin"></param>
    private void UpdateUserCoin(int coin)
    {
        // Coin gains map to config type 2, which ignores subType, hence the 0.
        AddMedicalShipTask(MedicalShipTaskAllType.coin, 0, coin);
    }

    /// <summary>
    /// 更新玩家消耗钻石信息
    /// </summary>
    /// <param name="diamond"></param>
    private void UpdateConsumeDiamond(int diamond)
    {
        AddMedicalShipTask(MedicalShipTaskAllType.consumeDiamond, 0, diamond);
    }


    //添加进度
    public void AddMedicalShipTask(int num)
    {
    }

    //添加
    public void AddMedicalShipTask(MedicalShipTaskAllType type, int subType = 0, int num = 1)
    {
        //当前进度+=数量
        if (GetMedicakShipTaskInfoNowOne() != null && GetMedicakShipConfigById(GetMedicakShipTaskInfoNowOne().mTaskId) != null)
        {
            //赋值任务进度
            switch (type)
            {
                //诊断进度
                case MedicalShipTaskAllType.patient:
                    // Patient, help, getPatient and curePatient events must also match the
                    // configured mSubType, so diagnosing one patient kind does not count toward a
                    // task for another.
                    if (GetMedicakShipConfigById(GetMedicakShipTaskInfoNowOne().mTaskId).mType == 1 &&
                        GetMedicakShipConfigById(GetMedicakShipTaskInfoNowOne().mTaskId).mSubType == subType)
                    {
                        GetMedicakShipTaskInfoNowOne().mValue += num;
                    }
                    break;
                //金币进度
                case MedicalShipTaskAllType.coin:
                    if (GetMedicakShipConfigById(GetMedicakShipTaskInfoNowOne().mTaskId).mType == 2)
                    {
                        GetMedicakShipTaskInfoNowOne().mValue += num;
                    }
                    break;
                //营救进度
                case MedicalShipTaskAllType.help:
                    if (GetMedicakShipConfigById(GetMedicakShipTaskInfoNowOne().mTaskId).mType == 3 &&
                        GetMedicakShipConfigById(GetMedicakShipTaskInfoNowOne().mTaskId).mSubType == subType)
                    {
                        GetMedicakShipTaskInfoNowOne().mValue += num;
                    }
                    break;
                //直升机进度
                case MedicalShipTaskAllType.challange:
                    // Helicopter progress keeps the best single result instead of a sum: with
                    // mValue 3, num 5 sets it to 5, while a later num 2 leaves it at 5.
                    if (GetMedicakShipConfigById(GetMedicakShipTaskInfoNowOne().mTaskId).mType == 4 &&
                        GetMedicakShipConfigById(GetMedicakShipTaskInfoNowOne().mTaskId).mSubType == subType &&
                        num > GetMedicakShipTaskInfoNowOne().mValue)
                    {
                        GetMedicakShipTaskInfoNowOne().mValue = num;
                    }
                    break;
                //嘉奖人数
                case MedicalShipTaskAllType.getPatient:
                    if (GetMedicakShipConfigById(GetMedicakShipTaskInfoNowOne().mTaskId).mType == 5 &&
                        GetMedicakShipConfigById(GetMedicakShipTaskInfoNowOne().mTaskId).mSubType == subType)
                    {
                        GetMedicakShipTaskInfoNowOne().mValue += num;
                    }
                    break;
                //治疗病人
                case MedicalShipTaskAllType.curePatient:
                    if (GetMedicakShipConfigById(GetMedicakShipTaskInfoNowOne().mTaskId).mType == 6 &&
                        GetMedicakShipConfigById(GetMedicakShipTaskInfoNowOne().mTaskId).mSubType == subType)
                    {
                        GetMedicakShipTaskInfoNowOne().mValue += num;
                    }
                    break;
                //购买钻石
                case MedicalShipTaskAllType.buyDiamond:
                    if (GetMedicakShipConfigById(GetMedicakShipTaskInfoNowOne().mTaskId).mType == 7)
                    {
                        GetMedicakShipTaskInfoNowOne().mValue += num;
                    }
                    break;
                //看广告
                case MedicalShipTaskAllType.watchAds:
                    if (GetMedicakShipConfigById(GetMedicakShipTaskInfoNowOne().mTaskId).mType == 8)
                    {
                        GetMedicakShipTaskInfoNowOne().mValue += num;
                    }
                    break;
                //消耗钻石
                case MedicalShipTaskAllType.consumeDiamond:
                    if (GetMedicakShipConfigById(GetMedicakShipTaskInfoNowOne().mTaskId).mType == 9)
                    {
                        GetMedicakShipTaskInfoNowOne().mValue += num;
                    }
                    break;
                //使用绿气球
                case MedicalShipTaskAllType.useLottery:
                    if (GetMedicakShipConfigById(GetMedicakShipTaskInfoNowOne().mTaskId).mType == 10)
                    {
                        GetMedicakShipTaskInfoNowOne().mValue += num;
                    }
                    break;
                //点赞任务
                case MedicalShipTaskAllType.praise:
                    if (GetMedicakShipConfigById(GetMedicakShipTaskInfoNowOne().mTaskId).mType == 11)
                    {
                        GetMedicakShipTaskInfoNowOne().mValue += num;
                    }
                    break;
                default:
                    break;
            }
        }
    }

    #region 服务器数据

    //读取
    public void NetLoadInfo(JsonValue userJson)
    {
        // A full load resets the current task and the reward claim lists first, so data from an
        // earlier load cannot survive when the new json lacks these keys.
        mMedicakShipTaskInfoNow = null;
        mRewardScore.Clear();
        isGetValue.Clear();
        mRewardCount = 0;
        isGetNum = 0;
        // Each field below is read only when present, so an absent key keeps the value from the
        // previous load.
        if (userJson.Get("championshipInfo") != null)//支教内容
        {
            JsonValue jsonTemp = userJson.Get("championshipInfo");
            if (!jsonTemp.Get("status").IsNull())
            {
                mStatus = jsonTemp.Get("status").GetInt();
            }
            if (!jsonTemp.Get("nextStartTime").IsNull())
            {
                mNextStartTime = jsonTemp.Get("nextStartTime").GetInt();
            }
            if (!jsonTemp.Get("maxTaskCount").IsNull())
            {
                mMaxTaskCount = jsonTemp.Get("maxTaskCount").GetInt();
            }
            if (!jsonTemp.Get("beginTime").IsNull())
            {
                mBeginTime = jsonTemp.Get("beginTime").GetLong();
            }
            if (!jsonTemp.Get("endTime").IsNull())
            {
                mEndTime = jsonTemp.Get("endTime").GetLong();
            }
            if (!jsonTemp.Get("taskLogs").IsNull())
            {
                JsonValue logs = jsonTemp.Get("taskLogs");
                // AddTaskLog receives the whole championshipInfo object because it looks for
                // taskLogs, addLog and logInfo keys on it.
                AddTaskLog(jsonTemp);
            }
            if (!jsonTemp.Get("mark").IsNull())
            {
                mMark = jsonTemp.Get("mark").GetInt();
            }
            //当前救援
            if (!jsonTemp.Get("currentSocietyTask").IsNull())
            {
                // Passing true also reseeds the patient counter from the task's visit count;
                // SetChampionshipInfo passes false and keeps the local count.
                UpdateCurrentSocietyTaskInfo(jsonTemp.Get("currentSocietyTask"), true);
            }

            if (mStatus == (int)MedicalShipTaskType.finish)
            {
                //如果是overed不清空，重新加载会不显示活动结束弹框
                RefreshMatchInfo();
            }
        }

        if (!userJson.Get("championshipStageRewardList").IsNull())
        {
            JsonValue rewardList = userJson.Get("championshipStageRewardList");
            mRewardCount = rewardList.GetLength();
            // Example: three stages where only the first is claimed give mRewardCount 3, isGetNum
            // 1 and isGetValue holding index 0.
            for (int i = 0; i < rewardList.GetLength(); i++)
            {
                    StageRewardInfo info = new StageRewardInfo();
                    info.Init(rewardList.Get(i));
                    mRewardScore.Add(info.mPoints);
                    if (info.mType != 0)
                    {
                        isGetNum++;
                    // Stores the stage's list index, not its points, so isGotRewardValue must be
                    // asked with that index.
                    isGetValue.Add(i);
                }
                    mStageRewardInfo[info.mPoints] = info;
            }
        }
    }

    //具体信息
    public void SetChampionshipInfo(JsonValue userJson)
    {
        // Refreshes event info like NetLoadInfo but leaves the reward lists, the claim markers and
        // the patient counter untouched.
        mMedicakShipTaskInfoNow = null;
        if (userJson.Get("championshipInfo") != null)//支教内容
        {
            JsonValue jsonTemp = userJson.Get("championshipInfo");
            if (!jsonTemp.Get("status").IsNull())
            {
                mStatus = jsonTemp.Get("status").GetInt();
            }
            if (!jsonTemp.Get("nextStartTime").IsNull())
            {
                mNextStartTime = jsonTemp.Get("nextStartTime").GetInt();
            }
            if (!jsonTemp.Get("maxTaskCount").IsNull())
            {
                mMaxTaskCount = jsonTemp.Get("maxTaskCount").GetInt();
            }
            if (!jsonTemp.Get("beginTime").IsNull())
            {
                mBeginTime = jsonTemp.Get("beginTime").GetLong();
            }
            if (!jsonTemp.Get("endTime").IsNull())
            {
                mEndTime = jsonTemp.Get("endTime").GetLong();
            }
            if (!jsonTemp.Get("taskLogs").IsNull())
            {
                JsonValue logs = jsonTemp.Get("taskLogs");
                AddTaskLog(jsonTemp);
            }
            if (!jsonTemp.Get("mark").IsNull())
            {
                mMark = jsonTemp.Get("mark").GetInt();
            }
            //当前救援
            if (!jsonTemp.Get("currentSocietyTask").IsNull())
            {
                UpdateCurrentSocietyTaskInfo(jsonTemp.Get("currentSocietyTask"), false);
            }
        }

    }

    //重置奖励list
    public void SetRewardList(JsonValue userJson)
    {
        // Rebuilds the stage scores and the claimed count, but leaves isGetValue and the existing
        // mStageRewardInfo entries in place; entries with matching points are overwritten below.
        mRewardScore.Clear();
        mRewardCount = 0;
        isGetNum = 0;

        if (!userJson.Get("championshipStageRewardList").IsNull())
        {
            JsonValue rewardList = userJson.Get("championshipStageRewardList");
            mRewardCount = rewardList.GetLength();
            for (int i = 0; i < rewardList.GetLength(); i++)
            {
                StageRewardInfo info = new StageRewardInfo();
                info.Init(rewardList.Get(i));
                mRewardScore.Add(info.mPoints);
                if (info.mType != 0)
                {
                    isGetNum++;
                }
                mStageRewardInfo[info.mPoints] = info;
            }
        }
    }

    public int GetIsGetNum()
    {
        return isGetNum;
    }

    public List<int> GetProcessScore()
    {
        return mRewardScore;
    }

    public int GetRewardCount()
    {
        return mRewardCount;
    }

    /// <summary>
    /// 日志具体信息
    /// </summary>
    /// <param name="json"></param>
    public void AddTaskLog(JsonValue json)
    {
        //clear日志
        if (!json.Get("taskLogs").IsNull())
        {
            mTaskLogsInfo.Clear();
            JsonValue logs = json.Get("taskLogs");
            for (int i = 0; i < logs.GetLength(); i++)
            {
                TaskLogsInfo info = new TaskLogsInfo();
                info.Init(logs.Get(i));
                mTaskLogsInfo.Add(info);
            }
        }
        if (!json.Get("addLog").IsNull())
        {
            TaskLogsInfo log = new TaskLogsInfo();
            log.Init(json.Get("addLog"));
            mTaskLogsInfo.Add(log);
        }
        if (!json.Get("logInfo").IsNull())
        {
            mTaskLogsInfo.Clear();
            JsonValue logs = json.Get("logInfo");
            for (int i = 0; i < logs.GetLength(); i++)
            {
                TaskLogsInfo info = new TaskLogsInfo();
                info.Init(logs.Get(i));
                mTaskLogsInfo.Add(info);
            }
        }
    }

    //当前任务信息
    public void UpdateCurrentSocietyTaskInfo(JsonValue json, bool isChangeNum)
    {
        // Always replaces the current task with a new object instead of updating the old one, so
        // references taken earlier keep the old values.
        mMedicakShipTaskInfoNow = new MedicakShipTaskInfo();
        mMedicakShipTaskInfoNow.Init(json);
        if (isChangeNum)
        {
            mMedicalPatientNum = mMedicakShipTaskInfoNow.mVisitCount;
        }
    }

    /// <summary>
    /// Keyed by mName, so two entries with the same name leave only the later one.
    /// </summary>
    public void UpdateCurrentSocietyCurrentTaskInfo(JsonValue json)
    {
        mMedicakShipCurrentTaskInfoNow.Clear();
        for (int i = 0; i < json.GetLength(); i++)
        {
            JsonValue jsonTemp = json.Get(i);
            MedicakShipCurrentTaskInfo userSocietyCurrentTask = new MedicakShipCurrentTaskInfo();
            userSocietyCurrentTask.Init(jsonTemp);
            mMedicakShipCurrentTaskInfoNow[userSocietyCurrentTask.mName] = userSocietyCurrentTask;
        }
    }



    #endregion

    #region 配置数据

    private void InitMedicalShipConfig()
    {
        // A missing or null config returns silently and leaves the table empty, after which every
        // lookup by id gives null.
        JsonValue json = BJUtility.LoadJsonConfig(GAME_CONFIG_SOCIETY_TASK);

        if (json == null)
        {
            return;
        }

        if (json.IsNull())
        {
            return;
        }
        json = json.Get("root");

        for (int i = 0; i < json.GetLength(); i++)
        {
            JsonValue jsonTemp = json.Get(i);

            MedicakShipConfig medicakShipConfig = new MedicakShipConfig();
            medicakShipConfig.Init(jsonTemp);
            // Rows with a repeated mId overwrite earlier ones.
            mMedicakShipConfig[medicakShipConfig.mId] = medicakShipConfig;
        }
    }

    public MedicakShipConfig GetMedicakShipConfigById(int id)
    {
        if (mMedicakShipConfig.ContainsKey(id) && mMedicakShipConfig[id] != null)
        {
            return mMedicakShipConfig[id];
        }
        return null;
    }

    #endregion

    #region 任务单信息

    /// <summary>
    /// Every task is bucketed by two tests: cooldown over (mCdTime not after now) and then unlock
    /// level; e.g. mCdTime 100, now 120, unlock level 10, player level 8 lands in the UnLock
    /// bucket.
    /// </summary>
    public void SetMedicakShipTaskInfo(JsonValue json)
    {
        mMedicakShipTaskInfo.Clear();
        mMedicakShipTaskInfoGet.Clear();
        mMedicakShipTaskInfoCd.Clear();
        mMedicakShipTaskInfoUnLock.Clear();
        JsonValue task = json.Get("taskInfo");
        for (int i = 0; i < task.GetLength(); i++)
        {
            MedicakShipTaskInfo info = new MedicakShipTaskInfo();
            info.Init(task.Get(i));
            mMedicakShipTaskInfo[info.uId] = info;

            if (info.mCdTime <= GameManager.GetInstance().GetCurrentTime())
            {
                if (GetMedicakShipConfigById(info.mTaskId).mUnlockLevel <= PlayerInfo.GetInstance().GetLevel())
                {
                    mMedicakShipTaskInfoGet[info.uId] = info;
                }
                else
                {
                    mMedicakShipTaskInfoUnLock[info.uId] = info;
                }
            }
            else
            {
                mMedicakShipTaskInfoCd[info.uId] = info;
            }
        }
    }

    /// <summary>
    /// True when any available or level-locked task both pays fewer reward points than minScore and
    /// left cooldown more than 5 time units ago; tasks still cooling down are never considered.
    /// </summary>
    public bool CheckNeedAutoDelTask(int minScore)
    {
        foreach (var pair in mMedicakShipTaskInfoGet)
        {
            if (mMedicakShipConfig[pair.Value.mTaskId].mRewardPoints < minScore && GameManager.GetInstance().GetCurrentTime() - pair.Value.mCdTime > 5)
            {
                return true;
            }
        }
        foreach (var pair in mMedicakShipTaskInfoUnLock)
        {
            if (mMedicakShipConfig[pair.Value.mTaskId].mRewardPoints < minScore && GameManager.GetInstance().GetCurrentTime() - pair.Value.mCdTime > 5)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Rebuilds the buckets from the master list with the current time and level, so tasks whose
    /// cooldown has since passed move from Cd to Get or UnLock.
    /// </summary>
    public void UpdateedicakShipTaskInfAll()
    {
        //置空几个列表
        mMedicakShipTaskInfoGet.Clear();
        mMedicakShipTaskInfoCd.Clear();
        mMedicakShipTaskInfoUnLock.Clear();

        //重新填充几个列表
        foreach (var item in mMedicakShipTaskInfo.Values)
        {
            if (item.mCdTime <= GameManager.GetInstance().GetCurrentTime())
            {
                if (GetMedicakShipConfigById(item.mTaskId).mUnlockLevel <= PlayerInfo.GetInstance().GetLevel())
                {
                    mMedicakShipTaskInfoGet[item.uId] = item;
                }
                else
                {
                    mMedicakShipTaskInfoUnLock[item.uId] = item;
                }
            }
            else
            {
                mMedicakShipTaskInfoCd[item.uId] = item;
            }
        }

        //ui更新
        if (mDele != null)
        {
            // Notifies the last callback handed to RefreshMedicakShipTaskInfo, if any, after the
            // buckets are consistent.
            mDele();
        }
    }

    public void RefreshMedicakShipTaskInfo(JsonValue json, SystemDelegate.VoidDelegate dele)
    {
        mDele = dele;

        MedicakShipTaskInfo info = new MedicakShipTaskInfo();
        info.Init(json);
        // Adds or replaces the task by uId, then rebuilds every bucket so the changed task leaves
        // its old one.
        mMedicakShipTaskInfo[info.uId] = info;

        UpdateedicakShipTaskInfAll();
    }

    public void DeleteMedicakShipTaskInfo(string uId)
    {
        // Removes only from the master list; the task stays in its bucket until the next rebuild.
        mMedicakShipTaskInfo.Remove(uId);
    }

    public MedicakShipTaskInfo GetMedicakShipTaskInfoById(string uId)
    {
        if (mMedicakShipTaskInfo != null && mMedicakShipTaskInfo.ContainsKey(uId))
        {
            return mMedicakShipTaskInfo[uId];
        }
        return null;
    }

    public Dictionary<string, MedicakShipTaskInfo> GetMedicakShipTaskInfo()
    {
        if (mMedicakShipTaskInfo != null)
        {
            return mMedicakShipTaskInfo;
        }
        return null;
    }

    public Dictionary<string, MedicakShipTaskInfo> GetMedicakShipTaskInfoCanGet()
    {
        if (mMedicakShipTaskInfoGet != null)
        {
            return mMedicakShipTaskInfoGet;
        }
        return null;
    }

    public Dictionary<string, MedicakShipTaskInfo> GetMedicakShipTaskInfoCd()
    {
        if (mMedicakShipTaskInfoCd != null)
        {
            return mMedicakShipTaskInfoCd;
        }
        return null;
    }

    public Dictionary<string, MedicakShipTaskInfo> GetMedicakShipTaskInfoUnLock()
    {
        if (mMedicakShipTaskInfoUnLock != null)
        {
            return mMedicakShipTaskInfoUnLock;
        }
        return null;
    }

    public MedicakShipTaskInfo GetMedicakShipTaskInfoNow()
    {
        if (mMedicakShipTaskInfoNow != null)
        {
            return mMedicakShipTaskInfoNow;
        }
        return null;
    }

    public Dictionary<string, MedicakShipCurrentTaskInfo> GetMedicakShipCurrentTaskInfoNow()
    {
        if (mMedicakShipCurrentTaskInfoNow != null)
        {
            return mMedicakShipCurrentTaskInfoNow;
        }
        return null;
    }

    public void RemoveMedicakShipCurrentTaskInfoNow(string name)
    {
        if (mMedicakShipCurrentTaskInfoNow.ContainsKey(name))
        {
            mMedicakShipCurrentTaskInfoNow.Remove(name);
        }
    }

    public MedicakShipTaskInfo GetMedicakShipTaskInfoNowOne()
    {
        return mMedicakShipTaskInfoNow;
    }

    /// <summary>
    /// Returns the patient subtype for diagnose tasks (type 1) and 0 for any other type.
    /// </summary>
    public int GetTaskPatientId(int id)
    {
        int type = GetMedicakShipConfigById(id).mType;
        int subType = GetMedicakShipConfigById(id).mSubType;
        if (type == 1)
        {
            return subType;
        }
        return 0;
    }

    public MedicakShipConfig GetMedicakShipConfigNowById()
    {
        if (GetMedicakShipTaskInfoNowOne() != null)
        {
            if (mMedicakShipConfig.ContainsKey(GetMedicakShipTaskInfoNowOne().mTaskId) && mMedicakShipConfig[GetMedicakShipTaskInfoNowOne().mTaskId] != null)
            {
                return mMedicakShipConfig[GetMedicakShipTaskInfoNowOne().mTaskId];
            }
            return null;
        }
        return null;
    }

    /// <summary>
    /// Broadcasts whether a current task exists, letting the main UI show or hide the task entry.
    /// </summary>
    public void MainUIShow()
    {
        if (mMedicakShipTaskInfoNow!=null)
        {
            EventNotificationCenter.GetInstance().Broadcast("medical_task_show", true);
        }
        else
        {
            EventNotificationCenter.GetInstance().Broadcast("medical_task_show", false);
        }
    }

    public void SetMedicakShipTaskInfoNowNull()
    {
        mMedicakShipTaskInfoNow = null;
    }

    #endregion

    #region 日志相关

    public List<TaskLogsInfo> GetTaskLogsInfo()
    {
        if (mTaskLogsInfo != null)
        {
            return mTaskLogsInfo;
        }
        return null;
    }
    /// <summary>
    /// Sets status 0 on every log with the given task id, not just the first match.
    /// </summary>
    public void SetTaskLogsTimeOut(int taskId)
    {
        for (int i = 0; i < mTaskLogsInfo.Count; i++)
        {
            if (mTaskLogsInfo[i].mTaskId == taskId)
            {
                mTaskLogsInfo[i].SetStatus(0);
            }
        }
    }

    public Dictionary<int, StageRewardInfo> GetStageRewardInfo()
    {
        if (mStageRewardInfo != null)
        {
            return mStageRewardInfo;
        }
        return null;
    }

    public int GetStatus()
    {
        return mStatus;
    }

    /// <summary>
    /// Moves only from finish to finishInterval; every other status stays as it is.
    /// </summary>
    public void ClearStatus()
    {
        if (mStatus == (int)MedicalShipTaskType.finish)
        {
            mStatus = (int)MedicalShipTaskType.finishInterval;
        }
    }

    public long GetNextStartTime()
    {
        return mNextStartTime;
    }

    public int GetScore()
    {
        return mScore;
    }

    public long GetTime()
    {
        return mEndTime;
    }

    public void SetScore(int score)
    {
        mScore = score;
    }

    public void AddtScore(int score)
    {
        mScore += score;
    }

    public JsonValue GetLogoInfo()
    {
        return logoInfo;
    }

    public void SetLogoInfo(JsonValue json)
    {
        logoInfo = json;
    }

    public int GetMedicalPatientNum()
    {
        return mMedicalPatientNum;
    }

    public void AddMedicalPatientNum(int num)
    {
        mMedicalPatientNum += num;
    }

    #endregion

    /// <summary>
    /// 获取对应任务图标资源
    /// </summary>
    /// <returns></returns>
    public string GetTaskSpriteName(int id)
    {
        // Types 1 and 5 use the subtype number itself as the sprite name, e.g. subType 7 gives
        // "7"; type 3 with a subtype other than 1 or 2 and any unknown type return an empty
        // string.
        string spriteName = string.Empty;
        int type = GetMedicakShipConfigById(id).mType;
        int subType = GetMedicakShipConfigById(id).mSubType;
        switch (type)
        {
            case 1:
                spriteName = subType.ToString();
                break;
            case 2:
                spriteName = "YSJBS-money";
                break;
            case 3:
                if (subType == 1)
                {
                    spriteName = "YSJBS-Perfect-rescue";
                }
                else if (subType == 2)
                {
                    spriteName = "YSJBS-Complete-the-rescue";
                }
                break;
            case 4:
                spriteName = "YSJBS-Helicopter";
                break;
            case 5:
                spriteName = subType.ToString();
                break;
            case 6:
                spriteName = "YSJBS-friends";
                break;
            case 7:
                spriteName = "YSJBS-Rechargeable-diamonds";
                break;
            case 8:
                spriteName = "YSJBS-Advertising-car";
                break;
            case 9:
                spriteName = "YSJBS-Consumption-of-diamonds";
                break;
            case 10:
                spriteName = "YSJBS-Slot-machine";
                break;
            case 11:
                spriteName = "YSJBS-like";
                break;
            default:
                break;
        }
        return spriteName;
    }

    /// <summary>
    /// 转换时间
    /// </summary>
    /// <param name="times"></param>
    public void CdOrOther(UILabel lab,long times)
    {
        // Times are in seconds; more than 24 whole hours shows days and hours, e.g. 90000 gives 25
        // hours, so 1 day and 1 hour, while exactly 86400 gives 24 hours and falls to the hour
        // branch as 24 hours 0 minutes.
        if (times / 60 / 60 > 24)
        {
            lab.text = string.Format(GetText("medical_task_time_day"), times / 60 / 60 / 24, times / 60 / 60 % 24);
        }
        else if (times / 60 / 60 > 0)
        {
            lab.text = string.Format(GetText("medical_task_time_hour"), times / 60 / 60, times / 60 % 60);
        }
        else
        {
            // Under one whole hour, e.g. 125 shows 2 minutes and 5 seconds; zero or negative times
            // also end here.
            lab.text = string.Format(GetText("medical_task_time_min"), times / 60 % 60, times % 60);
        }
    }

    /// <summary>
    /// Same three-way formatting as the overload above, returned as a string instead of written to
    /// a label.
    /// </summary>
    public string CdOrOther(long times)
    {
        if (times / 60 / 60 > 24)
        {
            return string.Format(GetText("medical_task_time_day"), times / 60 / 60 / 24, times / 60 / 60 % 24);
        }
        else if (times / 60 / 60 > 0)
        {
            return string.Format(GetText("medical_task_time_hour"), times / 60 / 60, times / 60 % 60);
        }
        else
        {
            return string.Format(GetText("medical_task_time_min"), times / 60 % 60, times % 60);
        }
    }

    public bool IsNeedUpdate(long times)
    {
        // True once at least one whole hour remains, e.g. 3599 gives false and 3600 gives true.
        return (times / 60 / 60 > 0);
    }
    //获取文本
    private string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }


    #region match info
    public void RefreshMatchInfo(SystemDelegate.VoidDelegate refreshSuccessDel = null)
    {
        // Only the latest callback is kept; a second refresh before the first reply replaces it.
        refreshMatchInfoSuccessDel = refreshSuccessDel;
        SocketNetCommand commad = new SocketNetCommand(25204, _RefreshMatchInfoSuccess, _RefreshMatchInfoFail);
        SocketDelayManager.Instance.SendDelay(commad, true);
    }

    private void _RefreshMatchInfoSuccess(JsonValue json)
    {
        JsonValue jv = json.Get("rankInfo");
        for (int i = 0; i < jv.GetLength(); ++i)
        {
            JsonValue one = jv.Get(i);
            string societyId = one.Get("societyId").GetString();
            // Existing entries are updated in place and new society ids are added; entries missing
            // from the reply are kept.
            if (mMatchInfoDic.ContainsKey(societyId))
            {
                mMatchInfoDic[societyId].Init(one);
            }
            else
            {
                MedicakShipMatckInfo info = new MedicakShipMatckInfo(one);
                mMatchInfoDic.Add(societyId, info);
            }
            
        }

        //按名次排序；面板持有同一个字典，故就地重填
        List<KeyValuePair<string, MedicakShipMatckInfo>> sorted = mMatchInfoDic.OrderBy(o => o.Value.rank).ToList();
        mMatchInfoDic.Clear();
        foreach (KeyValuePair<string, MedicakShipMatckInfo> pair in sorted)
        {
            mMatchInfoDic.Add(pair.Key, pair.Value);
        }

        if (refreshMatchInfoSuccessDel != null)
        {
            refreshMatchInfoSuccessDel();
        }
    }

    private void _RefreshMatchInfoFail(JsonValue json)
    {
        int failType = json.Get("sc").GetInt();
        // The failure code picks the message key, e.g. sc 3 looks up "server_sc_3".
        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + failType), null, null, string.Empty, string.Empty, false);
    }

    public Dictionary<string, MedicakShipMatckInfo> GetMatchInfoDic()
    {
        return mMatchInfoDic;
    }
    #endregion
}
