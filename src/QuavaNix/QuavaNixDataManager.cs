/*
 * Holds the grid state of a tile map behind a singleton manager. It records which cells each
 * object occupies, which cells block paths, which cells belong to numbered areas, and where
 * garbage and fire sit, then answers placement and pathing questions from that state. The
 * constructor fills area and door-entrance cell sets from fixed rectangles. Placing code then
 * records objects through AddToMap, AddToBlock, AddToSortedDic and related methods, and undoes
 * them with their Remove counterparts. SimpleCheckCanBuild tests only footprint cells, while
 * DeepCheckCanBuild also runs A* searches to reject placements that would cut off an area or wall
 * in a neighboring building.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuavaNix{
public class QuavaNixDataManager  {
    /// <summary>
    /// Stays null until Create runs and again after DestroyInstance, so Create must come first and
    /// callers of instance must handle null.
    /// </summary>
    private static QuavaNixDataManager _instance = null;
    public static QuavaNixDataManager instance{
        get{
            return _instance;
        }
    }
    /// <summary>
    /// Replaces any existing instance outright, so all recorded map, block and object state starts
    /// over empty.
    /// </summary>
    public static void Create(){
        _instance = new QuavaNixDataManager();
    }
    public static void DestroyInstance(){
        _instance = null;
    }

    /// <summary>
    /// Zero doubles as "not computed yet"; the getter fills it with sqrt(320), about 17.89, on
    /// first read.
    /// </summary>
    private float _unitSize;
    public float unitSize{ //正方形的一个边长，用于计算格子的比例
        get{
            if (_unitSize == 0){
                _unitSize = Mathf.Sqrt(320f);
            }
            return _unitSize;
        }
    }
    //地图静态数据
    public const int mapWidth = 1000;
    public const int mapHeight = 1000;
    public Vector2i eliteBornPos{
        get{
            return new Vector2i(26, 44);
        }
    }

    /// <summary>
    /// A zero x component marks the cached vector as not yet computed.
    /// </summary>
    private Vector2 _unitX = Vector2.zero;
    public Vector2 unitX{
        get{//格子x轴上的单位向量
            if (_unitX.x == 0){
                // Example with unitSize about 17.89: (8.94, -4.47) normalizes to about (0.894,
                // -0.447), so one grid step along x moves twice as far along x as along negative
                // y.
                _unitX = new Vector2(unitSize/2 ,-unitSize/2/2).normalized;
            }
            return _unitX;
        }
    }
    
    /// <summary>
    /// These three fixed cells serve both as spawn points for GetRandomBornPos and as exit targets
    /// for GetNearestExit.
    /// </summary>
    private Vector2i[] _exitAndBornPos = new Vector2i[] {new Vector2i(-3, -10), new Vector2i(132, -10), new Vector2i(121, 115)};
    private Vector2 _unitY = Vector2.zero;
    public Vector2 unitY{
        get{//格子y轴上的单位向量
            if (_unitY.x == 0){
                // Mirror of unitX with a positive y part: about (0.894, 0.447) at the default unit
                // size.
                _unitY = new Vector2(unitSize/2 , unitSize/2/2).normalized;
            }
            return _unitY;
        }
    }

    public static int objIndex = 0;

    public int maxDepth{
        get{
            return 1000;
        }
    }
    private int _currentProcessBuilding;
    public int currenPorcessBuilding{
        get{
            return _currentProcessBuilding;
        }
        // The change delegate fires on every assignment, even when the value is unchanged, and
        // listeners run synchronously in subscription order.
        set{
            _currentProcessBuilding = value;
            if (_onProcessBuildingChange != null){
                _onProcessBuildingChange();
            }
        }
    }
    /// <summary>
    /// Multicast delegate that is null until the first listener is added and again once all are
    /// removed, hence the null check in the setter.
    /// </summary>
    private SystemDelegate.VoidDelegate _onProcessBuildingChange;
    public void AddProcessBuildingChangeListener(SystemDelegate.VoidDelegate change){
        _onProcessBuildingChange += change;
    }
    public void RemoveProcessBuildingChangeListener(SystemDelegate.VoidDelegate change){
        _onProcessBuildingChange -= change;
    }
    public List<QuavaNixBuilding> currentPorcessBuildingList = new List<QuavaNixBuilding>();

    // uid到物体的映射
    private Dictionary<string, QuavaNixObj> _uIdDic = new Dictionary<string, QuavaNixObj>();
    // 每种类型对应的QuavaNixObj
    private Dictionary<QuavaNixObjType, List<QuavaNixObj>> _sortedDic = new Dictionary<QuavaNixObjType, List<QuavaNixObj>>(new FastEnumIntEqualityComparer<QuavaNixObjType>());
    // 按格子坐标记录物体
    private Dictionary<Vector2i, QuavaNixObj> _mapDic = new Dictionary<Vector2i, QuavaNixObj>();
    // 影响寻路的物体
    private Dictionary<Vector2i, QuavaNixObj> _isNotPathDic = new Dictionary<Vector2i, QuavaNixObj>();
    // 可寻路的地方
    private Dictionary<int, HashSet<Vector2i>> _areaPathDic = new Dictionary<int, HashSet<Vector2i>>();
    // 能随机获得的坐标
    private Dictionary<int, List<Vector2i>> _areaRandomPointDic = new Dictionary<int, List<Vector2i>>();
    // 垃圾点集合
    private Dictionary<Vector2i, HashSet<Garbage>> _garBageDic = new Dictionary<Vector2i, HashSet<Garbage>>();
    // 火点集合
    private Dictionary<Vector2i, HashSet<Fire>> _fireDic = new Dictionary<Vector2i, HashSet<Fire>>();
    // 按位置记录物体
    private Dictionary<Vector2i, List<QuavaNixObj>> _posRecorder = new Dictionary<Vector2i, List<QuavaNixObj>>();
    private Dictionary<string, int> _uIdToolDic = new Dictionary<string, int>();
    // 主要深度列表
    private List<QuavaNixObj> _mainDepthList = new List<QuavaNixObj>();
    // 各区域的格子
    private Dictionary<int, HashSet<Vector2i>> _ableGrid = new Dictionary<int, HashSet<Vector2i>>();
    // 门口的格子，这种位置不能放置新建筑
    private HashSet<Vector2i> _doorEntrance = new HashSet<Vector2i>();
    //各区域能去的位置
    private Dictionary<int, List<Vector2i>> _areaCanGoPos = new Dictionary<int, List<Vector2i>>();

    /// <summary>
    /// Expands each inclusive rectangle row by row into cell sets. Rows sharing an area id merge
    /// into one set, so area 2 is the union of three rectangles. Example: area 1's rectangle,
    /// 41..94 by 0..33, gives 54 × 34 = 1836 cells.
    /// </summary>
    public QuavaNixDataManager(){
        Debug.Log("[QuavaNixDataManager] Create");
        // 区域id, xMin, xMax, yMin, yMax
        int[,] areaRects = new int[,] {
            {1, 41, 94, 0, 33},
            {3, 0, 31, 0, 28},
            {3, 0, 15, 29, 46},
            {2, 42, 53, 42, 50},
            {2, 70, 81, 42, 50},
            {2, 42, 81, 51, 72},
            {4, 24, 77, 78, 109},
            {5, 0, 20, 55, 91},
            {5, 0, 23, 92, 96},
            {6, 98, 115, 52, 79},
            {6, 84, 115, 80, 109},
        };
        for (int r = 0; r < areaRects.GetLength(0); r++){
            int areaId = areaRects[r, 0];
            // An area's first rectangle creates both sets. _areaPathDic shrinks and grows as
            // blockers come and go, while _ableGrid keeps the full area for unlock checks.
            if (!_areaPathDic.ContainsKey(areaId)){
                _areaPathDic[areaId] = new HashSet<Vector2i>();
                _ableGrid[areaId] = new HashSet<Vector2i>();
            }
            for (int y = areaRects[r, 3]; y <= areaRects[r, 4]; y++){
                for (int x = areaRects[r, 1]; x <= areaRects[r, 2]; x++){
                    var pos = new Vector2i(x, y);
                    _areaPathDic[areaId].Add(pos);
                    _ableGrid[areaId].Add(pos);
                }
            }
        }
        // Copies each path set into a list so random picks can index it; AddToBlock and
        // RemoveFromBlock then keep both copies in step.
        foreach (var item in _areaPathDic){
            _areaRandomPointDic[item.Key] = item.Value.ToList();
        }

        // Each list holds the target cells that _WillEnclosedSpace pathfinds toward. Every area id
        // from 1 to 6 has one, which that method's dictionary lookup needs.
        _areaCanGoPos[1] = new List<Vector2i> {new Vector2i(63, 32), new Vector2i(63, 1), new Vector2i(42, 18)};
        _areaCanGoPos[3] = new List<Vector2i> {new Vector2i(12, 45), new Vector2i(30, 18)};
        _areaCanGoPos[2] = new List<Vector2i> {new Vector2i(63, 52), new Vector2i(55, 71), new Vector2i(80, 58)};
        _areaCanGoPos[4] = new List<Vector2i> {new Vector2i(55, 79), new Vector2i(76, 96)};
        _areaCanGoPos[5] = new List<Vector2i> {new Vector2i(12, 56)};
        _areaCanGoPos[6] = new List<Vector2i> {new Vector2i(115, 53), new Vector2i(85, 96)};

        // xMin, xMax, yMin, yMax
        int[,] doorRects = new int[,] {
            {60, 63, 32, 33},
            {60, 63, 0, 1},
            {41, 42, 15, 18},
            {9, 12, 45, 46},
            {30, 31, 15, 18},
            {52, 55, 71, 72},
            {60, 63, 51, 52},
            {80, 81, 55, 58},
            {52, 55, 78, 79},
            {76, 77, 93, 96},
            {9, 12, 55, 56},
            {112, 115, 52, 53},
            {84, 85, 93, 96},
        };
        // Door rectangles are inclusive too: the first, 60..63 by 32..33, adds 4 × 2 = 8 cells
        // that both build checks refuse to cover.
        for (int r = 0; r < doorRects.GetLength(0); r++){
            for (int x = doorRects[r, 0]; x <= doorRects[r, 1]; x++){
                for (int y = doorRects[r, 2]; y <= doorRects[r, 3]; y++){
                    _doorEntrance.Add(new Vector2i(x, y));
                }
            }
        }
    }

    /// <summary>
    /// Linear scan for the closest fixed exit. On equal distances the earlier entry wins, because
    /// only a strictly smaller distance replaces the current best.
    /// </summary>
    public Vector2i GetNearestExit(Vector2i mPos){
        float minDis = Vector2i.Distance(mPos,_exitAndBornPos[0]);
        Vector2i minDisPos = _exitAndBornPos[0];
        for (int i1 = 1; i1 < _exitAndBornPos.Length; i1++){
            float dis = Vector2i.Distance(mPos,_exitAndBornPos[i1]);
            if ( dis < minDis){
                minDis = dis;
                minDisPos = _exitAndBornPos[i1];
            }
        }
        return minDisPos;
    }

    public Vector2i GetRandomBornPos(){
        // The integer overload of Random.Range excludes its upper bound, so the index is 0, 1 or
        // 2.
        var n1=UnityEngine.Random.Range(0,_exitAndBornPos.Length);
        return _exitAndBornPos[n1];
    }

    /// <summary>
    /// Returns silently when no Building list exists. The foreach casts each element to
    /// QuavaNixBuilding, so that list must hold only buildings.
    /// </summary>
    public void DisplayAllBuildingLevelFlag(){
        if (GetObjListByType(QuavaNixObjType.Building) == null){
            return;
        }
        foreach (QuavaNixBuilding building in GetObjListByType(QuavaNixObjType.Building)){
            building.PlayLevelFlag();
        }
    }
    public void HideAllBuildingLevelFlag(){
        if (GetObjListByType(QuavaNixObjType.Building) == null){
            return;
        }
        foreach (QuavaNixBuilding building in GetObjListByType(QuavaNixObjType.Building)){
            building.HideLevelFlag();
        }
    }

    /// <summary>
    /// Returns the live list, not a copy. It returns null rather than an empty list because
    /// RemoveFromSortedDic drops emptied entries.
    /// </summary>
    public List<QuavaNixObj> GetObjListByType(QuavaNixObjType type){
        if (_sortedDic.ContainsKey(type)){
            return _sortedDic[type];
        }
        return null;
    }
    /// <summary>
    /// True only while at least one object is registered under the type, since emptied lists are
    /// removed.
    /// </summary>
    public bool HasThisTypeBuild(QuavaNixObjType type){
        return _sortedDic.ContainsKey(type);
    }
    public QuavaNixObj GetObjByUId(string id){
        if (_uIdDic.ContainsKey(id)){
            return _uIdDic[id];
        }
        return null;
    }
    /// <summary>
    /// A second object with the same uId silently replaces the first.
    /// </summary>
    public void CreateNewObj(QuavaNixObj obj){
        _uIdDic[obj.uId] = obj;
    }
    public void DeleteObj(QuavaNixObj obj){
        if (!_uIdDic.ContainsKey(obj.uId)){
            return;
        }
        _uIdDic.Remove(obj.uId);
    }
    /// <summary>
    /// Each object goes under the key from QuavaNixUtility.FilteTheType. Objects whose raw objType
    /// value lies in 10000..15000 inclusive are also added under Building, the list the level-flag
    /// methods walk.
    /// </summary>
    public void AddToSortedDic(QuavaNixObj obj){
        var type = QuavaNixUtility.FilteTheType(obj.objType);
        if (_sortedDic.ContainsKey(type)){
            _sortedDic[type].Add(obj);
        } 
        else{
            var list = new List<QuavaNixObj>();
            list.Add(obj);

            _sortedDic[type] = list;
        }
        if ((int)obj.objType >= 10000 && (int)obj.objType <= 15000){
            type = QuavaNixObjType.Building;
            if (_sortedDic.ContainsKey(type)){
                _sortedDic[type].Add(obj);
            } 
            else{
                var list = new List<QuavaNixObj>();
                list.Add(obj);

                _sortedDic[type] = list;
            }
        }
    }
    /// <summary>
    /// Undoes AddToSortedDic with the same two keys, so objType must not change while the object is
    /// registered. Lists left empty are removed so HasThisTypeBuild reports false.
    /// </summary>
    public void RemoveFromSortedDic(QuavaNixObj obj){
        var type = QuavaNixUtility.FilteTheType(obj.objType);
        if (_sortedDic.ContainsKey(type)){
            _sortedDic[type].Remove(obj);
            if (_sortedDic[type].Count == 0){
                _sortedDic.Remove(type);
            }        
        }

        if ((int)obj.objType >= 10000 && (int)obj.objType <= 15000){
            type = QuavaNixObjType.Building;
            if (_sortedDic.ContainsKey(type)){
                _sortedDic[type].Remove(obj);
                if (_sortedDic[type].Count == 0){
                    _sortedDic.Remove(type);
                }
            }
        }
    }

    /// <summary>
    /// Returns true when placing obj would leave some walkable cell beside it unable to reach its
    /// area's nearest target cell. Non-blocking buildings never enclose anything.
    /// </summary>
    private bool _WillEnclosedSpace(QuavaNixBuilding obj){//是否会使地图不通
        if (!obj.isBlock){
            return false;
        }
        // Takes one start cell per contiguous run of walkable cells along each side just outside
        // the footprint, corners excluded. Example: if the left column reads walkable, walkable,
        // blocked, walkable, it records two starts, the first and the fourth cell.
        var startGridList = new List<Vector2i>();
        bool lastCan = false;
        for (int i = obj.gridPos.y; i < obj.gridPos.y + obj.objSize.y; i++){
            var pos = new Vector2i(obj.gridPos.x - 1, i);
            if (IsCanPathThrough(pos)){// can path through
                if (!lastCan){
                    lastCan = true;
                    startGridList.Add(pos);
                }
            } 
            else{
                lastCan = false;
            }
        }
        lastCan = false;
        for (int i = obj.gridPos.y; i < obj.gridPos.y + obj.objSize.y; i++){
            var pos = new Vector2i(obj.gridPos.x + obj.objSize.x, i);
            if (IsCanPathThrough(pos)){// can path through
                if (!lastCan){
                    lastCan = true;
                    startGridList.Add(pos);
                }
            } 
            else{
                lastCan = false;
            }
        }
        lastCan = false;
        for (int i = obj.gridPos.x; i < obj.gridPos.x + obj.objSize.x; i++){
            var pos = new Vector2i(i, obj.gridPos.y - 1);
            if (IsCanPathThrough(pos)){// can path through
                if (!lastCan){
                    lastCan = true;
                    startGridList.Add(pos);
                }
            } 
            else{
                lastCan = false;
            }
        }
        lastCan = false;
        for (int i = obj.gridPos.x; i < obj.gridPos.x + obj.objSize.x; i++){
            var pos = new Vector2i(i, obj.gridPos.y + obj.objSize.y);
            if (IsCanPathThrough(pos)){// can path through
                if (!lastCan){
                    lastCan = true;
                    startGridList.Add(pos);
                }
            } 
            else{
                lastCan = false;
            }
        }
        // The footprint is not yet in _isNotPathDic, so the covered set stands in for it as
        // blocked cells during each search.
        var coverSet = obj.GetCheckPosCoveredSet();
        // Positions outside every area box fall back to area 1's targets.
        var areaId = CheckPosArea(obj.gridPos);
        if (areaId == 0){// not in all prepared area
            areaId = 1;
        }
        var canGoList = _areaCanGoPos[areaId];
        // Sorts the stored target list in place by distance to the building, so index 0 is the
        // nearest target. The stored order stays changed for later calls.
        canGoList.Sort((a,b)=>{
            var x = Vector2.Distance((Vector2)a,(Vector2)obj.gridPos);
            var y = Vector2.Distance((Vector2)b,(Vector2)obj.gridPos);
            return (int)(x - y);
        });
        for (int i = 0; i < startGridList.Count; i++){
            var aStar = new AStarPath.AStar(startGridList[i],canGoList[0]){
                checkPosCanThrough = (pos)=>{
                    return IsCanPathThrough(pos) && !coverSet.Contains(pos);
                }
            };
            var path = aStar.GetPathList();
            // A start that is itself the target counts as reachable. Any other start with no path
            // means the placement would split the map.
            if (path == null && startGridList[i] != canGoList[0]){
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Only useful buildings can be cut off. A wall building counts as cut off when IsDoorBlock
    /// reports every door blocked, which also holds when it has no doors. Other useful buildings
    /// defer to _CanInTheUsefulBuilding.
    /// </summary>
    private bool _CantInTheBuilding(QuavaNixBuilding obj){
        if (obj is QuavaNixUsefulBuilding){
            var usd = (QuavaNixUsefulBuilding)obj;
            if (usd.isWallBuild){// must from the door
                var wallB = (QuavaNixWallBuilding)usd;
                var doors = wallB.GetDoors();
                var i = 0;
                for (; i < doors.Length; i++){
                    if (!wallB.IsDoorBlock(doors[i])){
                        break;
                    }
                }
                if (i == doors.Length){// all door blocked
                    return true;
                }
            } 
            else{
                return !_CanInTheUsefulBuilding(usd);
            }
        }
        return false;
    }
    /// <summary>
    /// Requires at least one walkable activate position among the operator interactions, then one
    /// among the user interactions. Each position is passed through
    /// QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos and cast to Vector2i before testing. Both
    /// checks are skipped when needOperatorNum is 0.
    /// </summary>
    private bool _CanInTheUsefulBuilding(QuavaNixUsefulBuilding obj){
        bool result = false;
        List<AnimInteraction> list = null;
        if (obj.needOperatorNum == 0){//不要员工，随便打开
            result = true;
        } 
        else{//要员工，那必须得能走到员工能交互的位置
            list = obj.GetOperatorInteractionList();
            for (int j = 0; j < list.Count; j++){
                for (int i = 0; i < list[j].activatePos.Count; i++){
                    // The inner break stops at the first walkable position and the outer check
                    // ends the scan, so one reachable spot is enough.
                    if (IsCanPathThrough((Vector2i)QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(obj,QuavaNixObjManager.instance,list[j].activatePos[i]))){
                        result = true;
                        break;
                    }
                }
                if (result){
                    break;
                }
            }
        }
        if (!result){
            return false;
        }
        // Reset so the user-interaction check starts fresh once the operator check has passed.
        result = false;
        if (obj.needOperatorNum == 0){
            result = true;
        } 
        else{
            list = obj.GetUserInteractionList();
            for (int j = 0; j < list.Count; j++){
                for (int i = 0; i < list[j].activatePos.Count; i++){
                    if (IsCanPathThrough((Vector2i)QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(obj,QuavaNixObjManager.instance,list[j].activatePos[i]))){
                        result = true;
                        break;
                    }
                }
                if (result){
                    break;
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Collects the useful buildings occupying any cell directly beside the footprint, corners
    /// excluded, and returns true if any of them would then count as cut off. The HashSet stops a
    /// neighbor that touches several cells from being checked twice.
    /// </summary>
    private bool _WillLetOtherBuildingCantIn(QuavaNixBuilding obj){
        if (!obj.isBlock){
            return false;
        }
        var thisObjEnclodedBList = new HashSet<QuavaNixUsefulBuilding>();
        for (int i = obj.gridPos.y; i < obj.gridPos.y + obj.objSize.y; i++){
            var pos = new Vector2i(obj.gridPos.x - 1, i);
            // _mapDic keeps keys for cleared cells with null values, so both tests are needed
            // before the type check.
            if (_mapDic.ContainsKey(pos) && _mapDic[pos] != null && _mapDic[pos] is QuavaNixUsefulBuilding){
                var usd = (QuavaNixUsefulBuilding)_mapDic[pos];
                if (!thisObjEnclodedBList.Contains(usd)){
                    thisObjEnclodedBList.Add(usd);
                }
            }
        }

        for (int i = obj.gridPos.y; i < obj.gridPos.y + obj.objSize.y; i++){
            var pos = new Vector2i(obj.gridPos.x + obj.objSize.x, i);
            if (_mapDic.ContainsKey(pos) && _mapDic[pos] != null && _mapDic[pos] is QuavaNixUsefulBuilding){
                var usd = (QuavaNixUsefulBuilding)_mapDic[pos];
                if (!thisObjEnclodedBList.Contains(usd)){
                    thisObjEnclodedBList.Add(usd);
                }
            }
        }

        for (int i = obj.gridPos.x; i < obj.gridPos.x + obj.objSize.x; i++){
            var pos = new Vector2i(i, obj.gridPos.y - 1);
            if (_mapDic.ContainsKey(pos) && _mapDic[pos] != null && _mapDic[pos] is QuavaNixUsefulBuilding){
                var usd = (QuavaNixUsefulBuilding)_mapDic[pos];
                if (!thisObjEnclodedBList.Contains(usd)){
                    thisObjEnclodedBList.Add(usd);
                }
            }
        }

        for (int i = obj.gridPos.x; i < obj.gridPos.x + obj.objSize.x; i++){
            var pos = new Vector2i(i, obj.gridPos.y + obj.objSize.y);
            if (_mapDic.ContainsKey(pos) && _mapDic[pos] != null && _mapDic[pos] is QuavaNixUsefulBuilding){
                var usd = (QuavaNixUsefulBuilding)_mapDic[pos];
                if (!thisObjEnclodedBList.Contains(usd)){
                    thisObjEnclodedBList.Add(usd);
                }
            }
        }
        // The caller must already have marked obj's cells as blocked. Otherwise the neighbors'
        // door and interaction cells would still look walkable.
        foreach (var item in thisObjEnclodedBList){
            if (_CantInTheBuilding(item)){
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Runs the cheap per-cell tests first and the A*-based checks only once every footprint cell
    /// passes. A cell fails if it is occupied, outside an unlocked area, a door entrance, holding
    /// garbage, or on fire.
    /// </summary>
    public bool DeepCheckCanBuild(QuavaNixObj obj){//得到这个物体能不能建造
        for (int i = 0; i < obj.objSize.x; i++) {
            for (int j = 0; j < obj.objSize.y; j++) {
                Vector2i tempPos = new Vector2i(obj.gridPos.x + i, obj.gridPos.y + j);
                if (_mapDic.ContainsKey(tempPos) && _mapDic[tempPos] != null){
                    return false;
                }
                if (!CheckPosIsAble(tempPos) ||  _doorEntrance.Contains (tempPos) || _garBageDic.ContainsKey(tempPos) ||  HasFire(tempPos)){
                    return false;
                }
            }
        }
        // These casts assume obj is a QuavaNixBuilding. Any other QuavaNixObj throws here.
        if (_WillEnclosedSpace((QuavaNixBuilding)obj)){
            return false;
        }
        // Rejects a placement whose new building would itself be unreachable.
        if (_CantInTheBuilding((QuavaNixBuilding)obj)){
            return false;
        }
        var curObj = (QuavaNixBuilding)obj;
        // Blocks the footprint temporarily so the neighbor checks see it. RemoveFromBlock must
        // follow before returning, or those cells stay unwalkable and missing from their area's
        // random-point list.
        if (curObj.isBlock){
            AddToBlock(obj);
            var willBlockOther = _WillLetOtherBuildingCantIn((QuavaNixBuilding)obj);
            RemoveFromBlock(obj);
            if (willBlockOther){
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Runs the same per-cell tests as DeepCheckCanBuild with no pathfinding, so it can accept
    /// placements the deep check would reject.
    /// </summary>
    public bool SimpleCheckCanBuild(QuavaNixObj obj){//得到这个物体能不能建造
        for (int i = 0; i < obj.objSize.x; i++) {
            for (int j = 0; j < obj.objSize.y; j++) {
                Vector2i tempPos = new Vector2i(obj.gridPos.x + i, obj.gridPos.y + j);
                if (_mapDic.ContainsKey(tempPos) && _mapDic[tempPos] != null){
                    return false;
                }
                if (!CheckPosIsAble(tempPos) || _doorEntrance.Contains (tempPos) || _garBageDic.ContainsKey(tempPos) ||  HasFire(tempPos)){
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// True when at least one cell on the ring just outside the footprint, corners excluded, is
    /// walkable; wall buildings and buildings with isCanBuild false always pass. Example: a 2×2 at
    /// (10,10) gives start (9,9) and size 4×4, so the loops test (10,9), (11,9), (10,12), (11,12),
    /// (9,10), (9,11), (12,10) and (12,11).
    /// </summary>
    public bool CheckCanUp(QuavaNixObj obj){
        if (obj is QuavaNixWallBuilding || !((QuavaNixBuilding)obj).isCanBuild){
            return true;
        }
        var size = new Vector2i(obj.objSize.x + 2,obj.objSize.y + 2);
        var start = obj.gridPos - Vector2i.one;
        for (int i = 1; i < size.x - 1; ++i){
            if (IsCanPathThrough(new Vector2i(start.x + i,start.y))){
                return true;
            }
            if (IsCanPathThrough(new Vector2i(start.x + i,start.y + size.y - 1))){
                return true;
            }
        }
        for (int j = 1; j < size.y - 1; ++j){
            if (IsCanPathThrough(new Vector2i(start.x,start.y + j))){
                return true;
            }
            if (IsCanPathThrough(new Vector2i(start.x + size.x - 1,start.y + j))){
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Cleared cells keep their key with a null value, so presence of the key alone is not enough.
    /// </summary>
    public bool IsBuildingMapContain(Vector2i pos){
        return _mapDic.ContainsKey(pos) && _mapDic[pos] != null;
    }
    /// <summary>
    /// Garbage is keyed by its gridPos at the time of the call, so gridPos must be unchanged when
    /// RemoveAGarbage runs.
    /// </summary>
    public void AddAGarbage(Garbage garbage){
        if (_garBageDic.ContainsKey(garbage.gridPos)){
            _garBageDic[garbage.gridPos].Add(garbage);
        } 
        else{
            var h = new HashSet<Garbage>();
            h.Add(garbage);
            _garBageDic[garbage.gridPos] = h;
        }
    }

    /// <summary>
    /// A set must exist at garbage.gridPos, or the dictionary indexer throws KeyNotFoundException.
    /// An emptied set is dropped, so ContainsKey means the cell still has garbage.
    /// </summary>
    public void RemoveAGarbage(Garbage garbage){
        _garBageDic[garbage.gridPos].Remove(garbage);
        if (_garBageDic[garbage.gridPos].Count == 0){
            _garBageDic.Remove(garbage.gridPos);
        }
    }
    public void AddAFire(Fire fire){
        if (_fireDic.ContainsKey(fire.gridPos)){
            _fireDic[fire.gridPos].Add(fire);
        } 
        else{
            var h = new HashSet<Fire>();
            h.Add(fire);
            _fireDic[fire.gridPos] = h;
        }
    }
    public bool HasFire(Vector2i pos ){
        return _fireDic.ContainsKey(pos);    
    }
    /// <summary>
    /// Same precondition as RemoveAGarbage; dropping empty sets keeps HasFire accurate.
    /// </summary>
    public void RemoveAFire(Fire fire){
        _fireDic[fire.gridPos].Remove(fire);
        if (_fireDic[fire.gridPos].Count == 0){
            _fireDic.Remove(fire.gridPos);
        }
    }

    /// <summary>
    /// A cell is usable only if some area's full grid contains it and that area id is in the
    /// player's unlock list. Cells outside every area are never usable.
    /// </summary>
    public bool CheckPosIsAble(Vector2i pos){//根据解锁状态验证某格子是否可用
        foreach (var item in _ableGrid){
            if (item.Value.Contains(pos)){
                if (!PlayerInfo.GetInstance().GetUnlockArea().Contains(item.Key)){
                    return false;
                }
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Throws KeyNotFoundException for a cell never written and returns null for a cleared one.
    /// </summary>
    public QuavaNixBuilding GetBuildingByPos(Vector2i pos){
        return (QuavaNixBuilding)_mapDic[pos];
    }
    /// <summary>
    /// Door-front offsets are relative to the building's gridPos. These cells count as occupied for
    /// placement but are not added to the path blockers.
    /// </summary>
    public void AddDoorFrontToMap(QuavaNixWallBuilding building){
        for (int i = 0; i < building.doorFrontGrid.Count; i++){
            var pos = building.gridPos + (Vector2i)building.doorFrontGrid[i];
            _mapDic[pos] = building;
        }
    }
    /// <summary>
    /// Returns early when the building has no door-front list.
    /// </summary>
    public void RemoveDoorFrontFromMap(QuavaNixWallBuilding building){
        if (building.doorFrontGrid == null){
            return;
        }
        for (int i = 0; i < building.doorFrontGrid.Count; i++){
            var pos = building.gridPos + (Vector2i)building.doorFrontGrid[i];
            _mapDic[pos] = null;
        }
    }
    public void AddToMap(QuavaNixObj obj){
        for (int i = 0; i < obj.objSize.x; i++) {
            for (int j = 0; j < obj.objSize.y; j++) {
                _mapDic[new Vector2i(obj.gridPos.x + i, obj.gridPos.y + j)] = obj;
            }
        }
    }
    /// <summary>
    /// Clears door-front cells first for walls, then the footprint. Cells are set to null rather
    /// than removed.
    /// </summary>
    public void RemoveFromMap(QuavaNixObj obj){
        if (obj is QuavaNixWallBuilding){
            var wallBuilding = (QuavaNixWallBuilding)obj;
            RemoveDoorFrontFromMap(wallBuilding);
        }
        for (int i = 0; i < obj.objSize.x; i++) {
            for (int j = 0; j < obj.objSize.y; j++) {
                _mapDic[new Vector2i(obj.gridPos.x + i, obj.gridPos.y + j)] = null;
            }
        }
    }

    /// <summary>
    /// A cell is walkable only if no non-null blocker is recorded there and PathCode.IsContain
    /// accepts it.
    /// </summary>
    public bool IsCanPathThrough(Vector2i pos){
        return (!_isNotPathDic.ContainsKey(pos) || _isNotPathDic[pos] == null) && !CheckPosIsBan(pos);
    }
    public void AddToMainDepth(QuavaNixObj obj){
        _mainDepthList.Add(obj);
    }
    public void RemoveFromMainDepth(QuavaNixObj obj){
        if (_mainDepthList.Contains(obj)){
            _mainDepthList.Remove(obj);
        }
    }
    /// <summary>
    /// Sorts by QuavaNixObj's default ordering, then walks from the end and hands each object its
    /// list index as depth through QuavaNixObjManager.
    /// </summary>
    public void ResortDepth(){
        _mainDepthList.Sort();
        for (int i = _mainDepthList.Count - 1; i >= 0; --i){
            QuavaNixObjManager.instance.SetDepth(_mainDepthList[i],i);
        }
    }
    /// <summary>
    /// Returns -1 for objects not in the list. Between additions and the next ResortDepth, the
    /// index can differ from the depth last set.
    /// </summary>
    public int GetDepth(QuavaNixObj obj){
        var depth = _mainDepthList.IndexOf(obj);
        return depth;
    }
    /// <summary>
    /// Emptied lists are removed so GetObjFromPosRecorder returns null for a vacant cell.
    /// </summary>
    public void RemoveObjFromPosRecorder(Vector2i pos,QuavaNixObj obj){
        if (_posRecorder.ContainsKey(pos)){
            _posRecorder[pos].Remove(obj);
            if (_posRecorder[pos].Count == 0){
                _posRecorder.Remove(pos);
            }
        }         
    }              
    public void AddObjToPosRecorder(Vector2i pos,QuavaNixObj obj){
        if (_posRecorder.ContainsKey(pos)){
            _posRecorder[pos].Add(obj);
        } 
        else{
            var list = new List<QuavaNixObj>();
            list.Add(obj);
            _posRecorder[pos] = list;
        }
    }
    /// <summary>
    /// Returns the earliest-added object still recorded at the cell.
    /// </summary>
    public QuavaNixObj GetObjFromPosRecorder(Vector2i pos){
        if (_posRecorder.ContainsKey(pos)){
            return _posRecorder[pos][0];
        }
        return null;
    }
    public void ClearPosRecorder(){
        _posRecorder.Clear();
    }
    /// <summary>
    /// Throws for ids with no set; only ids 1 to 6 are filled. The returned set is live and changes
    /// with AddToBlock and RemoveFromBlock.
    /// </summary>
    public HashSet<Vector2i> GetAvailablePathSet(int i){
        return _areaPathDic[i];
    }
    /// <summary>
    /// Picks a random walkable cell in the area chosen by GetAvailableAreaId. Vector2i.one is the
    /// fallback when that area has no entry or no cells left.
    /// </summary>
    public Vector2i GetRandomAvailablePosition(Vector2i pos){
        var id = GetAvailableAreaId(pos);
        if (_areaRandomPointDic.ContainsKey(id)){
            var list =_areaRandomPointDic[id];
            if (list.Count <= 0){
                return Vector2i.one;
            }
            return list[UnityEngine.Random.Range(0,list.Count)];
        }	
        return Vector2i.one;
    }
    /// <summary>
    /// Keeps the position's own area when it lies in an unlocked area box. Otherwise it picks a
    /// random unlocked area, which needs the unlock list to be non-empty.
    /// </summary>
    public int GetAvailableAreaId(Vector2i pos){
        int id = 0;
        id = CheckPosArea(pos);
        if (id == 0 || !PlayerInfo.GetInstance().GetUnlockArea().Contains(id)){
            var list = PlayerInfo.GetInstance().GetUnlockArea();
            id = list[UnityEngine.Random.Range(0,list.Count)];
        }
        return id;
    }

    //不能通过以下格子
    public bool CheckPosIsBan(Vector2i pos){
        // Relies entirely on PathCode: true means the cell is never walkable, whatever objects
        // stand there.
        return !PathCode.IsContain(pos);
    }
    /// <summary>
    /// Tests bounding boxes that enclose each area's rectangles and returns 0 outside them all. The
    /// boxes do not overlap, but a box can include cells absent from that area's sets. Example:
    /// (20, 40) returns 3, though area 3's rectangles stop at x 15 above y 28.
    /// </summary>
    public int CheckPosArea(Vector2i pos){
        if (pos.x >= 41 && pos.x <= 94 && pos.y >= 0 && pos.y <= 33){
            return 1;
        }
        if (pos.x >= 0 && pos.x <= 31 && pos.y >= 0 && pos.y <= 46){
            return 3;
        }
        if (pos.x >= 42 && pos.x <= 81 && pos.y >= 42 && pos.y <= 72){
            return 2;
        }
        if (pos.x >= 24 && pos.x <= 77 && pos.y >= 78 && pos.y <= 109){
            return 4;
        }
        if (pos.x >= 0 && pos.x <= 23 && pos.y >= 55 && pos.y <= 96){
            return 5;
        }
        if (pos.x >= 84 && pos.x <= 115 && pos.y >= 52 && pos.y <= 109){
            return 6;
        }
        return 0;
    }

    /// <summary>
    /// Marks each footprint cell as blocked and removes it from its area's path set and random
    /// list. Cells outside every area box only get the blocker entry.
    /// </summary>
    public void AddToBlock(QuavaNixObj obj){
        for (int i = 0; i < obj.objSize.x; i++){
            for (int j = 0; j < obj.objSize.y; j++){
                var pos = new Vector2i(obj.gridPos.x + i, obj.gridPos.y + j);
                _isNotPathDic[pos] = obj;
                int areaId = CheckPosArea(pos);
                if (_areaPathDic.ContainsKey(areaId)){
                    _areaPathDic[areaId].Remove(pos);
                    _areaRandomPointDic[areaId].Remove(pos);
                }
            }
        }
    }
    /// <summary>
    /// Reverses AddToBlock: it nulls each blocker entry and puts the cell back into its area's set
    /// and list. It must be called with the same footprint that was blocked.
    /// </summary>
    public void RemoveFromBlock(QuavaNixObj obj){
        for (int i = 0; i < obj.objSize.x; i++) {
            for (int j = 0; j < obj.objSize.y; j++) {
                var pos = new Vector2i(obj.gridPos.x + i, obj.gridPos.y + j);
                _isNotPathDic[pos] = null;
                int areaId = CheckPosArea(pos);
                if (_areaPathDic.ContainsKey(areaId)){
                    _areaPathDic[areaId].Add(pos);
                    _areaRandomPointDic[areaId].Add(pos);
                }
            }
        }
    }    
}
}
