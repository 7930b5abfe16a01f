/*
 * Holds the building, plot, fix-building and wallpaper config tables together with the player's
 * own buildings, warehouse and wallpapers, behind one lazily created shared instance. BaseInit
 * subscribes NetInit to the player-info event, and NetInit caches the server's building list,
 * temp-warehouse list, capacity and owned wallpaper ids. The Init coroutine loads the config
 * tables. InitNetBuilding and InitTempWarehouse need both of those steps done first; they turn the
 * cached JSON into BuildingInfo objects that are spawned in the scene or filed into a warehouse.
 * Two sets track which unlocked room types are not yet owned, and "can_build_new" is broadcast
 * whenever they may change.
 */
using System.Collections;
using System.Collections.Generic;
using QuavaNix;
using UnityEngine;

public class BuildingManager : BaseManager, IBaseManager
{
    /// <summary>
    /// Config file names passed to BJUtility.LoadJsonConfig in Init; each file is read through its
    /// "root" array.
    /// </summary>
    private const string BUILDING_CONFIG = "GameConfigBuildingInfo";
    private const string FIX_BUILDING_CONFIG = "GameConfigBuildingInit";
    private const string BUILDING_LEVEL_CONFIG = "GameConfigBuildingLevel";
    private const string PLOTS_CONFIG = "GameConfigPlots";
    private const string WALLPAPER_CONFIG = "GameConfigWallpaper";

    /// <summary>
    /// Server "buildingInfo" array read by InitNetBuilding. While it is non-null, NetInit ignores
    /// further calls; ClearData resets it to null.
    /// </summary>
    private JsonValue _jsonCache;
    /// <summary>
    /// Server "tempWarehouse" array read by InitTempWarehouse; ResetBuildingInfoJson can set it to
    /// null.
    /// </summary>
    private JsonValue _tempWarehouseJ;
    /// <summary>
    /// One config per building type, filled by Init; a later row with the same type replaces the
    /// earlier one here.
    /// </summary>
    private Dictionary<QuavaNixObjType, BuildingConfig> _buildingConfigDic = new Dictionary<QuavaNixObjType, BuildingConfig>(new FastEnumIntEqualityComparer<QuavaNixObjType>());

    /// <summary>
    /// Configs per group in file order; RefreshCanBuildSet and GetGroupList index it directly, so a
    /// group with no rows makes them throw.
    /// </summary>
    private Dictionary<BuildGroupType, List<BuildingConfig>> _groupBuildingDic =
        new Dictionary<BuildGroupType, List<BuildingConfig>>(new FastEnumIntEqualityComparer<BuildGroupType>());

    private Dictionary<FixBuildingType, FixBuildingConfig> _fixBuildingConfigDic = new Dictionary<FixBuildingType, FixBuildingConfig>(new FastEnumIntEqualityComparer<FixBuildingType>());
    private Dictionary<int, BuildingAreaConfig> _buildingAreaDic = new Dictionary<int, BuildingAreaConfig>();
    
    private Dictionary<int, WallpaperConfig> _wallpaperConfig = new Dictionary<int, WallpaperConfig>();
    /// <summary>
    /// Every building the player has, keyed by uid: scene, warehouse and temp-warehouse entries
    /// alike, since both init paths end in AddABuildingToMyData.
    /// </summary>
    private Dictionary<string, BuildingInfo> _mBuildingInfo = new Dictionary<string, BuildingInfo>();
    /// <summary>
    /// Temp warehouse per group; each inner list is a slot of same-type buildings. A group key
    /// exists only while it has slots, because RemoveABuildingFromWarehouse drops emptied groups,
    /// and hasTempBuilding relies on that.
    /// </summary>
    private Dictionary<BuildGroupType, List<List<BuildingInfo>>> _tempWarehouse = new Dictionary<BuildGroupType, List<List<BuildingInfo>>>(new FastEnumIntEqualityComparer<BuildGroupType>());
    /// <summary>
    /// Main warehouse as a list of slots, each holding buildings of one config type. Capacity is
    /// counted in slots against warehouseSize, not in buildings.
    /// </summary>
    private List<List<BuildingInfo>> _buildingWarehouse = new List<List<BuildingInfo>>();
    /// <summary>
    /// Owned wallpaper ids; addWallpaperOfId skips duplicates, but NetInit appends server ids
    /// without checking.
    /// </summary>
    private List<int> _wallpaperInfo = new List<int>();
    /// <summary>
    /// Wallpaper sprites by name; only found sprites are stored, so misses are searched again on
    /// every call.
    /// </summary>
    private Dictionary<string, Sprite> _cacheSpriteOfWallpaper = new Dictionary<string, Sprite>();
    /// <summary>
    /// Configs grouped by the worker value: 1 maps to Doctor, 2 to Nurse. ReceptionRoom is never
    /// included.
    /// </summary>
    private Dictionary<ClerkType, List<BuildingConfig>> _mStudyBuildingConfigOfClerkType = new Dictionary<ClerkType, List<BuildingConfig>>(new FastEnumIntEqualityComparer<ClerkType>());
    /// <summary>
    /// Room types (diagnosis, treatment, ancillary) that are unlocked by player level and not owned
    /// yet; GetCanBuildCount reports its size.
    /// </summary>
    private HashSet<QuavaNixObjType> _canBuildSet = new HashSet<QuavaNixObjType>(new FastEnumIntEqualityComparer<QuavaNixObjType>());
    /// <summary>
    /// Room types of the same three groups of which the player owns at least one building.
    /// </summary>
    private HashSet<QuavaNixObjType> _hasBuildSet = new HashSet<QuavaNixObjType>(new FastEnumIntEqualityComparer<QuavaNixObjType>());
    protected static BuildingManager instance;

    /// <summary>
    /// UI panel state, only stored and read back here; ClearData resets it to 0.
    /// </summary>
    private int buildPanelState = 0;
    /// <summary>
    /// Warehouse capacity in slots. After NetInit it is at least GlobalConfig's init capacity, and
    /// _OnPlusSuccess overwrites it from the server reply.
    /// </summary>
    public int warehouseSize { get; private set; }
    /// <summary>
    /// Buildings (not slots) in the main warehouse; temp-warehouse buildings are never counted.
    /// </summary>
    public int warehouseBuildingCount { get; private set; }
    /// <summary>
    /// Last wall state applied, so SetOtherBuildingWallStatus does nothing when called again with
    /// the same value.
    /// </summary>
    private bool _isHide = false;
    public bool hasTempBuilding
    {
        get
        {
            return _tempWarehouse.Count > 0;
        }
    }

    public static BuildingManager GetInstance()
    {
        if (instance == null)
        {
            instance = new BuildingManager();
        }
        return instance;
    }

    public override void BaseInit()
    {
        // Removing before adding keeps a repeated BaseInit from registering the same handlers
        // twice.
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", NetInit);
        EventNotificationCenter.GetInstance().RemoveListener("upgrade_level", RefreshCanBuildSet);
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", NetInit);
        EventNotificationCenter.GetInstance().AddListener("upgrade_level", RefreshCanBuildSet);
    }

    /// <summary>
    /// Only wall buildings that have a scene object and are in Normal state are switched; those
    /// building, upgrading or disabled keep their walls as they are.
    /// </summary>
    public void SetOtherBuildingWallStatus(bool isHide)
    {
        if (_isHide != isHide)
        {
            _isHide = isHide;

            foreach (BuildingInfo bi in _mBuildingInfo.Values)
            {
                if (bi.building!=null)
                {
                    if (bi.building is QuavaNixWallBuilding)
                    {
                        if (bi.currentState==QuavaNixObjState.Normal)
                        {
                            (bi.building as QuavaNixWallBuilding).SetDoorAndWallStatus(isHide);
                        }
                    }
                }
            }
            // The HUD's current target is switched as well when hiding, even if the loop skipped
            // it for not being Normal; when showing, it is left unchanged.
            if (QuavaNixHUDManager.instance._currentTarget is QuavaNixWallBuilding)
            {
                if (isHide)
                {
                    (QuavaNixHUDManager.instance._currentTarget as QuavaNixWallBuilding).SetDoorAndWallStatus(isHide);
                }
            }

            QuavaNixObjManager.instance.SetWallStatus(isHide);
        }
        
    }

    /// <summary>
    /// Adds each unlocked, unowned type of the three room groups; it never removes entries, so
    /// types only leave the set through AddABuildingToMyData. Example: at player level 5, an
    /// unowned room whose first unlock level is 5 is added, while an owned one is skipped.
    /// </summary>
    public void RefreshCanBuildSet()
    {
        foreach (var data in _groupBuildingDic[BuildGroupType.DiagnosisRoom])
        {
            if (PlayerInfo.GetInstance().GetLevel() >= data.GetFirstUnlockLevel())
            {
                if (_hasBuildSet.Contains(data.type))
                {
                    continue;
                }
                _canBuildSet.Add(data.type);
            }
        }
        foreach (var data in _groupBuildingDic[BuildGroupType.TreatmentRoom])
        {
            if (PlayerInfo.GetInstance().GetLevel() >= data.GetFirstUnlockLevel())
            {
                if (_hasBuildSet.Contains(data.type))
                {
                    continue;
                }
                _canBuildSet.Add(data.type);
            }
        }
        foreach (var data in _groupBuildingDic[BuildGroupType.AncillaryFacilities])
        {
            if (PlayerInfo.GetInstance().GetLevel() >= data.GetFirstUnlockLevel())
            {
                if (_hasBuildSet.Contains(data.type))
                {
                    continue;
                }
                _canBuildSet.Add(data.type);
            }
        }
        // Broadcast on every call, whether or not the set changed.
        EventNotificationCenter.GetInstance().Broadcast("can_build_new");
    }

    public void SetPanelState(int state)
    {
        buildPanelState = state;
    }
    public int GetPanelState()
    {
        return buildPanelState;
    }
    public int GetCanBuildCount()
    {
        return _canBuildSet.Count;
    }

    /// <summary>
    /// True when the type is unlocked but the player has no building of it yet.
    /// </summary>
    public bool CheckBuildIsNew(QuavaNixObjType type)
    {
        return _canBuildSet.Contains(type);
    }
    public bool CheckBuildHasBuild(QuavaNixObjType type)
    {
        return _hasBuildSet.Contains(type);
    }

    public HashSet<QuavaNixObjType> GetCanBuildSet()
    {
        return _canBuildSet;
    }

    /// <summary>
    /// Runs once per session: a second call returns at once until ClearData clears _jsonCache.
    /// Capacity is clamped to the config minimum; with an init capacity of 5, a server value of 3
    /// gives 5 and a value of 8 gives 8.
    /// </summary>
    public void NetInit(JsonValue json)
    {
		if (_jsonCache!=null) {return;}
        _jsonCache = json.Get("buildingInfo");
        _tempWarehouseJ = json.Get("tempWarehouse");
        int tmp = json.Get("warehouseCapacity").GetInt();
        warehouseSize = tmp < GlobalConfig.GetInstance().warehouseInitCapacity ? GlobalConfig.GetInstance().warehouseInitCapacity : tmp;

        //wallpaper InfoInit start
        JsonValue tWallJsonValue = json.Get("wallpaperInfo");
        for (int i = 0; i < tWallJsonValue.GetLength(); i++)
        {
            int tId = tWallJsonValue.Get(i).GetInt();
            _wallpaperInfo.Add(tId);
            BJDebug.Log("==============================已拥有墙纸id==================================" + tId);
        }
        //wallpaperInfo InfoInit end
    }

    /// <summary>
    /// Replaces the cached lists that InitNetBuilding and InitTempWarehouse read. Leaving
    /// tempWarehouseJ out sets that cache to null, which InitTempWarehouse cannot iterate.
    /// </summary>
    public void ResetBuildingInfoJson(JsonValue buildingInfo,JsonValue tempWarehouseJ=null)
    {
        _jsonCache = buildingInfo;
        _tempWarehouseJ = tempWarehouseJ;
    }

    /// <summary>
    /// Loads the config tables in a fixed order and yields once after each one, spreading the work
    /// over frames. If any file is missing, the coroutine ends there and every later table stays
    /// empty.
    /// </summary>
    public override IEnumerator Init()
    {
        Dictionary<int, List<JsonValue>> levelJsonRebuild = new Dictionary<int, List<JsonValue>>();
        JsonValue json = BJUtility.LoadJsonConfig(BUILDING_LEVEL_CONFIG);
        if (json == null || json.IsNull())
        {
            yield break;
        }

        json = json["root"];
        for (int i = 0; i < json.GetLength(); i++)
        {
            JsonValue levelJson = json.Get(i);
            int type = levelJson["id"].GetInt();
            // Level rows are grouped by building id in file order before the building configs,
            // because each BuildingConfig takes its own rows in its constructor.
            if (levelJsonRebuild.ContainsKey(type))
            {
                levelJsonRebuild[type].Add(levelJson);
            }
            else
            {
                List<JsonValue> tt = new List<JsonValue>();
                tt.Add(levelJson);
                levelJsonRebuild[type] = tt;
            }
        }
        yield return 1;

        json = BJUtility.LoadJsonConfig(BUILDING_CONFIG);
        if (json == null || json.IsNull())
        {
            yield break;
        }
        
        json = json["root"];
        for (int i = 0; i < json.GetLength(); i++)
        {
            JsonValue buildingJson = json.Get(i);
            int tempInt = buildingJson["id"].GetInt();
            BuildingConfig bc;
            // A building with no level rows gets a null list; InitTempWarehouse checks levelConfig
            // for null before reading upgrade data.
            if (levelJsonRebuild.ContainsKey(tempInt))
            {
                bc = new BuildingConfig(buildingJson, levelJsonRebuild[tempInt]);
            }
            else
            {
                bc = new BuildingConfig(buildingJson, null);
            }
            
            _buildingConfigDic[bc.type] = bc;
            if (_groupBuildingDic.ContainsKey(bc.groupType))
            {
                _groupBuildingDic[bc.groupType].Add(bc);
            }
            else
            {
                List<BuildingConfig> tempList = new List<BuildingConfig>();
                tempList.Add(bc);
                _groupBuildingDic[bc.groupType] = tempList;
            }
            // Worker values other than 1 and 2 leave the config out of the study lists, and
            // GetStudyBuildingConfigOfClerkType then throws for a clerk type with no entries.
            if(bc.type != QuavaNixObjType.ReceptionRoom)
            {
                if (bc.worker == 1)
                {
                    if(!_mStudyBuildingConfigOfClerkType.ContainsKey(ClerkType.Doctor))
                    {
                        _mStudyBuildingConfigOfClerkType[ClerkType.Doctor] = new List<BuildingConfig>();
                    }
                
                    _mStudyBuildingConfigOfClerkType[ClerkType.Doctor].Add(bc);
                }
                else if (bc.worker == 2)
                {
                
                    if(!_mStudyBuildingConfigOfClerkType.ContainsKey(ClerkType.Nurse))
                    {
                        _mStudyBuildingConfigOfClerkType[ClerkType.Nurse] = new List<BuildingConfig>();
                    }
                    _mStudyBuildingConfigOfClerkType[ClerkType.Nurse].Add(bc);
                }
            }
            
        }
        
        yield return 1;
        
        json = BJUtility.LoadJsonConfig(FIX_BUILDING_CONFIG);
        if (json == null || json.IsNull())
        {
            yield break;
        }
        json = json["root"];
        for (int k = 0; k < json.GetLength(); k++)
        {
            FixBuildingConfig fbc = new FixBuildingConfig(json.Get(k));
            // Keyed by the config's id_; a duplicate id replaces the earlier entry.
            _fixBuildingConfigDic[fbc.id_] = fbc;
        }
        
        
        yield return 1;
        
        json = BJUtility.LoadJsonConfig(PLOTS_CONFIG);
        if (json == null || json.IsNull())
        {
            yield break;
        }
        json = json["root"];
        for (int j = 0; j < json.GetLength(); j++)
        {
            BuildingAreaConfig bac = new BuildingAreaConfig(json.Get(j));
            _buildingAreaDic[bac.id] = bac;
        }
        
        yield return 1;
        
        json = BJUtility.LoadJsonConfig(WALLPAPER_CONFIG);
        if (json == null || json.IsNull())
        {
            yield break;
        }
        json = json["root"];
        for (int j = 0; j < json.GetLength(); j++)
        {
            WallpaperConfig wc = new WallpaperConfig(json.Get(j));
            _wallpaperConfig[wc.id] = wc;
        }
        yield return 1;
    }

    #region BUILDING CONFIG

    public FixBuildingConfig GetFixBuilding(FixBuildingType type)
    {
        if (_fixBuildingConfigDic.ContainsKey(type))
        {
            return _fixBuildingConfigDic[type];
        }
        return null;
    }

    public WallpaperConfig GetWallpaperConfig(int id)
    {
        if (_wallpaperConfig.ContainsKey(id))
        {
            return _wallpaperConfig[id];
        }
        return null;
    }

    public Dictionary<int, WallpaperConfig> GetWallpaperDic()
    {
        return _wallpaperConfig;
    }

    /// <summary>
    /// Tries the atlases in the listed order and caches the first match, so a name found in more
    /// than one atlas always resolves to the earliest atlas.
    /// </summary>
    public Sprite GetWallpaperSpriteOfName(string name)
    {
        if (_cacheSpriteOfWallpaper.ContainsKey(name))
        {
            return _cacheSpriteOfWallpaper[name];
        }

        List<string> tAtlasNameList = new List<string>();
        tAtlasNameList.Add("BuildingAndWall_1");
        tAtlasNameList.Add("MainScene_1");
        tAtlasNameList.Add("MainScene_2");
        tAtlasNameList.Add("MainScene_1_4");
        tAtlasNameList.Add("MainScene_2_4");
        tAtlasNameList.Add("MainScene_1_5");
        tAtlasNameList.Add("MainScene_2_5");
        tAtlasNameList.Add("Others_1");
        tAtlasNameList.Add("GoodsIcon");

        Sprite tSprite;
        for (int i = 0; i < tAtlasNameList.Count; i++)
        {
            tSprite = QuavaNixUtility.GetSprite(tAtlasNameList[i], name);
            if (tSprite != null)
            {
                _cacheSpriteOfWallpaper.Add(name, tSprite);
                return tSprite;
            }
        }

        // A miss is logged and returns null without caching.
        BJDebug.Log("=========================没有找到此图片Sprite==============================");
        return null;
    }

    public bool isExistWallpaperIdFromConfig(int id)
    {
        if (_wallpaperConfig.ContainsKey(id))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Checks ownership by a linear scan of the owned ids.
    /// </summary>
    public bool isExistWallpaperOfId(int id)
    {
        for (int i = 0; i < _wallpaperInfo.Count; i++)
        {
            if (_wallpaperInfo[i] == id)
            {
                return true;
            }
        }

        return false;
    }

    public void addWallpaperOfId(int id)
    {
        if (isExistWallpaperOfId(id))
        {
            return;
        }

        _wallpaperInfo.Add(id);
    }

    /// <summary>
    /// Uses the indexer, so an unknown plot id throws instead of returning null.
    /// </summary>
    public BuildingAreaConfig GetBuildingAreaConfigById(int id)
    {
        return _buildingAreaDic[id];
    }
    #endregion

    /// <summary>
    /// Drops only the config tables loaded by Init; player data is kept for ClearData.
    /// </summary>
    public override void Clear()
    {
        _buildingConfigDic.Clear();
        _groupBuildingDic.Clear();
        _wallpaperConfig.Clear();
        _mStudyBuildingConfigOfClerkType.Clear();
        _cacheSpriteOfWallpaper.Clear();
        _fixBuildingConfigDic.Clear();
        _buildingAreaDic.Clear();
    }

    /// <summary>
    /// Resets all player state, including _jsonCache, so the next "fetch_player_info" is accepted
    /// by NetInit again.
    /// </summary>
    public override void ClearData()
    {
        _mBuildingInfo.Clear();
        _buildingWarehouse.Clear();
        _tempWarehouse.Clear();
        _wallpaperInfo.Clear();
        warehouseSize = 0;
        warehouseBuildingCount = 0;
        _canBuildSet.Clear();
        _hasBuildSet.Clear();

        _jsonCache = null;
        _tempWarehouseJ = null;
        buildPanelState = 0;
        _isHide = false;
    }

    #region BUILDING INIT
    /// <summary>
    /// For each cached entry, the prefab for its configId is loaded only to build a BuildingInfo
    /// through InitMyInfo. Entries with isCollect 0 are spawned on the map, and the rest go to the
    /// main warehouse with their save or server data updated. Every entry ends in _mBuildingInfo.
    /// </summary>
    public void InitNetBuilding()
    {
        for (int i = 0; i < _jsonCache.GetLength(); i++)
        {
            JsonValue building = _jsonCache.Get(i);

            BuildingInfo temp1 = Resources.Load<GameObject>("QuavaNixObj/Building/" + building.Get("configId").GetInt()).GetComponent<QuavaNixBuilding>().InitMyInfo(building);
            if (building.Get("isCollect").GetInt() == 0)
            {
                //to buidling spawn...
                QuavaNixObjType type = (QuavaNixObjType)building.Get("configId").GetInt();
                // Map position comes from integer x and y in the JSON.
                Vector2 minomexPos = new Vector2(building.Get("position").Get("x").GetInt(), building.Get("position").Get("y").GetInt());
                QuavaNixObj temp2 = QuavaNixUtility.CreateObj("Building/" + (int) type, QuavaNixObjManager.instance.objParent, minomexPos);
                temp2.name = type.ToString();

                QuavaNixBuilding temp3 = temp2 as QuavaNixBuilding;

                temp3.data = temp1;
                temp1.BindMapBuild(temp3);
                temp3.DownBuilding(true);

                if (temp3 is QuavaNixWallBuilding)
                {
                    QuavaNixWallBuilding wallBuilding = temp3 as QuavaNixWallBuilding;
                    // Wall buildings restore their door direction and wallpaper from the entry.
                    wallBuilding.OnClickDoor(building.Get("doorDir").GetInt());
                    wallBuilding.SetWallpaperOfId(building.Get("info").Get("wallpaper").GetInt());
                }
                //init Save buildings
                if (temp3 is SaveBuilding)
                {
                    SaveBuilding temp4 = temp3 as SaveBuilding;
                    temp4.mData.UpdateInfo(building);
                    // A save building whose server time has passed is usable; otherwise it stays
                    // disabled. A build or upgrade still running below overrides this state.
                    if (temp4.mData.serverTime <= GameManager.GetInstance().GetCurrentTime())
                    {
                        temp1.UpdateState(QuavaNixObjState.Normal);
                    }
                    else
                    {
                        temp1.UpdateState(QuavaNixObjState.Disable);
                    }
                }
                else if (temp3 is ServerBuilding)
                {
                    ServerBuilding temp5 = temp3 as ServerBuilding;
                    // A server building is Normal only while serverTimeCd stays above 0 after its
                    // life and update time are applied; otherwise it starts disabled.
                    temp5.mData.SetCdTime(building.Get("info").Get("life").GetInt());
                    temp5.mData.SetUpdateTime(building.Get("info").Get("updateTime").GetInt());

                    if (temp5.mData.serverTimeCd > 0)
                    {
                        temp1.UpdateState(QuavaNixObjState.Normal);
                    }
                    else
                    {
                        temp1.UpdateState(QuavaNixObjState.Disable);
                    }
                }

                // A pending build overrides the state set above. For example, with buildEndTime
                // 1000 and a current time of 900, the building enters Build with its process
                // measured against that end time.
                if (building.Get("buildEndTime").GetLong() > GameManager.GetInstance().GetCurrentTime())
                {
                    temp1.banNetOneTime = true;
                    temp1.SetBuildCurrentProcess(building.Get("buildEndTime").GetInt());
                    temp1.UpdateState(QuavaNixObjState.Build);
                }
                else if (!building.Get("info").IsNull() && building.Get("info").Get("levelUpEndTime").GetLong() > GameManager.GetInstance().GetCurrentTime())
                {
                    temp1.banNetOneTime = true;
                    temp1.SetUpgradeCurrentProcess(building.Get("info").Get("levelUpEndTime").GetInt());

                    temp1.UpdateState(QuavaNixObjState.Upgrade);
                }
                else
                {
                    // A save or server building left disabled above stays disabled.
                    if (temp1.currentState != QuavaNixObjState.Disable)
                        temp1.UpdateState(QuavaNixObjState.Normal);
                    // With both timers finished, an entry still marked isCompleted 0 sends a
                    // completion command. With no level-up time and a nonzero first cost time it
                    // sends 22017 and reports the new build to OverviewManager; with a level-up
                    // time set it sends 22020 and adds 5 to the main-line value. The replies go to
                    // an empty handler.
                    if (!building.Get("isCompleted").IsNull() && building.Get("isCompleted").GetInt() == 0)
                    {
                        if (!building.Get("info").IsNull() && building.Get("info").Get("levelUpEndTime").GetLong() == 0&&temp1.config.GetFirstCostTime()!=0)
                        {
                            SocketNetCommand tempGet = new SocketNetCommand(22017, _BuildTimeSuccess);

                            tempGet.AddField("buildId", building.Get("buildId").GetString());
                            SocketDelayManager.Instance.SendDelay(tempGet, false);
                            //new build to db over show
                            OverviewManager.GetInstance().CallCreateBuild(temp1.config);
                        }
                        else if (!building.Get("info").IsNull() && building.Get("info").Get("levelUpEndTime").GetLong() != 0)
                        {
                            SocketNetCommand tempGet = new SocketNetCommand(22020, _BuildTimeSuccess);

                            tempGet.AddField("buildId", building.Get("buildId").GetString());
                            SocketDelayManager.Instance.SendDelay(tempGet, false);
                            //echo main line

                            MainLineManager.GetInstance().AddMainLineValue(5);
                        }
                    }
                }
                // Only the spawned path sets Scene here; the warehouse path gets its collect state
                // from AddABuildingToWarehouse.
                temp1.collect = BuildingInfo.CollectState.Scene;
                
            }
            else
            {
                if (temp1 is SaveBuildingInfo)
                {
                    SaveBuildingInfo mSaveBuilding = (SaveBuildingInfo)temp1;
                    mSaveBuilding.UpdateInfo(building);
                }
                else if (temp1 is ServerBuildingInfo)
                {
                    ServerBuildingInfo mServerBuilding = (ServerBuildingInfo)temp1;
                    mServerBuilding.SetCdTime(building.Get("info").Get("life").GetInt());
                    mServerBuilding.SetUpdateTime(building.Get("info").Get("updateTime").GetInt());
                }
                AddABuildingToWarehouse(temp1);
            }
            AddABuildingToMyData(temp1);
          
        }
    }

    /// <summary>
    /// 临时仓库
    /// </summary>
    public void InitTempWarehouse()
    {
        // Temp-warehouse entries never get a scene object. The build process is always set from
        // buildEndTime, but upgrade process is set only when the entry has info and the config has
        // a level table.
        for (int i = 0; i < _tempWarehouseJ.GetLength(); i++)
        {
            JsonValue building = _tempWarehouseJ.Get(i);
            
            BuildingInfo temp1 = Resources.Load<GameObject>("QuavaNixObj/Building/" + building.Get("configId").GetInt()).GetComponent<QuavaNixBuilding>().InitMyInfo(building);
            
            if (temp1 is SaveBuildingInfo)
            {
                SaveBuildingInfo mSaveBuilding = (SaveBuildingInfo)temp1;
                mSaveBuilding.UpdateInfo(building);
            }
            else if (temp1 is ServerBuildingInfo)
            {
                ServerBuildingInfo mServerBuilding = (ServerBuildingInfo)temp1;
                mServerBuilding.SetCdTime(building.Get("info").Get("life").GetInt());
                mServerBuilding.SetUpdateTime(building.Get("info").Get("updateTime").GetInt());
            }

            temp1.SetBuildCurrentProcess(building.Get("buildEndTime").GetInt());
            if (!building.Get("info").IsNull()&&temp1.config.levelConfig != null)
            {
                temp1.SetUpgradeCurrentProcess(building.Get("info").Get("levelUpEndTime").GetInt());
            }

            temp1.collect = BuildingInfo.CollectState.TempWarehouse;
            // Passing true creates the group's slot list when the group has none yet.
            AddABuildingToWarehouse(temp1, true);
            AddABuildingToMyData(temp1);
        }
    }

    /// <summary>
    /// Reply handler for the completion commands sent by InitNetBuilding; replies are ignored.
    /// </summary>
    void _BuildTimeSuccess(JsonValue json)
    {
    }
    #endregion
    #region BUILDING DATA
    public Dictionary<string, BuildingInfo>.ValueCollection GetBuildingInfoCollection()
    {
        return _mBuildingInfo.Values;
    }

    /// <summary>
    /// Compares the player's level with the config's first unlock level.
    /// </summary>
    public bool IsBuildingUnlocked(BuildingConfig config)
    {
        return PlayerInfo.GetInstance().GetLevel() >= config.GetFirstUnlockLevel();
    }

    public bool IsBuildingUnlocked(int buildingConfigId)
    {
        return IsBuildingUnlocked((QuavaNixObjType) buildingConfigId);
    }

    public bool IsBuildingUnlocked(QuavaNixObjType buildingType)
    {
        // The dictionary indexer throws for a type that Init did not load.
        return IsBuildingUnlocked(_buildingConfigDic[buildingType]);
    }

    public bool IsBuildingLevelUnlocked(BuildingConfig config, int level)
    {
        // Level is a zero-based index into levelConfig, so a level past the table's end throws.
        return PlayerInfo.GetInstance().GetLevel() >= config.levelConfig[level].unlockLevel;
    }

    public bool IsBuildingLevelMax(BuildingInfo info)
    {
        // With 3 level rows, level 2 gives 2 + 1 >= 3, so that is the maximum level.
        return info.level + 1 >= info.config.levelConfig.Count;
    }

    public List<BuildingConfig> GetGroupList(BuildGroupType type)
    {
        return _groupBuildingDic[type];
    }

    public BuildingConfig GetBuildingConfig(int buildingConfigId)
    {
        return GetBuildingConfig((QuavaNixObjType) buildingConfigId);
    }

    public BuildingConfig GetBuildingConfig(QuavaNixObjType type)
    {
        return _buildingConfigDic[type];
    }

    public List<BuildingConfig> GetStudyBuildingConfigOfClerkType(ClerkType clerkType)
    {
        return _mStudyBuildingConfigOfClerkType[clerkType];
    }


    #endregion

    #region MY BUILDING CTRL

    public void CreateABuildingInfo(QuavaNixBuilding buildingCtrl)
    {
        // Passing null builds a fresh BuildingInfo that does not come from server JSON; the new
        // building is not added to _mBuildingInfo here.
        BuildingInfo newInfo = buildingCtrl.InitMyInfo(null);
        buildingCtrl.data = newInfo;

    }

    public void AddABuildingToMyData(BuildingInfo info)
    {
        // A uid that is already present is replaced rather than added twice.
        _mBuildingInfo[info.uid] = info;

        // Only the three room groups feed the can-build and has-built sets; other buildings only
        // trigger the broadcast.
        if (info.config.groupType == BuildGroupType.DiagnosisRoom ||
            info.config.groupType == BuildGroupType.TreatmentRoom ||
            info.config.groupType == BuildGroupType.AncillaryFacilities)
        {
            _hasBuildSet.Add(info.config.type);
            _canBuildSet.Remove(info.config.type);
        }
        EventNotificationCenter.GetInstance().Broadcast("can_build_new");
    }

    public void RemoveABuildingFromMyData(BuildingInfo info)
    {
        _mBuildingInfo.Remove(info.uid);
        if (info.config.groupType == BuildGroupType.DiagnosisRoom ||
            info.config.groupType == BuildGroupType.TreatmentRoom ||
            info.config.groupType == BuildGroupType.AncillaryFacilities)
        {
            // Counts the entries before the first remaining building of the same type. If i
            // reaches the total count, none is left, so the type moves back to can-build without
            // rechecking its unlock level. For example, with two rooms of a type, removing one
            // breaks early and keeps the sets; removing the last one moves the type.
            int i = 0;
            foreach (var VARIABLE in _mBuildingInfo.Values)
            {
                if (VARIABLE.config.type == info.config.type)
                {
                    break;
                }
                i++;
            }
            if (i == _mBuildingInfo.Count)
            {
                _hasBuildSet.Remove(info.config.type);
                _canBuildSet.Add(info.config.type);
            }
        }
        EventNotificationCenter.GetInstance().Broadcast("can_build_new");
    }

    #endregion

    #region WareHouse
    /// <summary>
    /// Holds only the latest callback, so a second request before the reply replaces the first
    /// one's callback.
    /// </summary>
    private SystemDelegate.VoidDelegate warehouseSizePlusCallback;
    public void OnWarehouseSizePlus(SystemDelegate.VoidDelegate callback)
    {
        warehouseSizePlusCallback = callback;
        // Sends command 22008; _OnPlusSuccess applies the currency change and the new capacity
        // from the reply.
        SocketNetCommand netCMD = new SocketNetCommand(22008, _OnPlusSuccess);
        SocketDelayManager.Instance.SendDelay(netCMD, true);
    }

    public void OnUseItemToSpeedUpBuild(string buildId, int resId, int num, bool isUpgrade, SystemDelegate.NetDelegate del)
    {
        // Command 22025 speeds up an upgrade and 22024 a build; the caller's delegate receives the
        // reply.
        SocketNetCommand tempNGet = new SocketNetCommand(isUpgrade ? (short)22025 : (short)22024, del);
        tempNGet.AddField("buildId", buildId);
        tempNGet.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
        tempNGet.AddField("resId", resId);
        tempNGet.AddField("num", num);
        SocketDelayManager.Instance.SendDelay(tempNGet, true);
    }

    private void _OnPlusSuccess(JsonValue json)
    {
        KnapsackManager.GetInstance().ProcessCurrency(json, false);
        warehouseSize = json.Get("warehouseCapacity").GetInt();
        if (warehouseSizePlusCallback != null)
            warehouseSizePlusCallback();
    }

    public int GetCurrentWarehousePlusCost()
    {
        // incCount is the number of expansions bought so far and indexes the cost list, with the
        // last cost reused past its end. With init capacity 5 and costs [100, 200, 300], a size of
        // 7 costs 300, and a size of 9 gives incCount 4, also 300.
        int incCount = warehouseSize - GlobalConfig.GetInstance().warehouseInitCapacity;
        if ( incCount >= GlobalConfig.GetInstance().warehouseUnlockMoney.Count)
        {
            return GlobalConfig.GetInstance().warehouseUnlockMoney[GlobalConfig.GetInstance().warehouseUnlockMoney.Count - 1];
        }
        else
        {
            return GlobalConfig.GetInstance().warehouseUnlockMoney[incCount];
        }
    }

    /// <summary>
    /// The main warehouse ignores type and is never null. The temp warehouse returns null for a
    /// group with no slots. Both return the live lists, so callers edit the stored data.
    /// </summary>
    public List<List<BuildingInfo>> GetWarehouseContent(BuildGroupType type = BuildGroupType.None, bool isTemp = false)
    {
        if (!isTemp)
        {
            return _buildingWarehouse;
        }
        else
        {
            if (!_tempWarehouse.ContainsKey(type))
            {
                return null;
            }
            return _tempWarehouse[type];
        }

    }

    public bool HasTempWarehouseContent(BuildGroupType type)
    {
        return _tempWarehouse.ContainsKey(type);
    }

    /// <summary>
    /// Matches by reference, not by uid.
    /// </summary>
    public bool IsInWarehouse(BuildingInfo info, bool isTemp = false)
    {
        List<List<BuildingInfo>> content = GetWarehouseContent(info.config.groupType, isTemp);
        if (content != null)
        {
            for (int i = 0; i < content.Count; i++)
            {
                for (int j = 0; j < content[i].Count; j++)
                {
                    if (content[i][j] == info)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Removes the first match and drops a slot once it is empty, which keeps content[i][0] valid
    /// for the add and lookup methods.
    /// </summary>
    public void RemoveABuildingFromWarehouse(BuildingInfo info, bool isTemp = false)
    {
        List<List<BuildingInfo>> content = GetWarehouseContent(info.config.groupType, isTemp);
        if (content != null)
        {
            for (int i = 0; i < content.Count; i++)
            {
                if (content[i].Remove(info))
                {
                    bool removed = false;
                    if (content[i].Count == 0)
                    {
                        removed = true;
                        content.RemoveAt(i);

                        //tempwarehouse second tag

                        if (isTemp && content.Count == 0)
                        {
                            _tempWarehouse.Remove(info.config.groupType);

                            if (_tempWarehouse.Count == 0)
                            {
                                MainUIController.instance.RefreshTempWarehouseBtn(false);
                            }
                        }
                    }

                    //refresh the second tag's content
                    if (!isTemp)
                    {
                        warehouseBuildingCount--;
                    }
                    else if (hasTempBuilding)
                    {
                        // While temp buildings remain, the warehouse view is rebuilt when the type
                        // is not continuous or a whole slot was removed.
                        if (!info.config.isContinuity || removed)
                        {
                            BuildWarehouseController.Create(true);
                        }
                    }

                    //call for object info refresh its remove operation only 
                    //don't touch info.collect content by RemoveABuildingFromWarehouse
                    info.collect = BuildingInfo.CollectState.Scene;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Stacks into the first same-type slot with room, otherwise opens a new slot. In the main
    /// warehouse a slot has room below togetherNum, and 0 means no limit. In the temp warehouse any
    /// togetherNum other than 1 always stacks, while 1 gives a new slot each time. Capacity is not
    /// checked here; CantAddBuildingToWarehouse does that.
    /// </summary>
    public void AddABuildingToWarehouse(BuildingInfo info, bool isTemp = false)
    {
        List<List<BuildingInfo>> content = GetWarehouseContent(info.config.groupType, isTemp);
       
        if (isTemp && content == null)
        {
            content = new List<List<BuildingInfo>>();
            _tempWarehouse.Add(info.config.groupType, content);
           
        }
        
        // Example for the main warehouse: with togetherNum 3, a same-type slot holding 2 takes the
        // building, and a slot holding 3 is skipped, so a new slot is opened.
        for (int i = 0; i < content.Count; i++)
        {
            if (content[i][0].config.type == info.config.type)
            {
                if (isTemp && info.config.togetherNum != 1 ||
                    (content[i].Count < info.config.togetherNum || info.config.togetherNum == 0))
                {
                    content[i].Add(info);
                    if (!isTemp)
                    {
                        warehouseBuildingCount++;
                    }

                    //call for object info refresh its collect status
                    info.collect = isTemp ? BuildingInfo.CollectState.TempWarehouse : BuildingInfo.CollectState.Warehouse;
                    return;
                }
            }
        }

        List<BuildingInfo> buildList = new List<BuildingInfo>();
        buildList.Add(info);
        content.Add(buildList);
        if (!isTemp)
        {
            warehouseBuildingCount++;
        }
        //call for object info refresh its collect status
        info.collect = isTemp ? BuildingInfo.CollectState.TempWarehouse : BuildingInfo.CollectState.Warehouse;
    }

    /// <summary>
    /// True only when every slot is taken and no same-type slot has room. With size 4 and 4 slots,
    /// a same-type slot holding 2 of togetherNum 3 gives false. The temp warehouse is never
    /// considered.
    /// </summary>
    public bool CantAddBuildingToWarehouse(BuildingInfo info)
    {
        if (_buildingWarehouse.Count < warehouseSize) return false;
        List<List<BuildingInfo>> content = GetWarehouseContent(info.config.groupType);
        if (content != null)
        {
            for (int i = 0; i < content.Count; i++)
            {
                if (content[i][0].config.type == info.config.type)
                {
                    if (content[i].Count < info.config.togetherNum || info.config.togetherNum == 0)
                        return false;
                }
            }
        }

        return true;
    }

    public BuildingInfo GetMyBuildingInfo(string uid)
    {
        // While visiting a friend, uids are looked up in that friend's buildings; otherwise an
        // unknown uid throws.
        if (FriendManager.instance.IsVisiting())
        {
            return FriendManager.instance.GetMyBuildingInfo(uid);
        }
        return _mBuildingInfo[uid];
    }


    /// <summary>
    /// Matches by type id over every owned building, including warehouse and temp-warehouse
    /// entries.
    /// </summary>
    public List<BuildingInfo> GetMyBuildingList(int id)
    {
        List<BuildingInfo> mListInfo=new List<BuildingInfo>();

        foreach (var todo in _mBuildingInfo.Values)
        {
            if ((int)todo.config.type == id)
            {
                mListInfo.Add(todo);
            }
        }

        return mListInfo;
    }

    /// <summary>
    /// Returns only the first slot of the type, even when the type fills several slots.
    /// </summary>
    public List<BuildingInfo> GetBuildingListFromWarehouse(BuildGroupType group, QuavaNixObjType type, bool isTemp = false)
    {
        List<List<BuildingInfo>> content = GetWarehouseContent(group, isTemp);
      
        if (content != null)
        {
            for (int i = 0; i < content.Count; i++)
            {
                if (content[i] != null && content[i].Count > 0 && content[i][0].config.type == type)
                {
                    return content[i];
                }
            }
        }

        return null;
    }

    #endregion

    #region Build Handling

    public QuavaNixBuilding CreateNewBuilding(QuavaNixObjType buildingType)
    {
        // Spawns at the viewport centre. The shift by half of (size - 1) centres a multi-tile
        // object; a 3x3 building moves back by (1, 1).
        QuavaNixObj obj = QuavaNixUtility.CreateObj("Building/" + (int)buildingType, QuavaNixObjManager.instance.objParent, QuavaNixUtility.ExchangeViewportPosToMinomexPos(new Vector2(0.5f,0.5f)));
        obj.name = buildingType.ToString();
        obj.minomexPos -= (obj.objSize - Vector2.one)/2f;
        QuavaNixBuilding build = (QuavaNixBuilding) obj;
        CreateABuildingInfo(build);
        build.CreateFunc();
        return build;
    }

    public QuavaNixBuilding CreateNewBuilding(QuavaNixObjType buildingType,Vector2 initPos)
    {
        // Uses initPos as given, with no centring shift.
        QuavaNixObj obj = QuavaNixUtility.CreateObj("Building/" + (int)buildingType, QuavaNixObjManager.instance.objParent, initPos);
        obj.name = buildingType.ToString();
        QuavaNixBuilding build = (QuavaNixBuilding)obj;
        CreateABuildingInfo(build);
        build.CreateFunc();
        return build;
    }

    /// <summary>
    /// Rebinds an existing BuildingInfo to a new scene object, registers it with the HUD and puts
    /// it in Up state. It does not remove the info from the warehouse; the centred overload below
    /// applies the same size shift as CreateNewBuilding.
    /// </summary>
    public QuavaNixBuilding RecoverWareHouseBuilding(BuildingInfo info,Vector2 minomexPos)
    {
        QuavaNixObjType type = info.config.type;
        QuavaNixObj obj = QuavaNixUtility.CreateObj("Building/" + (int)type, QuavaNixObjManager.instance.objParent, minomexPos);
        obj.name = type.ToString();
        obj.minomexPos -= (obj.objSize - Vector2.one) / 2f;
        QuavaNixBuilding build = (QuavaNixBuilding)obj;
        build.data = info;
        info.BindMapBuild(build);
        QuavaNixHUDManager.instance.RegisterBuilding(build);

        build.data.UpdateState(QuavaNixObjState.Up);
        if (build is QuavaNixWallBuilding)
        {
            QuavaNixWallBuilding wallB = (QuavaNixWallBuilding)build;
            // Wall buildings get back the wallpaper stored on their info.
            wallB.SetWallpaperOfId(info.wallpaper);
        }
        return build;
    }

    public QuavaNixBuilding RecoverWareHouseBuilding(BuildingInfo info)
    {
        return RecoverWareHouseBuilding(info,QuavaNixUtility.ExchangeViewportPosToMinomexPos(new Vector2(0.5f,0.5f)));
    }
    #endregion
}
