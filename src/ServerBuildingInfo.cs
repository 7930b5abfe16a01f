/*
 * Specializes the building state machine for a building whose service life is a countdown in
 * seconds, serverTimeCd, rather than a timestamp. While Normal, each frame subtracts the frame's
 * delta time and switches to Disable once the countdown drops below zero; while Up, it counts down
 * without changing state once collect is zero. Normal and Up register a background callback on
 * entry and remove it on exit, so time spent paused is subtracted on resume. The countdown comes
 * from info.life in server JSON or from setters, and Repair refills it from the config's
 * serviceTime.
 */
using UnityEngine;
using QuavaNix;

public class ServerBuildingInfo : BuildingInfo
{
    #region UpState
    protected class ServerUpState : BuildingInfo.UpState
    {
        public ServerUpState (ServerBuildingInfo info)
            : base (info)
        {
        }

        /// <summary>
        /// Registers for background events first; OnExit removes the same handler, so each entry
        /// and exit stay paired.
        /// </summary>
        public override void OnEnter ()
        {
            (_parentInfo as ServerBuildingInfo).BindBackgroundEvent ();
            isUp = false;
            _usefulBuilding = null;
            _isStopServer = false;
            if (_parentInfo.building is QuavaNix.QuavaNixUsefulBuilding) {
                _usefulBuilding = (QuavaNix.QuavaNixUsefulBuilding)_parentInfo.building;
                _usefulBuilding.LockTheBuilding ();
            }

            // The building is locked when it is a useful building, and its service is stopped
            // while the up state runs.
            _StopServer ();
        }

        public override void OnExit ()
        {
            base.OnExit ();
            (_parentInfo as ServerBuildingInfo).RemoveBackgroundEvent ();
        }

        public override void OnUpdate ()
        {
            base.OnUpdate ();
            // Once collect is zero the countdown keeps draining during Up, but with isChangeState
            // false it cannot force a state change from here.
            if ((int)_parentInfo.collect == 0) {
                (_parentInfo as ServerBuildingInfo).ServerTimeUpdate (false);
            }
        }
    }
    #endregion

    #region NormalState
    protected class ServerNormalState : BuildingInfo.NormalState
    {
        public ServerNormalState (ServerBuildingInfo info)
            : base (info)
        {
        }

        public override void OnEnter ()
        {
            base.OnEnter ();
            (_parentInfo as ServerBuildingInfo).BindBackgroundEvent ();
        }

        public override void OnExit ()
        {
            base.OnExit ();
            (_parentInfo as ServerBuildingInfo).RemoveBackgroundEvent ();
        }

        /// <summary>
        /// Replaces the base update: each frame only drains the countdown and may switch to
        /// Disable.
        /// </summary>
        public override void OnUpdate ()
        {
            (_parentInfo as ServerBuildingInfo).ServerTimeUpdate ();
        }
    }
    #endregion

    #region UpgradeState
    protected class ServerUpgradeState : BuildingInfo.UpgradeState
    {
        public ServerUpgradeState (ServerBuildingInfo info)
            : base (info)
        {
        }

        public override void OnEnter ()
        {
            _isStartUpgrade = false;
            _usefulBuilding = null;
            _isStopServer = false;
            if (_parentInfo.building is QuavaNix.QuavaNixUsefulBuilding) {
                _usefulBuilding = (QuavaNix.QuavaNixUsefulBuilding)_parentInfo.building;
                _usefulBuilding.LockTheBuilding ();
            }

            // Server state is deleted before service is stopped, the same order the delete and
            // warehouse states use.
            _parentInfo.building.DeleteServerState ();
            _StopServer ();
        }
    }
    #endregion

    #region DeleteState

    protected class ServerDeleteState : BuildingInfo.DeleteState
    {
        public ServerDeleteState (ServerBuildingInfo info)
            : base (info)
        {
        }

        public override void OnEnter ()
        {
            _isDelete = false;
            _isStopServer = false;
            if (_parentInfo.building is QuavaNix.QuavaNixUsefulBuilding) {
                _usefulBuilding = (QuavaNix.QuavaNixUsefulBuilding)_parentInfo.building;
                _usefulBuilding.LockTheBuilding ();
            }
            _parentInfo.building.DeleteServerState ();
            _StopServer ();
        }
    }
    #endregion

    #region ToWarehouseState

    protected class ServerToWarehouseState : BuildingInfo.ToWarehouseState
    {
        public ServerToWarehouseState (ServerBuildingInfo info)
            : base (info)
        {
        }

        public override void OnEnter ()
        {
            _isDone = false;
            _isStopServer = false;
            if (_parentInfo.building is QuavaNix.QuavaNixUsefulBuilding) {
                _usefulBuilding = (QuavaNix.QuavaNixUsefulBuilding)_parentInfo.building;
                _usefulBuilding.LockTheBuilding ();
            }
            _parentInfo.building.DeleteServerState ();
            _StopServer ();
        }
    }
    #endregion

    /// <summary>
    /// Stops the building's service with no callback on entry; it does not override OnUpdate, so
    /// ServerTimeUpdate is not called and the countdown does not drain while disabled.
    /// </summary>
    protected class DisableState : StateAction
    {
        protected ServerBuildingInfo _parentInfo;

        public DisableState (ServerBuildingInfo info)
        {
            _parentInfo = info;
        }

        public override void OnEnter ()
        {
            _parentInfo.building.StopServerState (null);
        }
    }

    /// <summary>
    /// Refills the countdown with the config's serviceTime and switches straight back to Normal.
    /// </summary>
    protected class RepairState : StateAction
    {
        protected ServerBuildingInfo _parentInfo;

        public RepairState (ServerBuildingInfo info)
        {
            _parentInfo = info;
        }

        public override void OnEnter ()
        {
            _parentInfo.serverTimeCd = _parentInfo.config.serviceTime;
            _parentInfo.UpdateState (QuavaNixObjState.Normal);
        }
    }

    /// <summary>
    /// Set while the app is paused; together with enterBackgroundTime it lets OnBackground subtract
    /// the real time spent away.
    /// </summary>
    bool isBackground = false;
    float enterBackgroundTime;
    public bool addTriger = true;

    /// <summary>
    /// Remaining service time in seconds; it drops by frame time and by background time and may go
    /// negative.
    /// </summary>
    public float serverTimeCd { get; protected set; }

    public float updateTime { get; protected set; }

    public ServerBuildingInfo ()
        : base ()
    {
    }

    public ServerBuildingInfo (QuavaNixBuilding building)
        : base (building)
    {
    }

    public ServerBuildingInfo (JsonValue json)
        : base (json)
    {
    }

    /// <summary>
    /// Example: serverTimeCd 0.01 and a frame of 0.016 seconds leaves -0.006, which is below zero
    /// and sends the building to Disable; a value of exactly zero does not switch.
    /// </summary>
    public void ServerTimeUpdate (bool isChangeState = true)
    {
        serverTimeCd -= UnityEngine.Time.deltaTime;
        if (isChangeState && serverTimeCd < 0) {
            UpdateState (QuavaNixObjState.Disable);
        }
    }

    public void BindBackgroundEvent ()
    {
        HTSceneManager.GetInstance ().AddBackgroundFunc (OnBackground);
    }

    public void RemoveBackgroundEvent ()
    {
        HTSceneManager.GetInstance ().RemoveBackgroundFunc (OnBackground);
    }

    /// <summary>
    /// Example: paused at 120.0 and resumed at 150.5 takes 30.5 seconds off the countdown. A resume
    /// with no recorded pause changes nothing.
    /// </summary>
    private void OnBackground (bool isPause)
    {
        if (isPause) {
            isBackground = true;
            enterBackgroundTime = UnityEngine.Time.realtimeSinceStartup;
        } else {
            if (isBackground) {
                isBackground = false;
                serverTimeCd -= (UnityEngine.Time.realtimeSinceStartup - enterBackgroundTime);
            }
        }
    }

    public void UpdateInfo (JsonValue json)
    {
        // info.life and info.updateTime are both read as integers and stored as floats.
        serverTimeCd = json.Get ("info").Get ("life").GetInt ();
        updateTime = json.Get ("info").Get ("updateTime").GetInt ();
    }

    public void SetCdTime (float val)
    {
        serverTimeCd = val;
    }

    public void SetUpdateTime (float val)
    {
        updateTime = val;
    }

    /// <summary>
    /// Build, SpeedUp, Down and CancelProcess use the shared base actions; the remaining states use
    /// this class's own actions.
    /// </summary>
    public override void StateActionInit ()
    {
        //建造中
        stateAction [QuavaNixObjState.Build] = new BuildState (this);

        //加速建造中
        stateAction [QuavaNixObjState.SpeedUp] = new SpeedUpState (this);

        //收获中
        stateAction [QuavaNixObjState.Up] = new ServerUpState (this);

        //空的
        stateAction [QuavaNixObjState.Down] = new DownState (this);

        //正常
        stateAction [QuavaNixObjState.Normal] = new ServerNormalState (this);

        //禁用
        stateAction [QuavaNixObjState.Disable] = new DisableState (this);

        //修复
        stateAction [QuavaNixObjState.Repair] = new RepairState (this);

        //升级
        stateAction [QuavaNixObjState.Upgrade] = new ServerUpgradeState (this);

        //删除
        stateAction [QuavaNixObjState.Delete] = new ServerDeleteState (this);

        stateAction [QuavaNixObjState.CancelProcess] = new CancelProcessState (this);

        stateAction [QuavaNixObjState.ToWarehouse] = new ServerToWarehouseState (this);

    }
}
