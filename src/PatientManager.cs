/*
 * Manages the hospital's patient population: it loads the patient and patient-buff config tables,
 * spawns several kinds of patient objects, keeps live patients in a dictionary keyed by uId, and
 * reports most creations to the server through delayed socket commands. Server login data arrives
 * through the "fetch_player_info" event in _NetInit, which sets the recruit counter, unlock
 * levels, emergency state, and the special-patient notices and rewards. Experience changes move an
 * index through a sorted list of experience thresholds and drop the cached weighted visitor pool,
 * so the pool is rebuilt lazily on the next random spawn. Visits counted through "overview_visit"
 * periodically ask the server to create special-patient notices, and the nested DeathState watches
 * recent deaths to decide when a Death object appears. BaseInit wires the listeners and Init loads
 * the tables that the lookup and spawn methods index into.
 */
using QuavaNix;
using Newtonsoft.Json;
using SystemDelegate;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;
using UnityEngine;
using VirtualHospitalManagerSystem;

public class PatientManager : BaseManager, IBaseManager
{
    #region DeathState

    /// <summary>
    /// Counts recent patient deaths in a sliding time window and spawns Death objects when too many
    /// happen close together; _deathCount tracks Death objects spawned and not yet gone, and drives
    /// QuavaNixPatient.posRecorderState.
    /// </summary>
    public class DeathState
    {
        /// <summary>
        /// Capped by deathMaxCount in PatientDead, raised by _DeathComing and lowered by
        /// DeathLeaving.
        /// </summary>
        private int _deathCount;
        /// <summary>
        /// Death timestamps in the order they were recorded, newest last, which the backward scan
        /// in PatientDead relies on; only Clear removes entries.
        /// </summary>
        private List<long> _deadTimeList = new List<long>();

        /// <summary>
        /// Records the time only once the player level reaches deathOpenLevel, but the window check
        /// below still runs over entries recorded earlier.
        /// </summary>
        public void PatientDead()
        {
            //数据
            if (PlayerInfo.GetInstance().GetLevel() >= GlobalConfig.GetInstance().deathOpenLevel)
            {
                _deadTimeList.Add(GameManager.GetInstance().GetCurrentTime());
            }
            //逻辑
            if (_deathCount >= GlobalConfig.GetInstance().deathMaxCount)
            {
                return;
            }
            // Walks back from the newest entry to the first one at least deathNoticeTime old;
            // index ends there, or at -1 if all are recent, so Count - index - 1 is the number of
            // recent deaths. Example: times 10, 50, 55, 58, now 60, window 20: the walk stops at
            // index 0 (60 - 10 ≥ 20), giving 4 - 0 - 1 = 3.
            var index = _deadTimeList.Count - 1;
            for (; index >= 0; index--)
            {
                if (GameManager.GetInstance().GetCurrentTime() - _deadTimeList[index] >=
                    GlobalConfig.GetInstance().deathNoticeTime)
                {
                    break;
                }
            }
            if (_deadTimeList.Count - index - 1 >= GlobalConfig.GetInstance().deathExcitedCount)
            {
                _DeathComing();
            }
        }

        /// <summary>
        /// Lowers the active count; once it reaches zero or below, posRecorderState is switched
        /// off, undoing what _DeathComing set.
        /// </summary>
        public void DeathLeaving()
        {
            --_deathCount;
            if (_deathCount <= 0)
            {
                QuavaNixPatient.posRecorderState = false;
            }
        }

        /// <summary>
        /// BaseInit calls this when it reuses an existing DeathState.
        /// </summary>
        public void Clear()
        {
            _deadTimeList.Clear();
            _deathCount = 0;
        }

        /// <summary>
        /// Raises the counter and sets posRecorderState before spawning, so the flag is on while
        /// any Death object is counted; isTip false skips the "show_point_out" notice.
        /// </summary>
        public void _DeathComing(bool isTip=true)
        {
            if (isTip)
            {
                EventNotificationCenter.GetInstance().Broadcast<int>("show_point_out",
                    (int) PointOutKind.Death);
            }
            ++_deathCount;
            if (!QuavaNixPatient.posRecorderState)
            {
                QuavaNixPatient.posRecorderState = true;
            }
            CreateDeath();
        }
    }

    /// <summary>
    /// Created in BaseInit when null and cleared there otherwise, so it exists only after BaseInit
    /// has run.
    /// </summary>
    public DeathState deathState;

    #endregion

    #region SpecialPatient

    public const string PATIENT_BUFF_CONFIG = "GameConfigPatientBuff";
    /// <summary>
    /// Notice count reported by the server; CreateSpecialPatientMsg compares it with the level's
    /// specialPatientMax, and every server reply overwrites it.
    /// </summary>
    private int curSpecialIconCount;
    /// <summary>
    /// Buff configs grouped by buff type, then by buff level within that type.
    /// </summary>
    private Dictionary<PatientBuffType, Dictionary<int, PatientBuffConfig>> patientBuffDic =
        new Dictionary<PatientBuffType, Dictionary<int, PatientBuffConfig>>(new FastEnumIntEqualityComparer<PatientBuffType>());
    private List<BuffRewardInfo> buffRewardList = new List<BuffRewardInfo>();
    /// <summary>
    /// Buff types in order of first appearance in the config; this is the pool of distinct types
    /// CreateSpecialPatientMsg draws from.
    /// </summary>
    private List<PatientBuffType> buffTypeList = new List<PatientBuffType>();
    /// <summary>
    /// Visits since the last special-patient attempt; reset only once the attempt passes the cap
    /// check.
    /// </summary>
    public int curVisitorNum;
    private Dictionary<string, SpecialPatientInfo> buffNoticeDic = new Dictionary<string, SpecialPatientInfo>();
    /// <summary>
    /// Set once the player reaches patientBuffOpenLevel, so _OnUpgrade stops re-opening.
    /// </summary>
    private bool isSpecialPatientOpen;

    /// <summary>
    /// Rebuilds both buff tables from the "root" array; a repeated level within one type throws
    /// from Dictionary.Add. A missing config returns early and leaves the previous tables intact.
    /// </summary>
    private void InitSpecialPatientData()
    {
        var json = BJUtility.LoadJsonConfig(PATIENT_BUFF_CONFIG);
        if (json == null || json.IsNull())
        {
            return;
        }
        json = json.Get("root");
        patientBuffDic.Clear();
        buffTypeList.Clear();
        for (var i = 0; i < json.GetLength(); i++)
        {
            var buffConfig = new PatientBuffConfig(json.Get(i));
            if (patientBuffDic.ContainsKey(buffConfig.type))
            {
                patientBuffDic[buffConfig.type].Add(buffConfig.level, buffConfig);
            }
            else
            {
                buffTypeList.Add(buffConfig.type);
                var dic = new Dictionary<int, PatientBuffConfig>();
                dic.Add(buffConfig.level, buffConfig);
                patientBuffDic.Add(buffConfig.type, dic);
            }
        }
    }

    /// <summary>
    /// Replaces the notice dictionary (a repeated noticeId keeps the last entry) and the reward
    /// list, then tries to open the feature for the current level.
    /// </summary>
    private void _SpecialNetInit(JsonValue json)
    {
        curSpecialIconCount = json.Get("specialPatientCount").GetInt();
        buffNoticeDic.Clear();
        var noticeInfo = json.Get("buffNoticeInfo");
        for (var i = 0; i < noticeInfo.GetLength(); i++)
        {
            var info = new SpecialPatientInfo(noticeInfo.Get(i));
            buffNoticeDic[info.noticeId] = info;
        }
        RefreshBuffReward(json.Get("buffRewardInfo"));
        OpenSpecialPatient();
    }

    /// <summary>
    /// Removing the handler before adding it keeps a single subscription, since this runs on every
    /// login and also on level-up.
    /// </summary>
    private void OpenSpecialPatient()
    {
        if (PlayerInfo.GetInstance().GetLevel() >= GlobalConfig.GetInstance().patientBuffOpenLevel)
        {
            isSpecialPatientOpen = true;
            EventNotificationCenter.GetInstance()
                .RemoveListener<QuavaNixPatient>("overview_visit", CreateSpecialPatientMsg);
            EventNotificationCenter.GetInstance().AddListener<QuavaNixPatient>("overview_visit", CreateSpecialPatientMsg);
        }
    }

    /// <summary>
    /// Spawns the notice's patient type at level 1 with its buff info, registers it, then reports
    /// CREATE_PATIENT with the noticeId; unlike CreateAPatient it raises neither _curedNum nor the
    /// daily report.
    /// </summary>
    public void CreateSpecialPatient(SpecialPatientInfo info)
    {
        var obj = QuavaNixUtility.CreateObj("Patient/" + (int) info.patientType_, QuavaNixObjManager.instance.objParent,
            QuavaNixDataManager.instance.GetRandomBornPos());
        obj.name = info.patientType_.ToString();
        var dPerson = (QuavaNixPatient) obj;
        IsOtherPatient ot;
        ot.emergency = false;
        ot.medical = false;
        ot.level = 1;
        CreateAPatientInfo(dPerson, ot, info);
        AddToMyPatientData(dPerson.data);
        var command = new SocketNetCommand((short) NetProtocol.CREATE_PATIENT, _SuccessFunc);
        command.AddField("patientId", dPerson.data.uId);
        command.AddField("configId", dPerson.data.config.id);
        command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
        command.AddField("noticeId",info.noticeId);
        SocketDelayManager.Instance.SendDelay(command);
    }

    /// <summary>
    /// The visiting patient argument is ignored, and visits during a challenge aren't counted. The
    /// counter is reset only after the cap check, so once it reaches patientBuffGap every later
    /// visit retries until a request goes out.
    /// </summary>
    private void CreateSpecialPatientMsg(QuavaNixPatient visitPatient)
    {
        if (!ChallengeManager.GetInstance().isChallenging)
        {
            if (++curVisitorNum >= GlobalConfig.GetInstance().patientBuffGap)
            {
                CreateSpecialPatientMsg();
            }
        }
    }

    #region PublishCommand

    /// <summary>
    /// Weighted pick among the type's levels already unlocked at the player's level: each config is
    /// added weight times, so weights 3 and 1 give chances of 3 in 4 and 1 in 4. The dictionary
    /// indexer throws for a type that has no entry.
    /// </summary>
    private PatientBuffConfig GetBuffConfigByType(PatientBuffType type)
    {
        List<PatientBuffConfig> configList = new List<PatientBuffConfig>();
        var dict = patientBuffDic[type];
        var level = PlayerInfo.GetInstance().GetLevel();
        foreach (var value in dict.Values)
        {
            if (level >= value.unlockLevel)
            {
                for (var i = 0; i < value.weight; i++)
                {
                    configList.Add(value);
                }
            }
        }
        var index = UnityEngine.Random.Range(0, configList.Count);
        return configList[index];
    }

    /// <summary>
    /// Uses the same weighted visitor pool as CreatePatientRandom and returns None when the pool is
    /// empty.
    /// </summary>
    private QuavaNixObjType GetARandomType()
    {
        _SetRandomList();
        var configIndex = UnityEngine.Random.Range(0, _randomList.Count);
        if (_randomList.Count == 0)
        {
            return QuavaNixObjType.None;
        }
        return _randomList[configIndex].type;
    }

    /// <summary>
    /// The notice is stored locally only when the reply reaches CreateSpecialPatientMsgSuccess.
    /// </summary>
    private void _CreateSpecialPatientMsg(SpecialPatientInfo info)
    {
        var command = new SocketNetCommand((short) NetProtocol.ON_CREATE_SPECIAL_PATIENT_MSG,
            CreateSpecialPatientMsgSuccess);
        command.AddField("patientId", (int) info.patientType_);
        command.AddField("buffInfo", info.buffInfo);
        command.AddField("noticeId",info.noticeId);
        SocketDelayManager.Instance.SendDelay(command, true);
    }

    /// <summary>
    /// Takes the server's count and new notice, then shows it only if the message panel currently
    /// exists; Add throws if that noticeId is already stored.
    /// </summary>
    private void CreateSpecialPatientMsgSuccess(JsonValue json)
    {
        curSpecialIconCount = json.Get("specialPatientCount").GetInt();
        var info = new SpecialPatientInfo(json.Get("addNotice"));
        buffNoticeDic.Add(info.noticeId,info);
        if (MsgPanelController.GetInstance()!=null)
        {
            MsgPanelController.GetInstance().CreateSpecialPatient(info);
        }
    }

    #endregion

    /// <summary>
    /// Null when either the type or the level is unknown.
    /// </summary>
    public PatientBuffConfig GetBuffConfig(PatientBuffType type, int level)
    {
        return patientBuffDic.ContainsKey(type)
            ? (patientBuffDic[type].ContainsKey(level) ? patientBuffDic[type][level] : null)
            : null;
    }

    public int GetBuffRewardCount()
    {
        return buffRewardList.Count;
    }

    /// <summary>
    /// Returns the live list, so callers' edits change this manager's state.
    /// </summary>
    public List<BuffRewardInfo> GetBuffRewardList()
    {
        return buffRewardList;
    }

    public Dictionary<string, SpecialPatientInfo> GetBuffNoticeDic()
    {
        return buffNoticeDic;
    }

    /// <summary>
    /// Removes only the first reward with a matching id; does nothing if none matches.
    /// </summary>
    public void RemoveBuffReward(string buffRewardId)
    {
        for (var i = 0; i < buffRewardList.Count; i++)
        {
            if (buffRewardList[i].id == buffRewardId)
            {
                buffRewardList.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Replaces the whole list from the server array and returns its last entry, or null when the
    /// array is empty.
    /// </summary>
    public BuffRewardInfo RefreshBuffReward(JsonValue rewardJson)
    {
        buffRewardList.Clear();
        for (var i = 0; i < rewardJson.GetLength(); i++)
        {
            buffRewardList.Add(new BuffRewardInfo(rewardJson.Get(i)));
        }
        if (buffRewardList.Count == 0)
        {
            return null;
        }
        return buffRewardList[buffRewardList.Count - 1];
    }

    /// <summary>
    /// Builds one request: checks the level's cap, rolls how many buffs to use from
    /// patientBuffCountRate, draws that many distinct buff types with a weighted level each, and
    /// sends them with a fresh GUID as noticeId.
    /// </summary>
    public void CreateSpecialPatientMsg()
    {
        if (curSpecialIconCount >= PlayerInfo.GetInstance().GetCurrentLevelConfig().specialPatientMax)
        {
            //上限或者已经有存在的了
            return;
        }
        // Reset before the roll, so a draw that aborts below still restarts the visit count.
        curVisitorNum = 0;
        var specialPatientCount = 0;
        var value = UnityEngine.Random.Range(0f, 1f);
        var ratio = GlobalConfig.GetInstance().patientBuffCountRate;
        var temp = 0f;
        var typeList = QuavaNixUtility.CopyList(buffTypeList);
        var dict = new Dictionary<PatientBuffType, PatientBuffConfig>(new FastEnumIntEqualityComparer<PatientBuffType>());
        // The count is the first position whose running sum exceeds the roll. Example: rates 0.5,
        // 0.3, 0.2 and a roll of 0.6 give sums 0.5 and then 0.8, so 2 buffs; a roll that is not
        // below the total gives ratio.Count.
        for (var i = 0; i < ratio.Count; i++)
        {
            temp += ratio[i];
            specialPatientCount++;
            if (value < temp)
            {
                break;
            }
        }
        // There are too few buff types to give distinct ones, so no request is sent.
        if (specialPatientCount > buffTypeList.Count)
        {
            return;
        }
        //怕类型重复
        for (var i = 0; i < specialPatientCount; i++)
        {
            // Removing the drawn type from the copy makes each type appear at most once, so
            // dict.Add never meets a duplicate key.
            var index = UnityEngine.Random.Range(0, typeList.Count);
            var info = GetBuffConfigByType(typeList[index]);
            dict.Add(info.type, info);
            typeList.RemoveAt(index);
        }
        // The patient type is None when no visitor type fits the player's current experience.
        _CreateSpecialPatientMsg(
            new SpecialPatientInfo(PlatformUtility.GenerateGUID(), dict, GetARandomType()));
    }
    #endregion
    

    #region 数据

    #region Construct

    /// <summary>
    /// Lazily created by GetInstance on first call.
    /// </summary>
    private static PatientManager _instance;

    public static PatientManager GetInstance()
    {
        return _instance ??
               (_instance = new PatientManager());
    }

    #endregion

    /// <summary>
    /// Position in _rollPollStep of the first threshold experience hasn't passed; it only moves
    /// forward until ClearData resets it.
    /// </summary>
    private int _rollIndex;
    /// <summary>
    /// Level-1 patient configs by type from the main table; a later row with the same type replaces
    /// an earlier one.
    /// </summary>
    private Dictionary<QuavaNixObjType, PatientConfig> _configDic = new Dictionary<QuavaNixObjType, PatientConfig>(new FastEnumIntEqualityComparer<QuavaNixObjType>());
    /// <summary>
    /// Configs from the second table, which GetPatientConfig uses for any level other than 1.
    /// </summary>
    private Dictionary<QuavaNixObjType, PatientConfig> _configTwoDic = new Dictionary<QuavaNixObjType, PatientConfig>(new FastEnumIntEqualityComparer<QuavaNixObjType>());

    /// <summary>
    /// Maps a building type to the ids of the patient configs that building can treat, built from
    /// each config's buildIds.
    /// </summary>
    private Dictionary<QuavaNixObjType, List<int>> _buildingDic = new Dictionary<QuavaNixObjType, List<int>>(new FastEnumIntEqualityComparer<QuavaNixObjType>());
    /// <summary>
    /// Server unlock state per patient type; types without an entry are treated as level 1.
    /// </summary>
    private Dictionary<QuavaNixObjType, UnlockPatientInfo> _unlockPatientDic = new Dictionary<QuavaNixObjType, UnlockPatientInfo>(new FastEnumIntEqualityComparer<QuavaNixObjType>());
    /// <summary>
    /// Sorted, distinct experience totals at which some patient type enters or leaves the visitor
    /// pool.
    /// </summary>
    private List<int> _rollPollStep = new List<int>();
    /// <summary>
    /// Cached weighted visitor pool; null means stale, and _SetRandomList rebuilds it on next use.
    /// </summary>
    private List<PatientConfig> _randomList;
    private List<PatientConfig> patientConfigs = new List<PatientConfig>();
    
    private const string PATIENT_CONFIG = "GameConfigPatient";
    private const string PATIENT2_CONFIG = "GameConfigPatient2";

    private Dictionary<string,PatientInfo> _mPatient = new Dictionary<string, PatientInfo>();
    private List<PatientInfo> _emergencyPatient = new List<PatientInfo>();
    private List<PatientInfo> _medicalPatient = new List<PatientInfo>();
    /// <summary>
    /// Recruits so far; set from server data and raised by each CreateAPatient, and it bounds
    /// recruiting in CheckPatientMax and GetLastPatientNum.
    /// </summary>
    private int _curedNum ;
    
    public static bool banPatientSpawn;

    /// <summary>
    /// Created on the first _NetInit after construction or ClearData; the emergency spawn, restore
    /// and ResetNewData paths dereference it.
    /// </summary>
    public EmergencyInfo emergencyInfo;
    public JsonValue loginJsonCache;
    /// <summary>
    /// Earliest game time at which an inspector car may be created; set from inspectorComePlayTime
    /// on first login and in ResetNewData.
    /// </summary>
    private float _inspectorTime;
    
    /// <summary>
    /// Guards the one-time parts of _NetInit; ClearData sets it back to true.
    /// </summary>
    private bool isFirst = true;


    public PatientManager()
    {
    }


    #endregion

    #region 管理器的函数

    /// <summary>
    /// Removing each listener before adding it prevents duplicate handlers when BaseInit runs
    /// again.
    /// </summary>
    public override void BaseInit()
    {
        if (deathState==null)
        {
            deathState = new DeathState();
        }
        else
        {
            deathState.Clear();
        }
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", _NetInit);
        EventNotificationCenter.GetInstance().RemoveListener("upgrade_level", _OnUpgrade);
        EventNotificationCenter.GetInstance().RemoveListener("exp_changed", _OnExpChange);
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", _NetInit);
        EventNotificationCenter.GetInstance().AddListener("upgrade_level", _OnUpgrade);
        EventNotificationCenter.GetInstance().AddListener("exp_changed", _OnExpChange);
    }

    /// <summary>
    /// Loads the main table, the second table and the buff table, yielding one frame between
    /// stages, and stops before the other two if the main table is missing. It appends to
    /// _buildingDic and _rollPollStep, so Clear must run before it is called again, or ids and
    /// thresholds get duplicated.
    /// </summary>
    public override IEnumerator Init()
    {
        Dictionary<int,List<JsonValue>> levelJsonRebuild = new Dictionary<int, List<JsonValue>>();
        HashSet<int> stepAssist = new HashSet<int>();
        var json = BJUtility.LoadJsonConfig(PATIENT_CONFIG);
        if (json == null || json.IsNull())
        {
            yield break;
        }
        json = json.Get("root");
        patientConfigs.Clear();
        for (var i = 0; i < json.GetLength(); i++)
        {
            var temp = json.Get(i);
            PatientConfig config = new PatientConfig(temp);
            _configDic[config.type] = config;
            patientConfigs.Add(config);
            //-----------------------------
            //创建查找表
            var serverBuildingTypes = JsonUtility.ToObjectFromJS(
                temp.Get("buildIds").GetString());
            // buildIds holds a JSON array inside a string, so it is parsed again to get each
            // building type.
            for (var j = 0; j < serverBuildingTypes.GetLength(); j++)
            {
                var tempType = (QuavaNixObjType) serverBuildingTypes.Get(j).GetInt();
                if (_buildingDic.ContainsKey(tempType))
                {
                    _buildingDic[tempType].Add(config.id);
                }
                else
                {
                    var list = new List<int>();
                    list.Add(config.id);
                    _buildingDic[tempType] = list;
                }
            }
            //-----------------------------
            //_rollPollStep
            var curStep = PlayerInfo.GetInstance().GetTotalExpByLevel(config.unLockLevel) +
                          PlayerInfo.GetInstance().GetLevelConfigByLevel(config.unLockLevel).currentExp*
                          config.showRate/100;
            // curStep is where this type starts appearing: total exp at the unlock level plus
            // showRate percent of that level's currentExp, using integer division. Example: total
            // 1000, currentExp 400, showRate 50 gives 1000 + 200 = 1200.
            if (!stepAssist.Contains(curStep))
            {
                _rollPollStep.Add(curStep);
                stepAssist.Add(curStep);
            }
            // The type leaves the pool at the total exp of maxLevel + 1; that threshold is added
            // only if that level exists.
            if (config.maxLevel+1 <= PlayerInfo.GetInstance().GetMaxLevel())
            {
                curStep = PlayerInfo.GetInstance().GetTotalExpByLevel(config.maxLevel+1);
                if (!stepAssist.Contains(curStep))
                {
                    _rollPollStep.Add(curStep);
                    stepAssist.Add(curStep);
                }
            }
        }
        // Ascending order is required by _OnExpChange, which stops at the first threshold above
        // the current experience.
        _rollPollStep.Sort((int a, int b) => a - b);
        //-----------------------------
        yield return 1;
        LoadPatient2Config();
        yield return 1;
        InitSpecialPatientData();
        yield return 1;
    } 
    
    //从游戏数值表里获取第二关卡的病人信息，存在一个单独的表里
    private void LoadPatient2Config()
    {
        // Fully replaces _configTwoDic; a missing table leaves it empty.
        _configTwoDic.Clear();
        var json = BJUtility.LoadJsonConfig(PATIENT2_CONFIG);
        if (json == null || json.IsNull())
        {
            return;
        }
        json = json.Get("root");
        for (int i = 0, c = json.GetLength(); i < c; i++)
        {
            PatientConfig config = new PatientConfig(json.Get(i));
            _configTwoDic[config.type] = config;
        }
    }


    /// <summary>
    /// Drops only the config-derived tables; patientConfigs is emptied by Init instead.
    /// </summary>
    public override void Clear()
    {
        _rollPollStep.Clear();
        _configDic.Clear();
        _configTwoDic.Clear();
        _buildingDic.Clear();
  
    }

    /// <summary>
    /// Resetting isFirst makes the next _NetInit rebuild emergencyInfo and the inspector timer, and
    /// a null _randomList forces the visitor pool to be rebuilt.
    /// </summary>
    public override void ClearData()
    {
        _randomList = null;
        _mPatient.Clear();
        _unlockPatientDic.Clear();
        _emergencyPatient.Clear();
        _medicalPatient.Clear();
        _curedNum = 0;
        _rollIndex = 0;
        isFirst = true;
    }
    #endregion
    
    #region 获得病人信息
    public int GetAllPatientCount()
    {
        return _mPatient.Count;
    }

    /// <summary>
    /// A copy of the keys, so callers may add or remove patients while looping over it.
    /// </summary>
    public List<string> GetPatientUIdList()
    {
        List<string> result = new List<string>();
        foreach (var key in _mPatient.Keys)
        {
            result.Add(key);
        }
        return result;
    }

    /// <summary>
    /// Throws KeyNotFoundException for an unknown uId.
    /// </summary>
    public PatientInfo GetPatientInfoByUid(string id)
    {
        return _mPatient[id];
    }

    public int GetStrollPatientCount()
    {
        int count = 0;
        foreach (var patientInfo in _mPatient.Values)
        {
            if (patientInfo.currentState == QuavaNixObjState.Stroll)
            {
                ++count;
            }
        }
        return count;
    }
    #endregion

    #region 创建
    #region Visitor
    /// <summary>
    /// Spawns nothing when no config fits the current experience.
    /// </summary>
    public void CreatePatientRandom()
    {
        _SetRandomList();
        var configIndex = UnityEngine.Random.Range(0, _randomList.Count);
        if (_randomList.Count == 0)
        {
            return;
        }
        CreateAPatient(_randomList[configIndex].type);
    }
    //----------------------------------------------------
    //-普通病人

    /// <summary>
    /// 创建病人
    /// </summary>
    /// <param name="type"></param>
    /// <param name="isCheat"></param>
    public void CreateAPatient(QuavaNixObjType type, bool isCheat = false)
    {
        // CreateAPatientInfo fills dPerson.data, which the command fields and AddToMyPatientData
        // read, so it must come first. The level is the type's current unlock level, or 1 if none
        // is known.
        var obj = QuavaNixUtility.CreateObj("Patient/" + (int) type, QuavaNixObjManager.instance.objParent,
            QuavaNixDataManager.instance.GetRandomBornPos());
        obj.name = type.ToString();
        var dPerson = (QuavaNixPatient) obj;
        IsOtherPatient ot;
        ot.emergency = false;
        ot.medical = false;
        ot.level = GetUnlockPatientInfo(type).current;
        CreateAPatientInfo(dPerson, ot);
        var command = new SocketNetCommand((short) NetProtocol.CREATE_PATIENT, _SuccessFunc);
        command.AddField("patientId", dPerson.data.uId);
        command.AddField("configId", dPerson.data.config.id);
        command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
        command.AddField("cheat", isCheat ? 1 : 0);
        command.AddField("level",ot.level);
        SocketDelayManager.Instance.SendDelay(command);
        AddToMyPatientData(dPerson.data);
        ++_curedNum;
        OverviewManager.GetInstance().GetDailyReportInfo().CreateNewPatient();
        GameManager.GetInstance().StartCoroutine(waitGuidingToEnd(dPerson, isCheat));
    }

    /// <summary>
    /// Polls once per frame so the new-patient panel never opens during a guide.
    /// </summary>
    private IEnumerator waitGuidingToEnd(QuavaNixPatient ctrl, bool isCheat)
    {
        while (GuideManager.GetInstance().IsGuiding())
        {
            yield return 1;
        }
        if (OverviewManager.GetInstance().isShowNewPatient(ctrl.data.config.id))
        {
            PatientNewInfoController.Create(ctrl.data.config);
        }
    }


    //----------------------------------------------------
    //-急救病人
    public void CreateEmergencyPatient()
    {
        // Spawns the active emergency task's patient at a fixed point, marks it with the emergency
        // HUD, lowers the task's remaining count and tracks it in _emergencyPatient; it doesn't
        // count toward _curedNum.
        var obj = QuavaNixUtility.CreateObj("Patient/" + emergencyInfo.currentInfo.patientId,
            QuavaNixObjManager.instance.objParent, new Vector2(35, -11));
        obj.name = ((QuavaNixObjType) emergencyInfo.currentInfo.patientId).ToString();
        var dPerson = (QuavaNixPatient) obj;
        IsOtherPatient ot;
        ot.emergency = true;
        ot.medical = false;
        ot.level = 1;
        CreateAPatientInfo(dPerson, ot);
        var command = new SocketNetCommand((short)NetProtocol.CREATE_EMERGENCY_PATIENT,
            _SuccessFunc);
        command.AddField("patientId", dPerson.data.uId);
        command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
        SocketDelayManager.Instance.SendDelay(command);
        AddToMyPatientData(dPerson.data);
        dPerson.RegisterHudState(PersonHudController.PersonState.Emergency);
        --emergencyInfo.currentInfo.restCount;
        _emergencyPatient.Add(dPerson.data);
    }

    //----------------------------------------------------
    //-医疗病人
    public void CreateMedicalTaskPatient()
    {       
       
    // Spawns only when a task exists and maps to a non-zero patient id. Value is scaled by
    // medicalPatientPlus and truncated by the int cast, e.g. 7 × 1.5 = 10.5 becomes 10.
    if (MedicalShipManager.GetInstance().GetMedicakShipTaskInfoNowOne()!=null)
    {
        var taskID = MedicalShipManager.GetInstance().GetMedicakShipTaskInfoNowOne().mTaskId;
        var patientID = MedicalShipManager.GetInstance().GetTaskPatientId(taskID);
        if (patientID != 0)
        {
            var obj = QuavaNixUtility.CreateObj("Patient/" + patientID,
                QuavaNixObjManager.instance.objParent, new Vector2(108, 7));
            obj.name = ((QuavaNixObjType) patientID).ToString();
            var dPerson = (QuavaNixPatient) obj;
            IsOtherPatient ot;
            ot.emergency = false;
            ot.medical = true;
            ot.level = 1;
            CreateAPatientInfo(dPerson, ot);
            dPerson.data.value = (int)(dPerson.data.value*GlobalConfig.GetInstance().medicalPatientPlus);
            var command = new SocketNetCommand((short)NetProtocol.ON_ADD_MEDICAL_TASK_PATIENT,
                _SuccessFunc);
            command.AddField("patientId", dPerson.data.uId);
            command.AddField("configId", dPerson.data.config.id);
            command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
            SocketDelayManager.Instance.SendDelay(command);
            AddToMyPatientData(dPerson.data);
            dPerson.RegisterHudState(PersonHudController.PersonState.Medical);
            MedicalShipManager.GetInstance().AddMedicalPatientNum(1);
        }
         }
     }

    //----------------------------------------------------
    //-挑战病人
    public void CreateChallengePatient(QuavaNixObjType type)
    {
        // Challenge patients start at level 1 at a fixed point and don't count toward _curedNum.
        var obj = QuavaNixUtility.CreateObj("Patient/" + (int) type, QuavaNixObjManager.instance.objParent,
            new Vector2(27, 65));
        obj.name = type.ToString();
        var dPerson = (QuavaNixPatient) obj;
        IsOtherPatient ot;
        ot.emergency = false;
        ot.medical = false;
        ot.level = 1;
        CreateAPatientInfo(dPerson, ot);
        var command = new SocketNetCommand((short)NetProtocol.CREATE_CHALLENGE_PATIENT, _SuccessFunc);
        command.AddField("patientId", dPerson.data.uId);
        command.AddField("configId", dPerson.data.config.id);
        command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
        AddToMyPatientData(dPerson.data);
        SocketDelayManager.Instance.SendDelay(command);
    }
    /// <summary>
    /// Spawns at the given position with the type's current unlock level and registers locally
    /// without a server command; the cast throws if the prefab isn't a BloodPhobia.
    /// </summary>
    public BloodPhobia CreateVampireByBite(Vector2 initPos)
    {
        var obj = QuavaNixUtility.CreateObj("Patient/" + 31009, QuavaNixObjManager.instance.objParent,
            initPos);
        obj.name = QuavaNixObjType.BloodPhobia.ToString();
        var dPerson = (BloodPhobia) obj;
        IsOtherPatient ot;
        ot.emergency = false;
        ot.medical = false;
        ot.level = GetUnlockPatientInfo(QuavaNixObjType.BloodPhobia).current;
        CreateAPatientInfo(dPerson, ot);
        AddToMyPatientData(dPerson.data);
        return dPerson;
    }

    /// <summary>
    /// Emergency patients are dropped when no emergency is active (patientId 0, as
    /// OpenEmergencyEndPanel sets it). Medical patients are dropped when the ship is closed, has no
    /// task, or its config type isn't 1. Survivors keep their saved data through BindMyInfo, get a
    /// random free position, and re-register without a server command.
    /// </summary>
    public void CreateVisitRestorePatient(PatientInfo data)
    {
        //急救病人
        if (data.isEmergency && emergencyInfo.currentInfo.patientId == 0)
        {
            return;
        }
        //医疗船病人，要判定这小车是不是存在，存在的话是不是医疗船病人，不是医疗船病人。不要
        if (data.isMedical && (MedicalShipManager.GetInstance().IsClose() || MedicalShipManager.GetInstance().GetMedicakShipTaskInfoNow() == null
                               ||(MedicalShipManager.GetInstance().GetMedicakShipTaskInfoNow()!=null 
                               && MedicalShipManager.GetInstance().GetMedicakShipConfigNowById().mType!=1)))
        {
            return;
        }
        data.SomeReset();
        var obj = QuavaNixUtility.CreateObj("Patient/" + (int) data.config.type,
            QuavaNixObjManager.instance.objParent, QuavaNixDataManager.instance.GetRandomAvailablePosition(new Vector2i(998,998)));
        obj.name = data.config.type.ToString();
        var dPerson = (QuavaNixPatient) obj;
        dPerson.BindMyInfo(data);
        AddToMyPatientData(dPerson.data);
        if (data.isEmergency)
        {
            dPerson.RegisterHudState(PersonHudController.PersonState.Emergency);
            --emergencyInfo.currentInfo.restCount;
            _emergencyPatient.Add(data);
        }
        if (data.isMedical)
        {
            dPerson.RegisterHudState(PersonHudController.PersonState.Medical);
            MedicalShipManager.GetInstance().AddMedicalPatientNum(1);
        }
    }

    //---------------------------------------------
    //_死神
    private static void CreateDeath()
    {
        // Called from DeathState._DeathComing; places one Death object at a random free position.
        var pos = QuavaNixDataManager.instance.GetRandomAvailablePosition(new Vector2i(998,998));
        var obj = QuavaNixUtility.CreateObj("Others/Death", QuavaNixObjManager.instance.objParent,
            pos);
        obj.name = "Death";
    }
    #endregion

    /// <summary>
    /// Returns the live list; callers' edits change this manager's state.
    /// </summary>
    public List<PatientInfo> GetEmergencyPatient()
    {
        return _emergencyPatient;
    }

    public void ClearEmergencyPatient()
    {
        _emergencyPatient.Clear();
    }

    public List<PatientInfo> GetMedicalPatient()
    {
        return _medicalPatient;
    }

    public void ClearMedicalPatient()
    {
        _medicalPatient.Clear();
    }

    /// <summary>
    /// Setting patientId to 0 also makes later restores drop saved emergency patients.
    /// </summary>
    public void OpenEmergencyEndPanel()
    {
        HospitalManagerSystem.instance.KillAllEmergencyPaitnet();
        RescueTaskOverPanelController.Create();
        emergencyInfo.currentInfo.patientId = 0;
        emergencyInfo.currentInfo.emergencyTaskOver = null;
    }
    #endregion

    #region 管理

    /// <summary>
    /// True when recruits have reached the max plus the overview bonus, or live patients have
    /// reached the concurrent limit. Example: max 20, bonus 5 and 25 recruits gives true even with
    /// few patients present.
    /// </summary>
    public bool CheckPatientMax()
    {
        return _curedNum >= PlayerInfo.GetInstance().GetCurrentMaxPatientNum()+OverviewManager.GetInstance().totalAddedPatientCount_
               || _mPatient.Count >= PlayerInfo.GetInstance().GetCurrentPatientNumLimit();
    }
    
    /// <summary>
    /// Not clamped, so the result goes negative once _curedNum exceeds the max plus the bonus.
    /// </summary>
    public int GetLastPatientNum()
    {
        return PlayerInfo.GetInstance().GetCurrentMaxPatientNum() +
               OverviewManager.GetInstance().totalAddedPatientCount_ - _curedNum;
    }
    #endregion

    #region 配置文件查找

    /// <summary>
    /// Level 1 reads the main table and every other level reads the second; both indexers throw for
    /// a type that wasn't loaded.
    /// </summary>
    public PatientConfig GetPatientConfig(QuavaNixObjType type,int level=1)
    {
        if (level==1)
        {
            return _configDic[type];
        }
        return _configTwoDic[type];
    }

    public Dictionary<QuavaNixObjType,PatientConfig> GetPatientConfigValueColloection()
    {
        return _configDic;
    }

    /// <summary>
    /// 询问这个建筑可以医疗谁(QuavaNixObjType)
    /// </summary>
    /// <param name="buildingType">建筑类型</param>
    /// <returns>如果存在则返回，不存在返回null</returns>
    public List<int> GetBuildCanCurePatientList(QuavaNixObjType buildingType)
    {
        // Returns the stored list itself, holding config ids rather than types.
        return _buildingDic.ContainsKey(buildingType) ? _buildingDic[buildingType] : null;
    }

    public List<PatientConfig> GetPatienConfigs()
    {
        return patientConfigs;
    }
    #endregion

    #region 建筑访问病人的初始化

    /// <summary>
    /// Delegates to the patient's InitMyInfo; callers then read the built data through
    /// patient.data.
    /// </summary>
    public void CreateAPatientInfo(QuavaNixPatient patient, IsOtherPatient isOther,SpecialPatientInfo specialInfo = null)
    {
        var info = patient.InitMyInfo(isOther, specialInfo);
    }

    #endregion

    #region 数据的添加和删除

    /// <summary>
    /// Add throws if the uId is already registered. After the broadcast, an inspector car is
    /// created when ShopManager reports the Examiner guest, examinerCount is below
    /// examinerDailyCount, the timer has passed, and occupancy meets inspectorComePatientRate; e.g.
    /// 8 patients with a limit of 10 gives 0.8.
    /// </summary>
    public void AddToMyPatientData(PatientInfo info)
    {
        _mPatient.Add(info.uId, info);
        //数据添加进去了才变化的，change方法里头要数据获得才行
        EventNotificationCenter.GetInstance().Broadcast("patient_count_change");
        //检测检查局人
        if (ShopManager.GetInstance().IsHaveGuest(SpecialGuest.Examiner)
            && PlayerInfo.GetInstance().examinerCount < GlobalConfig.GetInstance().examinerDailyCount
            && GameManager.GetInstance().GetCurrentTime()>=_inspectorTime 
            && ((float)GetAllPatientCount())/(PlayerInfo.GetInstance().GetCurrentPatientNumLimit())>= GlobalConfig.GetInstance().inspectorComePatientRate)
        {
            //产生车车
            InspectorCar.Create(false);
        }        
    }
    /// <summary>
    /// Removing an absent uId does nothing but still broadcasts.
    /// </summary>
    public void RemoveFromMyPatientData(PatientInfo info)
    {
        _mPatient.Remove(info.uId);
        EventNotificationCenter.GetInstance().Broadcast("patient_count_change");
    }
    #endregion

    #region 储存和还原病人活动信息

    /// <summary>
    /// Appends, without clearing storeList, every patient whose cure hasn't ended, first copying
    /// its current process into saveCureProcess.
    /// </summary>
    public void RestorePatientInfo(List<PatientInfo> storeList)
    {
        foreach (var patient in _mPatient.Values)
        {
            if (!patient.patient.CureProcessEnd())
            {
                patient.saveCureProcess = patient.patient._currentProcess;
                storeList.Add(patient);
            }
        }
    }

    #endregion
    #region 随机访客相关

    /// <summary>
    /// Moves _rollIndex past every threshold the experience has reached and marks the pool stale.
    /// Example: steps 100, 300, 600, index 0, exp 350: at 100 the next step, 300, isn't above 350,
    /// so the walk goes on; at 300 the next step, 600, is above, so the index becomes 2. Falling
    /// experience never moves it back.
    /// </summary>
    private void _OnExpChange()
    {
        var curExp = KnapsackManager.GetInstance().GetItemNum(KnapsackType.Exp);
        for (int i = _rollIndex; i < _rollPollStep.Count; i++)
        {
            if (curExp<_rollPollStep[i])
            {
                break;
            }
            if (curExp>=_rollPollStep[i])
            {
                //判断后面是否有一个步骤大于自己
                if ((i+1>=_rollPollStep.Count || curExp<_rollPollStep[i+1]))
                {
                    //保存并且改变随机表
                    _rollIndex = i + 1;
                    _randomList = null;
                    break;
                }
            }
        }
    }

    //根据当前经验值和总经验值和解救次数限制方案进行
    private void _SetRandomList()
    {
        //类型限制
        if (_randomList==null)
        {
            // A type qualifies when its unlock level exists and exp is at least its show threshold
            // and below the total exp of maxLevel + 1; each qualifying config is added weight
            // times.
            _randomList = new List<PatientConfig>();
            var curLevel = PlayerInfo.GetInstance().GetLevel();
            //各个病人满足数量
            foreach (PatientConfig config in _configDic.Values)
            {
                if (config.unLockLevel>PlayerInfo.GetInstance().GetMaxLevel())
                {
                    continue;
                }
                //下一级
                var currentConfig = PlayerInfo.GetInstance().GetLevelConfigByLevel(config.unLockLevel);
                //本级
                int toLevel;
                // With no level config for maxLevel + 1, a fixed constant replaces that level's
                // total exp as the upper bound.
                if (config.maxLevel+1>PlayerInfo.GetInstance().GetMaxLevel())
                {
                    toLevel = 2100000000;
                }
                else
                {
                    var toLevelConfig = PlayerInfo.GetInstance().GetLevelConfigByLevel(config.maxLevel + 1);
                    toLevel =toLevelConfig.totalExp;
                }
                var curExp = KnapsackManager.GetInstance().GetItemNum(KnapsackType.Exp);
                if (curExp>=currentConfig.totalExp+currentConfig.currentExp*config.showRate/100
                    && curExp<toLevel)
                {
                    for (var i = 0; i < config.weight; i++)
                    {
                        _randomList.Add(config);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens the feature on the first upgrade that reaches its level.
    /// </summary>
    private void _OnUpgrade()
    {
        if (!isSpecialPatientOpen)
        {
            //开启病人打赏事件
            OpenSpecialPatient();
        }
    }

    #endregion

    #region 数据交互
    /// <summary>
    /// Caches the raw login json and takes the recruit count. Unlock info is replaced only when its
    /// key is present; otherwise the old entries stay.
    /// </summary>
    private void _NetInit(JsonValue json)
    {
        loginJsonCache = json;
        _curedNum = json.Get("recruitedPatientCount").GetInt();
        //数据初始化
        if (isFirst)
        {
            emergencyInfo = new EmergencyInfo(json);
            _inspectorTime = GameManager.GetInstance().GetCurrentTime() + GlobalConfig.GetInstance().inspectorComePlayTime;            
            isFirst = false;
        }
        if (json.HasKey("unlockPatientInfo"))
        {
            //解锁病人信息刷新
            _unlockPatientDic.Clear();
            var patientListJson = json.Get("unlockPatientInfo");
            for (int i = 0, c = patientListJson.GetLength(); i < c; i++)
            {
                UnlockPatientInfo info = new UnlockPatientInfo(patientListJson.Get(i));
                _unlockPatientDic[(QuavaNixObjType) info.id] = info;
            }
        }
        _SpecialNetInit(json);
    }

    /// <summary>
    /// Unknown types get a fresh level-1 info that isn't stored, so changes to it are lost.
    /// </summary>
    public UnlockPatientInfo GetUnlockPatientInfo(QuavaNixObjType type)
    {
        if (_unlockPatientDic.ContainsKey(type))
        {
            return _unlockPatientDic[type];
        }
        return new UnlockPatientInfo(type, 1);
    }

    /// <summary>
    /// Level 1 is always unlocked; higher levels need a stored entry at or above the requested
    /// level.
    /// </summary>
    public bool IsPatientUnlock(QuavaNixObjType type, int level)
    {
        if (level==1)
        {
            return true;
        }
        return _unlockPatientDic.ContainsKey(type) && _unlockPatientDic[type].level >= level;
    }

    /// <summary>
    /// Level 1 needs no entry and is ignored; higher levels update the existing entry or create
    /// one.
    /// </summary>
    public void UnlockPatient(QuavaNixObjType type, int level)
    {
        if (level==1)
        {
            return;
        }
        if (_unlockPatientDic.ContainsKey(type))
        {
            _unlockPatientDic[type].SetLevel(level);
        }
        else
        {
            _unlockPatientDic[type] = new UnlockPatientInfo(type, level);
        }
    }

    /// <summary>
    /// Types without an entry are ignored.
    /// </summary>
    public void ChangePatientCurrentLevel(QuavaNixObjType type, int curLevel)
    {
        if (_unlockPatientDic.ContainsKey(type))
        {
            _unlockPatientDic[type].SetCurrent(curLevel);
        }
    }
    /// <summary>
    /// 刷新任务,添加进一个病人请求是个很怪的地方
    /// </summary>
    /// <param name="json"></param>
    public void ResetNewData(JsonValue json)
    {
        // emergencyInfo must already exist from _NetInit; the inspector timer restarts from now.
        _curedNum = json.Get("recruitedPatientCount").GetInt();
        emergencyInfo.RefreshList(json);
        curSpecialIconCount = json.Get("specialPatientCount").GetInt();
        _inspectorTime = GameManager.GetInstance().GetCurrentTime() + GlobalConfig.GetInstance().inspectorComePlayTime;
    }
    public void _SuccessFunc(JsonValue json)
    {
    }
    #endregion
}
