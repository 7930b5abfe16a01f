/*
 * Keeps the clerk configuration tables and the player's clerks, spawns clerk objects into the
 * scene, and sends work, stop and prize commands over the socket. Init loads four JSON tables in
 * sequence. _NetFetch (run on the fetch_player_info event) or ResetWorkerJson stores the worker
 * and binding JSON. InitNetInfo then turns that JSON into clerk objects, building bindings and
 * waiting elite clerks, so it needs both of the earlier steps. Owned clerks are kept in
 * _mClerkInfo by uid and, when their type group exists, in _mClerkInfoListByType. Elite clerks not
 * yet hired live only in _notRecruitElite until RecruitEliteSuccess moves their config into
 * _hasRecruitElite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuavaNix;
using System.Linq;

public class ClerkManager : BaseManager, IBaseManager
{
	/// <summary>
	/// Table names passed to BJUtility.LoadJsonConfig by Init, one per configuration table.
	/// </summary>
	private readonly string _clerkConfig = "GameConfigWorker";
	private readonly string _clerkLevelConfig = "GameConfigWorkerLevel";
	private readonly string _skillLevelConfig = "GameConfigSkillLevel";
	private readonly string _studyHourConfig = "GameConfigStudyHour";

	protected static ClerkManager instance;

	// 医生护士配置表（键：职员类型）
	private Dictionary<QuavaNixObjType, ClerkConfig> _superClerkConfigByType = new Dictionary<QuavaNixObjType, ClerkConfig>();
	// 医生护士配置表（键：ID）
	private Dictionary<int, ClerkConfig> _clerkConfigDic = new Dictionary<int, ClerkConfig>();
	// 等级配置表
	private Dictionary<int, ClerkLevelConfig> _clerkConfigLevelDic = new Dictionary<int, ClerkLevelConfig>();
	// 医生护士配置表
	private Dictionary<int, ClerkConfig> _superClerkConfigDic = new Dictionary<int, ClerkConfig>();
	// 技能解锁等级配置表
	private Dictionary<int, SkillLevelConfig> _skillLevelConfigDic = new Dictionary<int, SkillLevelConfig>();
	// 解锁时间配置表
	private List<StudyInfoConfig> _studyInfoConfig = new List<StudyInfoConfig>();

	// 职员数据表
	private Dictionary<string, ClerkInfo> _mClerkInfo = new Dictionary<string, ClerkInfo>();

	// 按照职业分组的职员数据表
	private Dictionary<ClerkType, List<ClerkInfo>> _mClerkInfoListByType = new Dictionary<ClerkType, List<ClerkInfo>>();

	/// <summary>
	/// Configs of elite clerks already hired. InitNetInfo skips these when it spawns waiting
	/// elites.
	/// </summary>
	private HashSet<ClerkConfig> _hasRecruitElite = new HashSet<ClerkConfig>();
	/// <summary>
	/// Spawned elite clerks waiting to be hired. Their list order sets their queue positions in
	/// GetEliteClerkWaitPos and the choice made in GetDefaultNotRecruitClerk.
	/// </summary>
	private List<QuavaNix.QuavaNixClerk> _notRecruitElite = new List<QuavaNix.QuavaNixClerk>();

	/// <summary>
	/// _bindJson maps building uids to clerk uids and is replaced on every fetch. _jsonCache holds
	/// the worker array read by InitNetInfo.
	/// </summary>
	private JsonValue _bindJson;
	private JsonValue _jsonCache;

	public ClerkManager()
	{

	}

	public static ClerkManager GetInstance()
	{
		if (instance == null)
		{
			instance = new ClerkManager();
		}
		return instance;
	}

	public override void BaseInit()
	{
		// Removing the listener before adding it keeps repeated BaseInit calls from stacking
		// handlers, as long as RemoveListener drops an existing registration.
		EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", _NetFetch);
		EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", _NetFetch);
	}

	private void _NetFetch(JsonValue json)
	{
		_bindJson = json.Get("departmentBindInfo");
		// A worker array that is already cached, for example one set by ResetWorkerJson, is kept.
		// Only ClearData nulling _jsonCache lets the next fetch replace it.
		if (_jsonCache == null)
			_jsonCache = json.Get("workerInfo");
	}

	public void ResetWorkerJson(JsonValue json)
	{
		_jsonCache = json;
	}

	/// <summary>
	/// 精英员工招聘成功
	/// </summary>
	public void RecruitEliteSuccess(QuavaNixClerk clerk)
	{
		// Moves the clerk from the waiting list to the hired set. An error is logged if the clerk
		// was not waiting or if its config was already recorded as hired.
		if(!_notRecruitElite.Remove(clerk))
		{
			Debug.LogError("wrong");
		}
		if(!_hasRecruitElite.Add(clerk.data.config))
		{
			Debug.LogError("wrong");
		}
	}

	/// <summary>
	/// 雇佣过此人或者拥有此人奖励
	/// </summary>
	public bool IsHasElite(int eliteId)
	{
		// Owning the elite's gift counts whether or not any elite is hired yet.
		if (IsHaveGift(eliteId))
		{
			return true;
		}
		foreach (var item in _hasRecruitElite)
		{
			if (item.id == eliteId)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 提问是否拥有精英员工昵称推送奖励
	/// </summary>
	public bool IsHaveGift(int configId)
	{
		GiftInfo gift = ShopManager.GetInstance().GetGiftInfo();
		if (gift == null) return false;
		// Only the first reward item of the gift is checked. A type of 400123 matches configId
		// 123.
		int id = (int)gift.reward.GetItems()[0].type;
		if (configId == id - 400000) return true;
		return false;
	}

	/// <summary>
	/// Creates the empty doctor, nurse and cleaner groups. CreateAClerk adds a clerk to its group
	/// only when the group already exists, so this must run before clerks are created.
	/// </summary>
	private void InitTypeGroupClerk()
	{
		if (!_mClerkInfoListByType.ContainsKey(ClerkType.Doctor))
		{
			_mClerkInfoListByType[ClerkType.Doctor] = new List<ClerkInfo>();
		}
		if (!_mClerkInfoListByType.ContainsKey(ClerkType.Nurse))
		{
			_mClerkInfoListByType[ClerkType.Nurse] = new List<ClerkInfo>();
		}
		if (!_mClerkInfoListByType.ContainsKey(ClerkType.Cleaner))
		{
			_mClerkInfoListByType[ClerkType.Cleaner] = new List<ClerkInfo>();
		}
	}

	public Dictionary<string, ClerkInfo>.ValueCollection GetAllClerkInfo()
	{
		return _mClerkInfo.Values;
	}

	public Dictionary<string, ClerkInfo> GetClerkInfos()
	{
		return _mClerkInfo;
	}

	/// <summary>
	/// Requires Init to have loaded the config tables and _jsonCache to hold the worker array. A
	/// null cache throws on GetLength.
	/// </summary>
	public void InitNetInfo()
	{
		InitTypeGroupClerk();
		
		for (int i = 0; i < _jsonCache.GetLength(); i++)
		{
			JsonValue json = _jsonCache.Get(i);
			ClerkConfig config = GetClerkConfigData(json.Get("configId").GetInt());
			Vector2 position;
			// The spawn position comes from the clerk's building. With no building id, a random
			// free position is used. A wall building uses its exit converted by
			// ExchangeAMinomexPosToBMinomexPos, and any other building uses its gridPos.
			if (System.String.IsNullOrEmpty(json.Get("buildId").GetString()))
			{
				position = QuavaNix.QuavaNixDataManager.instance.GetRandomAvailablePosition(new Vector2i (999, 999));
			}
			else
			{
				BuildingInfo bInfo = BuildingManager.GetInstance().GetMyBuildingInfo(json.Get("buildId").GetString());
				if (bInfo.building is QuavaNix.QuavaNixWallBuilding)
				{
					QuavaNix.QuavaNixWallBuilding wallBuilding = (QuavaNix.QuavaNixWallBuilding)bInfo.building;
					position = QuavaNix.QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(wallBuilding, QuavaNix.QuavaNixObjManager.instance, wallBuilding.exit);
				}
				else
				{
					position = bInfo.building.gridPos;
				}
			}
			// Elite configs are recorded before the loop ends, so the elite spawning after the
			// loop leaves out clerks the player already owns.
			if (config.isElite > 0)
			{
				_hasRecruitElite.Add(config);
			}
			// Saved clerks are created in the Down state with AI turned off.
			QuavaNixClerk clerk = CreateAClerk(config.quavaNixType, json, position, true);

			if (json.HasKey("studyInfo") && json.Get("studyInfo").HasKey("skillId"))
			{
				JsonValue studyJson = json.Get("studyInfo");
				// Progress is capped at the full study length. With begin 1000 and end 4600,
				// studyTimes is 3600. At time 2000, 1000 seconds have been studied. At time 5000
				// the value is capped to 3600.
				int studyTimes = studyJson.Get("studyEndTime").GetInt() - studyJson.Get("studyBeginTime").GetInt();
				var nowStudyTimes = (int)(GameManager.GetInstance ().GetCurrentTime () - studyJson.Get("studyBeginTime").GetInt());
				int alreadyStudyTimes = 0;
				if (nowStudyTimes > studyTimes) {
					alreadyStudyTimes = studyTimes;
				} else {
					alreadyStudyTimes = nowStudyTimes;
				}
				clerk.data.SetAlreadyStudyTime (alreadyStudyTimes);
				BJDebug.Log ("----------------------------alreadyStudyTimes-------------------------------------------" + alreadyStudyTimes);
				clerk.data.SetStudyTime (studyTimes);
				var masteryItems = clerk.data.skillInfo.GetMasteryInfoIsArr();
				int index = 0;
				int neetFindId = studyJson.Get("skillId").GetInt();
				// Finds the mastery entry whose buildId equals the saved skillId. When nothing
				// matches, index ends at Count and the study index is not set.
				for (; index < masteryItems.Count; index++) {
					if (neetFindId == (int) masteryItems[index].buildId) {
						break;
					}
				}
				if (index != masteryItems.Count) {
					clerk.data.SetStudyIndex(index);
				}
			}
		}

		if (_bindJson != null)
		{
			// Rebuilds the binding map from scratch. Each key is a building uid, and its value is
			// the uid of the clerk bound to that building.
			VirtualHospitalManagerSystem.HospitalManagerSystem.instance.ClearBindMap(true);
			string[] bindKeys = _bindJson.GetKeys();
			// If a clerk lookup, building lookup or cast throws, the remaining keys are not bound,
			// and InitNetInfo goes on to spawn elite clerks.
			try
			{
				for (int i = 0; i < bindKeys.Length; i++)
				{
					VirtualHospitalManagerSystem.HospitalManagerSystem.instance.BindClerkToBuilding(
						_mClerkInfo[_bindJson.Get(bindKeys[i]).GetString()].clerk,
						(QuavaNixUsefulBuilding)BuildingManager.GetInstance().GetMyBuildingInfo(bindKeys[i]).building,
						true);
				}
			}
			catch
			{
			}
		}

		// Spawns one waiting elite for each elite config the player has not hired, in the order
		// the dictionary enumerates them.
		foreach (var item in _superClerkConfigDic.Values)
		{
			if (_hasRecruitElite.Contains(item))
			{
				continue;
			}
			CreateAEliteClerk(item.quavaNixType);
		}
	}

	/// <summary>
	/// Loads the study hour, skill level, clerk level and clerk tables in that order, yielding
	/// between them. A missing table ends the coroutine, so the tables after it stay empty.
	/// </summary>
	public override IEnumerator Init()
	{
		JsonValue jsonCongfig = BJUtility.LoadJsonConfig(_studyHourConfig);
		if (jsonCongfig == null || jsonCongfig.IsNull())
		{
			yield break;
		}
		jsonCongfig = jsonCongfig.Get("root");
		for (int i = 0, max = jsonCongfig.GetLength(); i < max; i++)
		{
			JsonValue json = jsonCongfig.Get(i);

			StudyInfoConfig data = new StudyInfoConfig(json);
			_studyInfoConfig.Add(data);
		}
		yield return 1;

		jsonCongfig = BJUtility.LoadJsonConfig(_skillLevelConfig);
		if (jsonCongfig == null || jsonCongfig.IsNull())
		{
			yield break;
		}
		jsonCongfig = jsonCongfig.Get("root");
		for (int i = 0, max = jsonCongfig.GetLength(); i < max; i++)
		{
			JsonValue json = jsonCongfig.Get(i);

			SkillLevelConfig data = new SkillLevelConfig(json);
			_skillLevelConfigDic[data.level] = data;
		}
		yield return 1;

		jsonCongfig = BJUtility.LoadJsonConfig(_clerkLevelConfig);
		if (jsonCongfig == null || jsonCongfig.IsNull())
		{
			yield break;
		}
		jsonCongfig = jsonCongfig.Get("root");
		for (int i = 0, max = jsonCongfig.GetLength(); i < max; i++)
		{
			JsonValue json = jsonCongfig.Get(i);

			ClerkLevelConfig data = new ClerkLevelConfig(json);
			_clerkConfigLevelDic[data.level] = data;
		}
		// Step experience is refreshed only after the whole level table is filled, not row by row.
		foreach (var item in _clerkConfigLevelDic.Values)
		{
			item.RefreshStepExp();
		}
		yield return 1;

		jsonCongfig = BJUtility.LoadJsonConfig(_clerkConfig);
		if (jsonCongfig == null || jsonCongfig.IsNull())
		{
			yield break;
		}
		jsonCongfig = jsonCongfig.Get("root");
		for (int i = 0, max = jsonCongfig.GetLength(); i < max; i++)
		{
			JsonValue json = jsonCongfig.Get(i);

			ClerkConfig data = new ClerkConfig(json);
			_clerkConfigDic[data.id] = data;
			// Elite rows are also indexed by id and by object type. A later elite row with the
			// same object type replaces an earlier one in _superClerkConfigByType.
			if (data.isElite > 0)
			{
				_superClerkConfigDic[data.id] = data;
				_superClerkConfigByType[data.quavaNixType] = data;
			}
		}
		yield return 1;
	}

	/// <summary>
	/// Empties only the configuration tables. Player clerks are cleared by ClearData.
	/// </summary>
	public override void Clear()
	{
		_clerkConfigDic.Clear();
		_clerkConfigLevelDic.Clear();
		_superClerkConfigDic.Clear();
		_superClerkConfigByType.Clear();
		_skillLevelConfigDic.Clear();
		_studyInfoConfig.Clear();
	}

	/// <summary>
	/// _bindJson is left as it is here, and the next fetch replaces it.
	/// </summary>
	public override void ClearData()
	{
		_hasRecruitElite.Clear();
		_mClerkInfo.Clear();
		_mClerkInfoListByType.Clear();
		_notRecruitElite.Clear();
		_jsonCache = null;
	}

	/// <summary>
	/// A level that is not in the table gives 0 experience.
	/// </summary>
	public int GetClerkLevelExp(int level)
	{
		if (_clerkConfigLevelDic.ContainsKey(level))
		{
			return _clerkConfigLevelDic[level].totalExp;
		}
		return 0;
	}

	public int GetClerkStepExp(int level)
	{
		if (_clerkConfigLevelDic.ContainsKey(level))
		{
			return _clerkConfigLevelDic[level].stepExp;
		}
		return 0;
	}

	/// <summary>
	/// Assumes level keys run from 1 to Count with no gaps. Returns the last level whose total
	/// experience is reached, e.g. totals {1:0, 2:100, 3:300} and 150 give 2. Experience past the
	/// last level gives the last level, and experience below level 1 gives 0.
	/// </summary>
	public int GetLevelByTotalExp(int totalExp)
	{
		int result = 0;
		for (int i = 1; i <= _clerkConfigLevelDic.Count; i++)
		{
			if (totalExp < _clerkConfigLevelDic[i].totalExp)
			{
				result = i - 1;
				return result;
			}
		}
		return _clerkConfigLevelDic.Count;
	}

	public SkillLevelConfig GetSkillLevelConfig(int level)
	{
		if (_skillLevelConfigDic.ContainsKey(level))
		{
			return _skillLevelConfigDic[level];
		}
		return null;
	}

	public List<StudyInfoConfig> GetSkillStudyHourConfig()
	{
		return _studyInfoConfig;
	}

	/// <summary>
	/// Scans entries in the dictionary's enumeration order and returns the level before the first
	/// one whose exp exceeds exps. When none exceeds it, the level stored under key Count - 1 is
	/// returned if present, otherwise 0.
	/// </summary>
	public int GetSkillLevelOfExps(int exps)
	{
		foreach (var item in _skillLevelConfigDic.Values)
		{
			if (exps < item.exp)
			{
				return item.level - 1;
			}
		}
		if (_skillLevelConfigDic.ContainsKey(_skillLevelConfigDic.Count - 1))
		{
			return _skillLevelConfigDic[_skillLevelConfigDic.Count - 1].level;
		}
		return 0;
	}

	public int GetNotRecruitEliteNum()
	{
		return _notRecruitElite.Count;
	}

	/// <summary>
	/// Queues waiting elites in a column below the assist object, 3 cells apart, with the last
	/// clerk in the list at the assist position. With 3 waiting, index 0 gets gridPos - (0, 6).
	/// </summary>
	public Vector2i GetEliteClerkWaitPos(QuavaNixClerk clerk)
	{
		int index = _notRecruitElite.IndexOf(clerk);
		return QuavaNixObjManager.instance.assistObj.gridPos - new Vector2i(0, 3) * (_notRecruitElite.Count - index - 1);
	}

	/// <summary>
	/// An unknown id logs a message and falls back to config 21001, which throws if that entry was
	/// not loaded.
	/// </summary>
	public ClerkConfig GetClerkConfigData(int clerkId)
	{
		if (_clerkConfigDic.ContainsKey(clerkId))
		{
			return _clerkConfigDic[clerkId];
		}
		BJDebug.Log("--------------------------------------the clerk'config data don't be fund !-------------------------------------");
		return _clerkConfigDic[21001];
	}

	/// <summary>
	/// The indexer throws for a type whose group InitTypeGroupClerk has not created.
	/// </summary>
	public List<ClerkInfo> GetClerkInfoList(ClerkType type)
	{
		return _mClerkInfoListByType[type];
	}

	public ClerkInfo GetClerkInfo(string uid)
	{
		if (_mClerkInfo.ContainsKey(uid))
		{
			return _mClerkInfo[uid];
		}
		BJDebug.Log("--------------------------------------the clerk'info data don't be fund !-------------------------------------");
		return null;
	}
	
	/// <summary>
	/// The group entry is removed first because its type is read from the info that is then dropped
	/// from _mClerkInfo. An unknown uid does nothing.
	/// </summary>
	public void RemoveAClerk(string uid)
	{
		if (_mClerkInfo.ContainsKey(uid))
		{
			RemoveTypeGroupAClerk(uid, GetClerkInfo(uid).config.type);
			_mClerkInfo.Remove(uid);
		}
	}

	private void RemoveTypeGroupAClerk(string uid, ClerkType type)
	{
		List<ClerkInfo> tempList = _mClerkInfoListByType[type];
		for(int i = 0; i < tempList.Count; i ++){
			if(tempList[i].uId == uid){
				BJDebug.Log ("----------解雇--移除本地职员数据 Name---------------" +  tempList[i].name);
              	tempList.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// Throws when no elite is waiting.
	/// </summary>
	public QuavaNixClerk GetFirstNotRecruitClerk()
	{
		return _notRecruitElite[0];
	}

	public QuavaNixClerk GetNotRecruitClerkByType(QuavaNixObjType type)
	{
		for(int i = 0; i < _notRecruitElite.Count; i++)
		{
			if (_notRecruitElite[i].objType == type)
			{
				return _notRecruitElite[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Picks the third waiting elite, or the last one when fewer than three are waiting. With 2
	/// waiting, index is 1. With none waiting, index is -1 and the list access throws.
	/// </summary>
	public QuavaNixClerk GetDefaultNotRecruitClerk(out int index)
	{
		index = 2;
		if (_notRecruitElite.Count - 1 < 2)
		{
			index = _notRecruitElite.Count - 1;
		}
		return _notRecruitElite[index];
	}

	public int GetNotRecruitEliteCount()
	{
		return _notRecruitElite.Count;
	}

	public int GetMyTotalClerkNum()
	{
		return _mClerkInfo.Count;
	}

	public ClerkConfig GetSuperClerkConfig(int clerkId)
	{
		if (_superClerkConfigDic.ContainsKey(clerkId))
		{
			return _superClerkConfigDic[clerkId];
		}
		BJDebug.Log("-------------------------------------the clerk'config data don't be fund !---------------------------------");
		return null;
	}

	public ClerkConfig GetSuperClerkConfig(QuavaNixObjType type)
	{
		if (_superClerkConfigByType.ContainsKey(type))
		{
			return _superClerkConfigByType[type];
		}
		return null;
	}

	Coroutine moveCoroutine;
	/// <summary>
	/// With dontAddBox, every waiting elite is told to move at once and gets no collider. Otherwise
	/// the elites move one by one through MoveForChooseOneByOne. The coroutine handle is kept so
	/// AskEliteClerkReturnToBornPos can stop it.
	/// </summary>
	public void AskEliteClerkMoveForChoose(bool dontAddBox = false)
	{
		if (dontAddBox)
		{
			for (int i = 0; i < _notRecruitElite.Count; i++)
			{
				BehaviorTree.BehaviorMessageCenter.instance.SendMessage(_notRecruitElite[i],
					new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.GO_FOR_CHOOSE), false);
			}
		}
		else
		{
			moveCoroutine = GameManager.GetInstance().StartCoroutine(MoveForChooseOneByOne());
		}
	}

	/// <summary>
	/// Each elite gets a clicking BoxCollider 0.3 seconds after its move message. A 50 by 80 box is
	/// centered 20 units up.
	/// </summary>
	IEnumerator MoveForChooseOneByOne()
	{
		for (int i = 0; i < _notRecruitElite.Count; i++)
		{
			BehaviorTree.BehaviorMessageCenter.instance.SendMessage(_notRecruitElite[i],
				new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.GO_FOR_CHOOSE), false);
			yield return new WaitForSeconds(0.3f);
			BoxCollider box = _notRecruitElite[i].gameObject.AddComponent<BoxCollider>();
			box.size = new Vector3(50, 80, 1);
			box.center = new Vector3(0, 20, 0);
		}
	}

	/// <summary>
	/// The staggered coroutine is stopped first so that no collider is added after the colliders
	/// are removed below.
	/// </summary>
	public void AskEliteClerkReturnToBornPos()
	{
		if (moveCoroutine != null)
		{
			GameManager.GetInstance().StopCoroutine(moveCoroutine);
		}
		for (int i = 0; i < _notRecruitElite.Count; i++)
		{
			BoxCollider box = _notRecruitElite[i].gameObject.GetComponent<BoxCollider>();
			if (box != null)
			{
				GameObject.DestroyImmediate(box);
			}
			BehaviorTree.BehaviorMessageCenter.instance.SendMessage(_notRecruitElite[i],
				new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.RETURN_TO_BORN_BUILDING), false);
		}
	}

	/// <summary>
	/// Spawns the clerk at the scene point under the center of the viewport.
	/// </summary>
	public QuavaNixClerk CreateAClerk(QuavaNixObjType type, ClerkInfo info)
	{
		return CreateAClerk(type, info, QuavaNixUtility.ExchangeViewportPosToMinomexPos (new Vector2(0.5f, 0.5f)));
	}

	/// <summary>
	/// Registers the data only and creates no scene object. Unlike the other overloads, a missing
	/// type group throws here, and a duplicate uid throws on Dictionary.Add.
	/// </summary>
	public void CreateAClerk(ClerkInfo clerkInfo)
	{
		_mClerkInfo.Add(clerkInfo.uId, clerkInfo);
		_mClerkInfoListByType[clerkInfo.config.type].Add(clerkInfo);
	}

	/// <summary>
	/// Builds ClerkInfo from JSON through InitMyInfo on the new object. A clerk spawned down has
	/// its AI off, banNetWhenDown set and the Down state. Otherwise it starts Up.
	/// </summary>
	public QuavaNixClerk CreateAClerk(QuavaNixObjType type, JsonValue json, Vector2 pos, bool isDown = false)
	{
		QuavaNixObj obj = QuavaNixUtility.CreateObj(
			"Clerk/" + type.GetInt (),
            QuavaNixObjManager.instance.objParent,
            pos);
		obj.name = type.ToString();
		QuavaNixClerk data = (QuavaNixClerk)obj;
		ClerkInfo clerkInfo = data.InitMyInfo(json);
		_mClerkInfo.Add(clerkInfo.uId, clerkInfo);

		if (isDown)
		{
			data.ChangedAIState(false);
			data.data.banNetWhenDown = true;
			data.data.UpdateState(QuavaNixObjState.Down);
		}
		else
		{
			data.data.UpdateState(QuavaNixObjState.Up);
		}

		if (_mClerkInfoListByType.ContainsKey(clerkInfo.config.type))
		{
			_mClerkInfoListByType[clerkInfo.config.type].Add(clerkInfo);
		}
		
		return data;
	}

	/// <summary>
	/// Waiting elites appear at eliteBornPos and are not added to _mClerkInfo or any type group.
	/// They are tracked only in _notRecruitElite.
	/// </summary>
	public QuavaNixClerk CreateAEliteClerk(QuavaNixObjType type)
	{
		QuavaNixObj obj = QuavaNixUtility.CreateObj(
			"Clerk/" + type.GetInt(),
			QuavaNixObjManager.instance.objParent,
			QuavaNixDataManager.instance.eliteBornPos);
		obj.name = type.ToString();
		QuavaNixClerk data = (QuavaNixClerk)obj;

		data.JustDown();
		_notRecruitElite.Add(data);

		return data;
	}

	/// <summary>
	/// Links the existing info and the new object both ways. While the guide runs, the object is
	/// named after the clerk's config type instead of the object type.
	/// </summary>
	public QuavaNixClerk CreateAClerk(QuavaNixObjType type, ClerkInfo info, Vector2 pos, bool isDown = false)
	{
		QuavaNixObj obj = QuavaNixUtility.CreateObj(
			"Clerk/" + type.GetInt (),
            QuavaNixObjManager.instance.objParent,
            pos);
    	if (GuideManager.GetInstance().IsGuiding())
		{
			obj.name = info.config.type.ToString();
		}
		else
		{
			obj.name = type.ToString();
		}
		
		QuavaNixClerk data = (QuavaNixClerk)obj;
		info.BindClerk(data);
		data.data = info;
		_mClerkInfo.Add(info.uId, info);

		if (isDown)
		{
			data.ChangedAIState(false);
			data.data.banNetWhenDown = true;
			data.data.UpdateState(QuavaNixObjState.Down);
		}
		else
		{
			data.data.UpdateState(QuavaNixObjState.Up);
		}

		if (_mClerkInfoListByType.ContainsKey(info.config.type))
		{
			_mClerkInfoListByType[info.config.type].Add(info);
		}
		
		return data;
	}

	public void UpdataClerkInfo(JsonValue json)
	{
		// The worker id is turned into a dictionary key by concatenating the JsonValue with an
		// empty string. Unknown ids and null JSON are ignored.
		if(json != null && !json.Get("workerId").IsNull() && _mClerkInfo.ContainsKey(json.Get("workerId")+""))
		{
			ClerkInfo clerk = _mClerkInfo[json.Get("workerId")+""];
			// The server sends total experience, and the stored exp is what lies beyond the
			// current level's total. A total of 350 at a level whose total is 300 gives 50.
			clerk.exp = json.Get("exp").GetInt() - GetClerkLevelExp(clerk.level);

			MainLineManager.GetInstance().AddMainLineValue(7, clerk.level);
		}
    }

	/// <summary>
	/// -100 marks a call with no study. Only other values add the skill fields, and the buildId
	/// parameter is sent as skillId.
	/// </summary>
	public void StartWork(QuavaNixClerk clerk, int buildId = -100, int time = -100)
	{
		if (BuildingManager.GetInstance().GetMyBuildingInfo(clerk.mBuilding.data.uid).config.id == 13001)
		{
			MainLineManager.GetInstance().AddMainLineValue(9);
		}
		SocketNetCommand command = new SocketNetCommand(22104, _SuccessFun, null);
		command.AddField("workerId", clerk.data.uId);
		command.AddField("buildId", clerk.mBuilding.data.uid);
		command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
		command.AddField("energy", clerk.data.energy);
		if (buildId != -100)
		{
			command.AddField("skillId", buildId);
			// Seconds become whole hours by integer division: 7200 gives 2 and 5400 gives 1.
			command.AddField("studyHour", time / 3600);
		}
		SocketDelayManager.Instance.SendDelay(command, false);
	}

	public void StopWork(QuavaNixClerk clerk)
	{
		// Clerks that are unknown or not in a building are skipped. Because myBuildId is emptied
		// at the end, a second call does nothing.
		if (!_mClerkInfo.ContainsKey(clerk.data.uId) || string.IsNullOrEmpty(clerk.data.myBuildId))
		{
			return;
		}
		// Only working, resting or studying clerks are switched to Move. Other states keep their
		// current state.
		if (clerk.data.currentState == QuavaNixObjState.Work ||
			clerk.data.currentState == QuavaNixObjState.Rest ||
			clerk.data.currentState == QuavaNixObjState.Study)
		{
			clerk.data.UpdateState(QuavaNixObjState.Move);
		}

		SocketNetCommand command = new SocketNetCommand(22105, _SuccessFun, null);
		command.AddField("workerId", clerk.data.uId);
		command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
		command.AddField("energy", clerk.data.energy);
		command.AddField("buildId", clerk.data.myBuildId);
		
		// 技能学习
		if (clerk.data.isSpeedStudy())
		{
			clerk.data.SetSpeedStudy(false);
			BJDebug.Log("====================离开科室===================加速学习======================================");
			float timePerDimond = GlobalConfig.GetInstance().speedUpStudyTimePerDiamond * 1f;
			float leftTime = clerk.data.GetStudyTime() - clerk.data.GetTimeCounter();
		    // Diamonds are charged for the study time left, rounded up. At 60 seconds per diamond
		    // with 150 seconds left, 2.5 becomes 3.
		    int needDimond = Mathf.CeilToInt(1f/timePerDimond*leftTime);

		    RewardInfo info = new RewardInfo();
		    KnapsackItem item = new KnapsackItem(KnapsackType.Diamond, needDimond);
		    info.AddCostItem(item);
		    KnapsackManager.GetInstance().ProcessCurrency(info, true);

			command.AddField("speedUp", 1);
		}

		SocketDelayManager.Instance.SendDelay(command, false);
		clerk.data.myBuildId = string.Empty;
	}

	/// <summary>
	/// Shared reply handler for commands 22104 and 22105. It ignores the reply.
	/// </summary>
	public void _SuccessFun(JsonValue json)
	{

	}

	/// <summary>
	/// Elite clerks cannot be fired. The fire_person broadcast happens before equipment is returned
	/// and before the clerk's state becomes Fired. The clerk stays in _mClerkInfo here.
	/// </summary>
	public void FireClerk(ClerkInfo info)
	{
		if (info.config.isElite > 0)
		{
			BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("cant_fire_elite_clerk"), true);
			return;
		}
		EventNotificationCenter.GetInstance().Broadcast<ClerkInfo>("fire_person", info);

		if (info.equipments.Count > 0)
		{
			EquipManager.GetInstance().AddEquipList(info.equipments);
		}
		info.clerk.OnFired();
		info.UpdateState(QuavaNixObjState.Fired);
	}

	/// <summary>
	/// Only checks that there are enough coins without deducting them. The charge is applied from
	/// the server reply in PrizeSuccess, so true means the request was sent.
	/// </summary>
	public bool PrizeClerk(ClerkInfo info)
	{
		if (!KnapsackManager.GetInstance().IsItemEnough(KnapsackType.Coin, PlayerInfo.GetInstance().GetCurrentWorkerReward(), false, null))
		{
			BasicWidgetFactory.GetInstance().CreateWeakTip(string.Format(LanguageManager.GetInstance().GetText("some_cost_not_enough"),
				KnapsackManager.GetInstance().GetItemName(KnapsackType.Coin)), true);
			return false;
		}
		SocketNetCommand command = new SocketNetCommand(22107, PrizeSuccess, null);
		command.AddField("workerId", info.uId);
		SocketDelayManager.Instance.SendDelay(command, true);
		return true;
	}

	private void PrizeSuccess(JsonValue json)
	{
		MainLineManager.GetInstance().AddMainLineValue(17);
		KnapsackManager.GetInstance().ProcessCurrency(json, true);
		JsonValue prizeInfo = json.Get("updateWorker");
		string workerId = prizeInfo.Get("workerId").GetString ();
		ClerkInfo targetInfo = GetClerkInfo (workerId);
		if (targetInfo != null) {
			targetInfo.mood.current = prizeInfo.Get ("mood").GetFloat ();
			targetInfo.isStrike = false;
			targetInfo.clerk.ReleaseHudState(PersonHudController.PersonState.Strike);
		}
		// prize_person is broadcast even when the worker is not found, in which case it carries
		// null.
		EventNotificationCenter.GetInstance().Broadcast<ClerkInfo>("prize_person", targetInfo);
	}

	public void AddAllClerkExp(int value)
	{
		foreach (ClerkInfo item in _mClerkInfo.Values)
		{
			// Cleaners never gain experience this way.
			if (item.config.type == ClerkType.Cleaner) continue;
			item.exp += value;
		}
	}
}
