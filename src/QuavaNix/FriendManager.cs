/*
 * Singleton holding the data of a friend's base while it is visited. Visit sends a socket request;
 * unless type is 1, the response is kept in the static j and a cloud transition then builds and
 * loads a VisitScene from it. StartVisit fills a patient cache through PatientManager once, clears
 * the building map and parses the friend's playerInfo into the properties here; IsVisiting reports
 * true until StopVisit drops that JSON. InitNetBuidling must run before InitNetClerk, since clerks
 * are placed by looking up their building in the map it fills, and RestoreAllPatient recreates the
 * cached patients and drops the cache.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuavaNix;

namespace QuavaNix
{
    public class FriendManager
    {
        /// <summary>
        /// Socket command id used by Visit.
        /// </summary>
        private const short VisitCommandId = 22901;

        private static FriendManager _instance = null;

        /// <summary>
        /// playerInfo of the friend being visited; non-null means a visit is active, and the
        /// building and clerk loaders read from it.
        /// </summary>
        private JsonValue _jsonCache = null;

        /// <summary>
        /// Null until StartVisit fills it; it is filled only while null and is consumed and nulled
        /// by RestoreAllPatient or Clear.
        /// </summary>
        private List<PatientInfo> _patientCache = null;

        /// <summary>
        /// Every loaded building by uid, collected or not; cleared on each StartVisit.
        /// </summary>
        private Dictionary<string, BuildingInfo> _mBuildingInfo = new Dictionary<string, BuildingInfo>();

        /// <summary>
        /// Unlocked plot ids read from plotsInfo, queried by IsUnlockArea.
        /// </summary>
        private List<int> _areaData = new List<int>();

        public static FriendManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FriendManager();
                }
                return _instance;
            }
        }

        public string name
        {
            get;
            private set;
        }

        public string gpId
        {
            get;
            private set;
        }

        public string icon
        {
            get;
            private set;
        }

        public int moneyTotal
        {
            get;
            private set;
        }

        public string societyId
        {
            get;
            private set;
        }

        public int score
        {
            get;
            private set;
        }

        /// <summary>
        /// Unlike the other properties, likeCount can be set from outside.
        /// </summary>
        public int likeCount
        {
            get;
            set;
        }

        public int exp
        {
            get;
            private set;
        }

        public int level
        {
            get;
            private set;
        }

        public int builderCount
        {
            get;
            private set;
        }

        public int myLikedCount
        {
            get;
            private set;
        }

        public int donateLv
        {
            get;
            private set;
        }

        public int donateProduceCoin
        {
            get;
            private set;
        }

        public long donateLastProduceCoinTime
        {
            get;
            private set;
        }
        public long donateNextStealTime
        {
            get;
            private set;
        }

		public int expBoxLv
		{
			get;
			private set;
		}

		public int expBoxProduceExp
		{
			get;
			private set;
		}
		
		public long expBoxLastProduceExpTime
		{
			get;
			private set;
		}

        public int curUseSceneSkinId
        {
            get;
            private set;
        }

        private void _InitFriendJson(JsonValue json)
        {
            // gpId sits at the top level of the response, beside playerInfo, while every other
            // field comes from playerInfo.
            gpId = json.Get("gpId").GetString();
            _jsonCache = json.Get("playerInfo");
            name = _jsonCache.Get("name").GetString();
            icon = _jsonCache.Get("icon").GetString();
            moneyTotal = _jsonCache.Get("moneyTotal").GetInt();
            // A null societyId becomes an empty string rather than null.
            if (_jsonCache.Get("societyId").IsNull())
            {
                societyId = String.Empty;
            }
            else
            {
                societyId = _jsonCache.Get("societyId").GetString();
            }
            // sceneId and myLikedCount are optional; when absent, the values from an earlier visit
            // stay, since nothing here resets them.
            if (!_jsonCache.Get("sceneId").IsNull())
            {
                curUseSceneSkinId = _jsonCache.Get("sceneId").GetInt();
            }
            if (!_jsonCache.Get("myLikedCount").IsNull())
            {
                myLikedCount = _jsonCache.Get("myLikedCount").GetInt();
            }
            // An empty score string maps to 0; otherwise score is read as an int.
            if (_jsonCache.Get("score").GetString() == string.Empty)
            {
                score = 0;
            }
            else
            {
                score = _jsonCache.Get("score").GetInt();
            }
            likeCount = _jsonCache.Get("likeCount").GetInt();
            exp = _jsonCache.Get("exp").GetInt();
            // level is derived from the total exp rather than read from the response.
            level = PlayerInfo.GetInstance().CheckLevelByTotalExp(exp, true);
            builderCount = _jsonCache.Get("builderCount").GetInt();
            // A fresh list per visit keeps plots from a previous friend out of IsUnlockArea.
            _areaData = new List<int>();
            // Technology data is read from the static j, so j must already hold a visit response
            // when this runs.
            TechnologyManager.GetInstance().GetVisitInfo(j.Get("playerInfo").Get("technologyInfo"));
            // Without plotsInfo the list stays empty and IsUnlockArea returns false for every id.
            if (!_jsonCache.Get("plotsInfo").IsNull())
            {
                for (int i = 0; i < _jsonCache.Get("plotsInfo").GetLength(); i++)
                {
                    _areaData.Add(_jsonCache.Get("plotsInfo").Get(i).GetInt());
                }
            }
            UpdateDonate(_jsonCache);
        }

        public void UpdateGoods()
        {
            // Adds one to myLikedCount locally, so 4 becomes 5; nothing is read from the response.
            myLikedCount = myLikedCount + 1;
        }
        public void UpdateDonate(JsonValue json)
        {
            JsonValue tmpJson = json.Get("donateCoinBoxInfo");
            // Without donateCoinBoxInfo the four donate values keep their previous contents.
            if (!tmpJson.IsNull())
            {
                donateLv = tmpJson.Get("level").GetInt();
                donateProduceCoin = tmpJson.Get("produceCoin").GetInt();
                donateLastProduceCoinTime = tmpJson.Get("lastProduceCoinTime").GetLong();
                donateNextStealTime = tmpJson.Get("nextStealTime").GetLong();
            }
        }

        public void StartVisit(JsonValue json)
        {
            // The cache is filled only while null: a second StartVisit before RestoreAllPatient
            // keeps the first contents.
            if (_patientCache == null)
            {
                _patientCache = new List<PatientInfo>();
                PatientManager.GetInstance().RestorePatientInfo(_patientCache);
            }
            // The map is cleared before parsing so buildings from an earlier visit cannot collide
            // with the new uids.
            _mBuildingInfo.Clear();
            _InitFriendJson(json);
        }

        public void StopVisit()
        {
            // Only the JSON is dropped; the patient cache stays until RestoreAllPatient or Clear.
            _jsonCache = null;
        }

        public void RestoreAllPatient()
        {
            if (_patientCache == null)
            {
                return;
            }
            for (int i = 0; i < _patientCache.Count; i++)
            {
                // Each cached info is recreated through PatientManager, then the cache is nulled
                // so the next StartVisit fills it again.
                PatientManager.GetInstance().CreateVisitRestorePatient(_patientCache[i]);
            }
            _patientCache = null;
        }

        public bool IsVisiting()
        {
            return _jsonCache != null;
        }

        public void Clear()
        {
            if (_patientCache != null)
            {
                _patientCache.Clear();
                _patientCache = null;
            }
        }

        public void InitNetBuidling()
        {
            List<JsonValue> tmpBuildingList = new List<JsonValue>();
            // Needs _jsonCache, so StartVisit must come first; the array is copied into a list
            // before the objects are built.
            JsonValue tmpJsonBuildingArr = _jsonCache.Get("buildingInfo");
            for (int i = 0; i < tmpJsonBuildingArr.GetLength(); i++)
            {
                tmpBuildingList.Add(tmpJsonBuildingArr.Get(i));
            }
            for (int j = 0; j < tmpBuildingList.Count; j++)
            {
                JsonValue tmpObjJson = tmpBuildingList[j];
                // The BuildingInfo comes from the prefab at QuavaNixObj/Building/ plus configId;
                // Resources.Load returns null for a missing path, which makes this line throw.
                BuildingInfo tmpBuildingInfo = ((GameObject)Resources.Load("QuavaNixObj/Building/" + tmpObjJson.Get("configId").GetInt())).GetComponent<QuavaNixBuilding>().InitMyInfo(tmpObjJson);
                // Only entries with isCollect 0 get a map object and a state; every entry, placed
                // or not, is still stored in the map below.
                if (tmpObjJson.Get("isCollect").GetInt() == 0)
                {
                    QuavaNixObjType tmpObjType = (QuavaNixObjType)tmpObjJson.Get("configId").GetInt();
                    Vector2 tmpCreatePos = new Vector2(tmpObjJson.Get("position").Get("x").GetInt(), tmpObjJson.Get("position").Get("y").GetInt());
                    QuavaNixObj tmpObj = QuavaNixUtility.CreateObj("Building/" + (int)tmpObjType, QuavaNixObjManager.instance.objParent, tmpCreatePos);
                    tmpObj.name = tmpObjType.ToString();
                    QuavaNixBuilding tmpBuilding = tmpObj as QuavaNixBuilding;
                    // Object and info are linked both ways before DownBuilding(true) is called.
                    tmpBuilding.data = tmpBuildingInfo as BuildingInfo;
                    tmpBuildingInfo.BindMapBuild(tmpBuilding);
                    tmpBuilding.DownBuilding(true);
                    if (tmpBuilding is QuavaNixWallBuilding)
                    {
                        QuavaNixWallBuilding wallBuilding = (QuavaNixWallBuilding)tmpBuilding;
                        // Walls also restore their door direction and wallpaper id from the entry.
                        wallBuilding.OnClickDoor(tmpObjJson.Get("doorDir").GetInt());
                        wallBuilding.SetFriendWallpaperOfId(tmpObjJson.Get("info").Get("wallpaper").GetInt());
                        BJDebug.Log("======================初始友方的墙纸ID=============================" + tmpObjJson.Get("info").Get("wallpaper").GetInt());
                    }
                    if (tmpBuilding is SaveBuilding)
                    {
                        SaveBuilding tmpSaveBuilding = (SaveBuilding)tmpBuilding;
                        tmpSaveBuilding.mData.UpdateInfo(tmpObjJson);
                        // A save building starts Normal when its serverTime is not later than now,
                        // e.g. 1000 against a current 1200, and Disable otherwise.
                        if (tmpSaveBuilding.mData.serverTime <= GameManager.GetInstance().GetCurrentTime())
                        {
                            tmpBuildingInfo.UpdateState(QuavaNixObjState.Normal);
                        }
                        else
                        {
                            tmpBuildingInfo.UpdateState(QuavaNixObjState.Disable);
                        }
                    }
                    else if (tmpBuilding is ServerBuilding)
                    {
                        ServerBuilding tmpServerBuilding = (ServerBuilding)tmpBuilding;
                        tmpServerBuilding.mData.SetCdTime(tmpObjJson.Get("info").Get("life").GetInt());
                        tmpServerBuilding.mData.SetUpdateTime(tmpObjJson.Get("info").Get("updateTime").GetInt());
                        // A server building starts Normal while its remaining serverTimeCd is
                        // above zero, Disable at zero or below.
                        if (tmpServerBuilding.mData.serverTimeCd > 0)
                        {
                            tmpBuildingInfo.UpdateState(QuavaNixObjState.Normal);
                        }
                        else
                        {
                            tmpBuildingInfo.UpdateState(QuavaNixObjState.Disable);
                        }
                    }
                    // A future buildEndTime overrides the state chosen above with Build; upgrade
                    // is checked only when info exists and no build is pending, and otherwise
                    // Normal is set unless the building was disabled.
                    if (tmpObjJson.Get("buildEndTime").GetLong() > GameManager.GetInstance().GetCurrentTime())
                    {
                        tmpBuildingInfo.banNetOneTime = true;
                        // The end time is compared as a long but passed on as an int.
                        tmpBuildingInfo.SetBuildCurrentProcess(tmpObjJson.Get("buildEndTime").GetInt());
                        tmpBuildingInfo.UpdateState(QuavaNixObjState.Build);
                    }
                    else if (!tmpObjJson.Get("info").IsNull() && tmpObjJson.Get("info").Get("levelUpEndTime").GetLong() > GameManager.GetInstance().GetCurrentTime())
                    {
                        tmpBuildingInfo.banNetOneTime = true;
                        tmpBuildingInfo.SetUpgradeCurrentProcess(tmpObjJson.Get("info").Get("levelUpEndTime").GetInt());
                        tmpBuildingInfo.UpdateState(QuavaNixObjState.Upgrade);
                    }
                    else if (tmpBuildingInfo.currentState != QuavaNixObjState.Disable)
                    {
                        tmpBuildingInfo.UpdateState(QuavaNixObjState.Normal);
                    }
                }
                // Dictionary.Add throws if two entries share a uid.
                _mBuildingInfo.Add(tmpBuildingInfo.uid, tmpBuildingInfo);
            }
        }

        public void InitNetClerk()
        {
            // Must run after InitNetBuidling: a clerk with a buildId is looked up in
            // _mBuildingInfo, and an unknown id throws KeyNotFoundException.
            JsonValue tmpJsonClerkArr = _jsonCache.Get("workerInfo");
            for (int i = 0; i < tmpJsonClerkArr.GetLength(); i++)
            {
                JsonValue tmpJson = tmpJsonClerkArr.Get(i);
                ClerkConfig tmpClerkConfig = ClerkManager.GetInstance().GetClerkConfigData(tmpJson.Get("configId").GetInt());
                Vector2i tmpVec2i;
                // A clerk without a buildId is placed at a random available position from
                // QuavaNixDataManager.
                if (string.IsNullOrEmpty(tmpJson.Get("buildId").GetString()))
                {
                    tmpVec2i = QuavaNixDataManager.instance.GetRandomAvailablePosition(new Vector2i(999, 999));
                }
                else
                {
                    BuildingInfo tmpInfo = _mBuildingInfo[tmpJson.Get("buildId").GetString()];
                    // At a wall building the clerk stands at the wall's exit, converted from the
                    // wall's grid to the object manager's grid; elsewhere at the building's grid
                    // position.
                    if (tmpInfo.building is QuavaNixWallBuilding)
                    {
                        QuavaNixWallBuilding tmpWallBuilding = (QuavaNixWallBuilding)tmpInfo.building;
                        tmpVec2i = QuavaNixUtility.ExchangeAGridPosToBGridPos(tmpWallBuilding, QuavaNixObjManager.instance, (Vector2i)tmpWallBuilding.exit);
                    }
                    else
                    {
                        tmpVec2i = tmpInfo.building.gridPos;
                    }
                }
                QuavaNixClerk tmpClerk = CreateAClerk(tmpClerkConfig.quavaNixType, tmpJson, (Vector2)tmpVec2i);
                // Study progress is restored only when studyInfo exists and carries a skillId.
                if (tmpJson.HasKey("studyInfo") && tmpJson.Get("studyInfo").HasKey("skillId"))
                {
                    JsonValue tmpStudyJson = tmpJson.Get("studyInfo");
                    // Total time is end minus begin and elapsed time is capped at it: with begin
                    // 1000 and end 1600, a current time of 1250 gives 250 and 2000 gives 600.
                    int tmpStudyTime = tmpStudyJson.Get("studyEndTime").GetInt() - tmpStudyJson.Get("studyBeginTime").GetInt();
                    int tmpSecond = (int)(GameManager.GetInstance().GetCurrentTime() - tmpStudyJson.Get("studyBeginTime").GetInt());
                    int tmpAlreadyStudyTime = 0;
                    if (tmpSecond > tmpStudyTime)
                    {
                        tmpAlreadyStudyTime = tmpStudyTime;
                    }
                    else
                    {
                        tmpAlreadyStudyTime = tmpSecond;
                    }
                    tmpClerk.data.SetAlreadyStudyTime(tmpAlreadyStudyTime);
                    tmpClerk.data.SetStudyTime(tmpStudyTime);
                    List<MasteryItem> tmpMasteryItemList = tmpClerk.data.skillInfo.GetMasteryInfoIsArr();
                    int index = 0;
                    // The study index is set only when studyInfo's skillId matches a mastery entry.
                    int tmpStudySkillConfigId = tmpStudyJson.Get("skillId").GetInt();
                    // Linear search for the mastery entry whose buildId equals skillId; index
                    // equals Count when none matches.
                    for (; index < tmpMasteryItemList.Count; index++)
                    {
                        if (tmpStudySkillConfigId == (int)tmpMasteryItemList[index].buildId)
                        {
                            break;
                        }
                    }
                    if (index != tmpMasteryItemList.Count)
                    {
                        tmpClerk.data.SetStudyIndex(index);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the clerk object at pos, initialises its info from json, turns its AI off and
        /// puts it in Down with banNetWhenDown set first.
        /// </summary>
        public QuavaNixClerk CreateAClerk(QuavaNixObjType type, JsonValue json, Vector2 pos)
        {
            QuavaNixObj tmpObj = QuavaNixUtility.CreateObj("Clerk/" + (int)type, QuavaNixObjManager.instance.objParent, pos);
            tmpObj.name = type.ToString();
            QuavaNixClerk tmpClerk = tmpObj as QuavaNixClerk;
            ClerkInfo tmpInfo = tmpClerk.InitMyInfo(json);
            tmpClerk.ChangedAIState(false);
            tmpClerk.data.banNetWhenDown = true;
            tmpClerk.data.UpdateState(QuavaNixObjState.Down);
            return tmpClerk;
        }

        public BuildingInfo GetMyBuildingInfo(string uid)
        {
            // Throws KeyNotFoundException for an unknown uid.
            return _mBuildingInfo[uid];
        }

        public bool IsUnlockArea(int areaId)
        {
            return _areaData.Contains(areaId);
        }

        /// <summary>
        /// j and id carry the response and the requested gpId from the socket callback to the scene
        /// load; a later Visit overwrites them.
        /// </summary>
        private static JsonValue j;
        private static string id;
        public static void Visit(string gpId, int type, SystemDelegate.NetDelegate OnSuccessFun = null, SystemDelegate.NetDelegate OnFail = null)
        {
            id = gpId;
            SocketNetCommand c = new SocketNetCommand(VisitCommandId, delegate (JsonValue json)
            {
                // Type 1 only runs OnSuccessFun; any other type first starts loading the visit
                // scene, then runs the callback.
                if (type != 1)
                {
                    _VisitSucces(json);
                }
                if (OnSuccessFun != null)
                {
                    OnSuccessFun(json);
                }
            }, OnFail);

            c.AddField("targetGpId", gpId);
            c.AddField("type", type);

            SocketDelayManager.Instance.SendDelay(c, true);
        }

        private static void _VisitSucces(JsonValue json)
        {
            j = json;
            // The scene is built in _TestLoadVisitScene, which is handed to the cloud transition's
            // PlayForward.
            LoadCloudController.Create().PlayForward(_TestLoadVisitScene);
        }
        private static void _TestLoadVisitScene()
        {
            // The requested id is added under gpId, the top-level key _InitFriendJson reads.
            j.Add("gpId", id);
            VisitScene vs = new VisitScene(j);
            vs.Init();
            HTSceneManager.GetInstance().LoadScene(vs);
        }
    }
}
