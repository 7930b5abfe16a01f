/*
 * Singleton that decides when to offer a clerk promotion. Game events call CallRubbish, CallQueue,
 * CallDead or CallCure, each of which returns early while the player is below the opening level or
 * a promotion is already running, picks a clerk the player lacks, and lets Process count the event
 * per sale type until the configured threshold, at which point it asks the server to open a
 * promotion. The server's reply replaces PromoteInfo and, if the per-clerk record allows, opens
 * WorkerSaleController. Records persist to a JSON file per area id, and counters appear only once
 * player info has arrived, so Init must have registered its listener first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//多工
public class WorkerSaleManager : BaseManager, IBaseManager
{
	
	protected static WorkerSaleManager instance;
	/// <summary>
	/// The last area id is appended, so each area keeps its own record file.
	/// </summary>
	private const string RECORD_FILE_NAME = "WorkerPromoteRecord_";		//角色促销记录文件

    /// <summary>
    /// Process ignores types without an entry, so no event counts until NetLoadInfo seeds this
    /// dictionary.
    /// </summary>
    private Dictionary<workerSaleType, int> workerCountDic = new Dictionary<workerSaleType, int>();
	private PromoteInfo mPromoteInfo = new PromoteInfo();
	private Dictionary<int, WorkerPromoteRecord> promoteRecordDic = new Dictionary<int, WorkerPromoteRecord>();
	
	public static WorkerSaleManager GetInstance()
	{
		if (instance == null)
		{
			instance = new WorkerSaleManager();
		}
		return instance;
	}
	
	public override IEnumerator Init()
    {
		LoadRecord();
		EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", NetLoadInfo);
        yield return 0;
    }
	
	private void LoadRecord()
	{
		promoteRecordDic.Clear();
		var areaId = SessionManager.GetInstance().GetLastAreaId();
		JsonValue json = BJUtility.ReadJsonFromFile(RECORD_FILE_NAME + areaId);
		// A missing or null file leaves the records empty.
		if (json == null || json.IsNull())
		{
			return;
		}
		for (int i = 0; i < json.GetLength(); i++)
		{
			WorkerPromoteRecord record = new WorkerPromoteRecord(json.Get(i));
			// A later entry with the same workerId replaces an earlier one.
			promoteRecordDic[record.workerId] = record;
		}
	}
	
	//////////////////////////////////////////////////////////////角色促销记录//////////////////////////////////////////////////
	private bool CheckAndRecordWorkerPromotion(int workerId)
	{
		// Returns whether the promotion for this worker may be shown: an unknown worker gets a new
		// record and is allowed, a known one only when its record permits, and both allowed paths
		// save the file at once.
		if (promoteRecordDic.ContainsKey(workerId))
		{
			if (promoteRecordDic[workerId].CanShowWokerPromotion())
			{
				promoteRecordDic[workerId].ResetLastPromoteTime();
				SaveRecord();
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			promoteRecordDic[workerId] = new WorkerPromoteRecord(workerId);
			SaveRecord();
			return true;
		}
	}
	
	private void SaveRecord()
	{
		JsonValue json = JsonValue.Array();
		foreach (WorkerPromoteRecord record in promoteRecordDic.Values)
		{
			json.Add(record.ToJson());
		}
		// The whole dictionary is rewritten on each save, to the file for the current last area
		// id.
		BJUtility.WriteJsonToFile(json, RECORD_FILE_NAME + SessionManager.GetInstance().GetLastAreaId());
	}
	
    public override void Clear()
	{
		// Only the listener is removed; records, counters and the promotion stay.
		EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", NetLoadInfo);
	}

    public override void ClearData()
    {
        // Counters disappear until the next player-info event seeds them again at zero.
        workerCountDic.Clear();
    }

    private void NetLoadInfo(JsonValue json)
    {
		// The promotion is replaced only when the payload has one; otherwise the previous info is
		// kept.
		if (!json.Get("eliteWorkerPromotion").IsNull())
		{
			mPromoteInfo.Init(json.Get("eliteWorkerPromotion"));
		}

        // Seeds counters for enum values 0 to 3 without touching existing counts, so repeated
        // player-info events keep progress.
        for (int i = 0; i < 4; i++)
        {
            var type = (workerSaleType)i;
            if (!workerCountDic.ContainsKey(type))
            {
                workerCountDic.Add(type, 0);
            }
        }
    }

    public void CallRubbish()
    {
        // Each Call method applies the same gates in order: opening level, running promotion, then
        // clerk ownership or eligibility.
        if (CheckLevel()) { return; }
        if (IsHavePromote()) { return; }
        if (ClerkManager.GetInstance().IsHasElite(23023)) { return; }
        Process(workerSaleType.rabbish, 23023);
    }
    public void CallQueue(int progressId)
    {
        if (CheckLevel()) { return; }
        if (IsHavePromote()) { return; }
        //{引导, 喷泉 ,蓝色}
        var type = BuildingManager.GetInstance().GetBuildingConfig((QuavaNixObjType)progressId).worker;
        // Candidates stay eligible only if not owned and if their config type matches the
        // building's worker type; one of them is picked uniformly at random.
        var list = new List<int>{22015, 21011, 22014};
        var listTemp = new List<int>();
        for (int i = 0; i < list.Count; i++)
        {
            if (!ClerkManager.GetInstance().IsHasElite(list[i]))
            {
                var config = ClerkManager.GetInstance().GetSuperClerkConfig(list[i]);

                if (config != null && (int)config.type == type)
                {
                    listTemp.Add(list[i]);
                }
            }
        }
        // With no eligible clerk the queue counter is not advanced.
        if (listTemp.Count <= 0)
        {
            BJDebug.LogWarning("no clerk can recruit!!");
            return;
        }
        var index = UnityEngine.Random.Range(0, listTemp.Count);
        Process(workerSaleType.queue, listTemp[index]);
    }
    public void CallDead()
    {
        if (CheckLevel()) { return; }
        if (IsHavePromote()) { return; }
        if (ClerkManager.GetInstance().IsHasElite(22016)) { return; }
        Process(workerSaleType.dead, 22016);
    }
    public void CallCure()
    {
        if (CheckLevel()) { return; }
        if (IsHavePromote()) { return; }
        var list = new List<int> { 21012, 21013, 21010 };
        var listTemp = new List<int>();
        for (int i = 0; i < list.Count; i++)
        {
			if (!ClerkManager.GetInstance().IsHasElite(list[i]))
			{
				listTemp.Add(list[i]);
			}
        }
        // Unlike CallQueue, an empty list returns without a warning, and nothing is counted.
        if (listTemp.Count <= 0) { return; }
        var index = UnityEngine.Random.Range(0, listTemp.Count);
        Process(workerSaleType.cure, listTemp[index]);
    }

    public bool CheckLevel()
    {
        // True means the player is still below the opening level, so the callers stop.
        return (PlayerInfo.GetInstance().GetLevel() < GlobalConfig.GetInstance().openPromoteLevel);
    }
    public void Process(workerSaleType saleType, int clerkId)
    {       	
        if (workerCountDic.ContainsKey(saleType))
        {
            workerCountDic[saleType]++;
            var curCount = GetPromoteCount(saleType);
            // With a threshold of 3, the third event requests a promotion; the counter is not
            // reset here, so each later event requests again once the IsHavePromote gate lets it
            // through.
            if (workerCountDic[saleType] >= curCount)
            {
                OpenPromote(clerkId);
            }
        }
    }
    public int GetPromoteCount(workerSaleType saleType)
    {
        switch (saleType)
        {
            case workerSaleType.cure:
                return GlobalConfig.GetInstance().curePromoteCount;
            case workerSaleType.dead:
                return GlobalConfig.GetInstance().deadPromoteCount;
            case workerSaleType.queue:
                return GlobalConfig.GetInstance().strollPromoteCount;
            case workerSaleType.rabbish:
                return GlobalConfig.GetInstance().rubbshPromoteCount;
            default:
                // Types without a configured count need 999 events.
                return 999;
        }
    }

    public void OpenPromote(int type)
    {
        // The parameter receives a clerk id from Process and is sent in the type field.
        var command = new SocketNetCommand(22113, OpenPromoteSuccess);
        command.AddField("type", type);
        SocketDelayManager.Instance.SendDelay(command, true);
    }

    private void OpenPromoteSuccess(JsonValue json)
    {
        // The server's promotion replaces the local one even if the record check then blocks the
        // panel.
        mPromoteInfo.Init(json.Get("updateEliteWorkerPromotion"));
		if (!CheckAndRecordWorkerPromotion(mPromoteInfo.goodType))
		{
			return;
		}
        if (MainUIController.instance != null)
        {
            // The main UI is updated only when it exists; the panel opens either way.
            MainUIController.instance.CheckActiveWorker(1);
        }
        WorkerSaleController.Create();
    }

    public bool IsHavePromote()
    {
		if (mPromoteInfo != null && !mPromoteInfo.IsEnd())
			return true;
		else
			return false;
    }

    public PromoteInfo GetPromoteInfo()
    {
        return mPromoteInfo;
    }   

    public void EndPromote()
    {
        // Ends the running promotion by setting its end time to the current game time.
        mPromoteInfo.SetEndTime(GameManager.GetInstance().GetCurrentTime());
    }
}
