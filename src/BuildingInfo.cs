/*
 * Holds one building's data (its identity, level, wallpaper, config, and where it sits: scene,
 * warehouse or temp warehouse) and drives its life cycle through a table of state objects. Each
 * constructor fills that table once through StateActionInit, so the timer fields kept by
 * BuildState and UpgradeState survive later state changes. The states talk to one another through
 * the parent's UpdateState, lastState and nextState, and through the one-shot banNetOneTime flag.
 * When that flag is set, the next state skips its server command and cost handling and clears the
 * flag. Most states send a delayed socket command and change local data and currency right away,
 * without waiting for the reply.
 */
using System.Collections.Generic;
using UnityEngine;
using QuavaNix;
/// <summary>
/// 记录建筑物信息的类，变化的和不变化的都记录在这里
/// </summary>
public class BuildingInfo : BaseObjInfo
{
    /// <summary>
    /// Where the building currently is. DownState and ToWarehouseState choose their server command
    /// and warehouse bookkeeping from this value.
    /// </summary>
    public enum CollectState
    {
        Scene,
        Warehouse,
        TempWarehouse
    }

    /// <summary>
    /// Set once: a new GUID for a freshly placed building, or the server's buildId when loaded from
    /// JSON. Every socket command sends it as buildId.
    /// </summary>
    public string uid { get; private set; }
    /// <summary>
    /// Indexes config.levelConfig directly, so level 0 is the first entry. Every per-level getter
    /// below needs 0 &lt;= level &lt; levelConfig.Count.
    /// </summary>
    public int level { get; protected set; }
    /// <summary>
    /// Read only as 0 or non-zero. DownState uses 0 to decide whether to resend a completion notice
    /// that has not been reported yet.
    /// </summary>
    public int isCompleted { get; protected set; }
    public int wallpaper { get; protected set; }
    /// <summary>
    /// View object for the building. It can be null after the JSON constructor until BindMapBuild
    /// runs, and every state method dereferences it.
    /// </summary>
    public QuavaNixBuilding building;
    public BuildingConfig config { get; protected set; }
    /// <summary>
    /// One-shot flag. A state that sets it before switching makes the next state skip its network
    /// command and cost or refund handling. The state that reads it resets it to false.
    /// </summary>
    public bool banNetOneTime { get; set; }
    public CollectState collect {get;set;}

    /// <summary>
    /// Leaves uid, config and building unset and only builds the state table, so the caller must
    /// fill the rest before any state runs.
    /// </summary>
    public BuildingInfo()
    {
        StateActionInit();
    }

    /// <summary>
    /// New placement: a fresh GUID, level 0 and wallpaper 1, with the config looked up from the
    /// view's objType.
    /// </summary>
    public BuildingInfo(QuavaNixBuilding building)
    {
        this.building = building;
        uid = PlatformUtility.GenerateGUID();
        level = 0;
        wallpaper = 1;
        config = BuildingManager.GetInstance().GetBuildingConfig(building.objType);
        StateActionInit();
    }

    /// <summary>
    /// Restores a building from server JSON. If "info" is null, level and wallpaper keep their int
    /// default of 0. The building view is not bound here.
    /// </summary>
    public BuildingInfo(JsonValue json)
    {
        uid = json.Get("buildId").GetString();
        isCompleted = json.Get("isCompleted").GetInt();
        if (!json.Get("info").IsNull())
        {
            level = json.Get("info").Get("level").GetInt();
            wallpaper = json.Get("info").Get("wallpaper").GetInt();
        }

        //查看该建筑是否正在升级中，如果正在升级要将等级进行减一操作
        if (!json.Get("info").IsNull() && json.Get("info").Get("levelUpEndTime").GetLong() > GameManager.GetInstance().GetCurrentTime())
        {
            level--;
        }
        config = BuildingManager.GetInstance().GetBuildingConfig(json.Get("configId").GetInt());
        StateActionInit();
    }
    /// <summary>
    /// 设置建筑物的墙纸id
    /// </summary>
    /// <param name="wallpaperId">墙纸id</param>
    public void SetBuildingWallpaper(int wallpaperId)
    {
        // Assigning the same id again would change nothing, so the check only skips a redundant
        // write.
        if (wallpaper != wallpaperId)
        {
            wallpaper = wallpaperId;
        }
    }

    public void BindMapBuild(QuavaNixBuilding building)
    {
        this.building = building;
    }

    public float GetEnergyAddSpeed()
    {
        return config.levelConfig[level].energyUpSpeed;
    }

    public float GetMoodAddSpeed()
    {
        return config.levelConfig[level].moodUpSpeed;
    }

    public float GetSkillExpAddSpeed()
    {
        // The cast to float comes before the division so it is not integer division. For example,
        // skillExpSpeed 30 with workerExpAddUnit 100 gives 0.3 instead of 0.
        return (float)config.levelConfig[level].skillExpSpeed / GlobalConfig.GetInstance().workerExpAddUnit;
    }

    public BuildingLevelConfig GetCurrentLevelConfig()
    {
        return config.levelConfig[level];
    }

    public BuildingLevelConfig GetInitLevelConfig()
    {
        return config.levelConfig[0];
    }

    public BuildingLevelConfig GetNextLevelConfig()
    {
        // Returns null at the top level. For example, with 5 entries and level 4, 4 + 1 >= 5.
        if (level + 1 >= config.levelConfig.Count)
        {
            return null;
        }
        return config.levelConfig[level + 1];
    }

    public int GetBuildNeedTime()
    {
        // The cast works because StateActionInit always stores a BuildState under the Build key.
        return ((BuildState)stateAction[QuavaNixObjState.Build]).buildNeedTime;
    }

    public int GetBuildEndTime()
    {
        return ((BuildState)stateAction[QuavaNixObjState.Build]).buildEndTime;
    }

    /// <summary>
    /// Restores a running build: the total time comes from config, and the given end time is kept
    /// for BuildState's timer and for resuming after a temp-warehouse move.
    /// </summary>
    public void SetBuildCurrentProcess(int time)
    {
        BuildState buildState = (BuildState)stateAction[QuavaNixObjState.Build];
        buildState.buildNeedTime = config.GetFirstCostTime();
        buildState.buildEndTime = time;
    }

    public void SetUpgradeCurrentProcess(int time)
    {
        UpgradeState upgradeState = (UpgradeState)stateAction[QuavaNixObjState.Upgrade];
        // Reads level + 1, so this must only be called when a next level exists. After the JSON
        // constructor's decrement, that holds for a running upgrade.
        int needTime = config.levelConfig[level + 1].costTime;
        if (ActivityManager.GetInstance().ContainActivity(ActivityEffectType.BuidlingAccelerate))
        {
            // Same scaling as UpgradeState._Upgrade. For example, 601 seconds at effectValue 0.75
            // gives 450.75, which rounds up to 451.
            needTime = Mathf.CeilToInt(needTime * ActivityManager.GetInstance().GetEffect(ActivityEffectType.BuidlingAccelerate).effectValue);
        }
        upgradeState.upgradeNeedTime = needTime;
        upgradeState.upgradeEndTime = time;
    }

    public int GetUpgradeNeedTime()
    {
        return ((UpgradeState)stateAction[QuavaNixObjState.Upgrade]).upgradeNeedTime;
    }

    public int GetUpgradeEndTime()
    {
        return ((UpgradeState)stateAction[QuavaNixObjState.Upgrade]).upgradeEndTime;
    }

    public int GetCureProcessEndExtra()
    {
        // Returns the same ability field as GetCureAbility.
        return config.levelConfig[level].ability;
    }

    public int GetCureNeedTime()
    {
        return config.levelConfig[level].solveTime;
    }

    public int GetCureGetExp()
    {
        return config.levelConfig[level].solveExp;
    }

    public int GetCureNeedEarn()
    {
        return config.levelConfig[level].solveEarn;
    }

    public int GetCureAbility()
    {
        return config.levelConfig[level].ability;
    }

    public int GetCureMoodSpeed()
    {
        return config.levelConfig[level].moodUpSpeed;
    }

    public int GetCureEnergyUpSpeed()
    {
        return config.levelConfig[level].energyUpSpeed;
    }

    public int GetSkillUp()
    {
        return config.levelConfig[level].skillExpSpeed;
    }

    /// <summary>
    /// Keyed by QuavaNixObjState. Each state gets this info as its parent, and the Build and
    /// Upgrade entries keep timer fields that other states and getters read later.
    /// </summary>
    public override void StateActionInit()
    {
        stateAction[QuavaNixObjState.Build] = new BuildState(this);
        stateAction[QuavaNixObjState.SpeedUp] = new SpeedUpState(this);
        stateAction[QuavaNixObjState.Up] = new UpState(this);
        stateAction[QuavaNixObjState.Down] = new DownState(this);
        stateAction[QuavaNixObjState.Normal] = new NormalState(this);
        stateAction[QuavaNixObjState.Upgrade] = new UpgradeState(this);
        stateAction[QuavaNixObjState.Delete] = new DeleteState(this);
        stateAction[QuavaNixObjState.CancelProcess] = new CancelProcessState(this);
        stateAction[QuavaNixObjState.ToWarehouse] = new ToWarehouseState(this);
        stateAction[QuavaNixObjState.SkipBuild] = new SkipBuild(this);
    }

    //===============以下是各种状态的类==============
    protected class BuildState : StateAction
    {
        /// <summary>
        /// Shared by the whole class: a wall building waits here for the door choice, and the timer
        /// only runs once isCanStartTimer is set.
        /// </summary>
        protected BuildingInfo _parentInfo;
        private bool isCanStartTimer;
        private QuavaNixWallBuilding _wallBuilding;
        public int buildNeedTime;
        public int buildEndTime;

        public BuildState(BuildingInfo parentInfo)
        {
            _parentInfo = parentInfo;
        }

        public int buildRemainTime
        {
            // Seconds left, truncated to int. A value of zero or less ends the build on the next
            // update.
            get { return (int)(buildEndTime - GameManager.GetInstance().GetCurrentTime()); }
        }

        public override void OnEnter()
        {
            // Cleared first so that OnUpdate cannot finish the build while a wall is still waiting
            // for its door direction.
            isCanStartTimer = false;
            //判断建造的是否为墙面，如果是墙面，弹出选择门的ui进行选择
            if (_parentInfo.building is QuavaNixWallBuilding)
            {
                //某些情况下为解决背包消耗资源的操作
                if (!_parentInfo.banNetOneTime)
                {
                    // Normal wall placement: the building is put down and locked, and the door
                    // chooser is opened. DoWallBuild does the real build once the player confirms.
                    _parentInfo.building.DownBuilding(false);
                    _parentInfo.building.LockTheBuilding();
                    _wallBuilding = (QuavaNixWallBuilding)_parentInfo.building;
                    OperationCache op = new OperationCache(DoWallBuild);
                    _wallBuilding.chooseDoorOperationFunc = op;
                    _wallBuilding.PlayerChooseDoorAnim();
                }
                else
                {
                    #region 做微操作
                    // Resume path, entered for example from DownState after a temp-warehouse move:
                    // buildEndTime still holds the earlier value, so the timer and animation
                    // restart without a server command or cost.
                    isCanStartTimer = true;
                    _parentInfo.banNetOneTime = false;
                    // This increment is matched by the decrement in OnExit.
                    QuavaNixDataManager.instance.currenPorcessBuilding++;
                    QuavaNixDataManager.instance.currentPorcessBuildingList.Add(_parentInfo.building);
                    _parentInfo.building.StartBuildBuilding();
                    #endregion
                }
            }
            else
            {
                isCanStartTimer = true;
                DoBuild();
            }
        }

        public override void OnUpdate()
        {
            if (!isCanStartTimer)
            {
                return;
            }
            if (buildRemainTime <= 0)
            {
                // Completion by time: the switch to Normal runs OnExit, which reports the finish.
                _parentInfo.UpdateState(QuavaNixObjState.Normal);
            }
        }

        public override void OnExit()
        {
            // A zero-time build finishes without the completion cloud.
            if (buildNeedTime != 0)
            {
                _parentInfo.building.PlayCompleteCloud();
            }

            // Undoes the increment made when the build started, in OnEnter, DoBuild or
            // DoWallBuild.
            QuavaNixDataManager.instance.currenPorcessBuilding--;
            QuavaNixDataManager.instance.currentPorcessBuildingList.Remove(_parentInfo.building);

            if (!GuideManager.GetInstance().IsGuiding())
            {
                QuavaNixObjType type = QuavaNixUtility.FilteTheType(_parentInfo.config.type);
                // True when the list for this building's filtered type holds exactly one object,
                // which this code treats as the first one built.
                bool isFirstOne = QuavaNixDataManager.instance.GetObjListByType(type).Count == 1;
                if (isFirstOne)
                {
                    if (_parentInfo.config.groupType == BuildGroupType.DiagnosisRoom || _parentInfo.config.groupType == BuildGroupType.TreatmentRoom)
                    {
                        // Diagnosis or treatment rooms get a tip naming the room and its worker
                        // type, except the reception and common diagnosis rooms.
                        if (_parentInfo.config.type != QuavaNixObjType.ReceptionRoom &&
                            _parentInfo.config.type != QuavaNixObjType.CommonDiagnosisRoom)
                        {
                            TipManager.GetInstance().NewLogTip(string.Format(
                            LanguageManager.GetInstance().GetText("building_build_complete"),
                            _parentInfo.config.name,
                            LanguageManager.GetInstance().GetText(_parentInfo.config.workerType.ToString().ToLower())));
                        }
                    }
                    else if (_parentInfo.config.groupType == BuildGroupType.AncillaryFacilities)
                    {
                        TipManager.GetInstance().NewLogTip(string.Format(
                        LanguageManager.GetInstance().GetText("building_ancillary_build_complete"),
                        _parentInfo.config.name));
                    }
                }
                if (type == QuavaNixObjType.Stool)
                {
                    // Each of these tips shows for the first building of its type, or when the
                    // TipManager flag asks for it. Clearing the flag afterwards makes the
                    // flag-driven tip show only once.
                    if (isFirstOne || TipManager.GetInstance().isTipStool)
                    {
                        TipManager.GetInstance().NewLogTip(LanguageManager.GetInstance().GetText("stool_tip"));
                        TipManager.GetInstance().isTipStool = false;
                    }
                }
                else if (type == QuavaNixObjType.Plant)
                {
                    if (isFirstOne || TipManager.GetInstance().isTipPlant)
                    {
                        TipManager.GetInstance().NewLogTip(LanguageManager.GetInstance().GetText("plant_tip"));
                        TipManager.GetInstance().isTipPlant = false;
                    }
                }
                else if (type == QuavaNixObjType.WarmMchinesGroup)
                {
                    if (isFirstOne || TipManager.GetInstance().isTipHeater)
                    {
                        TipManager.GetInstance().NewLogTip(LanguageManager.GetInstance().GetText("heater_tip"));
                        TipManager.GetInstance().isTipHeater = false;
                    }
                }
            }


            // The completion notice goes out only for builds that take time, and not when leaving
            // for SpeedUp, CancelProcess or SkipBuild.
            if (_parentInfo.config.GetFirstCostTime() != 0 && _parentInfo.nextState != QuavaNixObjState.SpeedUp && _parentInfo.nextState != QuavaNixObjState.CancelProcess && _parentInfo.nextState != QuavaNixObjState.SkipBuild)
            {
                SocketNetCommand command1 = new SocketNetCommand(22017, _BuildTimeSuccess);
                command1.AddField("buildId", _parentInfo.uid);
                SocketDelayManager.Instance.SendDelay(command1);
            }

            // A cancelled build is deleted next, so it is not counted as created.
            if (_parentInfo.nextState != QuavaNixObjState.CancelProcess)
            {
                OverviewManager.GetInstance().CallCreateBuild(_parentInfo.config);
            }
        }

        /// <summary>
        /// Reply handler for the completion notice. The local state has already moved on without
        /// it.
        /// </summary>
        private void _BuildTimeSuccess(JsonValue json)
        {

        }
        /// <summary>
        /// 墙面选择完完门方向后进行下一步操作
        /// </summary>
        private void DoWallBuild()
        {
            // Runs through the OperationCache set in OnEnter after the door is chosen. The command
            // carries doorDir, which non-wall builds do not send.
            _parentInfo.building.UnlockTheBuilding();
            SocketNetCommand command = new SocketNetCommand(22001,
            _BuildSuccess);
            command.AddField("buildId", _parentInfo.uid);
            command.AddField("configId", (int)_parentInfo.building.objType);
            command.AddField("x", _parentInfo.building.gridPos.x);
            command.AddField("y", _parentInfo.building.gridPos.y);
            command.AddField("doorDir", _wallBuilding.doorDirection);
            command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
            SocketDelayManager.Instance.SendDelay(command);

            // A study room costs its first-build price only when none exists yet. After that, it
            // charges studyRoomExtraCost instead.
            if (_parentInfo.config.type != QuavaNixObjType.StudyRoom)
            {
                KnapsackManager.GetInstance().ProcessCurrency(_parentInfo.config.GetFirstCostRewardInfo(), true);
            }
            else
            {
                //如果是研修室，自取消钱建造
                if (!BuildingManager.GetInstance().CheckBuildHasBuild(_parentInfo.config.type))
                {
                    KnapsackManager.GetInstance().ProcessCurrency(_parentInfo.config.GetFirstCostRewardInfo(), true);
                }
                else
                {
                    KnapsackManager.GetInstance().ProcessCurrency(GlobalConfig.GetInstance().studyRoomExtraCost, true);
                }
            }


            BuildingManager.GetInstance().AddABuildingToMyData(_parentInfo);

            buildNeedTime = _parentInfo.config.GetFirstCostTime();
            // The counter is raised before the zero-time branch too, because switching to Normal
            // runs OnExit, which lowers it again.
            QuavaNixDataManager.instance.currenPorcessBuilding++;
            QuavaNixDataManager.instance.currentPorcessBuildingList.Add(_parentInfo.building);
            if (buildNeedTime == 0)
            {
                _parentInfo.UpdateState(QuavaNixObjState.Normal);
            }
            else
            {
                // The end time is the current time plus the needed seconds. For example, 120
                // seconds at time 1000 gives 1120. isCanStartTimer is set last so OnUpdate only
                // checks after the end time is known.
                buildEndTime = (int)GameManager.GetInstance().GetCurrentTime() + buildNeedTime;
                _parentInfo.building.StartBuildBuilding();
                isCanStartTimer = true;
            }
        }

        private void DoBuild()
        {
            // Raised on both paths and balanced by OnExit.
            QuavaNixDataManager.instance.currenPorcessBuilding++;
            QuavaNixDataManager.instance.currentPorcessBuildingList.Add(_parentInfo.building);
            if (!_parentInfo.banNetOneTime)
            {
                #region 做微操作
                // Puts the building down, sends the build command, records the building, then
                // charges the first-build cost.
                _parentInfo.building.DownBuilding(false);
                //非墙面建筑处理
                SocketNetCommand command = new SocketNetCommand(22001,
                    _BuildSuccess);
                command.AddField("buildId", _parentInfo.uid);
                command.AddField("configId", (int)_parentInfo.building.objType);
                command.AddField("x", _parentInfo.building.gridPos.x);
                command.AddField("y", _parentInfo.building.gridPos.y);
                command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
                SocketDelayManager.Instance.SendDelay(command);

                BuildingManager.GetInstance().AddABuildingToMyData(_parentInfo);

                KnapsackManager.GetInstance().ProcessCurrency(_parentInfo.config.GetFirstCostRewardInfo(), true);
                buildNeedTime = _parentInfo.config.GetFirstCostTime();
                //如果建造要用0秒，就直接完成
                if (buildNeedTime == 0)
                {
                    //如果是出诊tab的建筑，在建造但为0初始化创建时间
                    if (_parentInfo.config.IsServerBuild())
                    {
                        // Service buildings must be ServerBuildingInfo for this cast. Their
                        // service cooldown starts now, because the build completes at once.
                        ServerBuildingInfo info = (ServerBuildingInfo)_parentInfo;
                        info.SetCdTime(info.config.serviceTime);
                        info.SetUpdateTime(GameManager.GetInstance().GetCurrentTime());
                    }
                    _parentInfo.UpdateState(QuavaNixObjState.Normal);
                    // The return skips StartBuildBuilding, so no build animation plays for a
                    // zero-time build.
                    return;
                }
                else
                {
                    buildEndTime = (int)GameManager.GetInstance().GetCurrentTime() + buildNeedTime;
                }
                #endregion
            }
            else
            {
                // Resume path: no command and no cost, and buildEndTime keeps its earlier value.
                _parentInfo.banNetOneTime = false;
            }
            _parentInfo.building.StartBuildBuilding();
        }

        private void _BuildSuccess(JsonValue json)
        {

        }
    }

    protected class SpeedUpState : StateAction
    {
        /// <summary>
        /// Only acts on entry. It finishes either a build or an upgrade at once, depending on which
        /// state came before.
        /// </summary>
        private BuildingInfo _parentInfo;

        public SpeedUpState(BuildingInfo info)
        {
            _parentInfo = info;
        }

        public override void OnEnter()
        {
            // Any lastState other than Build or Upgrade does nothing here.
            if (_parentInfo.lastState == QuavaNixObjState.Build)
            {
                //加速建造
                SocketNetCommand command = new SocketNetCommand(22006, _OnBuildSpeedUpSuccess);
                command.AddField("buildId", _parentInfo.uid);
                command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
                SocketDelayManager.Instance.SendDelay(command);
                // The diamond cost is computed from the Build state's stored end time before the
                // state switch.
                EventNotificationCenter.GetInstance().Broadcast<BuildingConfig>("compelete_build", _parentInfo.config);
                // Integer division rounds down, and the + 1 makes the minimum charge 1. For
                // example, 250 seconds left with a unit of 60 gives 250 / 60 + 1 = 5 diamonds.
                int needMoney = (_parentInfo.GetBuildEndTime() - (int)GameManager.GetInstance().GetCurrentTime()) / GlobalConfig.GetInstance().buildingSpeedUpBuildMoneyCostUnit + 1;
                KnapsackManager.GetInstance().CostItem(KnapsackType.Diamond, needMoney);
                _parentInfo.UpdateState(QuavaNixObjState.Normal);

            }
            else if (_parentInfo.lastState == QuavaNixObjState.Upgrade)
            {
                //升级过程加速
                SocketNetCommand command = new SocketNetCommand(22007, _OnUpgradeSpeedUpSuccess);
                command.AddField("buildId", _parentInfo.uid);
                command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
                SocketDelayManager.Instance.SendDelay(command);
                int needMoney = (_parentInfo.GetUpgradeEndTime() - (int)GameManager.GetInstance().GetCurrentTime()) / GlobalConfig.GetInstance().buildingSpeedUpUpgradeMoneyCostUnit + 1;
                KnapsackManager.GetInstance().CostItem(KnapsackType.Diamond, needMoney);
                // The level is raised here because UpgradeState's timer will not run to do it.
                _parentInfo.level++;
                _parentInfo.UpdateState(QuavaNixObjState.Normal);
            }
        }

        private void _OnBuildSpeedUpSuccess(JsonValue json)
        {

        }

        private void _OnUpgradeSpeedUpSuccess(JsonValue json)
        {

        }
    }

    /// <summary>
    /// Lifts a building off the grid. It waits first for the building to stop serving, then for the
    /// drag-protect check to pass.
    /// </summary>
    protected class UpState : StateAction
    {
        protected BuildingInfo _parentInfo;
        protected QuavaNixUsefulBuilding _usefulBuilding;
        /// <summary>
        /// Keeps OnUpdate from lifting the building again on later frames.
        /// </summary>
        protected bool isUp;
        protected bool _isStopServer;

        public UpState(BuildingInfo info)
        {
            _parentInfo = info;
        }

        public override void OnEnter()
        {
            isUp = false;
            _usefulBuilding = null;
            _isStopServer = false;
            // Only QuavaNixUsefulBuilding views are locked and checked with DragProtect. Other
            // views lift as soon as service stops.
            if (_parentInfo.building is QuavaNixUsefulBuilding)
            {
                _usefulBuilding = (QuavaNixUsefulBuilding)_parentInfo.building;
                _usefulBuilding.LockTheBuilding();
            }
            // _StopServer is the callback that sets _isStopServer. OnUpdate does nothing until it
            // has run.
            _parentInfo.building.StopServerState(_StopServer);
        }

        public override void OnUpdate()
        {
            if (isUp || !_isStopServer)
            {
                return;
            }
            if (_usefulBuilding != null)
            {
                //检测当前地块的建造保护
                if (!_usefulBuilding.DragProtect())
                {
                    _usefulBuilding.UnlockTheBuilding();
                    _usefulBuilding.UpBuilding();
                    isUp = true;
                }
            }
            else
            {
                _parentInfo.building.UpBuilding();
                isUp = true;
            }

        }

        protected void _StopServer()
        {
            _isStopServer = true;
        }

        public override void OnExit()
        {
            base.OnExit();
        }
    }

    /// <summary>
    /// Places a building back on the grid. A wall first asks for its door direction, then both
    /// kinds share the same collect-state handling.
    /// </summary>
    protected class DownState : StateAction
    {
        private BuildingInfo _parentInfo;
        private QuavaNixWallBuilding _wallBuilding;

        public DownState(BuildingInfo info)
        {
            _parentInfo = info;
        }

        public override void OnEnter()
        {
            _wallBuilding = null;

            if (_parentInfo.building is QuavaNixWallBuilding)
            {
                // The building is put down and locked, and _WallDownBuilding runs after the door
                // choice. Apart from the unlock, it matches _DownBuilding but also sends doorDir.
                _parentInfo.building.DownBuilding(false);
                _parentInfo.building.LockTheBuilding();
                _wallBuilding = (QuavaNixWallBuilding)_parentInfo.building;
                OperationCache op = new OperationCache(_WallDownBuilding);
                _wallBuilding.chooseDoorOperationFunc = op;
                _wallBuilding.PlayerChooseDoorAnim();
            }
            else
            {
                _parentInfo.building.DownBuilding(false);
                _DownBuilding();
            }
        }

        private void _WallDownBuilding()
        {
            _parentInfo.building.UnlockTheBuilding();

            short eventId;
            if (_parentInfo.collect == CollectState.Warehouse)
            {
                // Warehouse uses command 22005 and takes the building out of the warehouse.
                // TempWarehouse uses 22021, and a building already in the scene uses 22002.
                eventId = 22005;
                BuildingManager.GetInstance().RemoveABuildingFromWarehouse(_parentInfo, false);
            }
            else if (_parentInfo.collect == CollectState.TempWarehouse)
            {
                eventId = 22021;
            }
            else
            {
                eventId = 22002;
            }

            SocketNetCommand command = new SocketNetCommand(
                eventId,
                _NetSuccess);

            command.AddField("buildId", _parentInfo.uid);
            command.AddField("x", _parentInfo.building.gridPos.x);
            command.AddField("y", _parentInfo.building.gridPos.y);
            command.AddField("doorDir", _wallBuilding.doorDirection);
            SocketDelayManager.Instance.SendDelay(command);

            // A building coming back from the temp warehouse continues whatever it was doing. The
            // same steps are in _DownBuilding.
            if (_parentInfo.collect == CollectState.TempWarehouse)
            {
                if (_parentInfo.GetBuildEndTime() > GameManager.GetInstance().GetCurrentTime())
                {
                    // banNetOneTime makes BuildState resume with its stored buildEndTime, without
                    // a new command or cost.
                    _parentInfo.banNetOneTime = true;
                    _parentInfo.UpdateState(QuavaNixObjState.Build);
                }
                else if (_parentInfo.GetUpgradeEndTime() > GameManager.GetInstance().GetCurrentTime())
                {
                    _parentInfo.banNetOneTime = true;
                    _parentInfo.UpdateState(QuavaNixObjState.Upgrade);
                }
                else
                {
                    _parentInfo.UpdateState(QuavaNixObjState.Normal);
                    if (_parentInfo.isCompleted == 0)
                    {
                        // When no upgrade end time was recorded, a build that took time is
                        // reported as finished. Otherwise an upgrade is reported, with the same
                        // main-line value UpgradeState.OnExit adds.
                        if (_parentInfo.GetUpgradeEndTime() == 0 && _parentInfo.config.GetFirstCostTime() != 0)
                        {
                            SocketNetCommand command2 = new SocketNetCommand(22017, _NetSuccess);
                            command2.AddField("buildId", _parentInfo.uid);
                            SocketDelayManager.Instance.SendDelay(command2);
                            OverviewManager.GetInstance().CallCreateBuild(_parentInfo.config);
                        }
                        else if (_parentInfo.GetUpgradeEndTime() != 0)
                        {
                            SocketNetCommand command2 = new SocketNetCommand(22020, _NetSuccess);
                            command2.AddField("buildId", _parentInfo.uid);
                            SocketDelayManager.Instance.SendDelay(command2);
                            MainLineManager.GetInstance().AddMainLineValue(5);
                        }
                    }
                }
                // The building leaves the temp warehouse only after the state switch above.
                BuildingManager.GetInstance().RemoveABuildingFromWarehouse(_parentInfo, true);
            }
            else
            {
                _parentInfo.UpdateState(QuavaNixObjState.Normal);
            }

        }

        private void _DownBuilding()
        {
            short eventId;
            // The same three-way choice as _WallDownBuilding, without doorDir.
            if (_parentInfo.collect == CollectState.Warehouse)
            {
                eventId = 22005;
                BuildingManager.GetInstance().RemoveABuildingFromWarehouse(_parentInfo, false);
            }
            else if (_parentInfo.collect == CollectState.TempWarehouse)
            {
                eventId = 22021;
            }
            else
            {
                eventId = 22002;
            }

            SocketNetCommand command = new SocketNetCommand(
                eventId,
                _NetSuccess);

            command.AddField("buildId", _parentInfo.uid);
            command.AddField("x", _parentInfo.building.gridPos.x);
            command.AddField("y", _parentInfo.building.gridPos.y);
            SocketDelayManager.Instance.SendDelay(command);

            if (_parentInfo.collect == CollectState.TempWarehouse)
            {
                // Build is checked before Upgrade. A building whose build end time is still ahead
                // resumes building even if an upgrade end time is also set.
                if (_parentInfo.GetBuildEndTime() > GameManager.GetInstance().GetCurrentTime())
                {
                    // The one-shot flag stops BuildState or UpgradeState from sending a new start
                    // command or charging costs again.
                    _parentInfo.banNetOneTime = true;
                    _parentInfo.UpdateState(QuavaNixObjState.Build);
                }
                else if (_parentInfo.GetUpgradeEndTime() > GameManager.GetInstance().GetCurrentTime())
                {
                    _parentInfo.banNetOneTime = true;
                    _parentInfo.UpdateState(QuavaNixObjState.Upgrade);
                }
                else
                {
                    _parentInfo.UpdateState(QuavaNixObjState.Normal);
                    if (_parentInfo.isCompleted == 0)
                    {
                        //如果建造完成时间在拆除的时候已经到了，但之前没有收到建造完成状态改变的信息，就进行表现
                        if (_parentInfo.GetUpgradeEndTime() == 0 && _parentInfo.config.GetFirstCostTime() != 0)
                        {
                            SocketNetCommand command2 = new SocketNetCommand(22017, _NetSuccess);
                            command2.AddField("buildId", _parentInfo.uid);
                            SocketDelayManager.Instance.SendDelay(command2);
                            OverviewManager.GetInstance().CallCreateBuild(_parentInfo.config);
                        }
                        else if (_parentInfo.GetUpgradeEndTime() != 0)
                        {
                            SocketNetCommand command2 = new SocketNetCommand(22020, _NetSuccess);
                            command2.AddField("buildId", _parentInfo.uid);
                            SocketDelayManager.Instance.SendDelay(command2);
                            MainLineManager.GetInstance().AddMainLineValue(5);
                        }
                    }
                }
                // Passing true removes it from the temp warehouse. The Warehouse branch above
                // passed false.
                BuildingManager.GetInstance().RemoveABuildingFromWarehouse(_parentInfo, true);
            }
            else
            {
                _parentInfo.UpdateState(QuavaNixObjState.Normal);
            }
        }

        private void _NetSuccess(JsonValue json)
        {

        }
    }

    protected class NormalState : StateAction
    {
        protected BuildingInfo _parentInfo;

        public NormalState(BuildingInfo info)
        {
            _parentInfo = info;
        }

        /// <summary>
        /// During the guide, a building whose type name matches speedUpTarget moves the guide to
        /// its next step.
        /// </summary>
        public override void OnEnter()
        {
            if (GuideManager.GetInstance().IsGuiding())
            {
                if (_parentInfo.config.type.ToString() == GuideManager.GetInstance().speedUpTarget)
                {
                    GuideManager.GetInstance()._NextStep();
                }
            }
            // The building goes back to serving. Up, Upgrade, Delete and ToWarehouse all stop
            // service on entry.
            _parentInfo.building.ToServerState(null);
        }
    }

    protected class UpgradeState : StateAction
    {
        protected BuildingInfo _parentInfo;
        protected QuavaNixUsefulBuilding _usefulBuilding;
        /// <summary>
        /// False while waiting for service to stop and the drag-protect check to pass. True once
        /// the upgrade has started and the timer is running.
        /// </summary>
        protected bool _isStartUpgrade;
        public int upgradeNeedTime;
        public int upgradeEndTime;
        protected bool _isStopServer;
        /// <summary>
        /// Set when entering before QuavaNixObjManager.isInitOver. This mutes the next upgrade
        /// sound once, and _Upgrade then clears the flag.
        /// </summary>
        private bool dontPlayUpgradeAudio;

        public UpgradeState(BuildingInfo parentInfo)
        {
            _parentInfo = parentInfo;
        }

        public int upgradeRemainTime
        {
            // Seconds left, truncated to int. A value of zero or less completes the upgrade.
            get { return (int)(upgradeEndTime - GameManager.GetInstance().GetCurrentTime()); }
        }

        public override void OnEnter()
        {
            _isStartUpgrade = false;
            _usefulBuilding = null;
            _isStopServer = false;
            if (_parentInfo.building is QuavaNixUsefulBuilding)
            {
                _usefulBuilding = (QuavaNixUsefulBuilding)_parentInfo.building;
                _usefulBuilding.LockTheBuilding();
            }
            _parentInfo.building.StopServerState(_StopServer);
            if (!QuavaNixObjManager.isInitOver)
            {
                dontPlayUpgradeAudio = true;
            }
        }

        public override void OnUpdate()
        {
            //等待升级的建筑将执行旧建筑完成动画，服务器回复停止出诊后，才能播放开始升级动画
            if (!_isStopServer)
            {
                return;
            }
            if (_isStartUpgrade)
            {
                if (upgradeRemainTime <= 0)
                {
                    // The level only rises when the timer finishes. This matches the JSON
                    // constructor lowering it while an upgrade is running.
                    _parentInfo.level++;
                    _parentInfo.UpdateState(QuavaNixObjState.Normal);
                }
            }
            else if (_usefulBuilding != null)
            {
                //检测当前地块的建造保护
                if (!_usefulBuilding.DragProtect())
                {
                    _usefulBuilding.UnlockTheBuilding();
                    _Upgrade();
                    _isStartUpgrade = true;
                }
            }
            else
            {
                _Upgrade();
                _isStartUpgrade = true;
            }
        }

        public override void OnExit()
        {
            // Zero-time upgrades finish without the completion cloud.
            if (upgradeNeedTime != 0)
            {
                _parentInfo.building.PlayCompleteCloud();
            }

            // Matches the increment at the start of _Upgrade.
            QuavaNixDataManager.instance.currenPorcessBuilding--;
            QuavaNixDataManager.instance.currentPorcessBuildingList.Remove(_parentInfo.building);

            // SpeedUp sends its own command 22007, and a cancel sends 22010, so the completion
            // notice 22020 is skipped for both.
            if (_parentInfo.nextState != QuavaNixObjState.SpeedUp && _parentInfo.nextState != QuavaNixObjState.CancelProcess)
            {
                SocketNetCommand command = new SocketNetCommand(22020,
                    _BuildTimeSuccess);
                command.AddField("buildId", _parentInfo.uid);
                SocketDelayManager.Instance.SendDelay(command);
            }

            if (_parentInfo.nextState != QuavaNixObjState.CancelProcess)
            {
                MainLineManager.GetInstance().AddMainLineValue(5);
            }
        }

        private void _BuildTimeSuccess(JsonValue json)
        {

        }

        protected void _Upgrade()
        {
            // Raised before the zero-time return, because the switch to Normal runs OnExit, which
            // lowers it.
            QuavaNixDataManager.instance.currenPorcessBuilding++;
            QuavaNixDataManager.instance.currentPorcessBuildingList.Add(_parentInfo.building);
            if (!_parentInfo.banNetOneTime)
            {
                SocketNetCommand command = new SocketNetCommand(22004,
                     _UpgradeSuccess);
                command.AddField("buildId", _parentInfo.uid);
                command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
                SocketDelayManager.Instance.SendDelay(command);

                // Charges the cost of the next level's entry. That entry must exist, so this must
                // not run at the top level.
                KnapsackManager.GetInstance().ProcessCurrency(_parentInfo.config.levelConfig[_parentInfo.level + 1].costInfo, true);

                // The activity scaling matches SetUpgradeCurrentProcess. For example, 600 seconds
                // at effectValue 0.8 gives 480.
                upgradeNeedTime = _parentInfo.config.levelConfig[_parentInfo.level + 1].costTime;
                if (ActivityManager.GetInstance().ContainActivity(ActivityEffectType.BuidlingAccelerate))
                {
                    upgradeNeedTime = Mathf.CeilToInt(upgradeNeedTime * ActivityManager.GetInstance().GetEffect(ActivityEffectType.BuidlingAccelerate).effectValue);
                }
                // A zero-time upgrade goes straight to Normal and skips the animation. The level
                // is raised here, since no timer will do it.
                if (upgradeNeedTime == 0)
                {
                    _parentInfo.level++;
                    _parentInfo.UpdateState(QuavaNixObjState.Normal);
                    return;
                }
                else
                {
                    upgradeEndTime = (int)GameManager.GetInstance().GetCurrentTime() + upgradeNeedTime;
                }
            }
            else
            {
                // Resume path: no command and no charge, and upgradeEndTime keeps its earlier
                // value.
                _parentInfo.banNetOneTime = false;
            }
            // The sound is skipped once when the upgrade starts during loading.
            if (!dontPlayUpgradeAudio)
            {
                Audio2DManager.instance.PlaySound("build_building");
            }
            else
            {
                dontPlayUpgradeAudio = false;
            }
            _parentInfo.building.UpgradeBuilding();
        }

        protected void _UpgradeSuccess(JsonValue json)
        {

        }

        protected void _StopServer()
        {
            _isStopServer = true;
        }
    }

    protected class DeleteState : StateAction
    {
        protected BuildingInfo _parentInfo;
        protected QuavaNixUsefulBuilding _usefulBuilding;
        protected bool _isStopServer;
        protected bool _isDelete;

        public DeleteState(BuildingInfo parent)
        {
            _parentInfo = parent;
        }

        public override void OnEnter()
        {
            // The base's banStateChange flag is set first, before any lifting or removal.
            _parentInfo.banStateChange = true;
            _isDelete = false;
            _isStopServer = false;
            if (_parentInfo.building is QuavaNixUsefulBuilding)
            {
                _usefulBuilding = (QuavaNixUsefulBuilding)_parentInfo.building;
                _usefulBuilding.LockTheBuilding();
            }
            _parentInfo.building.StopServerState(_StopServer);
        }

        public override void OnUpdate()
        {
            // The building waits until service has stopped. _isDelete keeps the deletion from
            // running more than once.
            if (_isDelete || !_isStopServer)
            {
                return;
            }
            if (_usefulBuilding != null)
            {
                //检测当前地块的建造保护
                if (!_usefulBuilding.DragProtect())
                {
                    _usefulBuilding.UnlockTheBuilding();
                    _DeleteOperation();
                    _isDelete = true;
                }
            }
            else
            {
                _DeleteOperation();
                _isDelete = true;
            }
        }
        protected void _StopServer()
        {
            _isStopServer = true;
        }

        /// <summary>
        /// There are two paths. A direct delete refunds and notifies the server. A delete reached
        /// from a cancelled build, with banNetOneTime set, only removes the view, because
        /// CancelProcessState has already refunded and sent its command.
        /// </summary>
        protected void _DeleteOperation()
        {
            if (!_parentInfo.banNetOneTime)
            {
                // The second argument is true only when the building is in the temp warehouse.
                BuildingManager.GetInstance().RemoveABuildingFromWarehouse(_parentInfo, _parentInfo.collect == CollectState.TempWarehouse);
                RewardInfo lrewardInfo = new RewardInfo();
                // The refund covers the costs recorded for every level up to the current one.
                var kitems = _parentInfo.config.GetAllCostRewardInfoByLevel(_parentInfo.level).GetCostItems();
                for (int i = 0; i < kitems.Count; i++)
                {
                    // The multiplication comes before the division by 100, so the rounding is
                    // small. For example, 1000 with a rate of 50 gives 500, and 3 with a rate of
                    // 50 gives 150 / 100 = 1.
                    KnapsackItem kitem = new KnapsackItem(kitems[i].type, (kitems[i].num * GlobalConfig.GetInstance().buildingProcessCancelReturnRate) / 100);
                    lrewardInfo.AddRewardItem(kitem);
                }
                KnapsackManager.GetInstance().ProcessCurrency(lrewardInfo, true);
                _parentInfo.building.DeleteBuilding();


                SocketNetCommand command = new SocketNetCommand(22011,
                _DeleteSuccess);
                command.AddField("buildId", _parentInfo.uid);
                command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
                SocketDelayManager.Instance.SendDelay(command);

                OverviewManager.GetInstance().CallRemoveBuild(_parentInfo.config);
            }
            else
            {
                _parentInfo.banNetOneTime = false;
                _parentInfo.building.DeleteBuilding();
            }
            // Both paths drop the building from the player's data.
            BuildingManager.GetInstance().RemoveABuildingFromMyData(_parentInfo);
        }

        protected void _DeleteSuccess(JsonValue json)
        {

        }
    }
    /// <summary>
    /// 取消建造和升级
    /// </summary>
    protected class CancelProcessState : StateAction
    {
        private BuildingInfo _parentInfo;

        public CancelProcessState(BuildingInfo info)
        {
            _parentInfo = info;
        }

        public override void OnEnter()
        {
            // Build and Upgrade are handled. Any other lastState does nothing.
            if (_parentInfo.lastState == QuavaNixObjState.Build)
            {
                RewardInfo lrewardInfo = new RewardInfo();
                // The refund is the configured percentage of the first-build cost, using the same
                // integer math as DeleteState.
                var kitems = _parentInfo.config.GetFirstCostRewardInfo().GetCostItems();
                for (int i = 0; i < kitems.Count; i++)
                {
                    KnapsackItem kitem = new KnapsackItem(kitems[i].type, (kitems[i].num * GlobalConfig.GetInstance().buildingProcessCancelReturnRate) / 100);
                    lrewardInfo.AddRewardItem(kitem);
                }
                KnapsackManager.GetInstance().ProcessCurrency(lrewardInfo, true);

                SocketNetCommand command = new SocketNetCommand(22009, _CancelSuccess);
                command.AddField("buildId", _parentInfo.uid);
                command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
                SocketDelayManager.Instance.SendDelay(command);
                // The one-shot flag makes DeleteState skip its own refund and server command,
                // because the cancel has already handled both.
                _parentInfo.banNetOneTime = true;
                _parentInfo.UpdateState(QuavaNixObjState.Delete);
            }
            else if (_parentInfo.lastState == QuavaNixObjState.Upgrade)
            {
                RewardInfo lrewardInfo = new RewardInfo();
                // The level has not been raised yet during an upgrade, so level + 1 is the level
                // whose cost is refunded.
                var kitems = _parentInfo.config.levelConfig[_parentInfo.level + 1].costInfo.GetCostItems();
                for (int i = 0; i < kitems.Count; i++)
                {
                    KnapsackItem kitem = new KnapsackItem(kitems[i].type, (kitems[i].num * GlobalConfig.GetInstance().buildingProcessCancelReturnRate) / 100);
                    lrewardInfo.AddRewardItem(kitem);
                }
                KnapsackManager.GetInstance().ProcessCurrency(lrewardInfo, true);

                SocketNetCommand command = new SocketNetCommand(22010, _CancelSuccess);
                command.AddField("buildId", _parentInfo.uid);
                command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
                SocketDelayManager.Instance.SendDelay(command);
                // The level stays as it was. UpgradeState.OnExit sees CancelProcess as nextState
                // and skips the completion notice and the main-line value.
                _parentInfo.UpdateState(QuavaNixObjState.Normal);
            }
        }

        private void _CancelSuccess(JsonValue json)
        {

        }
    }

    /// <summary>
    /// Moves a building from the grid to storage. Like the other states, it waits for service to
    /// stop and for the drag-protect check to pass.
    /// </summary>
    protected class ToWarehouseState : StateAction
    {
        protected BuildingInfo _parentInfo;
        protected QuavaNixUsefulBuilding _usefulBuilding;
        protected bool _isStopServer;
        protected bool _isDone;

        public ToWarehouseState(BuildingInfo info)
        {
            _parentInfo = info;
        }

        public override void OnEnter()
        {
            _isDone = false;
            _isStopServer = false;
            if (_parentInfo.building is QuavaNixUsefulBuilding)
            {
                _usefulBuilding = (QuavaNixUsefulBuilding)_parentInfo.building;
                _usefulBuilding.LockTheBuilding();
            }
            _parentInfo.building.StopServerState(_StopServer);
        }

        public override void OnUpdate()
        {
            // Runs the move only once, after service has stopped.
            if (_isDone || !_isStopServer)
            {
                return;
            }
            if (_usefulBuilding != null)
            {
                //检测当前地块的建造保护
                if (!_usefulBuilding.DragProtect())
                {
                    _usefulBuilding.UnlockTheBuilding();
                    _ToWareHouseOperation();
                    _isDone = true;
                }
            }
            else
            {
                _ToWareHouseOperation();
                _isDone = true;
            }
        }
        protected void _StopServer()
        {
            _isStopServer = true;
        }

        protected void _ToWareHouseOperation()
        {
            // Only a building in the scene is added to the warehouse and reported with 22003. In
            // any other collect state, the view is only lifted and removed, with no command.
            if (_parentInfo.collect == CollectState.Scene)
            {
                _parentInfo.building.UpBuilding();
                BuildingManager.GetInstance().AddABuildingToWarehouse(_parentInfo, false);
                SocketNetCommand command = new SocketNetCommand(22003,
                _NetSuccess);
                command.AddField("buildId", _parentInfo.uid);
                SocketDelayManager.Instance.SendDelay(command);
                _parentInfo.building.DeleteBuilding();
            }
            else
            {
                _parentInfo.building.UpBuilding();
                _parentInfo.building.DeleteBuilding();
            }
        }

        protected void _NetSuccess(JsonValue json)
        {

        }
    }

    protected class SkipBuild : StateAction
    {
        protected BuildingInfo _parentInfo;

        public SkipBuild(BuildingInfo info)
        {
            _parentInfo = info;
        }

        /// <summary>
        /// Ends a build at once without charging diamonds. Build's OnExit sees SkipBuild as
        /// nextState and does not send the timed completion notice.
        /// </summary>
        public override void OnEnter()
        {
            if (_parentInfo.lastState == QuavaNixObjState.Build)
            {
                // Sends the same "compelete_build" broadcast SpeedUpState uses for a build.
                EventNotificationCenter.GetInstance().Broadcast<BuildingConfig>("compelete_build", _parentInfo.config);
                _parentInfo.UpdateState(QuavaNixObjState.Normal);
            }
        }
    }
}
