/*
 * A patient variant that falls asleep. While it strolls on passable ground outside buildings,
 * _sleepTimeCounter accumulates. At narcolepsySleepSpace minus one, the patient shows a sleep
 * point-out, is dropped from the waitlist and is put to sleep. On other frames, the same ground
 * condition advances the rubbish counter and may drop garbage by chance. The remaining sleep
 * seconds are pushed to the controller each frame and cleared when the stroll ends, and leaving
 * Move hides the sleep HUD.
 */
using UnityEngine;
using QuavaNix;

public class NarcolepsyInfo : PatientInfo
{
    private Narcolepsy _narcolepsy;
    float _sleepTimeCounter;

    public NarcolepsyInfo(QuavaNixPatient ctrl, IsOtherPatient isOther, SpecialPatientInfo specialInfo = null) : base(ctrl, isOther, specialInfo)
    {
        _narcolepsy = ctrl as Narcolepsy;
        // OnExit does not reset this counter, so it carries across stroll sessions until the
        // patient falls asleep.
        _sleepTimeCounter = 0;
    }

    public override void BindPatient(QuavaNixPatient patient)
    {
        base.BindPatient(patient);
        _narcolepsy = patient as Narcolepsy;
    }

    public override void StateActionInit()
    {
        healthInfo.UpdateState(QuavaNixObjState.Healthy);
        stateAction[QuavaNixObjState.Stroll] = new SleepStroll(this);
        stateAction[QuavaNixObjState.StandQueueUp] = new StandQueueUpState(this);
        stateAction[QuavaNixObjState.SitQueueUp] = new SitQueueUpState(this);
        stateAction[QuavaNixObjState.Move] = new SleepMoveState(this);
        stateAction[QuavaNixObjState.CureOperation] = new CureOperationState(this);
        stateAction[QuavaNixObjState.CureEnd] = new CureEndState(this);
        stateAction[QuavaNixObjState.CureSuccess] = new CureSuccessState(this);
        stateAction[QuavaNixObjState.CureFailed] = new CureFailedState(this);
    }

    protected class SleepStroll : StrollState
    {
        public SleepStroll(PatientInfo info) : base(info) { }
        public override void OnEnter()
        {
            base.OnEnter();
        }
        public override void OnUpdate()
        {
            if (BaseUpdate()) return;
            if (!QuavaNixDataManager.instance.IsBuildingMapContain(_parentInfo.patient.gridPos)
                && QuavaNixDataManager.instance.CheckPosIsAble(_parentInfo.patient.gridPos))
            {
                (_parentInfo as NarcolepsyInfo)._sleepTimeCounter += UnityEngine.Time.deltaTime;
                (_parentInfo as NarcolepsyInfo)._narcolepsy.RegisterSleepTime((int)(GlobalConfig.GetInstance().narcolepsySleepSpace - (_parentInfo as NarcolepsyInfo)._sleepTimeCounter));
                // With narcolepsySleepSpace 20, the patient falls asleep once the counter reaches
                // 19.
                if ((_parentInfo as NarcolepsyInfo)._sleepTimeCounter >= GlobalConfig.GetInstance().narcolepsySleepSpace - 1)
                {
                    (_parentInfo as NarcolepsyInfo)._sleepTimeCounter = 0;

                    EventNotificationCenter.GetInstance().Broadcast<int>("show_point_out", (int)PointOutKind.Sleep);
                    VirtualHospitalManagerSystem.HospitalManagerSystem.instance.RemoveAPatientFromWaitlist(_parentInfo.patient, false);
                    (_parentInfo as NarcolepsyInfo)._narcolepsy.Sleep();
                    // Returning here skips the rubbish check on the frame the patient falls
                    // asleep.
                    return;
                }
            }
            // This is the same ground condition as above, so on open ground both the sleep counter
            // and the rubbish counter advance in the same frame.
            if (!QuavaNixDataManager.instance.IsBuildingMapContain(_parentInfo.patient.gridPos)
               && QuavaNixDataManager.instance.CheckPosIsAble(_parentInfo.patient.gridPos))
            {
                _parentInfo._rubbishCounter += UnityEngine.Time.deltaTime;
                if (_parentInfo._rubbishCounter >= _parentInfo.rubbishTime)
                {
                    _parentInfo._rubbishCounter = 0;

                    // Range with int arguments yields 0 to 100 inclusive. Since garbage is thrown
                    // when value <= rate, a rate of 30 matches 31 of 101 values, and even a rate
                    // of 0 matches 1 of 101.
                    int value = UnityEngine.Random.Range(0, 101);

                    if (value <= GlobalConfig.GetInstance().patientRubbishRate)
                    {
                        _parentInfo.patient.ThrownGarbage();
                    }
                }
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            (_parentInfo as NarcolepsyInfo)._narcolepsy.RegisterSleepTime(0);
        }
    }

    protected class SleepMoveState : MoveState
    {
        public SleepMoveState(PatientInfo info) : base(info) { }
        /// <summary>
        /// The sleep HUD is hidden whenever the patient leaves Move, after the base exit logic
        /// runs.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            (_parentInfo as NarcolepsyInfo)._narcolepsy.HideSleepHud();
        }
    }
}
