/*
 * Turns game events into throttled message-log records and message-panel entries. Init subscribes
 * one handler per event on EventNotificationCenter and loads per-type cooldown intervals from
 * config. Clear removes the same handlers and saves the records. Most handlers look up a cooldown
 * expiry by type key and config id, and do nothing while the current game time is before it.
 * Otherwise they write to MsgRecord and store a new expiry of now plus the configured interval.
 * Player data arrives through the fetch_player_info event, which loads records and queues thanks
 * letters once, until Clear resets the flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuavaNix;
using DG.Tweening;

public class MsgCenter : BaseManager,IBaseManager
{
    /// <summary>
    /// Created on the first GetInstance call; no locking is done around creation.
    /// </summary>
    private static MsgCenter instance;

    /// <summary>
    /// Set by the hospital_log and patient_log events and cleared only by the SetNo… methods; the
    /// panel reads them through HasNew….
    /// </summary>
    private bool hasNewHospitalLog;
    private bool hasNewPatientLog;
    /// <summary>
    /// True once NetLoadInfo has loaded player data; Clear resets it so the next fetch_player_info
    /// loads again.
    /// </summary>
    private bool init = false;
    private const string CD_CONFIG = "GameConfigReportCd";

    /// <summary>
    /// Letters read from player data, held until CallSaveThanks broadcasts them and empties the
    /// list.
    /// </summary>
    List<ThanksLetterInfo> thankInfos = new List<ThanksLetterInfo>();
    /// <summary>
    /// Cooldown expiry times. The outer key is the type string, the inner key a config id (0 for
    /// types tracked as a whole), and the value the game time until which that pair is not reported
    /// again.
    /// </summary>
    Dictionary<string, Dictionary<int, long>> mMsgCenterCDs = new Dictionary<string, Dictionary<int, long>>();

    public static MsgCenter GetInstance()
    {
        if (instance == null)
        {
            instance = new MsgCenter();
        }
        return instance;
    }

    /// <summary>
    /// Must remove every listener that Init adds, so every listener is a method of this instance.
    /// </summary>
    public override void Clear()
    {
        init = false;
        // Dropping all expiries means the first event of each type after the next Init is reported
        // at once.
        mMsgCenterCDs.Clear();
        MsgRecord.GetInstance().SaveRecord();
		EventNotificationCenter.GetInstance ().RemoveListener<JsonValue>("fetch_player_info", NetLoadInfo);
        BJDebug.Log("------------------------------------------------44444--------------------------------------------------");
        MsgRecordDonate.GetInstance().SaveDonateRecord();

        EventNotificationCenter.GetInstance().RemoveListener<ThanksLetterInfo>(MsgEvent.LetterOfThans, CallThanks);
        EventNotificationCenter.GetInstance().RemoveListener<ClerkInfo>(MsgEvent.Resignaction, CallResignaction);
        EventNotificationCenter.GetInstance().RemoveListener<QuavaNixPatient>(MsgEvent.NoDepartment, CallNeedDepartment);
        EventNotificationCenter.GetInstance().RemoveListener<PatientInfo>(MsgEvent.NoScience, CallNeedScience);

        EventNotificationCenter.GetInstance().RemoveListener<LeaveReason, int>(MsgType.PatientLeave.ToString(), Log_Leave);
        EventNotificationCenter.GetInstance().RemoveListener<DeadReason, int>(MsgType.PatientDead.ToString(), Log_Dead);
        EventNotificationCenter.GetInstance().RemoveListener<int, int>(MsgType.Emergency_Timeout.ToString(), Log_Emergency_Dead);
        EventNotificationCenter.GetInstance().RemoveListener(MsgType.CureLow.ToString(), Log_CureLow);
        EventNotificationCenter.GetInstance().RemoveListener(MsgType.HighAfforestation.ToString(), Log_HighAfforestation);
        EventNotificationCenter.GetInstance().RemoveListener(MsgType.LowAfforestation.ToString(), Log_LowAfforestation);
        EventNotificationCenter.GetInstance().RemoveListener(MsgType.HighTemperature.ToString(), Log_HighTemperature);
        EventNotificationCenter.GetInstance().RemoveListener(MsgType.LowTemperature.ToString(), Log_LowTemperature);
        EventNotificationCenter.GetInstance().RemoveListener<QuavaNixPatient>(MsgType.queue_max.ToString(), Log_Queue);
        EventNotificationCenter.GetInstance().RemoveListener("hospital_log", OnHospitalLog);
        EventNotificationCenter.GetInstance().RemoveListener("patient_log", OnPatientLog);
        EventNotificationCenter.GetInstance().RemoveListener(MsgType.Rubbish_much.ToString(), Log_Rubbish);
        EventNotificationCenter.GetInstance().RemoveListener<BuildingConfig>(MsgType.Build_End.ToString(), Log_BuildEnd);
        EventNotificationCenter.GetInstance().RemoveListener<BuildingConfig>(MsgType.Build_Update_End.ToString(), Log_BuildUpdateEnd);
        EventNotificationCenter.GetInstance().RemoveListener(MsgType.Need_WC.ToString(), Log_NeedWC);
        EventNotificationCenter.GetInstance().RemoveListener(MsgType.Need_Water.ToString(), Log_NeedWater);
        EventNotificationCenter.GetInstance().RemoveListener(MsgType.Need_Relax.ToString(), Log_NeedRelax);
    }

    public override void ClearData()
    {
    }

    public bool HasNewHospitalMsg()
    {
        return hasNewHospitalLog;
    }

    public bool HasNewPatientMsg()
    {
        return hasNewPatientLog;
    }

    public void SetNoNewPatientMsg()
    {
        hasNewPatientLog = false;
    }

    public void SetNoNewHospitalLog()
    {
        hasNewHospitalLog = false;
    }

    public override IEnumerator Init()
    {
		// InitCDs runs synchronously before the other handlers are subscribed, so the interval
		// table is filled before any of them can fire.
		EventNotificationCenter.GetInstance ().AddListener<JsonValue>("fetch_player_info", NetLoadInfo);
        InitCDs();
        EventNotificationCenter.GetInstance().AddListener<ThanksLetterInfo>(MsgEvent.LetterOfThans, CallThanks);
        EventNotificationCenter.GetInstance().AddListener<ClerkInfo>(MsgEvent.Resignaction, CallResignaction);
        EventNotificationCenter.GetInstance().AddListener<QuavaNixPatient>(MsgEvent.NoDepartment, CallNeedDepartment);
        EventNotificationCenter.GetInstance().AddListener<PatientInfo>(MsgEvent.NoScience, CallNeedScience);

        EventNotificationCenter.GetInstance().AddListener<LeaveReason, int>(MsgType.PatientLeave.ToString(), Log_Leave);
        EventNotificationCenter.GetInstance().AddListener<DeadReason, int>(MsgType.PatientDead.ToString(), Log_Dead);
        EventNotificationCenter.GetInstance().AddListener<int, int>(MsgType.Emergency_Timeout.ToString(), Log_Emergency_Dead);
        EventNotificationCenter.GetInstance().AddListener(MsgType.CureLow.ToString(), Log_CureLow);
        EventNotificationCenter.GetInstance().AddListener(MsgType.HighAfforestation.ToString(), Log_HighAfforestation);
        EventNotificationCenter.GetInstance().AddListener(MsgType.LowAfforestation.ToString(), Log_LowAfforestation);
        EventNotificationCenter.GetInstance().AddListener(MsgType.HighTemperature.ToString(), Log_HighTemperature);
        EventNotificationCenter.GetInstance().AddListener(MsgType.LowTemperature.ToString(), Log_LowTemperature);
        EventNotificationCenter.GetInstance().AddListener<QuavaNixPatient>(MsgType.queue_max.ToString(), Log_Queue);
        EventNotificationCenter.GetInstance ().AddListener ("hospital_log", OnHospitalLog);
        EventNotificationCenter.GetInstance().AddListener("patient_log", OnPatientLog);
        EventNotificationCenter.GetInstance().AddListener(MsgType.Rubbish_much.ToString(), Log_Rubbish);
        EventNotificationCenter.GetInstance().AddListener<BuildingConfig>(MsgType.Build_End.ToString(), Log_BuildEnd);
        EventNotificationCenter.GetInstance().AddListener<BuildingConfig>(MsgType.Build_Update_End.ToString(), Log_BuildUpdateEnd);
        EventNotificationCenter.GetInstance().AddListener(MsgType.Need_WC.ToString(), Log_NeedWC);
        EventNotificationCenter.GetInstance().AddListener(MsgType.Need_Water.ToString(), Log_NeedWater);
        EventNotificationCenter.GetInstance().AddListener(MsgType.Need_Relax.ToString(), Log_NeedRelax);
        

        // Single step; all setup is finished before the first yield.
        yield return 1;
    }

    void NetLoadInfo(JsonValue userData)
    {
        // Later fetches are ignored, so only the first fetch after Init or Clear loads records,
        // letters and donate records.
        if (init)
        {
            return;
        }
        init = true;
        InitRecord();
        InitThanks(userData);
        MsgRecordDonate.GetInstance().LoadRecord();
    }

    public void CallSaveThanks()
    {
        // Each queued letter is sent as a LetterOfThans event, which CallThanks handles while this
        // manager is subscribed; the list is then emptied so each letter goes out once.
        for (int i = 0; i < thankInfos.Count; i++)
        {
            EventNotificationCenter.GetInstance().Broadcast<ThanksLetterInfo>(MsgEvent.LetterOfThans, thankInfos[i]);
        }
        thankInfos.Clear();
    }


    void InitThanks(JsonValue userData)
    {
		// Replaces rather than appends. Each element of the thanksInfo array becomes one
		// ThanksLetterInfo, in array order.
		thankInfos.Clear ();
		JsonValue infoData = userData.Get ("thanksInfo");
		for (int i = 0; i < infoData.GetLength (); i++) {
			ThanksLetterInfo info = new ThanksLetterInfo (infoData.Get (i));
			thankInfos.Add (info);
		}
    }

    /// <summary>
    /// Configured minimum interval per type string, filled by InitCDs. Because it is static, it is
    /// shared by every instance and refilled on each Init.
    /// </summary>
    static Dictionary<string, long> MsgCDs = new Dictionary<string, long>();
    /// <summary>
    /// 读取报错的CD
    /// </summary>
    void InitCDs() 
    {
        // Cleared first, so with a missing or null config no intervals exist. In that case every
        // type registers an expiry of 0 and is never throttled.
        MsgCDs.Clear();
        JsonValue jsonData = BJUtility.LoadJsonConfig(CD_CONFIG);
        if (jsonData == null || jsonData.IsNull())
        {
            return;
        }
        // Entries come from the root array; a later entry with the same type overwrites an earlier
        // one.
        jsonData = jsonData.Get("root");
        for (int i = 0; i < jsonData.GetLength(); i++)
        {
            JsonValue valueData = jsonData.Get(i);
            MsgCD cd = new MsgCD();
            cd.Init(valueData);
            MsgCDs[cd.type_.ToString()] = cd.minTiggerInterval_;
        }
    }

    void InitRecord() 
    {
        MsgRecord.GetInstance().LoadRecord();
    }

    /// <summary>
    /// Creates the inner table on first use, so GetCD and RegisterCD never meet a missing key.
    /// </summary>
    Dictionary<int, long> GetCDs(string key)
    {
        if (!mMsgCenterCDs.ContainsKey(key))
        {
            mMsgCenterCDs[key] = new Dictionary<int, long>();
        }
        return mMsgCenterCDs[key];
    }

    /// <summary>
    /// Returns 0 for a pair never registered. InCD(0) is false while the game clock is positive, so
    /// the first event of a pair passes.
    /// </summary>
    long GetCD(string key, int configId)
    {
        Dictionary<int, long> CDs = GetCDs(key);
        if (!CDs.ContainsKey(configId))
        { return 0; }
        return CDs[configId];
    }

    /// <summary>
    /// CD is an absolute expiry time. Example: an event at 1000 with interval 60 stores 1060. At
    /// 1030, 1030-1060 &lt; 0, so it is still in cooldown; at 1060 the difference is 0 and the next
    /// event passes.
    /// </summary>
    bool InCD(long CD)
    {
        return GameManager.GetInstance().GetCurrentTime() - CD < 0;
    }

    /// <summary>
    /// Returns now plus the configured interval, or 0 when the type has no interval. InCD treats 0
    /// as already expired, so such types are reported every time.
    /// </summary>
    long GetNewCD(string key)
    {
        long time = GameManager.GetInstance().GetCurrentTime();
        if (MsgCDs.ContainsKey(key))
        {
            time += MsgCDs[key];
        }
        else
        {
            return 0;
        }
        return time;
    }

    /// <summary>
    /// Overwrites any earlier expiry for the same key and config id.
    /// </summary>
    void RegisterCD(string key,int configId, long CD)
    {
        Dictionary<int, long> CDs = GetCDs(key); 
        CDs[configId] = CD;
    }

    /// <summary>
    /// Only shows the letter when a message panel exists; no cooldown or record applies to letters
    /// or resignations.
    /// </summary>
    void CallThanks(ThanksLetterInfo letterInfo)
    {
        string type = MsgEvent.LetterOfThans;
        if (MsgPanelController.GetInstance() != null)
        {
            MsgPanelController.GetInstance().CreateThanks(MsgEvent.LetterOfThans, letterInfo);
        } 
    }

    void CallResignaction(ClerkInfo clerkInfo_)
    {
        string type = MsgEvent.Resignaction;
        if (MsgPanelController.GetInstance() != null)
        {
            MsgPanelController.GetInstance().CreateResign(clerkInfo_);
        }
    }

    /// <summary>
    /// Two cooldown levels apply. A ScienceCheck expiry per patient config id gates the whole
    /// check, and a no_science expiry per technology id gates each record.
    /// </summary>
    void CallNeedScience(PatientInfo mapPatient)
    {
        //科技不够报错

        List<NeedTechonolgyItem> technologyInfos = mapPatient.config.technologyInfo.NeedTechList;
        //科技不够只报一条
        if (InCD(GetCD(MsgType.ScienceCheck.ToString(), mapPatient.config.id)))
        {
            return;
        }
        // Registered before the loop, so the same patient config id is not checked again until
        // expiry, even when no technology turns out missing.
        RegisterCD(MsgType.ScienceCheck.ToString(), mapPatient.config.id, GetNewCD(MsgType.ScienceCheck.ToString()));
        for (int i = 0; i < technologyInfos.Count; i++)
        {
            ScienceType needId = technologyInfos[i].needId;
            int needLevel = technologyInfos[i].needLevel;
            bool isHave = TechnologyManager.GetInstance().IsHaveTechnology(needId, needLevel);
            if (!isHave)
            {
                string type = MsgEvent.NoScience;
                if (MsgPanelController.GetInstance() != null)
                {
                    // The panel entry is created for each missing technology before the record
                    // cooldown is checked, so entries still appear while records are throttled.
                    MsgPanelController.GetInstance().CreateOther(type, technologyInfos[i], mapPatient.patient);
                }

                //不报重复的
                if (InCD(GetCD(type, (int)needId)))
                {
                    // Returning here ends the whole loop, so technologies listed after one in
                    // cooldown are neither shown nor recorded in this call.
                    return;
                }
                BJDebug.LogWarning("需要科技");
                // Only reached when this technology id is out of cooldown; its new expiry is
                // stored right after.
                MsgRecord.GetInstance().Log_NoScience(technologyInfos[i]);
            
                long cd = GetNewCD(type);
                RegisterCD(type, (int)needId, cd);
            }  
        } 
    }

    /// <summary>
    /// The patient's current process value serves as the config id, so each process has its own
    /// cooldown. The panel entry is added even during cooldown; only the record is throttled.
    /// </summary>
    void CallNeedDepartment(QuavaNixPatient mapPatient)
    {
        //缺少科室
        string type = MsgEvent.NoDepartment;
        int configId = (int)mapPatient.currentProcess;
        if (MsgPanelController.GetInstance() != null)
        {
            MsgPanelController.GetInstance().CreateOther(MsgEvent.NoDepartment, mapPatient, configId);
        }
        if (InCD(GetCD(type, configId)))
        {
            return;
        }
        MsgRecord.GetInstance().Log_NoDeapat(mapPatient);
        long cd = GetNewCD(type);
        RegisterCD(type, configId, cd);
    }

    /// <summary>
    /// Whole-type events use config id 0, so one expiry covers every occurrence of the type.
    /// </summary>
    void Log_CureLow()
    {
        string type = MsgType.CureLow.ToString();
        if (InCD(GetCD(type, 0)))
        {
            return;
        }
        MsgRecord.GetInstance().Log_CureLow();
        long cd = GetNewCD(type);
        RegisterCD(type, 0, cd);
    }

    void OnHospitalLog()
    {
        hasNewHospitalLog = true;
    }

    void OnPatientLog()
    {
        hasNewPatientLog = true;
    }

    void Log_HighAfforestation()
    {
        Log_Afforestation(false);
    }

    void Log_LowAfforestation()
    {
        Log_Afforestation(true);
    }

    void Log_HighTemperature()
    {
        Log_Temperature(false);
    }

    void Log_LowTemperature()
    {
        Log_Temperature(true);
    }

    /// <summary>
    /// High handlers pass false and Low handlers pass true, so each direction keeps its own
    /// cooldown key and its own record.
    /// </summary>
    void Log_Afforestation(bool lowPoint)
    {
        string type = lowPoint ? MsgType.LowAfforestation.ToString() : MsgType.HighAfforestation.ToString();
        if (InCD(GetCD(type, 0)))
        {
            return;
        }
        MsgRecord.GetInstance().Log_Afforestation(lowPoint);
        long cd = GetNewCD(type);
        RegisterCD(type, 0, cd);
    }

    void Log_Temperature(bool lowPoint)
    {
        string type = lowPoint ? MsgType.LowTemperature.ToString() : MsgType.HighTemperature.ToString();
        if (InCD(GetCD(type, 0)))
        {
            return;
        }
        MsgRecord.GetInstance().Log_Temperature(lowPoint);
        long cd = GetNewCD(type);
        RegisterCD(type, 0, cd);
    }

    void Log_Queue(QuavaNixPatient info)
    {
        string type = MsgType.queue_max.ToString();
        if (InCD(GetCD(type, 0)))
        {
            return;
        }
        MsgRecord.GetInstance().Log_Queue(info);
        long cd = GetNewCD(type);
        RegisterCD(type, 0, cd);
    }

    /// <summary>
    /// Keyed by type with id 0, not by configId. One leave record is made per interval whatever the
    /// reason or patient config; later events within the interval are dropped.
    /// </summary>
    void Log_Leave(LeaveReason leaveReason, int configId)
    {
        string type = MsgType.PatientLeave.ToString();
        if (InCD(GetCD(type, 0)))
        {
            return;
        }
        MsgRecord.GetInstance().Log_Leave(leaveReason, configId);
        long cd = GetNewCD(type);
        RegisterCD(type, 0, cd);
    }
    /// <summary>
    /// Same whole-type cooldown as Log_Leave, so deaths of different configs or reasons share one
    /// interval.
    /// </summary>
    void Log_Dead(DeadReason deadReason, int configId)
    {
        string type = MsgType.PatientDead.ToString();
        if (InCD(GetCD(type, 0)))
        {
            return;
        }
        MsgRecord.GetInstance().Log_Dead(deadReason, configId);
        long cd = GetNewCD(type);
        RegisterCD(type, 0, cd);
    }

    /// <summary>
    /// Passed straight to MsgRecord with no cooldown check, so every event is recorded.
    /// </summary>
    void Log_Emergency_Dead(int count, int configId)
    {
        //联赛时间内紧急门诊死亡病人数
        MsgRecord.GetInstance().Log_Emergency_Dead(count, configId);
    }

    /// <summary>
    /// Build types above 5 are never recorded; the rest share one whole-type cooldown.
    /// </summary>
    void Log_BuildEnd(BuildingConfig build)
    {
        //建造完成
        if (build.bulidType > 5)
        {
            return;
        }
        string type = MsgType.Build_End.ToString();
        if (InCD(GetCD(type, 0)))
        {
            return;
        }
        MsgRecord.GetInstance().Log_BuildEnd(build);
        long cd = GetNewCD(type);
        RegisterCD(type, 0, cd);
    }

    void Log_Rubbish()
    {
        //建筑垃圾过多
        string type = MsgType.Rubbish_much.ToString();
        if (InCD(GetCD(type, 0)))
        {
            return;
        }
        MsgRecord.GetInstance().Log_Rubbish();
        long cd = GetNewCD(type);
        RegisterCD(type, 0, cd);
    }

    /// <summary>
    /// Unlike Log_BuildEnd, no build-type filter applies here.
    /// </summary>
    void Log_BuildUpdateEnd(BuildingConfig build)
    {
        //改造完成
        string type = MsgType.Build_Update_End.ToString();
        if (InCD(GetCD(type, 0)))
        {
            return;
        }
        MsgRecord.GetInstance().Log_BuildUpdateEnd(build);
        long cd = GetNewCD(type);
        RegisterCD(type, 0, cd);
    }
    void Log_NeedWC()
    {
        //需要公共厕所
        string type = MsgType.Need_WC.ToString();
        if (InCD(GetCD(type, 0)))
        {
            return;
        }
        MsgRecord.GetInstance().Log_NeedWC();
        long cd = GetNewCD(type);
        RegisterCD(type, 0, cd);
    }
    void Log_NeedWater()
    {
        //需要饮水处

        string type = MsgType.Need_Water.ToString();
        if (InCD(GetCD(type, 0)))
        {
            return;
        }
        MsgRecord.GetInstance().Log_NeedWater();
        long cd = GetNewCD(type);
        RegisterCD(type, 0, cd);
    }
    /// <summary>
    /// Same throttling as the other facility needs; each need type has its own key and therefore
    /// its own interval.
    /// </summary>
    void Log_NeedRelax()
    {
        //需要休息室
        string type = MsgType.Need_Relax.ToString();
        if (InCD(GetCD(type, 0)))
        {
            return;
        }
        MsgRecord.GetInstance().Log_NeedRelax();
        long cd = GetNewCD(type);
        RegisterCD(type, 0, cd);
    }
}
