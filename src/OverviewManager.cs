/*
 * Singleton that owns the hospital overview state: OverviewInfo totals, today's report,
 * per-patient-type statistics, staff change history, the set of patient ids already marked as
 * seen, and three settings. Init loads the patient-add config and the saved id list, then
 * subscribes to the player info fetch. Each fetch loads the server data and then restores the
 * settings from a per-player local log keyed by gpId plus "_Overview". Game events arrive through
 * the Call* methods. These update the statistics entry keyed by patient config id and forward to
 * OverviewInfo. Setting changes are saved locally and, except when restoring, also sent to the
 * server.
 */
using UnityEngine;
using System.Collections;
using Hospital;
using System.Collections.Generic;
using LitJson;
using QuavaNix;
using Newtonsoft.Json;
using VirtualHospitalManagerSystem;

public class OverviewManager : BaseManager,IBaseManager
{
    private static OverviewManager instance;
    private OverviewInfo mOverviewInfo;

    #region Config
    /// <summary>
    /// Keyed by id_ and filled from the GameConfigPatientAdd config. A later entry with the same id
    /// replaces an earlier one.
    /// </summary>
    private Dictionary<int, PatientAddConfig> _patientAddConfig = new Dictionary<int, PatientAddConfig>();
    private const string PATIENT_ADD_CONFIG = "GameConfigPatientAdd";
    #endregion

    /// <summary>
    /// The list and the dictionary below hold the same objects: the list in load order with new
    /// entries appended, the dictionary indexed by patientId_. Both must be updated together.
    /// </summary>
    private List<PatientStatistics> mPatientStatistics;

    private Dictionary<int, PatientStatistics> mPatientStatisticsDic;

    private List<StaffChangeInfo> mStaffChangeInfo;

    public const string DataFileName = "NewPatientId";

    /// <summary>
    /// Patient config ids already seen, mirrored to the NewPatientId file so they persist between
    /// sessions.
    /// </summary>
    private HashSet<int> newPatient = new HashSet<int>();

    private PatientLevel mPatientLevel;

    /// <summary>
    /// Defaults to worker_control_2 until saved or changed settings replace it.
    /// </summary>
    private RestLevel mResetLevel = RestLevel.worker_control_2;

    private WorkerMove mWorkerMove;

    DailyReportInfo mTodayTreatInfo;

    /// <summary>
    /// The cumulative added-patient total from the server, later adjusted by AddForeverPatient,
    /// CutTodayAdd and SetPatientNum.
    /// </summary>
    public int totalAddedPatientCount_ { get; private set; }

    /// <summary>
    /// Created lazily on the first call; later calls return the same instance.
    /// </summary>
    public static OverviewManager GetInstance()
    {
        if (instance == null)
        {
            instance = new OverviewManager();
        }
        return instance;
    }

    public override void Clear()
    {
        
    }

    /// <summary>
    /// Only the totals and today's report are dropped. Statistics, staff lists and settings stay
    /// until the next server load replaces them.
    /// </summary>
    public override void ClearData()
    {
        mOverviewInfo = null;
        mTodayTreatInfo = null;
    }

    /// <summary>
    /// Each yield lets a frame pass between loading steps. Listeners are removed before being
    /// added, so running Init again does not register the handlers twice.
    /// </summary>
    public override IEnumerator Init()
    {
        LoadPatientAdd();
        yield return 1;

        LoadPatientNewList();
        yield return 1;

        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", NetLoadInfo);
        EventNotificationCenter.GetInstance().RemoveListener<ClerkInfo>("fire_person", CallFire);

        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info",NetLoadInfo);
        EventNotificationCenter.GetInstance().AddListener<ClerkInfo>("fire_person", CallFire);
    }

    /// <summary>
    /// Runs on each fetch_player_info broadcast: server totals first, then the locally saved
    /// settings.
    /// </summary>
    private void NetLoadInfo(JsonValue userData)
    {
        LoadOverviewInfo(userData);
        LoadOverviewData();
    }

    private void LoadPatientAdd()
    {
        JsonValue root = BJUtility.LoadJsonConfig(PATIENT_ADD_CONFIG);
        // Without the config, the dictionary stays empty and GetPatientAddConfig returns null for
        // every id.
        if (root == null || root.IsNull()) return;
        root = root.Get("root");
        for (int i = 0; i < root.GetLength(); ++i)
        {
            JsonValue item = root.Get(i);
            var config = new PatientAddConfig();
            config.Init(item);
            _patientAddConfig[config.id_] = config;
        }
    }
    /// <summary>
    /// Ids from the file are added to the existing set; nothing here removes earlier ones.
    /// </summary>
    private void LoadPatientNewList()
    {
        JsonValue root = BJUtility.ReadJsonFromFile(DataFileName);
        if (JsonUtility.IsNull(root))
            return;
        for (int i = 0;i < root.GetLength(); ++i)
        {
            newPatient.Add(root.Get(i).GetInt());
        }
    }
    
    public PatientAddConfig GetPatientAddConfig(int id)
    {
        if (_patientAddConfig.ContainsKey(id))
        {
            return _patientAddConfig[id];
        }
        return null;
    }

    /// <summary>
    /// Existing objects and collections are reused and refilled, so references handed out by the
    /// getters see the new contents. ExtraScore runs after Init, so the score is recomputed from
    /// the loaded counters rather than keeping the server's value.
    /// </summary>
    void LoadOverviewInfo(JsonValue userData)
    {
        if (mOverviewInfo == null)
        {
            mOverviewInfo = new OverviewInfo();
        }
        mOverviewInfo.Init(userData.Get("overviewInfo"));
        mOverviewInfo.ExtraScore(userData.Get("extraScore").GetInt());


        if (mTodayTreatInfo == null)
        {
            mTodayTreatInfo = new DailyReportInfo();
        }
        mTodayTreatInfo.Init(userData.Get("todayTreatInfo"));

        // addedPatientCount is optional; without it, the previous total stays.
        if (!userData.Get("addedPatientCount").IsNull())
        {
            totalAddedPatientCount_ = userData.Get("addedPatientCount").GetInt();
        }

        if (mStaffChangeInfo == null)
        {
            mStaffChangeInfo = new List<StaffChangeInfo>();
        }
        else
        {
            mStaffChangeInfo.Clear();
        }
        JsonValue staffChangeInfo = userData.Get("staffChangeInfo");
        for (int i = 0; i < staffChangeInfo.GetLength(); ++i)
        {
            mStaffChangeInfo.Add(new StaffChangeInfo(staffChangeInfo.Get(i)));
        }

        if (mPatientStatistics == null)
        {
            mPatientStatistics = new List<PatientStatistics>();
        }
        else
        {
            mPatientStatistics.Clear();
        }

        if (mPatientStatisticsDic == null)
        {
            mPatientStatisticsDic = new Dictionary<int, PatientStatistics>();
        }
        else
        {
            mPatientStatisticsDic.Clear();
        }

        JsonValue patientStatistics = userData.Get("patientStatistics");
        // If two entries share a patientId_, the dictionary keeps the last one while the list
        // keeps both.
        for (int i = 0; i < patientStatistics.GetLength(); ++i)
        {
            PatientStatistics temp = new PatientStatistics(patientStatistics.Get(i));
            mPatientStatisticsDic[temp.patientId_] = temp;
            mPatientStatistics.Add(temp);
        }

    }

    public OverviewInfo GetOverviewInfo()
    {
        return mOverviewInfo;
    }

    public DailyReportInfo GetDailyReportInfo()
    {
        return mTodayTreatInfo;
    }

    /// <summary>
    /// Needs LoadOverviewInfo to have run first, because that is where mTodayTreatInfo is created.
    /// </summary>
    public void ResetDailyReportInfo(JsonValue json)
    {
        mTodayTreatInfo.Init(json.Get("todayTreatInfo"));
    }

    public List<StaffChangeInfo> GetStaffChangeInfo()
    {
        return mStaffChangeInfo;
    }

    public List<PatientStatistics> GetPatientStatisticsInfo()
    {
        return mPatientStatistics;
    }

    /// <summary>
    /// Returns true only the first time a config id is seen. An id with statistics or already in
    /// the saved set returns false. Otherwise the id is recorded, the file is rewritten, and true
    /// is returned. Two calls with a fresh id give true, then false.
    /// </summary>
    public bool isShowNewPatient(int patientId)
    {
        bool contains = mPatientStatisticsDic.ContainsKey(patientId);
        if(!contains)
            contains = newPatient.Contains(patientId);
        if (!contains)
        {
            newPatient.Add(patientId);
            SaveNewPatient();
        }

        return !contains;
    }

    /// <summary>
    /// Writes the whole set as a JSON array, replacing the file's contents each time.
    /// </summary>
    void SaveNewPatient()
    {
        JsonValue json = JsonValue.Array();
        foreach(int id in newPatient)
        {
            json.Add(id);
        }
        BJUtility.WriteJsonToFile(json, DataFileName);
    }
    /// <summary>
    /// Empties both the file and the set, so every id without statistics counts as new again.
    /// </summary>
    public void ClearNewPatientInfo()
    {
        BJUtility.WriteJsonToFile("[]", DataFileName);
        newPatient.Clear();
    }

    public RestLevel GetRestLv()
    {
        return mResetLevel;
    }

    public PatientLevel GetPatientLv()
    {
        return mPatientLevel;
    }

    public WorkerMove GetWorkerMv()
    {
        return mWorkerMove;
    }

    /// <summary>
    /// Changes only the patient level and keeps the rest level and worker move. It takes the full
    /// path, including rebinding and the server request.
    /// </summary>
    public void PatientLevelSettingChange(PatientLevel p_lv)
    {
        SettingChange(mResetLevel, p_lv, mWorkerMove);
    }

    /// <summary>
    /// isRefreshBindDic is false when restoring from the local log. That skips rebinding and the
    /// server request, but the settings are still saved.
    /// </summary>
    public void SettingChange(RestLevel r_lv, PatientLevel p_lv, WorkerMove w_mv, bool isRefreshBindDic = true)
    {
        mResetLevel = r_lv;
        mPatientLevel = p_lv;
        mWorkerMove = w_mv;
        if (isRefreshBindDic && mWorkerMove == WorkerMove.cant_out)
        {
            //开启禁止走出医院设定前，需要先重置绑定信息
            HospitalManagerSystem.instance.ClearBindMap(false);
            // Clearing comes before binding, so only the new bindings remain.
            HospitalManagerSystem.instance.BindAllClerkCurrentBuilding(false);
        }

        if (isRefreshBindDic)
        {
            //发送一次刷新绑定信息请求
            var ccmd = new SocketNetCommand((short)22114);
            // The request carries the worker move value as an int and goes out through
            // SocketDelayManager.
            ccmd.SetBlockNoMask();
            ccmd.AddField("open", (int)mWorkerMove);
            SocketDelayManager.Instance.SendDelay(ccmd);
        }

        SaveOverviewData();
    }

    /// <summary>
    /// Deletes the current player's saved settings log, so the next LoadOverviewData writes
    /// defaults.
    /// </summary>
    public void ResetUser()
    {
        BJUtility.RemoveBattleLog(PlayerInfo.GetInstance().GetGpId() + "_Overview");
    }

    void SaveOverviewData()
    {
        JsonValue value = new JsonValue();
        value.Add("RestLevel", (int)mResetLevel);
        value.Add("PatientLevel", (int)mPatientLevel);
        value.Add("WorkerMove", (int)mWorkerMove);
        BJUtility.SaveBattleLog(PlayerInfo.GetInstance().GetGpId() + "_Overview", value);
    }

    /// <summary>
    /// With no log present, a default patient level is picked depending on whether the guide is
    /// open. It is saved together with the current rest level and worker move. The method then
    /// calls itself once to apply the saved values through SettingChange.
    /// </summary>
    void LoadOverviewData()
    {
        JsonValue obj = BJUtility.LoadBattleLog(PlayerInfo.GetInstance().GetGpId() + "_Overview");
        if (obj != null && !obj.IsNull())
        {
            RestLevel r_lv = (RestLevel)obj.Get("RestLevel").GetInt();
            PatientLevel p_lv = (PatientLevel)obj.Get("PatientLevel").GetInt();
            WorkerMove w_mv = (WorkerMove)obj.Get("WorkerMove").GetInt();

            SettingChange(r_lv, p_lv, w_mv, false);
        }
        else
        {
            //默认大于普通病人
            if(!GameManager.GetInstance().openGuide)
                mPatientLevel = PatientLevel.patient_control_2;
            else
                mPatientLevel = PatientLevel.patient_control_0;
            //先保存在读取，确保该INFO存在
            SaveOverviewData();
            LoadOverviewData();
        }
    }

    /// <summary>
    /// Broadcasts an event for the outcome, then patient_exist and overview_visit for every state.
    /// It creates a statistics entry the first time a config id appears, then updates that entry
    /// and the totals. During a challenge, leaves and kick-outs also add to the challenge's leave
    /// count.
    /// </summary>
    public void CallCure(PatientState state, QuavaNixPatient patientInfo, bool isEmergency)
    {
        int configId = patientInfo.data.config.id;
        switch (state)
        {
            case PatientState.Leave:
                if (ChallengeManager.GetInstance().isChallenging)
                {
                    ChallengeManager.GetInstance().patientTotalLeaveCount += 1;
                }
                EventNotificationCenter.GetInstance().Broadcast("overview_leave", patientInfo);
                break;
            case PatientState.Dead:
                EventNotificationCenter.GetInstance().Broadcast("overview_dead", patientInfo);
                break;
            case PatientState.Cure:
                EventNotificationCenter.GetInstance().Broadcast("overview_cure_success", patientInfo);
                break;
            case PatientState.KickOut:
                if (ChallengeManager.GetInstance().isChallenging)
                {
                    ChallengeManager.GetInstance().patientTotalLeaveCount += 1;
                }
                EventNotificationCenter.GetInstance().Broadcast("overview_kick_out", patientInfo);
                break;
            default:
                break;
        }
        EventNotificationCenter.GetInstance().Broadcast("patient_exist", patientInfo);
        EventNotificationCenter.GetInstance().Broadcast("overview_visit", patientInfo);
		// A new entry from Create starts empty; CallCure below counts this visit.
		if (!mPatientStatisticsDic.ContainsKey(configId))
		{
			PatientStatistics data = PatientStatistics.Create(patientInfo, state);

            mPatientStatisticsDic[data.patientId_] = data;

			mPatientStatistics.Add(data);
		}

        // Create sets patientId_ to configId, so the entry exists here whether it is old or was
        // just added.
        mPatientStatisticsDic[configId].CallCure(state, configId);
        mOverviewInfo.CallCure(state, configId);
    }

    /// <summary>
    /// Returns true when the config id had no statistics yet. Create stores that first amount and
    /// broadcasts overview_income; later amounts only add to the entry, with no broadcast. The
    /// totals receive the income either way.
    /// </summary>
    public bool CallIncome(int num, int configId)
    {
        bool isFirst;
        if (!mPatientStatisticsDic.ContainsKey(configId))
        {
            PatientStatistics data = PatientStatistics.Create(configId, num);

            mPatientStatisticsDic[data.patientId_] = data;

            mPatientStatistics.Add(data);

            isFirst = true;
        }
        else
        {
            mPatientStatisticsDic[configId].CallIncome(num);
            isFirst = false;
        }
        mOverviewInfo.CallIncome(num);
        return isFirst;
    }

    public int GetPatientCureCount(int id)
    {
        if (mPatientStatisticsDic.ContainsKey(id))
        {
            return mPatientStatisticsDic[id].cureCount_;
        }
        return 0;
    }

    /// <summary>
    /// Returns a floored percentage: 2 cures in 3 visits gives 66. An unknown id or zero visits
    /// gives 0.
    /// </summary>
    public int GetPatientCureRate(int id)
    {
        if (mPatientStatisticsDic.ContainsKey(id))
        {
            int visit = mPatientStatisticsDic[id].visitCount_;
            if (visit == 0)
            {
                return 0;
            }
            return Mathf.FloorToInt(100f * mPatientStatisticsDic[id].cureCount_ / visit);
        }
        return 0;
    }

    /// <summary>
    /// Registered for the fire_person broadcast in Init. Every staff change entry with the clerk's
    /// uId is closed with the current time and level, and then the worker total drops by one.
    /// </summary>
    public void CallFire(ClerkInfo info)
    {
        string id = info.uId;
        long time = GameManager.GetInstance().GetCurrentTime();
        int level = info.level;

        for (int i = 0; i < mStaffChangeInfo.Count; ++i)
        {
            if (mStaffChangeInfo[i].workerId_ == id)
            {
                mStaffChangeInfo[i].CallFire(time,level);
            }
        }
        mOverviewInfo.CallFire();
    }

    /// <summary>
    /// The clerk must already exist in ClerkManager. The hiring main line value is offset by the
    /// clerk's config type.
    /// </summary>
    public void CallRecruit(string uId, int nameKey, long recruitTime)
    {
        ClerkInfo info = ClerkManager.GetInstance().GetClerkInfo(uId);

        MainLineManager.GetInstance().AddMainLineValue((int)MainLineType.HireDoctorBase + (int)info.config.type);
        MainLineManager.GetInstance().AddMainLineValue((int)MainLineType.GetDoctorBi, info.level);
        StaffChangeInfo staff = StaffChangeInfo.Create(info, nameKey, recruitTime);

        // New entries go at the front, so the list runs newest first.
        mStaffChangeInfo.Insert(0, staff);

        mOverviewInfo.CallRecruit();
    }

    public void CallCreateBuild(BuildingConfig config)
    {
        mOverviewInfo.CallCreateBuild(config);
        EventNotificationCenter.GetInstance().Broadcast("compelete_build", config);
    }

    public void CallRemoveBuild(BuildingConfig config)
    {
        mOverviewInfo.CallRemoveBuild(config);
    }

    /// <summary>
    /// Adds to the cumulative total and requests a daily report refresh. CutTodayAdd subtracts
    /// without a broadcast.
    /// </summary>
    public void AddForeverPatient(int num)
    {
        totalAddedPatientCount_ += num;
        EventNotificationCenter.GetInstance().Broadcast("daily_report");
    }
    public void CutTodayAdd(int todayAdded)
    {
        totalAddedPatientCount_ -= todayAdded;
    }
    /// <summary>
    /// Overwrites the total rather than adding to it.
    /// </summary>
    public void SetPatientNum(int num)
    {
        totalAddedPatientCount_ = num;
        EventNotificationCenter.GetInstance().Broadcast("daily_report");
    }
}



/// <summary>
/// Counters for one patient config id: visits, cures, deaths, income and a formatted cure rate. An
/// entry is loaded from JSON or created on the first event for that id.
/// </summary>
public class PatientStatistics
{
	public int patientId_ { get; private set; }

    public int visitCount_ { get; private set; }

    public int cureCount_ { get; private set; }

    public int deathCount_ { get; private set; }

    public string totalCureRate_ { get; private set; }

	public int income_ { get; private set; }

	public PatientStatistics()
	{
	}

	public PatientStatistics(JsonValue info)
	{
		Init(info);
	}

    /// <summary>
    /// Reads every key without null checks, unlike OverviewInfo.Init.
    /// </summary>
    public void Init(JsonValue info)
    {
        patientId_ = info.Get("patientId").GetInt();
        visitCount_ = info.Get("visitCount").GetInt();
        cureCount_ = info.Get("cureCount").GetInt();
        deathCount_ = info.Get("deathCount").GetInt();
		income_ = info.Get("income").GetInt();
        totalCureRate_ = info.Get("totalCureRate").GetString();
    }

    /// <summary>
    /// Outside a challenge, a leave, death or cure adds a visit, and a cure also advances main line
    /// and gate values keyed by the config id. A kick-out adds a visit even during a challenge. A
    /// leave adds a visit but no cure, so it lowers the rate.
    /// </summary>
    public void CallCure(PatientState state,int configId)
    {
        switch (state)
        {
            case PatientState.Leave:
                if (!ChallengeManager.GetInstance().isChallenging)
                {
                    visitCount_++;
                }
                break;
            case PatientState.Dead:
                if (!ChallengeManager.GetInstance().isChallenging)
                {
                    visitCount_++;
                    deathCount_++;
                }
                break;

            case PatientState.Cure:
                if (!ChallengeManager.GetInstance().isChallenging)
                {
                    visitCount_++;
                    cureCount_++;
                    MainLineManager.GetInstance().AddMainLineValue((int)MainLineType.CurePatientConfig + configId);
                    GateManager.GetInstance().AddGateValue(configId);
                }
                break;
            case PatientState.KickOut:
                visitCount_++;
                break;
            default:
                break;
        }
        // Until a visit has been counted, the rate text stays as set and nothing is reported,
        // which avoids dividing by zero. Example: 1 cure in 4 visits sends 25.
        if (visitCount_ == 0)
        {
            return;
        }
        totalCureRate_ = GlobalFormat.GetRate(1.0f * cureCount_ / visitCount_);
        MainLineManager.GetInstance().AddMainLineValue((int)MainLineType.CurePatientCureRateConfig + configId, (int)(100f * cureCount_ / visitCount_));
        GateManager.GetInstance().AddGateValue(configId, (int)(100f * cureCount_ / visitCount_));
    }

    /// <summary>
    /// Builds an entry for a config id first seen through income: all counters zero, income set to
    /// num, rate "0%". It also broadcasts overview_income with num.
    /// </summary>
    public static PatientStatistics Create(int configId,int num)
    {
        PatientStatistics patient = new PatientStatistics();
        patient.patientId_ = configId;
        patient.visitCount_ = 0;
        patient.cureCount_ = 0;
        patient.deathCount_ = 0;
        patient.income_ = num;
        patient.totalCureRate_ = "0%";
        EventNotificationCenter.GetInstance().Broadcast("overview_income", num);
        return patient;
    }

    /// <summary>
    /// Starts with no visit counted; the caller counts the given outcome with CallCure.
    /// </summary>
    public static PatientStatistics Create(QuavaNixPatient info, PatientState state)
    {
        int configId = info.data.config.id;

        PatientStatistics patient = new PatientStatistics();
        patient.patientId_ = configId;
        patient.visitCount_ = 0;
        patient.cureCount_ = 0;
        patient.deathCount_ = 0;
        patient.income_ = 0;
        patient.totalCureRate_ = "0%";
        return patient;
    }

    /// <summary>
    /// Adds to income only; the counters and rate are untouched.
    /// </summary>
    public void CallIncome(int num)
    {
        income_ += num;
    }

}
