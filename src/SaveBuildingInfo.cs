/*
 * Specializes the building state machine for a building whose availability depends on an absolute
 * timestamp, serverTime, compared against game time. StateActionInit maps each building state to
 * an action object; the up, upgrade, delete and to-warehouse actions here lock the building when
 * it is a useful building and stop its service on entry, while Normal and Disable call
 * ServerTimeUpdate every frame to switch between each other. The timestamp and saved patient id
 * come from server JSON under info or from setters, and Repair resets the timestamp before
 * returning to Normal.
 */
using UnityEngine;
using QuavaNix;

public class SaveBuildingInfo : BuildingInfo
{
    #region UpState
    protected class SaveUpState : BuildingInfo.UpState
    {
        public SaveUpState(SaveBuildingInfo info)
            : base(info)
        {
        }

        public override void OnEnter()
        {
            // The flags are reset here without calling base.OnEnter, so each entry starts a new
            // collection cycle with the building locked when it is a useful building.
            isUp = false;
            _usefulBuilding = null;
            _isStopServer = false;
            if (_parentInfo.building is QuavaNix.QuavaNixUsefulBuilding)
            {
                _usefulBuilding = (QuavaNix.QuavaNixUsefulBuilding)_parentInfo.building;
                _usefulBuilding.LockTheBuilding();
            }

            _StopServer();
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
        }
    }
    #endregion

    #region NormalState
    protected class SaveNormalState : BuildingInfo.NormalState
    {
        public SaveNormalState(SaveBuildingInfo info)
            : base(info)
        {
        }

        public override void OnEnter()
        {
            base.OnEnter();
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        /// <summary>
        /// Normal skips the base update; each frame it only compares game time with serverTime and
        /// moves to Disable while game time is still earlier.
        /// </summary>
        public override void OnUpdate()
        {
            (_parentInfo as SaveBuildingInfo).ServerTimeUpdate();
        }
    }
    #endregion
    #region UpgradeState
    protected class SaveUpgradeState : BuildingInfo.UpgradeState
    {
        bool isBackground = false;
        float enterBackgroundTime;

        public SaveUpgradeState(SaveBuildingInfo info)
            : base(info)
        {
        }

        public override void OnEnter()
        {
            _isStartUpgrade = false;
            _usefulBuilding = null;
            _isStopServer = false;
            if (_parentInfo.building is QuavaNix.QuavaNixUsefulBuilding)
            {
                _usefulBuilding = (QuavaNix.QuavaNixUsefulBuilding)_parentInfo.building;
                _usefulBuilding.LockTheBuilding();
            }

            // The building's server state is deleted before service is stopped, the same order the
            // delete and warehouse states use.
            _parentInfo.building.DeleteServerState();
            _StopServer();
        }

        public override void OnExit()
        {
            // Leaving the upgrade gives back the building's place in the data manager's
            // in-progress counter and list.
            QuavaNix.QuavaNixDataManager.instance.currenPorcessBuilding--;
            QuavaNix.QuavaNixDataManager.instance.currentPorcessBuildingList.Remove(_parentInfo.building);
        }
    }
    #endregion

    #region BuildState
    protected class SaveBuildState : BuildingInfo.BuildState
    {
        public float buildTimeProcess;
        public SaveBuildState(SaveBuildingInfo info)
            : base(info)
        {
        }

        public override void OnEnter()
        {
            _parentInfo.building.DeleteServerState();
        }

        public override void OnExit()
        {
            QuavaNix.QuavaNixDataManager.instance.currenPorcessBuilding--;
            QuavaNix.QuavaNixDataManager.instance.currentPorcessBuildingList.Remove(_parentInfo.building);
        }
    }
    #endregion

    #region DeleteState
    protected class SaveDeleteState : BuildingInfo.DeleteState
    {
        public SaveDeleteState(SaveBuildingInfo info)
            : base(info)
        {
        }

        public override void OnEnter()
        {
            _isDelete = false;
            _isStopServer = false;
            if (_parentInfo.building is QuavaNix.QuavaNixUsefulBuilding)
            {
                _usefulBuilding = (QuavaNix.QuavaNixUsefulBuilding)_parentInfo.building;
                _usefulBuilding.LockTheBuilding();
            }
            // As in the upgrade state, server state is deleted before service is stopped.
            _parentInfo.building.DeleteServerState();
            _StopServer();
        }
    }
    #endregion
    #region ToWarehouseState

    protected class SaveToWarehouseState : BuildingInfo.ToWarehouseState
    {
        public SaveToWarehouseState(SaveBuildingInfo info)
            : base(info)
        {
        }

        public override void OnEnter()
        {
            _isDone = false;
            _isStopServer = false;
            if (_parentInfo.building is QuavaNix.QuavaNixUsefulBuilding)
            {
                _usefulBuilding = (QuavaNix.QuavaNixUsefulBuilding)_parentInfo.building;
                _usefulBuilding.LockTheBuilding();
            }
            _parentInfo.building.DeleteServerState();
            _StopServer();
        }
    }
    #endregion

    /// <summary>
    /// Stops the building's service with no callback on entry and, each frame, re-checks the
    /// timestamp so the building returns to Normal once game time reaches serverTime.
    /// </summary>
    protected class DisableState : StateAction
    {
        protected SaveBuildingInfo _parentInfo;

        public DisableState(SaveBuildingInfo info)
        {
            _parentInfo = info;
        }

        public override void OnEnter()
        {
            _parentInfo.building.StopServerState(null);
        }

        public override void OnUpdate()
        {
            _parentInfo.ServerTimeUpdate();
        }
    }

    /// <summary>
    /// Copies the config's serviceTime into serverTime and switches straight to Normal, so the
    /// repair finishes within its own OnEnter.
    /// </summary>
    protected class RepairState : StateAction
    {
        protected SaveBuildingInfo _parentInfo;

        public RepairState(SaveBuildingInfo info)
        {
            _parentInfo = info;
        }

        public override void OnEnter()
        {
            _parentInfo.serverTime = _parentInfo.config.serviceTime;
            _parentInfo.UpdateState(QuavaNixObjState.Normal);
        }
    }

    /// <summary>
    /// Game time at or after which the building counts as serving; before it, ServerTimeUpdate
    /// keeps the building in Disable.
    /// </summary>
    public long serverTime { get; protected set; }
    public string savePatientId { get; protected set; }

    public SaveBuildingInfo()
        : base()
    {
    }

    public SaveBuildingInfo(QuavaNixBuilding building)
        : base(building)
    {
    }

    public SaveBuildingInfo(JsonValue json)
    : base(json)
    {
    }

    /// <summary>
    /// With isChangeState false nothing happens. Example: at game time 1000 with serverTime 1200 a
    /// Normal building moves to Disable, and at 1200 or later it moves back to Normal. UpdateState
    /// is only called when the state would actually change.
    /// </summary>
    public void ServerTimeUpdate(bool isChangeState = true)
    {
        if (isChangeState)
        {
            if (GameManager.GetInstance().GetCurrentTime() >= serverTime)
            {
                if (currentState != QuavaNixObjState.Normal)
                    UpdateState(QuavaNixObjState.Normal);
            }
            else
            {
                if (currentState != QuavaNixObjState.Disable)
                    UpdateState(QuavaNixObjState.Disable);
            }
        }
    }

    public void UpdateInfo(JsonValue json)
    {
        // Reads info.cdTime as the timestamp and info.patientConfigId as a string.
        serverTime = json.Get("info").Get("cdTime").GetLong();
        savePatientId = json.Get("info").Get("patientConfigId").GetString();
    }

    public void UpdateInfo(long serverTime, string patientId)
    {
        this.serverTime = serverTime;
        savePatientId = patientId;
    }

    public void SetCdTime(long val)
    {
        serverTime = val;
    }

    /// <summary>
    /// Build, SpeedUp, Down and CancelProcess use the shared base actions; the remaining states use
    /// this class's own actions.
    /// </summary>
    public override void StateActionInit()
    {
        //建造中
        stateAction[QuavaNixObjState.Build] = new BuildState(this);

        //加速建造中
        stateAction[QuavaNixObjState.SpeedUp] = new SpeedUpState(this);

        //收获中
        stateAction[QuavaNixObjState.Up] = new SaveUpState(this);

        //空的
        stateAction[QuavaNixObjState.Down] = new DownState(this);

        //正常
        stateAction[QuavaNixObjState.Normal] = new SaveNormalState(this);

        //禁用
        stateAction[QuavaNixObjState.Disable] = new DisableState(this);

        //修复
        stateAction[QuavaNixObjState.Repair] = new RepairState(this);

        //升级
        stateAction[QuavaNixObjState.Upgrade] = new SaveUpgradeState(this);

        //删除
        stateAction[QuavaNixObjState.Delete] = new SaveDeleteState(this);

        stateAction[QuavaNixObjState.CancelProcess] = new CancelProcessState(this);

        stateAction[QuavaNixObjState.ToWarehouse] = new SaveToWarehouseState(this);

    }
}
