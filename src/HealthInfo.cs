/*
 * Tracks a patient's life countdown as its own state machine. Healthy subtracts frame time from
 * deadTime and switches to Dying once it falls below alarmTime. Dying keeps counting and switches
 * to Dead at zero with TimeOut as the reason. The constructor takes deadTime and alarmTime from
 * the challenge config or the normal config. On entering Dead, both this info and the patient info
 * are locked against state changes and the emergency, challenge and medical-ship counters are
 * updated. The patient is then either handed to a save building, or reported to the server, with
 * everyone's mood lowered and a death-reason event broadcast.
 */
using UnityEngine;
using System.Collections.Generic;
using QuavaNix;

public class HealthInfo : BaseObjInfo
{
    /// <summary>
    /// EmergencyTimeout has no case in DeadState's switch, so a death with that reason broadcasts
    /// no PatientDead event.
    /// </summary>
    public enum DieReason
    {
        CureFailed,
        TimeOut,
        Fire,
        Death,
        EmergencyTimeout,
    }

    public HealthInfo(PatientInfo info)
    {
        _parentInfo = info;
        if (ChallengeManager.GetInstance().isChallenging)
        {
            deadTime = _parentInfo.config.challengeDeadTime ;
            // In a challenge, alarmTime is a percentage of deadTime, computed with integer
            // division. For example, a deadTime of 45 and dyingTipRatio 30 give 45*30/100 = 13.
            alarmTime = (int)deadTime * GlobalConfig.GetInstance().dyingTipRatio / 100;
        }
        else {
            deadTime = _parentInfo.config.deadTime;
            alarmTime = _parentInfo.config.alarmTime;
        }
        // Runs after deadTime and alarmTime are set, and it creates the state objects that
        // RegisterDieReason and GetDieReason read.
        StateActionInit();
    }

    public PatientInfo _parentInfo { get; private set; }

    private long deadOperatime = 0;
    public float deadTime { get; protected set; }
    public int alarmTime { get; protected set; }
    /// <summary>
    /// Writes into the DeadState object stored in stateAction, so it only works after
    /// StateActionInit. The value stays there until it is overwritten and is read when Dead is
    /// entered.
    /// </summary>
    public void RegisterDieReason(DieReason reason)
    {
        (stateAction[QuavaNixObjState.Dead] as DeadState).reason = reason;
    }

    public DieReason GetDieReason( )
    {
        return (stateAction[QuavaNixObjState.Dead] as DeadState).reason;
    }

    protected QuavaNixPatient GetPatient()
    {
        return _parentInfo.patient;
    }

    public override void StateActionInit()
    {
        stateAction[QuavaNixObjState.Healthy] = new HealthyState(this);
        stateAction[QuavaNixObjState.Dying] = new DyingState(this);
        stateAction[QuavaNixObjState.Dead] = new DeadState(this);
    }

    protected class HealthyState : StateAction
    {
        HealthInfo _parentInfo;
        bool isBackground = false;
        float enterBackgroundTime;

        public HealthyState(HealthInfo info)
        {
            _parentInfo = info;
        }

        public override void OnEnter()
        {
            _parentInfo.GetPatient().IMHealthy();
        }

        public override void OnExit()
        {
           
        }

        /// <summary>
        /// When the game is paused, the real time is recorded. On resume, the elapsed real time is
        /// subtracted from deadTime, so time spent in the background still counts down. This is
        /// skipped when the active dead-time config is 0.
        /// </summary>
        private void OnBackground(bool isPause)
        {
            if (isPause)
            {
                isBackground = true;
                enterBackgroundTime = Time.realtimeSinceStartup;
            }
            else
            {
                if (isBackground)
                {
                    isBackground = false;
                    if (ChallengeManager.GetInstance().isChallenging)
                    {
                        if (_parentInfo._parentInfo.config.challengeDeadTime == 0) return;
                    }
                    else {
                        if (_parentInfo._parentInfo.config.deadTime == 0) return;
                    }
                 
                    // For example, pausing at 100 s and resuming at 130 s of real time drops
                    // deadTime by 30. The switch to Dying is left to the next OnUpdate.
                    _parentInfo.deadTime -= Time.realtimeSinceStartup - enterBackgroundTime;
                }
            }
        }
        public override void OnUpdate()
        {
            // A configured dead time of 0 disables the countdown, so the patient stays in Healthy.
            if (ChallengeManager.GetInstance().isChallenging)
            {
                if (_parentInfo._parentInfo.config.challengeDeadTime == 0) return;
            }
            else
            {
                if (_parentInfo._parentInfo.config.deadTime == 0) return;
            }
            _parentInfo.deadTime -= Time.deltaTime;
            // The comparison is strict: with alarmTime 30, Dying starts once deadTime drops below
            // 30.
            if (_parentInfo.deadTime < _parentInfo.alarmTime)
            {
                _parentInfo.UpdateState(QuavaNixObjState.Dying);
            }
        }
    }

    protected class DyingState : StateAction
    {
        HealthInfo _parentInfo;

        public DyingState(HealthInfo info)
        {
            _parentInfo = info;
        }

        public override void OnEnter()
        {
            _parentInfo.GetPatient().IMDying();
        }

        public override void OnUpdate()
        {
            if (ChallengeManager.GetInstance().isChallenging)
            {
                if (_parentInfo._parentInfo.config.challengeDeadTime == 0) return;
            }
            else {
                if (_parentInfo._parentInfo.config.deadTime == 0) return;
            }
            _parentInfo.deadTime -= Time.deltaTime;
            // Reaching zero or going below it records TimeOut before the state switches, so
            // DeadState sees that reason.
            if (_parentInfo.deadTime <= 0)
            {
                _parentInfo.RegisterDieReason(DieReason.TimeOut);
                _parentInfo.UpdateState(QuavaNixObjState.Dead);
            }
        }
    }

    protected class DeadState : StateAction
    {
        HealthInfo _parentInfo;
        public DieReason reason;
        float timeCount;
        public DeadState(HealthInfo info)
        {
            _parentInfo = info;
        }

        public override void OnEnter()
        {
			if (Inspector.isStartCalculate) {
				Inspector.AddCalculateNum (Inspector.CalculateType.DeathNum, 1);
			}
            // Both flags are set so that neither this health machine nor the patient's own machine
            // can leave the dead state.
            _parentInfo.banStateChange = true;
            _parentInfo._parentInfo.banStateChange = true;
            _parentInfo._parentInfo.endAt = (int)GameManager.GetInstance().GetCurrentTime();
            if (_parentInfo._parentInfo.isEmergency)
            {
                // This goes through the deathCount property, so it can complete the emergency and
                // fire emergencyTaskOver.
                PatientManager.GetInstance().emergencyInfo.currentInfo.deathCount += 1;
            }
            if (ChallengeManager.GetInstance().isChallenging)
            {
                ChallengeManager.GetInstance().patientTotalDeathCount += 1;
            }
            if (_parentInfo._parentInfo.isMedical && MedicalShipManager.GetInstance().GetMedicakShipTaskInfoNowOne() != null)
            {
                MedicalShipManager.GetInstance().GetMedicakShipTaskInfoNowOne().mTreatCount += 1;
            }
            timeCount = 0;
            _parentInfo.GetPatient().IMDead();
            // When a save building exists, the patient is saved and reported as Leave. The server
            // death command, the mood penalty and the broadcast below are all skipped.
            if (SaveManager.GetInstance().IsHaveSaveBuilding())
            {

                SaviorEffectController.Create(_parentInfo.GetPatient().data.config.id);
                SaveManager.GetInstance().SavePatient(_parentInfo.GetPatient().data.uId, _parentInfo.GetPatient().data.config.id + string.Empty);
                OverviewManager.GetInstance().CallCure(global::PatientState.Leave, _parentInfo.GetPatient(), _parentInfo.GetPatient().data.isEmergency);
            }
            else
            {
                // Reports the death through a delayed socket command carrying the patient id, the
                // current time, the cure progress and status 2. workerId is added only when the
                // reason is CureFailed, and it comes from the operator of the patient's building.
                SocketNetCommand tcmd = new SocketNetCommand((short)22320, PatientManager.GetInstance()._SuccessFunc, null);
                tcmd.AddField("patientId", _parentInfo.GetPatient().data.uId);
                tcmd.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
                tcmd.AddField("value", _parentInfo.GetPatient().data.cureProcess);
                tcmd.AddField("status", 2);
                if (reason == DieReason.CureFailed)
                {
                    tcmd.AddField("workerId", _parentInfo.GetPatient().mBuilding.GetOperatorUId());
                }
                SocketDelayManager.Instance.SendDelay(tcmd, true);
                OverviewManager.GetInstance().CallCure(global::PatientState.Dead, _parentInfo.GetPatient(), _parentInfo.GetPatient().data.isEmergency);
				// Every Person-type object is cast to QuavaNixCreature, and each clerk or patient
				// with data loses patientDeadEffect points of mood.
				List<QuavaNixObj> clerkList = QuavaNixDataManager.instance.GetObjListByType (QuavaNixObjType.Person);
				if (clerkList != null) {
					for (int i = 0; i < clerkList.Count; i++) {
						QuavaNixCreature record = (QuavaNixCreature)clerkList[i];
						if (record.identity == QuavaNixCreature.Identity.Clerk) {
							ClerkInfo info = ((QuavaNixClerk)record).data;
							if (info != null) {
								info.mood.current -= GlobalConfig.GetInstance().patientDeadEffect;
							}
						}else if (record.identity == QuavaNixCreature.Identity.Patient)
						{
							PatientInfo info = ((QuavaNixPatient)record).data;
							if (info != null) {
								info.mood.current -= GlobalConfig.GetInstance ().patientDeadEffect;
							}
						}
					}
				}
                PatientManager.GetInstance().deathState.PatientDead();
                switch (reason)
                {
                    case DieReason.CureFailed:
                        EventNotificationCenter.GetInstance().Broadcast<DeadReason, int>(MsgType.PatientDead.ToString(), DeadReason.CureFailDead, _parentInfo._parentInfo.config.id);
                        break;
                    case DieReason.TimeOut:
                        EventNotificationCenter.GetInstance().Broadcast<DeadReason, int>(MsgType.PatientDead.ToString(), DeadReason.NoCureDead, _parentInfo._parentInfo.config.id);
                        break;
                    case DieReason.Fire:
                        EventNotificationCenter.GetInstance().Broadcast<DeadReason, int>(MsgType.PatientDead.ToString(), DeadReason.BeKilled, _parentInfo._parentInfo.config.id);
                        break;
                    case DieReason.Death:
                        EventNotificationCenter.GetInstance().Broadcast<DeadReason, int>(MsgType.PatientDead.ToString(), DeadReason.BeKillByDeath, _parentInfo._parentInfo.config.id);
                        break;
                    default:
                        break;
                }
            }
            // Runs on both the save path and the death path, dropping the patient from
            // PatientManager's data.
            PatientManager.GetInstance().RemoveFromMyPatientData(_parentInfo._parentInfo);
        }
        public override void OnUpdate()
        {
            // timeCount is reset in OnEnter. Once it reaches dieToHeaveTime, IMGoingToHeaven is
            // called on that frame and on every later frame while the state stays Dead.
            timeCount += Time.deltaTime;
            if (timeCount >= GlobalConfig.GetInstance().dieToHeaveTime)
            {
                _parentInfo.GetPatient().IMGoingToHeaven();
            }
        }
    }
}
