/*
 * Keeps two message logs for the game, newest first: one for hospital-wide events and one for
 * patient events. Each public Log_ method turns a game event into a list of localization keys,
 * where the first key is the message template and later keys are its arguments, and passes it to
 * IncludeMsg with optional reason, analysis and icon values. IncludeMsg builds a MsgRecordItem,
 * trims the chosen list and prepends the item, broadcasts an update event, raises a tip with the
 * localized text and saves both lists at once. LoadRecord restores the lists from the same
 * per-player key that SaveRecord writes and ResetUser removes.
 */
using UnityEngine;
using System.Collections.Generic;
using QuavaNix;
using System;

public class MsgRecord 
{	
	/// <summary>
	/// GetInstance creates this on first use, and the Log_ methods and the save and load pair all
	/// work on the lists it holds.
	/// </summary>
	private static MsgRecord instance;
	
	/// <summary>
	/// Hospital log, with the newest entry at index 0. IncludeMsg routes RecordType.isHospital
	/// items here.
	/// </summary>
	public List<MsgRecordItem> mBobiRecord = new List<MsgRecordItem>();
	
	/// <summary>
	/// Patient log, newest first. Every RecordType other than isHospital lands here.
	/// </summary>
	public List<MsgRecordItem> mPatientRecord = new List<MsgRecordItem>(); 
	
	/// <summary>
	/// SaveRecord stores this as 1 or 0 under "isShowWindow" and LoadRecord reads it back. Nothing
	/// else in this class reads it.
	/// </summary>
	public bool mShowWindow = true;

	public MsgRecord()
	{	
	}
	
	public static MsgRecord GetInstance()
	{
		if (instance == null)
		{
			instance = new MsgRecord();
		}
		return instance;
	}
	
	public void Log_CureLow()	
	{
		string icon = "log_low_cure";
		List<string> resultKeys = new List<string>();
		resultKeys.Add(icon);
		IncludeMsg(resultKeys, string.Empty,  string.Empty, string.Empty, RecordType.isHospital);
	}
	
	public void Log_Afforestation(bool lowPoint)
	{
		// Both the low and the high level write a log entry, but only the low case also raises the
		// planting tip flag.
		string icon = lowPoint ? "log_low_afforestation" : "log_height_afforestation";
		if(lowPoint) TipManager.GetInstance().isTipPlant = true;
		List<string> resultKeys = new List<string>();
		resultKeys.Add(icon);
		IncludeMsg(resultKeys, string.Empty,  string.Empty, string.Empty, RecordType.isHospital);
	}
	
	public void Log_Temperature(bool lowPoint)
	{
		string icon = lowPoint ? "log_low_temperature" : "log_height_temperature";
		if(lowPoint) TipManager.GetInstance().isTipHeater = true;
		List<string> resultKeys = new List<string>();
		resultKeys.Add(icon);
		IncludeMsg(resultKeys, string.Empty,  string.Empty, string.Empty, RecordType.isHospital);
	}
	
	public void Log_NoScience(NeedTechonolgyItem item)
	{
		List<string> resultKeys = new List<string>();		
		resultKeys.Add("log_need_science");
		// The arguments are localization keys too, because GetResult passes every later key
		// through GetText. The technology id becomes a key such as "science_type_3", and a level
		// of 2 is stored as "2" and also looked up as a key.
		resultKeys.Add("science_type_" + (int)item.needId);
		resultKeys.Add(string.Empty + item.needLevel);
		IncludeMsg(resultKeys, string.Empty,  string.Empty,  string.Empty, RecordType.isHospital);
	}
	
	public void Log_NoDeapat(QuavaNixPatient info)
	{
		List<string> resultKeys = new List<string>();
		resultKeys.Add("log_need_depatment");
		// The building name is turned into text when the entry is logged, and GetResult passes it
		// through GetText again when it is shown.
		resultKeys.Add(GlobalFormat.GetBuildingName((int)info.currentProcess));
		IncludeMsg(resultKeys, string.Empty, string.Empty, string.Empty, RecordType.isHospital);
	}
	
	public void Log_Queue(QuavaNixPatient info)
	{
		int type = (int)info.currentProcess;
		// The worker sale manager is told about the full queue before the log entry is written.
		WorkerSaleManager.GetInstance().CallQueue( type);
		
		
		List<string> resultKeys = new List<string>();
		resultKeys.Add("log_queue_max");
		resultKeys.Add(GlobalFormat.GetBuildingName(type));
		IncludeMsg(resultKeys, string.Empty, string.Empty, string.Empty, RecordType.isHospital);
	}
	
	/// <summary>
	/// configId is stored as the entry's icon string, and the patient name is the template
	/// argument. A leaveReason the switch does not match leaves reason and analysis empty, so
	/// GetReason and GetAnalysis later return empty strings.
	/// </summary>
	public void Log_Leave(LeaveReason leaveReason, int configId)
	{
		string reason = string.Empty;
		string analysis = string.Empty;
		switch(leaveReason)
		{
		case LeaveReason.CureFailByRate:
			reason = "log_cure_fail";
			analysis = "log_cure_fail_leave";
			
			// Only the rate-failure case calls CallCure. The other leave reasons are logged
			// without a side call.
			WorkerSaleManager.GetInstance().CallCure();
			
			break;
		case LeaveReason.CureFailByScience:
			reason = "log_cure_fail";
			analysis = "log_cure_fail_science";

			break;
		case LeaveReason.Angry:
			reason = "log_patient_angry";
			analysis = "log_cure_fail_angry";
			
			break;
		case LeaveReason.BeKickOut:
			reason = "log_patient_out";
			analysis = "log_kick_out";
			
			break;
		case LeaveReason.ScareAwayByDeath:
			reason = "log_scare_away_by_death";
			analysis = "log_scare_away_by_death_analysis";
			
			break;
		default:
			break;
		}
		
		List<string> resultKeys = new List<string>();
		resultKeys.Add("log_patient_leave");
		resultKeys.Add(GlobalFormat.GetPatientName(configId));
		IncludeMsg(resultKeys, reason, analysis, configId + string.Empty, RecordType.isPatient);
	}
	
	public void Log_Dead(DeadReason deadReason, int configId)
	{
		string reason = string.Empty;
		string analysis = string.Empty;
		
		// This runs before the switch, so it happens for every death reason, including ones that
		// fall to default.
		WorkerSaleManager.GetInstance().CallDead();
		
		switch(deadReason)
		{
		case DeadReason.CureFailDead:
			reason = "log_cure_fail";
			analysis = "log_cure_fail_dead";
			break;
		case DeadReason.NoCureDead:
			reason = "log_not_cure_over";
			analysis = "log_not_cure_over_dead";
			break;
		case DeadReason.BeKilled:
			reason = "log_be_killed";
			analysis = "log_bt_killed_analysis";
			break;
		case DeadReason.BeKillByDeath:
			reason = "log_be_killed_by_death";
			analysis = "log_be_killed_by_death_analysis";
			break;
		default :
			break;
		}
		
		// A death writes two entries: one to the patient log with reason, analysis and icon, and a
		// plain one to the hospital log. Each IncludeMsg call saves, so one death saves twice.
		List<string> resultKeys = new List<string>();
		resultKeys.Add("log_patient_dead");
		resultKeys.Add(GlobalFormat.GetPatientName(configId));
		IncludeMsg(resultKeys, reason, analysis, configId + string.Empty, RecordType.isPatient);
		
		// A fresh list is needed because the first item keeps a reference to the previous list,
		// and clearing that list for reuse would change the first entry's text.
		resultKeys = new List<string>();
		resultKeys.Add("log_hos_patient_dead");
		resultKeys.Add(GlobalFormat.GetPatientName(configId));
		IncludeMsg(resultKeys, string.Empty, string.Empty, string.Empty, RecordType.isHospital);
	}
	
	public void Log_Emergency_Dead(int count, int configId)
	{
		List<string> resultKeys = new List<string>();
		resultKeys.Add("log_emergency_timeout_dead");
		// The count is added first, so it fills format argument 0 and the patient name fills
		// argument 1.
		resultKeys.Add(count + string.Empty);
		resultKeys.Add(GlobalFormat.GetPatientName(configId));
		IncludeMsg(resultKeys, "log_emergency_time_out", "log_emergency_time_out_analysis", configId + string.Empty, RecordType.isPatient);
	}
	/// <summary>
	/// bulidType 1 logs the building with its worker type as an extra argument. Any other value up
	/// to 5, including zero or negatives, logs the short form. Values above 5 log nothing.
	/// </summary>
	public void Log_BuildEnd(BuildingConfig build)
	{
		if(build.bulidType == 1)
		{
			List<string> resultKeys = new List<string>();
			resultKeys.Add("log_bulid_end_1");
			resultKeys.Add(GlobalFormat.GetBuildingName((int)build.type));
			// The enum member name is lowercased and, like the other arguments, looked up as a
			// localization key by GetResult.
			resultKeys.Add(build.workerType.ToString().ToLower());
			IncludeMsg(resultKeys, string.Empty, string.Empty, string.Empty, RecordType.isHospital);
		}
		else if(build.bulidType <= 5)
		{
			List<string> resultKeys = new List<string>();
			resultKeys.Add("log_bulid_end_2");
			resultKeys.Add(GlobalFormat.GetBuildingName((int)build.type));
			IncludeMsg(resultKeys, string.Empty, string.Empty, string.Empty, RecordType.isHospital);
		}
	}
	
	public void Log_Rubbish()
	{
		WorkerSaleManager.GetInstance().CallRubbish();
		
		List<string> resultKeys = new List<string>();
		resultKeys.Add("log_rubbish_much");
		IncludeMsg(resultKeys, string.Empty, string.Empty, string.Empty, RecordType.isHospital);
	}
	
	public void Log_BuildUpdateEnd(BuildingConfig build)
	{
		List<string> resultKeys = new List<string>();
		resultKeys.Add("log_bulid_update_end");
		resultKeys.Add(GlobalFormat.GetBuildingName((int)build.type));
		IncludeMsg(resultKeys, string.Empty, string.Empty, string.Empty, RecordType.isHospital);		
	}
	
	public void Log_NeedWC()
	{
		List<string> resultKeys = new List<string>();
		resultKeys.Add("log_need_wc");
		IncludeMsg(resultKeys, string.Empty, string.Empty, string.Empty, RecordType.isHospital);
	}
	
	public void Log_NeedWater()
	{
		List<string> resultKeys = new List<string>();
		resultKeys.Add("log_need_water");
		IncludeMsg(resultKeys, string.Empty, string.Empty, string.Empty, RecordType.isHospital);
	}
	
	public void Log_NeedRelax()
	{
		List<string> resultKeys = new List<string>();
		resultKeys.Add("log_need_relax");
		IncludeMsg(resultKeys, string.Empty, string.Empty, string.Empty, RecordType.isHospital);
	}
	
	public void IncludeMsg(List<string> resultKeys, string reason, string analysis, string icon,RecordType type, bool isInit =false)
	{
		// Any type other than isHospital, not only isPatient, is stored in the patient list.
		List<MsgRecordItem> records = type == RecordType.isHospital ? mBobiRecord : mPatientRecord;
		
		// Create stamps the item with the current game time and keeps resultKeys by reference.
		MsgRecordItem item = new MsgRecordItem();
		item.Create(resultKeys, reason, analysis, icon, type);

		// The check runs before the insert, so a full list (record_max entries) drops its oldest
		// to make room and never holds more than record_max.
		if(records.Count >= GlobalConfig.GetInstance().record_max)
		{
			// The oldest entry is at Count-1 because new items go in at index 0. For example, with
			// record_max 50 and 50 entries, the 50th is removed and the new item becomes index 0.
			records.RemoveAt(records.Count - 1);
		}
		
		records.Insert(0, item);
		
		if(type == RecordType.isHospital)
			EventNotificationCenter.GetInstance().Broadcast("hospital_log");
		else
			EventNotificationCenter.GetInstance().Broadcast("patient_log");	
		
		// The tip gets the localized text from GetResult, not the raw keys.
		TipManager.GetInstance().NewLogTip(item.GetResult());
		
		// Every insert saves, so callers of the Log_ methods never need to call SaveRecord
		// themselves.
		SaveRecord();
	}
	
	private string GetText(string key)
	{
		return LanguageManager.GetInstance().GetText(key);
	}
	
	public void ResetUser()
	{
		// This deletes only the stored log. The in-memory lists and mShowWindow are left as they
		// are.
		BJUtility.RemoveBattleLog(PlayerInfo.GetInstance().GetGpId() + "_MsgCenter");
	}
	
	public void SaveRecord()
	{
		JsonValue saveRoot = new JsonValue();
		JsonValue logBobi = JsonValue.Array();
		JsonValue logPatient = JsonValue.Array();
		
		// Each saved array is capped at record_max even if a list holds more, which can happen
		// when LoadRecord reads a save with more entries than the current record_max.
		int count = Mathf.Min(GlobalConfig.GetInstance().record_max, mBobiRecord.Count);
		
		for(int i =0 ; i<count; i++)
		{
			logBobi.Add(mBobiRecord[i].ToJson());
		}
		count = Mathf.Min(GlobalConfig.GetInstance().record_max, mPatientRecord.Count);
		for(int i =0 ; i<count; i++)
		{
			logPatient.Add(mPatientRecord[i].ToJson());
		}
		saveRoot.Add("bobiRecord", logBobi);
		saveRoot.Add("patientRecord", logPatient);
		saveRoot.Add("isShowWindow", mShowWindow ? 1 : 0);
		// The storage key is the player's id followed by "_MsgCenter", the same key that
		// LoadRecord and ResetUser use.
		BJUtility.SaveBattleLog(PlayerInfo.GetInstance().GetGpId() + "_MsgCenter", saveRoot);
	}

	public void LoadRecord()
	{
		try
		{
			JsonValue json = BJUtility.LoadBattleLog(PlayerInfo.GetInstance().GetGpId() + "_MsgCenter");
			// The lists are cleared after the load call and before parsing, so a save that holds
			// data replaces them instead of being appended to them.
			mBobiRecord.Clear();
			mPatientRecord.Clear();
			if(json != null && !json.IsNull())
			{
				JsonValue bobiLogContent = json.Get("bobiRecord");
				JsonValue patientLogContent = json.Get("patientRecord");
				mShowWindow = json.Get("isShowWindow").GetInt() == 1;
				// Entries are appended in stored order, and SaveRecord wrote them newest first, so
				// index 0 stays the newest entry.
				for(int i = 0; i < bobiLogContent.GetLength(); i++)
				{
					MsgRecordItem item = new MsgRecordItem();
					item.Init(bobiLogContent.Get(i));
					mBobiRecord.Add(item);
				}
				for(int i = 0; i < patientLogContent.GetLength(); i++)
				{
					MsgRecordItem item = new MsgRecordItem();
					item.Init(patientLogContent.Get(i));
					mPatientRecord.Add(item);
				}

			}
			else
			{
				// When nothing is stored, an empty log is written so later loads find the key.
				// This also stores the current mShowWindow.
				SaveRecord();
			}
		}
		catch (Exception e){
				if(PlatformMetaData.Instance.isDebugMode){
				throw e;
			}
		}
	}
}

/// <summary>
/// One log entry holds a list of message keys, optional reason and analysis keys, an icon string,
/// the record type and a game timestamp. Create fills it for a new event and Init fills it from
/// saved JSON. ToJson writes the same field names that Init reads.
/// </summary>
public class MsgRecordItem
{
	public long operaTime_ {get ; private set;}
	
	/// <summary>
	/// Localization key for the reason line. When it is empty, no reason line is shown.
	/// </summary>
	private string mReson;
	
	private string mAnalysis;
	
	/// <summary>
	/// For patient entries logged by MsgRecord this holds the patient config id as text. For
	/// hospital entries it is empty.
	/// </summary>
	public string mIcon;
	
	/// <summary>
	/// Index 0 is the template key and later entries are argument keys, as GetResult reads them.
	/// </summary>
	private List<string> mResultKeys = new List<string>();
	
	public RecordType type_{get ; private set;}
	
	public MsgRecordItem()
	{	
	}
	
	public void Create(List<string> result, string reason, string analysis, string icon, RecordType type)
	{
		operaTime_ = GameManager.GetInstance().GetCurrentTime();
			
		// The caller's list is stored itself, not copied, so the caller must not change it
		// afterwards.
		mResultKeys = result;
		mReson = reason;
		mAnalysis = analysis;
		mIcon = icon;
		type_ = type;
	}

	//解析操作时间；
	public void Init(JsonValue data)
	{
		// Reads back the fields ToJson writes. The type is stored as an integer and cast back to
		// RecordType.
		operaTime_ = data.Get("operaTime").GetLong();

		// The keys are cleared first, so calling Init on an item that already holds data replaces
		// its keys instead of adding to them.
		mResultKeys.Clear();
		for(int i = 0; i < data.Get("content").GetLength(); i ++)
		{
			mResultKeys.Add(data.Get("content").Get(i).GetString());
		}

		mReson = data.Get("reason").GetString();
		mAnalysis = data.Get("analysis").GetString();
		mIcon = data.Get("icon").GetString();
		type_ = (RecordType)data.Get("type").GetInt();
	}
	
	public JsonValue ToJson()
	{
		JsonValue json = new JsonValue();
		JsonValue content = JsonValue.Array();
		for (int i = 0; i < mResultKeys.Count; i++)
		{
			content.Add(mResultKeys[i]);
		}
		json.Add("operaTime", operaTime_);
		json.Add("content", content);
		json.Add("reason", mReson) ;
		json.Add("analysis", mAnalysis);
		json.Add("icon", mIcon);
		json.Add("type", (int)type_);
		
		return json;
	}

	/// <summary>
	/// With no keys this returns empty, and with one key it returns that key's text. Otherwise the
	/// first key's text is a format string and each later key is localized before it is inserted.
	/// For example, keys ["log_need_depatment", name] give Format(GetText("log_need_depatment"),
	/// GetText(name)).
	/// </summary>
	public string GetResult()
	{
		if (mResultKeys.Count == 0)
		{
			return string.Empty;
		}
		
		if (mResultKeys.Count == 1)
		{
			return LanguageManager.GetInstance().GetText(mResultKeys[0]);
		}
		
		string resultKey = mResultKeys[0];
		string[] param = new string[mResultKeys.Count -1];
		// param[i] takes key i+1, so key 1 fills {0}, key 2 fills {1}, and so on.
		for (int i = 0; i < mResultKeys.Count - 1; i++)
		{
			param[i] = GetText(mResultKeys[i+1]);
		}
		return string.Format(LanguageManager.GetInstance().GetText(mResultKeys[0]), param);
	}
	
	private string GetText(string key)
	{
		return LanguageManager.GetInstance().GetText(key);
	}
	
	/// <summary>
	/// Returns empty when there is no reason key. Otherwise it joins the localized "reason" label
	/// and the localized reason text with GlobalFormat.GetColon.
	/// </summary>
	public string GetReason()
	{
		if (string.IsNullOrEmpty(mReson))
			return string.Empty;
		
		return GlobalFormat.GetColon(GetText("reason"),GetText(mReson));
	}
	
	/// <summary>
	/// Works like GetReason, but uses the "analysis" label and key.
	/// </summary>
	public string GetAnalysis()
	{
		if (string.IsNullOrEmpty(mAnalysis))
			return string.Empty;
		
		return GlobalFormat.GetColon(GetText("analysis"),GetText(mAnalysis));		
	}
}
