/*
 * Holds one clerk's runtime data, built from a server JSON record, and drives the clerk through a
 * per-state machine. The constructor reads identity, config, experience, equipment, mood, energy,
 * skills and strike status, and its steps must stay in order because later steps read what earlier
 * ones set. The nested StateAction classes call back into ReduceUpdate, IsNeedRest, the isStrike
 * flag and UpdateState, so mood and energy decay while the clerk is active and thresholds move it
 * between Normal, Work, Strike, Tied and Rest. The level, exp and energy setters notify listener
 * delegates, and equipment changes re-sum attribute bonuses through InitExtraAtt.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClerkInfo : BaseObjInfo
{
    /// <summary>
    /// Delegates invoked when level, exp or energy change; the constructor seeds the level delegate
    /// with AbilityChange and EffectiveChange, and callers add more through the Add and Remove
    /// listener methods.
    /// </summary>
    private SystemDelegate.VoidDelegate _levelListener;
    private SystemDelegate.VoidDelegate _expListener;
    private SystemDelegate.VoidDelegate _energyListener;

    public QuavaNix.QuavaNixClerk clerk { get; private set; }
    public string uId { get; private set; }
    public string name { get; private set; }
    public int nameKey { get; private set; }
    private int _level;
    public int level
    {
        get
        {
            return this._level;
        }
        protected set
        {
            // Listeners fire only on an actual change, so assigning the same level is silent; the
            // exp setter raises the level one step at a time, firing once per step.
            if (this._level != value)
            {
                this._level = value;
                if (this._levelListener != null)
                {
                    this._levelListener();
                }
            }
        }
    }
    private int _exp;
    public int exp
    {
        get
        {
            return this._exp;
        }
        set
        {
            // The value is experience within the current level. GetClerkStepExp(level + 1) is the
            // amount needed for the next level; zero or less marks the top level, where exp is
            // stored as -1.
            int nextNeedExp = ClerkManager.GetInstance().GetClerkStepExp(this.level + 1);
            if (nextNeedExp <= 0)
            {
                this.level = level;
                this._exp = -1;
                if (this._expListener != null)
                {
                    this._expListener();
                }
            }
            else if (value >= nextNeedExp)
            {
                // Carries overflow through several levels. Example: at level 3 with step costs of
                // 100 for level 4 and 150 for level 5, setting 270 gives level 4 with 170 left,
                // then level 5 with 20 left; if the level-6 cost is 200, exp becomes 20. A cost of
                // zero or less stops the loop with exp -1.
                do
                {
                    this.level++;
                    value -= nextNeedExp;
                    nextNeedExp = ClerkManager.GetInstance().GetClerkStepExp(this.level + 1);
                    if (nextNeedExp <= 0)
                    {
                        value = -1;
                        break;
                    }
                } while (value >= nextNeedExp);
                this._exp = value;
                if (this._expListener != null)
                {
                    this._expListener();
                }
            }
            else
            {
                this._exp = value;
                if (this._expListener != null)
                {
                    this._expListener();
                }
            }
        }
    }
    public int ability { get; protected set; }
    public int effective { get; protected set; }
    public AutoReduceData mood { get; protected set; }
    public int extraAbility { get; protected set; }
    public int extraCharm { get; protected set; }
    public int extraEffective { get; protected set; }
    public int extraEnergy { get; protected set; }
    public bool banNetWhenDown = false;
    public string myBuildId = string.Empty;
    /// <summary>
    /// Energy is floored at zero and capped at config.maxEnergy plus the equipment bonus
    /// extraEnergy.
    /// </summary>
    public virtual float energy
    {
        get
        {
            return this._energy;
        }
        set
        {
            float realValue = value;
            if (realValue < 0)
            {
                realValue = 0;
            }
            // The comparison uses the value after the zero floor but before the cap, so assigning
            // 120 while already at a cap of 100 stores 100 again and still notifies listeners.
            if (this._energy != realValue)
            {
                this._energy = realValue;
                if (this._energy > config.maxEnergy + extraEnergy)
                {
                    this._energy = config.maxEnergy + extraEnergy;
                }

                if (this._energy < 0)
                {
                    this._energy = 0;
                }

                if (this._energyListener != null)
                {
                    this._energyListener();
                }
            }
        }
    }

    private float _energy;
    public MasteryInfo skillInfo { get; protected set; }
    public int charm { get; protected set; }
    public List<EquipInfo> equipments { get; protected set; }
    /// <summary>
    /// Set from a server status of 4 in the constructor, and by the Normal, Work and Tied states
    /// when mood drops below moodScarceThreshold; StrikeState returns to Normal once it is false
    /// and the clerk has no building.
    /// </summary>
    public bool isStrike { get; set; }
    public ClerkConfig config { get; private set; }

    private bool _isLocked = false;
    /// <summary>
    /// Also drives mood.locker, so mood must exist before this is assigned; the constructor assigns
    /// it only after InitNetState has created mood.
    /// </summary>
    public virtual bool isLocked
    {
        get
        {
            return _isLocked;
        }
        set
        {
            _isLocked = value;
            this.mood.locker = value;
        }
    }

    /*************CLASS STATE OP************/
    protected class UpState : StateAction
    {
        private ClerkInfo _parentInfo;
        public UpState(ClerkInfo info)
        {
            this._parentInfo = info;
        }

        /// <summary>
        /// Up, Down and Move share one pattern: hook auto events on enter, unhook them on exit, and
        /// run the mood and energy decay every frame; Up and Down also tell the clerk object to
        /// play its transition.
        /// </summary>
        public override void OnEnter()
        {
            _parentInfo.BindAutoEvent();
            this._parentInfo.clerk.OnUp();
        }

        public override void OnExit()
        {
            _parentInfo.RemoveAutoEvent();
        }

        public override void OnUpdate()
        {
            this._parentInfo.ReduceUpdate();
        }
    }

    protected class DownState : StateAction
    {
        private ClerkInfo _parentInfo;
        public DownState(ClerkInfo info)
        {
            this._parentInfo = info;
        }

        public override void OnEnter()
        {
            _parentInfo.BindAutoEvent();
            this._parentInfo.clerk.Down();
        }

        public override void OnExit()
        {
            _parentInfo.RemoveAutoEvent();
        }

        public override void OnUpdate()
        {
            this._parentInfo.ReduceUpdate();
        }
    }

    protected class StrikeState : StateAction
    {
        private ClerkInfo _parentInfo;
        public StrikeState(ClerkInfo info)
        {
            this._parentInfo = info;
        }

        /// <summary>
        /// Broadcasts Resignaction on every entry, but sends the 22110 command with the worker id
        /// and current time only while isStrike is false. The Normal and Work states call
        /// UpdateState(Strike) before setting isStrike, whereas a strike restored from a server
        /// status of 4 already has the flag set.
        /// </summary>
        public override void OnEnter()
        {
            this._parentInfo.BindAutoEvent();
            this._parentInfo.clerk.OnStrike();
            EventNotificationCenter.GetInstance().Broadcast<ClerkInfo>(MsgEvent.Resignaction, this._parentInfo);

            if (!_parentInfo.isStrike)
            {
                var cmd = new SocketNetCommand((short)22110, _NullSuccess, null);
                cmd.AddField("workerId", _parentInfo.uId);
                cmd.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
                SocketDelayManager.Instance.SendDelay(cmd, false);
            }
        }

        public override void OnExit()
        {
            this._parentInfo.RemoveAutoEvent();
        }

        /// <summary>
        /// Empty success callback; the command's response is not used.
        /// </summary>
        private void _NullSuccess(JsonValue json)
        {
        }

        public override void OnUpdate()
        {
            // Both checks below can pass in the same frame: a tired clerk is moved to Tied, and
            // once isStrike is false and the clerk is not in a building, CheckNext runs and the
            // state is set to Normal.
            this._parentInfo.ReduceUpdate();
            if (this._parentInfo.IsNeedRest())
            {
                _parentInfo.UpdateState(QuavaNixObjState.Tied);
            }

            if (!this._parentInfo.isStrike && this._parentInfo.clerk.mBuilding == null)
            {
                _parentInfo.clerk.CheckNext();
                _parentInfo.UpdateState(QuavaNixObjState.Normal);
            }
        }
    }

    protected class MoveState : StateAction
    {
        private ClerkInfo _parentInfo;
        public MoveState(ClerkInfo info)
        {
            this._parentInfo = info;
        }

        public override void OnEnter()
        {
            this._parentInfo.BindAutoEvent();
        }

        public override void OnExit()
        {
            this._parentInfo.RemoveAutoEvent();
        }

        public override void OnUpdate()
        {
            this._parentInfo.ReduceUpdate();
        }
    }

    protected class TiedState : StateAction
    {
        private ClerkInfo _parentInfo;
        /// <summary>
        /// Set by the _RestDone callback handed to clerk.INeedRest; rest-room searching starts only
        /// after it.
        /// </summary>
        private bool _isDone;
        /// <summary>
        /// Seconds since the last rest-room search; OnEnter sets it to tryFindFrequency so the
        /// first search happens on the first eligible frame.
        /// </summary>
        private float _tryFindTime;
        /// <summary>
        /// Set through DontPlayTiedIcon, passed to INeedRest, blocks the return to Normal while
        /// true, and is cleared on exit so it applies to one visit only.
        /// </summary>
        public bool dontPlayTiedIcon;
        public TiedState(ClerkInfo info)
        {
            this._parentInfo = info;
        }

        public override void OnEnter()
        {
            this._parentInfo.BindAutoEvent();
            this._isDone = false;
            this._tryFindTime = GlobalConfig.GetInstance().tryFindFrequency;
            this._parentInfo.clerk.INeedRest(_RestDone, dontPlayTiedIcon);
        }

        public override void OnExit()
        {
            dontPlayTiedIcon = false;
            this._parentInfo.RemoveAutoEvent();
        }

        public override void OnUpdate()
        {
            // After the rest callback and while outside a building, searches every
            // tryFindFrequency seconds; if no room was taken in this frame and energy is back at
            // the rest level, the clerk goes back to Normal. The strike checks below still run in
            // the same frame.
            this._parentInfo.ReduceUpdate();
            if (_isDone && _parentInfo.clerk.mBuilding == null)
            {
                bool isFoundRestRoom = false;
                if (_tryFindTime >= GlobalConfig.GetInstance().tryFindFrequency)
                {
                    _tryFindTime = 0;
                    isFoundRestRoom = _TryFindRestRoom();
                }
                _tryFindTime += Time.deltaTime;
                if (!isFoundRestRoom && _parentInfo.energy >= (int)OverviewManager.GetInstance().GetRestLv() && !dontPlayTiedIcon)
                {
                    _parentInfo.UpdateState(QuavaNixObjState.Normal);
                    _parentInfo.clerk.CheckNext();
                }
            }

            // An ongoing strike only refreshes the HUD and the broadcast. A mood drop below
            // moodScarceThreshold calls _OnStrike while isStrike is still false, so the 22110
            // command is sent, and only then sets the flag.
            if (_parentInfo.isStrike)
            {
                _OnStrike();
                return;
            }

            if (!_parentInfo.isStrike && _parentInfo.mood.current < GlobalConfig.GetInstance().moodScarceThreshold)
            {
                _OnStrike();
                _parentInfo.isStrike = true;
                return;
            }
        }

        /// <summary>
        /// Marks the clerk as striking without leaving Tied: shows the Strike HUD state and
        /// broadcasts Resignaction, sending the server command only when isStrike is false at the
        /// call.
        /// </summary>
        private void _OnStrike()
        {
            _parentInfo.clerk.RegisterHudState(QuavaNix.PersonHudController.PersonState.Strike);
            EventNotificationCenter.GetInstance().Broadcast<ClerkInfo>(MsgEvent.Resignaction, this._parentInfo);
            
            if (!_parentInfo.isStrike)
            {
                var cmd = new SocketNetCommand((short)22110, _NullSuccess, null);
                cmd.AddField("workerId", _parentInfo.uId);
                cmd.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
                SocketDelayManager.Instance.SendDelay(cmd, false);
            }
        }

        private void _NullSuccess(JsonValue j)
        {

        }

        private void _RestDone()
        {
            this._isDone = true;
        }

        /// <summary>
        /// Returns true only when the nearest available rest room accepted the clerk and a TO_REST
        /// behaviour message was sent; full rooms and rooms not in the Normal state are skipped.
        /// </summary>
        private bool _TryFindRestRoom()
        {
            var list = QuavaNix.QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.RestRoom);
            if (list == null)
            {
                return false;
            }

            // Filtering removes entries from the list returned by QuavaNixUtility.CopyList, not
            // from the list the data manager returned.
            list = QuavaNix.QuavaNixUtility.CopyList(list);
            for (int i = 0; i < list.Count; i++)
            {
                if (((QuavaNix.QuavaNixUsefulBuilding)list[i]).IsOperatorMax() || ((QuavaNix.QuavaNixUsefulBuilding)list[i]).data.currentState != QuavaNixObjState.Normal)
                {
                    // i-- keeps the index on the element that shifted into this slot; without it
                    // the entry after each removed one would be skipped.
                    list.RemoveAt(i--);
                }
            }
            if (list.Count == 0)
            {
                return false;
            }

            // Ascending order by distance between the clerk's and each building's minomexPos puts
            // the nearest room first; only that room is tried.
            list.Sort((a, b) =>
            {
                var distA = Vector2.Distance(_parentInfo.clerk.minomexPos, a.minomexPos);
                var distB = Vector2.Distance(_parentInfo.clerk.minomexPos, b.minomexPos);
                if (distA > distB) return 1;
                if (distA < distB) return -1;
                return 0;
            });

            if (((QuavaNix.QuavaNixUsefulBuilding)list[0]).AddAPerson(_parentInfo.clerk))
            {
                BehaviorTree.BehaviorMessageCenter.instance.SendMessage(_parentInfo.clerk, new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.TO_REST, new object[] { list[0] }), true);
                return true;
            }

            return false;
        }
    }

    protected class NormalState : StateAction
    {
        private ClerkInfo _parentInfo;
        public NormalState(ClerkInfo info)
        {
            this._parentInfo = info;
        }

        public override void OnEnter()
        {
            // Clears the Strike and Overwork HUD markers that earlier states may have left.
            this._parentInfo.BindAutoEvent();
            this._parentInfo.clerk.ReleaseHudState(QuavaNix.PersonHudController.PersonState.Strike);
            this._parentInfo.clerk.ReleaseHudState(QuavaNix.PersonHudController.PersonState.Overwork);
        }

        public override void OnExit()
        {
            this._parentInfo.RemoveAutoEvent();
        }

        public override void OnUpdate()
        {
            // Checks run in priority order: an existing strike, then mood below
            // moodScarceThreshold, then low energy. In the mood branch the flag is still false
            // when UpdateState(Strike) is called.
            this._parentInfo.ReduceUpdate();
            if (this._parentInfo.isStrike)
            {
                this._parentInfo.UpdateState(QuavaNixObjState.Strike);
                return;
            }

            if (!this._parentInfo.isStrike && this._parentInfo.mood.current < GlobalConfig.GetInstance().moodScarceThreshold)
            {
                this._parentInfo.UpdateState(QuavaNixObjState.Strike);
                this._parentInfo.isStrike = true;
                return;
            }

            if (this._parentInfo.IsNeedRest())
            {
                _parentInfo.UpdateState(QuavaNixObjState.Tied);
            }
        }
    }

    protected class RestState : StateAction
    {
        private ClerkInfo _parentInfo;
        private float _energyAddSpeed;
        private bool isBackground = false;
        private float enterBackgroundTime = 0;
        /// <summary>
        /// Seconds toward the next recovery tick; InitNetState preloads it with the time since
        /// lastAddTime for a clerk saved with status 3.
        /// </summary>
        public float restTimeCounter;
        public RestState(ClerkInfo info)
        {
            this._parentInfo = info;
        }

        public override void OnEnter()
        {
            this._parentInfo.BindAutoEvent();
            this._parentInfo.clerk.ReleaseHudState(QuavaNix.PersonHudController.PersonState.Overwork);
            // Requires clerk.mBuilding to be set, as its data supplies the recovery speeds.
            _energyAddSpeed = _parentInfo.clerk.mBuilding.data.GetEnergyAddSpeed();
        }

        public override void OnExit()
        {
            this._parentInfo.RemoveAutoEvent();
            // Resetting _reduceTimeCounter makes decay start a full _reduceSpace interval after
            // leaving rest.
            _parentInfo._reduceTimeCounter = 0;
        }

        public override void OnUpdate()
        {
            // No ReduceUpdate here, so mood and energy do not decay while resting. Each
            // workerEnergyAddUnit seconds adds the building's mood and energy speeds; the counter
            // resets to zero, so a preloaded 25 with a unit of 10 gives one gain and the remaining
            // 15 is not carried over.
            restTimeCounter += Time.deltaTime;
            if (restTimeCounter >= GlobalConfig.GetInstance().workerEnergyAddUnit)
            {
                restTimeCounter = 0;
                _parentInfo.mood.current += _parentInfo.clerk.mBuilding.data.GetMoodAddSpeed();
                _parentInfo.energy += _parentInfo.clerk.mBuilding.data.GetEnergyAddSpeed();
            }
        }

        /// <summary>
        /// Turns paused time into recovery: on resume it adds the paused real time and applies one
        /// gain per whole unit, keeping the remainder. Example: an empty counter, 35 seconds paused
        /// and a unit of 10 give three gains with 5 left.
        /// </summary>
        private void OnBackground(bool isPause)
        {
            if (isPause)
            {
                this.isBackground = true;
                this.enterBackgroundTime = Time.realtimeSinceStartup;
            }
            else
            {
                if (this.isBackground)
                {
                    this.isBackground = false;
                    var delay = Time.realtimeSinceStartup - enterBackgroundTime;
                    restTimeCounter += delay;
                    while (restTimeCounter >= GlobalConfig.GetInstance().workerEnergyAddUnit)
                    {
                        restTimeCounter -= GlobalConfig.GetInstance().workerEnergyAddUnit;
                        _parentInfo.mood.current += _parentInfo.clerk.mBuilding.data.GetMoodAddSpeed();
                        _parentInfo.energy += _parentInfo.clerk.mBuilding.data.GetEnergyAddSpeed();
                    }
                }
            }
        }
    }

    protected class WorkState : StateAction
    {
        private ClerkInfo _parentInfo;
        public WorkState(ClerkInfo info)
        {
            this._parentInfo = info;
        }

        public override void OnEnter()
        {
            this._parentInfo.clerk.ReleaseHudState(QuavaNix.PersonHudController.PersonState.Strike);
            this._parentInfo.clerk.ReleaseHudState(QuavaNix.PersonHudController.PersonState.Overwork);
            this._parentInfo.BindAutoEvent();
        }

        public override void OnExit()
        {
            this._parentInfo.RemoveAutoEvent();
        }

        public override void OnUpdate()
        {
            // Same checks in the same order as NormalState: strike first, then mood, then energy.
            this._parentInfo.ReduceUpdate();
            if (this._parentInfo.isStrike)
            {
                this._parentInfo.UpdateState(QuavaNixObjState.Strike);
                return;
            }

            if (!this._parentInfo.isStrike && this._parentInfo.mood.current < GlobalConfig.GetInstance().moodScarceThreshold)
            {
                this._parentInfo.UpdateState(QuavaNixObjState.Strike);
                this._parentInfo.isStrike = true;
                return;
            }

            if (this._parentInfo.IsNeedRest())
            {
                _parentInfo.UpdateState(QuavaNixObjState.Tied);
            }
        }
    }

    protected class FiredState : StateAction
    {
        private ClerkInfo _parentInfo;
        public FiredState(ClerkInfo info)
        {
            this._parentInfo = info;
        }

        public override void OnEnter()
        {
            // Sets banStateChange before calling YouBeFired; this state adds no exit or update
            // logic.
            this._parentInfo.banStateChange = true;
            this._parentInfo.clerk.YouBeFired();
        }
    }

    protected class StudyState : StateAction
    {
        private ClerkInfo _parentInfo;
        /// <summary>
        /// Seconds studied so far; SetAlreadyStudyTime can preset it to resume a session, and it is
        /// clamped to studyTime when study ends.
        /// </summary>
        public float timeCounter;
        /// <summary>
        /// Fractional exp earned but not yet granted.
        /// </summary>
        private float _expCounter;
        /// <summary>
        /// Exp of the studied mastery at entry, captured before the resume credit; read through
        /// GetStudyOriginExp.
        /// </summary>
        public int originExp;
        /// <summary>
        /// Index into skillInfo.GetMasteryInfoIsArr() selecting the mastery being trained.
        /// </summary>
        public int studyIndex;
        public int studyTime;
        /// <summary>
        /// isOver marks natural completion and isSpeedStudy is set through SetSpeedStudy; either
        /// one makes OnExit add main-line value 8.
        /// </summary>
        public bool isOver;
        public bool isSpeedStudy;
        public StudyState(ClerkInfo info)
        {
            this._parentInfo = info;
        }

        public override void OnEnter()
        {
            // Registers the background handler, resets the per-session flags and records
            // originExp, then credits floor(skill speed × timeCounter) exp for time already
            // studied. Example: a speed of 0.4 and a preset 25 seconds add 10 exp. RegisterStudy
            // receives the remaining time, studyTime - timeCounter.
            HTSceneManager.GetInstance().AddBackgroundFunc(this.OnBackground);
            this._parentInfo.BindAutoEvent();
            this.isOver = false;
            this.isSpeedStudy = false;
            this._expCounter = 0;
            this.originExp = this._parentInfo.skillInfo.GetMasteryInfoIsArr()[this.studyIndex].exp;
            if (this.timeCounter != 0)
            {
                this._parentInfo.skillInfo.GetMasteryInfoIsArr()[this.studyIndex].exp += Mathf.FloorToInt(this._parentInfo.clerk.mBuilding.data.GetSkillExpAddSpeed() * this.timeCounter);
            }

            this._parentInfo.clerk.StudyMakeMeHappy();
            this._parentInfo.clerk.RegisterStudy((int)this._parentInfo.skillInfo.GetMasteryInfoIsArr()[this.studyIndex].buildId, studyTime - timeCounter);
        }

        public override void OnUpdate()
        {
            // Once timeCounter passes studyTime it is clamped and StudyOver runs. Otherwise skill
            // speed × deltaTime accumulates, and at most one exp point is granted per frame, with
            // the remainder kept.
            this.timeCounter += Time.deltaTime;
            if (this.timeCounter > this.studyTime)
            {
                this.timeCounter = this.studyTime;
                this._parentInfo.clerk.StudyOver();
                this.isOver = true;
            }
            else
            {
                this._expCounter += this._parentInfo.clerk.mBuilding.data.GetSkillExpAddSpeed() * Time.deltaTime;
                if (this._expCounter >= 1)
                {
                    this._expCounter--;
                    this._parentInfo.skillInfo.GetMasteryInfoIsArr()[this.studyIndex].exp++;
                }
            }
        }

        public override void OnExit()
        {
            // Unregisters the handler added in OnEnter; without this the background handler would
            // stay registered after the session ends.
            HTSceneManager.GetInstance().RemoveBackgroundFunc(this.OnBackground);
            this._parentInfo.RemoveAutoEvent();
            this._parentInfo.clerk.ReleaseStudy();
            if (this.isOver || this.isSpeedStudy)
            {
                MainLineManager.GetInstance().AddMainLineValue(8);
            }
        }

        private bool isBackground = false;
        private float enterBackgroundTime = 0;
        /// <summary>
        /// On resume, credits exp for the paused real time, capped so timeCounter does not run past
        /// studyTime. Example: studyTime 100, timeCounter 90 and 20 seconds paused give delay 10,
        /// timeCounter 100 and floor(speed × 10) exp; the next OnUpdate then finishes the study.
        /// </summary>
        private void OnBackground(bool isPause)
        {
            if (isPause)
            {
                this.isBackground = true;
                this.enterBackgroundTime = Time.realtimeSinceStartup;
            }
            else
            {
                if (this.isBackground)
                {
                    this.isBackground = false;
                    var delay = Time.realtimeSinceStartup - enterBackgroundTime;
                    this.timeCounter += delay;
                    if (timeCounter > studyTime)
                    {
                        timeCounter -= delay;
                        delay = studyTime - (int)timeCounter;
                        timeCounter += delay;
                    }
                    this._parentInfo.skillInfo.GetMasteryInfoIsArr()[this.studyIndex].exp += Mathf.FloorToInt(this._parentInfo.clerk.mBuilding.data.GetSkillExpAddSpeed() * delay);
                }
            }
        }
    }

    /// <summary>
    /// The study accessors read and write the single StudyState instance registered by
    /// StateActionInit, so values set while not studying carry into its next OnEnter.
    /// </summary>
    public bool GetIsStudyOver()
    {
        return ((StudyState)this.stateAction[QuavaNixObjState.Study]).isOver;
    }

    public float GetTimeCounter()
    {
        return ((StudyState)this.stateAction[QuavaNixObjState.Study]).timeCounter;
    }

    public int GetStudyTime()
    {
        return ((StudyState)this.stateAction[QuavaNixObjState.Study]).studyTime;
    }

    public int GetStudyOriginExp()
    {
        return ((StudyState)this.stateAction[QuavaNixObjState.Study]).originExp;
    }

    public QuavaNixObjType GetStudyBuildId()
    {
        // Returns the buildId of the mastery that studyIndex selects.
        return this.skillInfo.GetMasteryInfoIsArr()[((StudyState)this.stateAction[QuavaNixObjState.Study]).studyIndex].buildId;
    }

    public void SetAlreadyStudyTime(float alreadyTime)
    {
        ((StudyState)this.stateAction[QuavaNixObjState.Study]).timeCounter = alreadyTime;
    }

    public void SetSpeedStudy(bool isSpeedStudy)
    {
        ((StudyState)this.stateAction[QuavaNixObjState.Study]).isSpeedStudy = isSpeedStudy;
    }

    public bool isSpeedStudy()
    {
        return ((StudyState)this.stateAction[QuavaNixObjState.Study]).isSpeedStudy;
    }

    public void SetStudyTime(int needTime)
    {
        ((StudyState)this.stateAction[QuavaNixObjState.Study]).studyTime = needTime;
    }

    public void SetStudyIndex(int index)
    {
        ((StudyState)this.stateAction[QuavaNixObjState.Study]).studyIndex = index;
    }

    public int GetStudyIndex()
    {
        return ((StudyState)this.stateAction[QuavaNixObjState.Study]).studyIndex;
    }

    /// <summary>
    /// The flag is read by TiedState on entry and on each update, and reset when that state exits.
    /// </summary>
    public void DontPlayTiedIcon()
    {
        ((TiedState)this.stateAction[QuavaNixObjState.Tied]).dontPlayTiedIcon = true;
    }

    #region Init
    /// <summary>
    /// Seconds per decay tick, chosen in the constructor: stateReduceSpace for cleaners and
    /// medicalStaffReduceSpace for every other clerk type.
    /// </summary>
    private int _reduceSpace;
    /// <summary>
    /// Order matters: listeners are attached before level is set so ability and effective get
    /// computed, StateActionInit precedes InitNetState, which reads the Rest state, and
    /// InitNetState creates mood before isLocked and InitExtraAtt use it.
    /// </summary>
    public ClerkInfo(JsonValue json)
    {
        uId = json.Get("workerId").GetString();
        config = ClerkManager.GetInstance().GetClerkConfigData(json.Get("configId").GetInt());
        this.nameKey = json.Get("name").GetInt();
        this.name = GlobalFormat.GetClerkName(this.nameKey);
        this.ability = this.config.initAbility;
        this.effective = this.config.initEffective;
        this._levelListener += this.AbilityChange;
        this._levelListener += this.EffectiveChange;
        // The record's exp is total experience; without it the clerk starts at the total needed
        // for config.initLevel.
        if (json.HasKey("exp"))
        {
            this._exp = json.Get("exp").GetInt();
        }
        else
        {
            this._exp = ClerkManager.GetInstance().GetClerkLevelExp(config.initLevel);
        }
        // Splits total exp into a level and the remainder within it. Example: if
        // GetLevelByTotalExp(350) is 4 and GetClerkLevelExp(4) is 300, the clerk is level 4 with
        // 50 exp. The level setter fires the listeners only when the result differs from the
        // default 0.
        this.level = ClerkManager.GetInstance().GetLevelByTotalExp(this._exp);
        this._exp -= ClerkManager.GetInstance().GetClerkLevelExp(this.level);
        this.equipments = new List<EquipInfo>();
        // Each element of equipInfo becomes an EquipInfo; InitExtraAtt sums their bonuses later.
        for (int i = 0; i < json.Get("equipInfo").GetLength(); i++)
        {
            EquipInfo info = new EquipInfo(json.Get("equipInfo").Get(i));
            this.equipments.Add(info);
        }

        StateActionInit();

        this.InitNetState(json);
        this.InitNetSkill(json);
        this.isLocked = json.Get("isLocked").GetInt() > 0;
        this.charm = this.config.charm;
        this.InitExtraAtt();
        // Stored energy is applied again now that the equipment bonus is known.
        if (json.HasKey("status")) this.energy = json.Get("energy").GetInt();

        // A status of 4 means striking; a status of 3 takes the resting branch in InitNetState.
        if (json.HasKey("status")) isStrike = json.Get("status").GetInt() == 4 ? true : false;
        else isStrike = false;
        _reduceSpace = config.type == ClerkType.Cleaner ? GlobalConfig.GetInstance().stateReduceSpace : GlobalConfig.GetInstance().medicalStaffReduceSpace;
    }

    public void InitExtraAtt()
    {
        // Recomputes every equipment bonus from zero, so it can run after any equipment change
        // without double counting; attribute types other than the five handled are ignored. mood
        // must already exist.
        this.extraAbility = 0;
        this.extraCharm = 0;
        this.extraEffective = 0;
        this.extraEnergy = 0;
        this.mood.extraMax = 0;
        foreach (EquipInfo each in equipments)
        {
            foreach (AttInfo each2 in each.attrInfos)
            {
                if (each2.attType == AttType.enum_ability)
                {
                    this.extraAbility += each2.attValue;
                }
                else if (each2.attType == AttType.enum_charm)
                {
                    this.extraCharm += each2.attValue;
                }
                else if (each2.attType == AttType.enum_efficiency)
                {
                    this.extraEffective += each2.attValue;
                }
                else if (each2.attType == AttType.enum_max_energy)
                {
                    this.extraEnergy += each2.attValue;
                }
                else if (each2.attType == AttType.enum_max_mood)
                {
                    this.mood.extraMax += each2.attValue;
                }
            }
        }
    }

    public void InitNetState(JsonValue json)
    {
        // With a status key, mood and energy come from the record and one counter is preloaded
        // with offline time: status 3 fills RestState.restTimeCounter from lastAddTime, and any
        // other status fills _reduceTimeCounter from lastMinusTime. Without a status key the clerk
        // starts with full mood and full energy.
        if (json.HasKey("status"))
        {
            int lastAddTime = json.Get("lastAddTime").GetInt();
            int lastMinusTime = json.Get("lastMinusTime").GetInt();
            if (json.Get("status").GetInt() != 3)
            {
                // ReduceUpdate consumes a large offline gap one interval per frame. Example: 35
                // seconds with a _reduceSpace of 10 gives reductions on the next three frames,
                // leaving 5.
                this._reduceTimeCounter = (int)GameManager.GetInstance().GetCurrentTime() - lastMinusTime;
                this.mood = new AutoReduceData(this.config.maxMood, json.Get("mood").GetInt(), GlobalConfig.GetInstance().workerMoodDownSpeed);
                this.energy = json.Get("energy").GetInt();
            }
            else
            {
                int energyCounter = (int)GameManager.GetInstance().GetCurrentTime() - lastAddTime;
                ((RestState)this.stateAction[QuavaNixObjState.Rest]).restTimeCounter = energyCounter;
                this.mood = new AutoReduceData(this.config.maxMood, json.Get("mood").GetInt(), GlobalConfig.GetInstance().workerMoodDownSpeed);
                this.energy = json.Get("energy").GetInt();
            }
        }
        else
        {
            this.mood = new AutoReduceData(this.config.maxMood, this.config.maxMood, GlobalConfig.GetInstance().workerMoodDownSpeed);
            // When called from the constructor, extraEnergy is still zero here, so this equals
            // config.maxEnergy.
            this.energy = this.config.maxEnergy + this.extraEnergy;
        }
    }

    public void InitNetSkill(JsonValue json)
    {
        // skillInfo must be set before StudyState or the study accessors run, because they index
        // into its mastery list.
        if (json.HasKey("skillInfo"))
        {
            this.skillInfo = new MasteryInfo();
            this.skillInfo.InitMasteryInfo(json.Get("skillInfo"));
        }
        else
        {
            this.skillInfo = this.config.initSkillInfo.Copy();
        }
    }
    #endregion

    #region API
    /// <summary>
    /// Seconds accumulated toward the next mood and energy decay tick; shared by ReduceUpdate,
    /// OnBackground, InitNetState and RestState.OnExit.
    /// </summary>
    private float _reduceTimeCounter;

    public bool IsEquipOfWearPos(WearPos pos)
    {
        // Both lookups stop at the first equipment whose config WearPos matches; addEquip uses
        // this check to keep one item per position.
        foreach (var each in this.equipments)
        {
            if (EquipManager.GetEquipConfig(each.configId).WearPos == pos)
            {
                return true;
            }
        }
        return false;
    }

    public EquipInfo GetEquipOfWearPos(WearPos pos)
    {
        foreach (var each in this.equipments)
        {
            if (EquipManager.GetEquipConfig(each.configId).WearPos == pos)
            {
                return each;
            }
        }
        return null;
    }

    public void addEquip(WearPos pos, EquipInfo info)
    {
        // Does nothing when the position is already occupied; otherwise the item is added and the
        // bonuses are re-summed.
        if (this.IsEquipOfWearPos(pos)) return;
        this.equipments.Add(info);
        this.InitExtraAtt();
    }

    public void removeEquip(EquipInfo info)
    {
        // Matches by equipId rather than by reference. The break right after Remove is required,
        // since continuing a foreach over a modified List throws InvalidOperationException.
        foreach (var each in this.equipments)
        {
            if (string.Equals(each.equipId, info.equipId))
            {
                this.equipments.Remove(each);
                this.InitExtraAtt();
                break;
            }
        }
    }

    public bool IsNeedRest()
    {
        // Compares against OverviewManager's rest level cast to int; the Normal, Work and Strike
        // states use this to enter Tied.
        return this.energy < (int)OverviewManager.GetInstance().GetRestLv();
    }

    public bool IsEnergyMax()
    {
        // Exact float equality works because the energy setter clamps to exactly config.maxEnergy
        // + extraEnergy.
        return this.energy == this.config.maxEnergy + this.extraEnergy;
    }

    public void BindClerk(QuavaNix.QuavaNixClerk clerk)
    {
        this.clerk = clerk;
    }

    public virtual void AbilityChange()
    {
        // Example: initAbility 10, initLevel 1, level 5 and medicalAdditionPerLevel 3 give 10 + 4
        // × 3 = 22.
        this.ability = this.config.initAbility + (this.level - this.config.initLevel) * GlobalConfig.GetInstance().medicalAdditionPerLevel;
    }

    public virtual void EffectiveChange()
    {
        // Level gain counted toward effective is capped at effectiveAdditionMaxLevel - initLevel +
        // 1. Example: initEffective 20, initLevel 1, max level 10 and 2 per level give 30 at level
        // 6 and 20 + min(14, 10) × 2 = 40 at level 15.
        this.effective = this.config.initEffective + Mathf.Min(this.level - this.config.initLevel, GlobalConfig.GetInstance().effectiveAdditionMaxLevel - this.config.initLevel + 1) * GlobalConfig.GetInstance().effectiveAdditionPerLevel;
    }

    //获取治疗效率
    public virtual int GetEffective(PatientConfig config = null)
    {
        // Adds the equipment bonus, scales down for low-efficiency patients, adds the EfficiencyUp
        // rune value and caps the result at 100. Example: 40 + 10 = 50, times a factor of 0.5
        // gives 25, and a rune of 20 brings it to 45. The int casts truncate fractions.
        var value = this.effective + this.extraEffective;
        if (config != null && config.isLowEfficency)
        {
            value = (int)(value * GlobalConfig.GetInstance().valueOfLowEfficencyPatient);
        }

        if(RuneManager.instance.HasRune(GoodsEffectType.EfficiencyUp))
        {
            value += (int)RuneManager.instance.GetRune(GoodsEffectType.EfficiencyUp).config.effectValue;
        }

        if (value > 100)
        {
            return 100;
        }
        return value;
    }

    public void AddLevelListener(SystemDelegate.VoidDelegate callback)
    {
        this._levelListener += callback;
    }

    public void RemoveLevelListener(SystemDelegate.VoidDelegate callback)
    {
        this._levelListener -= callback;
    }

    public void AddExpListener(SystemDelegate.VoidDelegate callback)
    {
        this._expListener += callback;
    }

    public void RemoveExpListener(SystemDelegate.VoidDelegate callback)
    {
        this._expListener -= callback;
    }

    public void AddEnergyListener(SystemDelegate.VoidDelegate callback)
    {
        this._energyListener += callback;
    }

    public void RemoveEnergyListener(SystemDelegate.VoidDelegate callback)
    {
        this._energyListener -= callback;
    }

    public void AddMoodListener(SystemDelegate.VoidDelegate callback)
    {
        // mood is created in InitNetState during construction, so mood listeners can only be
        // attached after that.
        this.mood.onValueChange += callback;
    }

    public void RemoveMoodListener(SystemDelegate.VoidDelegate callback)
    {
        this.mood.onValueChange -= callback;
    }

    private bool isBackground;
    private float enterBackgroundTime;
    public void ReduceUpdate()
    {
        // Runs from the OnUpdate of the Up, Down, Move, Normal, Work, Strike and Tied states. When
        // the counter reaches _reduceSpace, one interval is subtracted and mood and energy each
        // drop once, with the ClerkMoodAdd rune value passed to mood.Reduce. At most one tick
        // happens per call.
        _reduceTimeCounter += Time.deltaTime;
        if (_reduceTimeCounter >= _reduceSpace)
        {
            _reduceTimeCounter -= _reduceSpace;
            float sp = 0;
            if (RuneManager.instance.HasRune(GoodsEffectType.ClerkMoodAdd))
            {
                sp += RuneManager.instance.GetRune(GoodsEffectType.ClerkMoodAdd).config.effectValue;
            }

            mood.Reduce(sp);
            // The energy setter floors the result at zero.
            this.energy -= GlobalConfig.GetInstance().workerEnergyDownSpeed;
        }
    }
    #endregion

    #region Auto Function
    protected void BindAutoEvent()
    {
    }

    protected void RemoveAutoEvent()
    {
    }

    private void OnBackground(bool isPause)
    {
        // Unlike ReduceUpdate, on resume this applies every whole interval of paused real time in
        // a loop and keeps the remainder in _reduceTimeCounter.
        if (isPause)
        {
            this.isBackground = true;
            this.enterBackgroundTime = Time.realtimeSinceStartup;
        }
        else
        {
            if (this.isBackground)
            {
                this.isBackground = false;
                var delay = Time.realtimeSinceStartup - enterBackgroundTime;
                this._reduceTimeCounter += delay;
                while (this._reduceTimeCounter >= _reduceSpace)
                {
                    this._reduceTimeCounter -= _reduceSpace;
                    float sp = 0;
                    if (RuneManager.instance.HasRune(GoodsEffectType.ClerkMoodAdd))
                    {
                        sp += RuneManager.instance.GetRune(GoodsEffectType.ClerkMoodAdd).config.effectValue;
                    }

                    mood.Reduce(sp);
                    this.energy -= GlobalConfig.GetInstance().workerEnergyDownSpeed;
                }
            }

        }
    }
    #endregion

    /// <summary>
    /// Every state in QuavaNixObjState that a clerk can enter must be registered here; the accessors
    /// above cast these entries.
    /// </summary>
    public override void StateActionInit()
    {
        // Each state object is created once and reused on every entry, so fields such as
        // timeCounter and restTimeCounter persist between visits.
        this.stateAction[QuavaNixObjState.Up] = new UpState(this);
        this.stateAction[QuavaNixObjState.Down] = new DownState(this);
        this.stateAction[QuavaNixObjState.Normal] = new NormalState(this);
        this.stateAction[QuavaNixObjState.Strike] = new StrikeState(this);
        this.stateAction[QuavaNixObjState.Tied] = new TiedState(this);
        this.stateAction[QuavaNixObjState.Move] = new MoveState(this);
        this.stateAction[QuavaNixObjState.Work] = new WorkState(this);
        this.stateAction[QuavaNixObjState.Rest] = new RestState(this);
        this.stateAction[QuavaNixObjState.Fired] = new FiredState(this);
        this.stateAction[QuavaNixObjState.Study] = new StudyState(this);
    }
}
