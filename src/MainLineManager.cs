/*
 * Tracks the player's current main-line task. It loads the task table into two lookups, one by id
 * and one by predecessor id, and takes the current task id, progress value and skip count from the
 * player-info event. Other systems report game actions through AddMainLineValue, which raises
 * progress. After each change the progress is checked against the current task's target: a
 * completion event is broadcast, a sound is played once, and a flag says whether the reward can be
 * claimed. The static accessors all read the single shared instance, so GetInstance must have run
 * before any of them. The manager also groups the help table by type and keeps a list of mainline
 * night ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 主线管理器
/// </summary>
public class MainLineManager : BaseManager, IBaseManager
{
    /// <summary>
    /// 编辑配置下标
    /// </summary>
    private const string MAINLINE_CONFIG = "GameConfigMainlineTask";
    /// <summary>
    /// Name of the help table, whose rows LoadHelp groups by type.
    /// </summary>
    private const string HELP_CONFIG = "GameConfigHelp";

    /// <summary>
    /// 升级建筑playerId区间   1-24
    /// </summary>
    public const int mNumOne1 = 1;
    /// <summary>
    /// Task ids are split into these inclusive ranges. AddMainLineValue picks its branch by the
    /// range the reported id falls in, so the ranges must not overlap.
    /// </summary>
    public const int mNumOne2 = 24;

    /// <summary>
    /// 新建建筑playerId区间  11001 - 13999
    /// </summary>
    public const int mNumTwo1 = 11001;
    /// <summary>
    /// Ids in this range are compared directly with the current task's mTaskId.
    /// </summary>
    public const int mNumTwo2 = 13999;

    /// <summary>
    /// 解锁床位数playerId  100000
    /// </summary>
    public const int mNumThreeCount = 100000;

    /// <summary>
    /// 解锁 房间种类数playerId  131001 - 133999
    /// </summary>
    public const int mNumThree1 = 131001;
    /// <summary>
    /// The panel subtracts mNumThreeCount from a task id in this range to get a patient type, e.g.
    /// 131001 - 100000 = 31001.
    /// </summary>
    public const int mNumThree2 = 133999;

    /// <summary>
    /// 治疗率 playerId  200000
    /// </summary>
    public const int mNumFourCount = 200000;

    /// <summary>
    /// 治疗率 playerId  231001 - 233999
    /// </summary>
    public const int mNumFour1 = 231001;
    /// <summary>
    /// In the same way mNumFourCount is subtracted: 231001 - 200000 = 31001, the same patient type
    /// space as the unlock range.
    /// </summary>
    public const int mNumFour2 = 233999;

    /// <summary>
    /// 招募 医生
    /// </summary>
    public const int mDoctorRecruitCount = 600001;

    /// <summary>
    /// 招募 护士
    /// </summary>
    public const int mNurseRecruitCount = 600002;

    /// <summary>
    /// 招募 清洁
    /// </summary>
    public const int mClearRecruitCount = 600003;

    /// <summary>
    /// 科技 基数
    /// </summary>
    public const int mNumFiveCount = 1000;

    /// <summary>
    /// 科技 playerID
    /// </summary>
    public const int mNumFive1 = 1001;
    /// <summary>
    /// Subtracting mNumFiveCount from an id in 1001..1007 gives the ScienceType, e.g. 1003 gives 3.
    /// </summary>
    public const int mNumFive2 = 1007;
    /// <summary>
    /// Offset added to a building's bulidType to form the task id for the four room ranges below. A
    /// building of type 5 would match task 20005.
    /// </summary>
    public const int mNumSixSevenEight = 20000;
    /// <summary>
    /// 研究室 playId
    /// </summary>
    public const int mNumSix1 = 14101;
    /// <summary>
    /// The four room ranges are checked together. Which room was built matters only through its
    /// bulidType.
    /// </summary>
    public const int mNumSix2 = 14199;

    /// <summary>
    /// 陈列室 playId
    /// </summary>
    public const int mNumSeven1 = 14201;
    public const int mNumSeven2 = 14299;

    /// <summary>
    /// 康复室 playId
    /// </summary>
    public const int mNumEight1 = 14301;
    public const int mNumEight2 = 14309;

    /// <summary>
    /// 食堂 playId
    /// </summary>
    public const int mNumNine1 = 14501;
    public const int mNumNine2 = 14509;

    /// <summary>
    /// Current task id, used as the key into mainlineConfigById.
    /// </summary>
    private int mMainlineId;

    /// <summary>
    /// Progress toward the current task's mTargetValue. It is raised by the report methods and
    /// overwritten from server replies.
    /// </summary>
    private int mMainlineValue;

    private int mMainlineMaxNum;

    /// <summary>
    /// GetSkipTimes subtracts this value from the daily maximum.
    /// </summary>
    private int mSkipTimes;

    /// <summary>
    /// Gates the completion sound. It is cleared after the sound plays once and set again through
    /// SetNextCompleteAudioCanPlay.
    /// </summary>
    private bool isComplete = true;

    /// <summary>
    /// Ids registered via AddMainlineNight, kept free of duplicates by its Contains check.
    /// </summary>
    private List<int> mMainlineNight = new List<int>();

    /// <summary>
    /// Keyed by preId, so GetNextConfig finds the row whose predecessor is the current task. If two
    /// rows share a preId, the later row wins.
    /// </summary>
    private Dictionary<int, MainlineConfig> mainlineConfigByPreId = new Dictionary<int, MainlineConfig>();

    /// <summary>
    /// Keyed by task id. Its Count is what the panel treats as the number of main-line tasks.
    /// </summary>
    private Dictionary<int, MainlineConfig> mainlineConfigById = new Dictionary<int, MainlineConfig>();

    /// <summary>
    /// Set by GetInstance. The static accessors dereference it without checks.
    /// </summary>
    protected static MainLineManager instance;
    #region 帮助

    /// <summary>
    /// Help rows grouped by their type, each list in table order.
    /// </summary>
    Dictionary<int, List<HelpConfig>> _configDic = new Dictionary<int, List<HelpConfig>>();
    #endregion



    /// <summary>
    /// 释放内存
    /// </summary>
    public override void Clear()
    {
        // Removes the listener and both config lookups. Progress fields, help data and the night
        // list are left as they are.
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", NetLoadInfo);
        mainlineConfigById.Clear();
        mainlineConfigByPreId.Clear();
    }

    public override void ClearData()
    {
    }

    /// <summary>
    /// Creates the instance on the first call and returns that same object afterward.
    /// </summary>
    public static MainLineManager GetInstance()
    {
        if (null == instance)
        {
            instance = new MainLineManager();
        }
        return instance;
    }

    public override IEnumerator Init()
    {
        // Config must be loaded before ShowIsMainLineCompelete below, because it looks up the
        // current task by id.
        InitConfig();

        LoadHelp();

        // From here on, each player-info fetch overwrites the id, value and skip count through
        // InitMainline.
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", NetLoadInfo);
        ShowIsMainLineCompelete();
        // The coroutine yields once and then ends.
        yield return 1;
    }
    #region 帮助

    /// <summary>
    /// 读取帮助表
    /// </summary>
    public void LoadHelp()
    {
        // Clearing first lets LoadHelp run again without duplicating rows.
        _configDic.Clear();

        var data = BJUtility.LoadJsonConfig(HELP_CONFIG);
        // A missing or null table leaves the dictionary empty.
        if (null == data || data.IsNull())
        {
            return;
        }
        data = data.Get("root");
        for (int i = 0; i < data.GetLength(); i++)
        {
            var jsonValue = data.Get(i);
            HelpConfig config = new HelpConfig(jsonValue);
            // The first row of a type creates its list, and later rows append to it, keeping table
            // order.
            if (_configDic.ContainsKey(config.type))
            {
                _configDic[config.type].Add(config);
            }
            else
            {
                List<HelpConfig> list = new List<HelpConfig>();
                list.Add(config);
                _configDic.Add(config.type, list);
            }
        }
    }

    /// <summary>
    /// Returns the stored dictionary itself, so callers see later reloads and any change they make
    /// affects this manager.
    /// </summary>
    public Dictionary<int, List<HelpConfig>> GetHelpConfig()
    {
        return _configDic;
    }
    #endregion

    /// <summary>
    /// 初始化配置表
    /// </summary>
    private void InitConfig()
    {
        var data = BJUtility.LoadJsonConfig(MAINLINE_CONFIG);
        // Without the table both lookups stay empty, so GetConfigById returns null and every
        // progress check does nothing.
        if (null == data || data.IsNull())
        {
            return;
        }
        data = data.Get("root");
        for (int i = 0; i < data.GetLength(); i++)
        {
            var jsonValue = data.Get(i);
            MainlineConfig config = new MainlineConfig();
            config.Init(jsonValue);
            // Duplicate ids or preIds overwrite earlier rows through the indexer instead of
            // throwing.
            mainlineConfigById[config.mId] = config;
            mainlineConfigByPreId[config.mPreId] = config;
        }
    }
    #region 不同类型任务点击检测
    /// <summary>
    /// 建筑升级次数
    /// </summary>
    /// <param name="id"></param>
    public void AddMainLineValue(int id)
    {

        // Each branch changes progress only when the current task's mTaskId matches the reported
        // id (for rooms, bulidType plus 20000). This overload counts occurrences, so one matching
        // call adds one.
        if (id >= mNumOne1 && id <= mNumOne2)
        {
            if (instance != null && GetConfigById(instance.mMainlineId) != null
                && id == GetConfigById(instance.mMainlineId).mTaskId)
            {
                instance.mMainlineValue += 1;
                ShowIsMainLineCompelete();
            }
        }
        else if (id >= mNumTwo1 && id <= mNumTwo2)   //新建
        {
            if (instance != null && GetConfigById(instance.mMainlineId) != null &&
                id == GetConfigById(instance.mMainlineId).mTaskId)
            {
                instance.mMainlineValue += 1;
                ShowIsMainLineCompelete();
            }
        }
        else if (id >= mNumThree1 && id <= mNumThree2)  //解锁床位数playerId 100000   
        {
            if (instance != null && GetConfigById(instance.mMainlineId) != null &&
                id == GetConfigById(instance.mMainlineId).mTaskId)
            {
                instance.mMainlineValue += 1;
                ShowIsMainLineCompelete();
            }
        }
        else if (id >= mNumFive1 && id <= mNumFive2)  //科技研究完成
        {
            // Technology progress is set, not incremented. It becomes the current level of
            // ScienceType id - 1000, e.g. id 1002 reads ScienceType 2's level.
            if (instance != null)
            {
                var nTaskConfig = GetCurConfig();
                if (nTaskConfig != null && id == nTaskConfig.mTaskId)
                {
                    instance.mMainlineValue = TechnologyManager.GetInstance().GetCurTechConfig((ScienceType)(id - mNumFiveCount)).level;
                    ShowIsMainLineCompelete();
                }
            }
        }
        else if ((id >= mNumEight1 && id <= mNumEight2)
            || (id >= mNumNine1 && id <= mNumNine2)
            || (id >= mNumSeven1 && id <= mNumSeven2)
            || (id >= mNumSix1 && id <= mNumSix2))
        {
            // Rooms are matched by building type: the built room's bulidType + 20000 must equal
            // the task id, so any room of that type counts.
            if (instance != null && GetConfigById(instance.mMainlineId) != null &&
                BuildingManager.GetInstance().GetBuildingConfig(id).bulidType + mNumSixSevenEight == GetConfigById(instance.mMainlineId).mTaskId)
            {
                instance.mMainlineValue += 1;
                ShowIsMainLineCompelete();
            }
        }
        else if (id == mDoctorRecruitCount)  //医生本体招募
        {
            // The three recruit ids are exact values, compared with the current task id.
            if (instance != null)
            {
                var nTaskConfig = GetCurConfig();
                if (nTaskConfig != null && nTaskConfig.mTaskId == id)
                {
                    instance.mMainlineValue += 1;
                    ShowIsMainLineCompelete();
                }
            }
        }
        else if (id == mNurseRecruitCount)  //护士本体招募
        {
            if (instance != null)
            {
                var nTaskConfig = GetCurConfig();
                if (nTaskConfig != null && nTaskConfig.mTaskId == id)
                {
                    instance.mMainlineValue += 1;
                    ShowIsMainLineCompelete();
                }
            }
        }
        else if (id == mClearRecruitCount)      //清洁本体招募 
        {
            if (instance != null)
            {
                var nTaskConfig = GetCurConfig();
                if (nTaskConfig != null && nTaskConfig.mTaskId == id)
                {
                    instance.mMainlineValue += 1;
                    ShowIsMainLineCompelete();
                }
            }
        }

        // Runs whether or not any branch matched, so the reward tip always reflects the current
        // state.
        RefrashMainLineTip();
    }

    /// <summary>
    /// 特殊类型的So
    /// </summary>
    /// <param name="id"></param>
    /// <param name="level"></param>
    public void AddMainLineValue(int id, int level)
    {

        // Level variant. For ids 12, 14 and 6 the reported level replaces progress even if it is
        // lower. Other upgrade ids only raise it, so a report of level 3 after level 5 keeps 5.
        if (id >= mNumOne1 && id <= mNumOne2)    //建筑升级
        {
            if (instance != null && GetConfigById(instance.mMainlineId) != null &&
                id == GetConfigById(instance.mMainlineId).mTaskId)
            {
                if (id == 12 || id == 14 || id == 6)
                {
                    instance.mMainlineValue = level;
                    ShowIsMainLineCompelete();
                }
                else
                {
                    if (instance.mMainlineValue < level)
                    {
                        instance.mMainlineValue = level;
                        ShowIsMainLineCompelete();
                    }
                }
            }
        }
        else if (id >= mNumTwo1 && id <= mNumTwo2)   //新建
        {
            if (instance != null && GetConfigById(instance.mMainlineId) != null &&
                id == GetConfigById(instance.mMainlineId).mTaskId)
            {
                instance.mMainlineValue += 1;
                ShowIsMainLineCompelete();
            }
        }
        else if (id >= mNumFour1 && id <= mNumFour2)//治疗率
        {
            // Treatment-rate tasks keep the highest value reported; the level argument carries the
            // rate.
            if (instance != null && GetConfigById(instance.mMainlineId) != null &&
                id == GetConfigById(instance.mMainlineId).mTaskId)
            {
                if (instance.mMainlineValue < level)
                {
                    instance.mMainlineValue = level;
                    ShowIsMainLineCompelete();
                }
            }
        }
        else if (id >= mNumFive1 && id <= mNumFive2)  //科技研究完成
        {
            // The level argument is ignored here. Progress comes from TechnologyManager, as in the
            // single-argument overload. This overload has no mNumThree branch, so such ids only
            // refresh the tip.
            if (instance != null && GetConfigById(instance.mMainlineId) != null &&
                id == GetConfigById(instance.mMainlineId).mTaskId)
            {
                instance.mMainlineValue =
                    TechnologyManager.GetInstance().GetCurTechConfig((ScienceType)(id - mNumFiveCount)).level;
                ShowIsMainLineCompelete();
            }
        }
        else if ((id >= mNumEight1 && id <= mNumEight2)
            || (id >= mNumNine1 && id <= mNumNine2)
            || (id >= mNumSeven1 && id <= mNumSeven2)
            || (id >= mNumSix1 && id <= mNumSix2))
        {
            if (instance != null && GetConfigById(instance.mMainlineId) != null &&
                BuildingManager.GetInstance().GetBuildingConfig(id).bulidType + mNumSixSevenEight == GetConfigById(instance.mMainlineId).mTaskId)
            {
                instance.mMainlineValue += 1;
                ShowIsMainLineCompelete();
            }
        }
        else if (id == mDoctorRecruitCount)  //医生本体招募
        {
            if (instance != null)
            {
                var nTaskConfig = GetCurConfig();
                if (nTaskConfig != null && nTaskConfig.mTaskId == id)
                {
                    instance.mMainlineValue += 1;
                    ShowIsMainLineCompelete();
                }
            }
        }
        else if (id == mNurseRecruitCount)  //护士本体招募
        {
            if (instance != null)
            {
                var nTaskConfig = GetCurConfig();
                if (nTaskConfig != null && nTaskConfig.mTaskId == id)
                {
                    instance.mMainlineValue += 1;
                    ShowIsMainLineCompelete();
                }
            }
        }
        else if (id == mClearRecruitCount)      //清洁本体招募 
        {
            if (instance != null)
            {
                var nTaskConfig = GetCurConfig();
                if (nTaskConfig != null && nTaskConfig.mTaskId == id)
                {
                    instance.mMainlineValue += 1;
                    ShowIsMainLineCompelete();
                }
            }
        }

        RefrashMainLineTip();
    }

    //检测是否有新装备获得
    public void AddMainLineNewEquip(JsonValue json)
    {
        // A single addEquip entry counts as one through task id 4, which falls in the 1..24 range
        // of AddMainLineValue. An addEquips list adds its length at once, e.g. three items add 3.
        if (!json.Get("addEquip").IsNull())
        {
            AddMainLineValue(4);
        }
        else if (json.HasKey("addEquips"))
        {
            int taskId = 4;
            int num = json.Get("addEquips").GetLength();
            if (instance != null && GetConfigById(instance.mMainlineId) != null &&
                taskId == GetConfigById(instance.mMainlineId).mTaskId)
            {
                instance.mMainlineValue += num;
                ShowIsMainLineCompelete();
            }
            RefrashMainLineTip();
        }
    }
    #endregion
    /// <summary>
    /// 是否是主线夜间巡查
    /// </summary>
    /// <param name="id"></param>
    public void AddMainlineNight(int id)
    {
        // The Contains check keeps each id in the list at most once.
        if (!mMainlineNight.Contains(id))
        {
            mMainlineNight.Add(id);
        }
    }

    /// <summary>
    /// 减少主线夜间巡查
    /// </summary>
    /// <param name="id"></param>
    public void ReduceMainlineNight(int id)
    {
        if (mMainlineNight.Contains(id))
        {
            mMainlineNight.Remove(id);
        }
    }

    /// <summary>
    /// 判断是否为主线夜间巡查
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool IsMainlineNight(int id)
    {
        if (mMainlineNight.Contains(id))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 获取夜巡列表
    /// </summary>
    /// <returns></returns>
    public List<int> GetMainlineNight()
    {
        // Returns the stored list, so callers' changes affect IsMainlineNight.
        return mMainlineNight;
    }

    /// <summary>
    /// 检测主线是否完成
    /// </summary>
    /// <returns></returns>
    public void ShowIsMainLineCompelete()
    {
        //抛广播
        if (instance != null && GetConfigById(instance.mMainlineId) != null
            && instance.mMainlineValue >= GetConfigById(instance.mMainlineId).mTargetValue)
        {
            // The broadcast fires on every call where progress is at or above target, so listeners
            // redraw each time. Only the sound is limited by isComplete.
            EventNotificationCenter.GetInstance().Broadcast("main_line_compelete");
            if (isComplete == true)
            {
                Audio2DManager.instance.PlaySound(Resources.Load<AudioClip>("Audio/sound_effect/sound_taskcomplete"));
                isComplete = false;
            }

        }
        RefrashMainLineTip();
    }

    /// <summary>
    /// 减少主线任务
    /// </summary>
    /// <param name="id"></param>
    public void ReduceMainLineValue(int id)
    {
        // Removes one unit only when id equals the current task id. Unlike the add methods, it
        // neither rechecks completion nor refreshes the tip.
        var config = GetConfigById(instance.mMainlineId);
        if (config != null && id == config.mTaskId)
        {
            instance.mMainlineValue -= 1;
        }
    }

    /// <summary>
    /// 获取主线数据
    /// </summary>
    protected virtual void NetLoadInfo(JsonValue userJson)
    {
        // Handler for fetch_player_info, registered in Init.
        InitMainline(userJson);
    }
    /// <summary>
    /// 初始化主线数据
    /// </summary>
    /// <param name="userJson"></param>
    private void InitMainline(JsonValue userJson)
    {
        // Each field is updated only when Get returns a value, leaving the others unchanged.
        if (userJson.Get("mainlineId") != null)
        {
            mMainlineId = userJson.Get("mainlineId").GetInt();
        }
        if (userJson.Get("mainlineValue") != null)
        {
            mMainlineValue = userJson.Get("mainlineValue").GetInt();
        }
        if (userJson.Get("skipTimes") != null)
        {
            mSkipTimes = userJson.Get("skipTimes").GetInt();
        }
    }

    #region instanceMethod
    /// <summary>
    /// 获取剩余跳过次数
    /// </summary>
    /// <returns></returns>
    public static int GetSkipTimes()
    {
        // mSkipTimes is subtracted from the daily maximum, so a maximum of 3 with mSkipTimes 1
        // gives 2.
        return GlobalConfig.GetInstance().maxSkipTaskCountPerDay - instance.mSkipTimes;
    }
    /// <summary>
    /// 获取当前主线任务id
    /// </summary>
    /// <returns></returns>
    public static int GetCurMainline()
    {
        return instance.mMainlineId;
    }

    /// <summary>
    /// 获取当前主线任务进度
    /// </summary>
    /// <returns></returns>
    public static int GetCurMainlineTarget()
    {
        return instance.mMainlineValue;
    }

    /// <summary>
    /// 设置剩余跳过次数
    /// </summary>
    /// <param name="times"></param>
    public static void SetSkipTimes(int times)
    {
        instance.mSkipTimes = times;
    }

    /// <summary>
    /// 设置当前主线任务id
    /// </summary>
    /// <param name="id"></param>
    public static void SetCurMainline(int id)
    {
        // Sets the id only; the progress value is set separately by SetCurMainlineTarget.
        instance.mMainlineId = id;
    }
    /// <summary>
    /// 设置当前主线任务进度
    /// </summary>
    /// <returns></returns>
    public static void SetCurMainlineTarget(int value)
    {
        instance.mMainlineValue = value;
    }
    public int GetMainlineMaxNum()
    {
        // Count of loaded rows. The panel compares it with the current id to detect that all tasks
        // are done.
        return mainlineConfigById.Count;
    }
    #endregion

    #region stitaicMethod

    /// <summary>
    /// 获取配置表内 id对应的配置表数据（主线任务id）
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static MainlineConfig GetConfigById(int id)
    {
        // Returns null for any id not in the table.
        if (instance.mainlineConfigById.ContainsKey(id))
        {
            return instance.mainlineConfigById[id];
        }
        return null;
    }

    /// <summary>
    /// 获取配置表内 preId对应的配置表数据（下一主线任务id）
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    private static MainlineConfig GetConfigByPreId(int id)
    {
        if (instance.mainlineConfigByPreId.ContainsKey(id))
        {
            return instance.mainlineConfigByPreId[id];
        }
        return null;
    }

    /// <summary>
    /// 获取下一个主线任务配置
    /// </summary>
    /// <returns></returns>
    public static MainlineConfig GetNextConfig()
    {
        // The next task is the row whose preId equals the current id, or null when no row has it.
        return GetConfigByPreId(instance.mMainlineId);
    }

    /// <summary>
    /// 获取当前主线任务配置
    /// </summary>
    /// <returns></returns>
    public static MainlineConfig GetCurConfig()
    {
        return GetConfigById(instance.mMainlineId);
    }
    #endregion

    /// <summary>
    /// 刷新主线任务气泡
    /// </summary>
    public void RefrashMainLineTip()
    {

        // Broadcasts main_line_get_reward with true once progress reaches the target, e.g. 5 of 5.
        // With no config for the current id, nothing is sent.
        int curId = GetCurMainline();
        int curValue = GetCurMainlineTarget();

        var mainLineConfig = GetConfigById(curId);
        if (mainLineConfig == null)
        {
            return;
        }
        int targetValue = mainLineConfig.mTargetValue;

        EventNotificationCenter.GetInstance().Broadcast<bool>("main_line_get_reward", curValue >= targetValue);
    }

    /// <summary>
    /// 当播放引导时本次任务语音不播放，等语音之后再播放
    /// </summary>
    /// <param name="isPlay"></param>
    public void SetNextCompleteAudioCanPlay(bool isPlay)
    {
        // Passing true lets the next completion play its sound again; passing false keeps it
        // silent.
        isComplete = isPlay;
    }
}
