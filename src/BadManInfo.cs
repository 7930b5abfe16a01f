/*
 * Patient info for the bad guy: the usual patient states are registered, but strolling and queue
 * standing use the nested states below. While strolling, the stroll state builds up
 * _rubbishCounter, reports the seconds left to the BadGuy controller, and at each threshold throws
 * fire or may drop garbage.
 */
using UnityEngine;

public class BadManInfo : PatientInfo
{
    QuavaNix.BadGuy _badGuy;

    public BadManInfo(QuavaNix.QuavaNixPatient ctrl, IsOtherPatient isOther, SpecialPatientInfo specialInfo = null)
        :base(ctrl, isOther, specialInfo) 
    {
        // The cast throws if ctrl is not a BadGuy; BindPatient repeats it so _badGuy follows
        // rebinding.
        _badGuy = (QuavaNix.BadGuy)ctrl;
    }

    public override void BindPatient(QuavaNix.QuavaNixPatient patient)
    {
        base.BindPatient(patient);

        _badGuy = (QuavaNix.BadGuy)patient;
    }

    public override void StateActionInit()
    {
        healthInfo.UpdateState(QuavaNixObjState.Healthy);

        stateAction[QuavaNixObjState.Stroll] = new BadStroll(this);
        stateAction[QuavaNixObjState.StandQueueUp] = new BadManStandQueueUpState(this);
        stateAction[QuavaNixObjState.SitQueueUp] = new SitQueueUpState(this);
        stateAction[QuavaNixObjState.Move] = new MoveState(this);
        stateAction[QuavaNixObjState.CureOperation] = new CureOperationState(this);
        stateAction[QuavaNixObjState.CureEnd] = new CureEndState(this);
        stateAction[QuavaNixObjState.CureSuccess] = new CureSuccessState(this);
        stateAction[QuavaNixObjState.CureFailed] = new CureFailedState(this);
    }

    protected class BadStroll : StrollState
    {
        public BadStroll(PatientInfo info)
            : base(info)
        {
        }

        public override void OnEnter()
        {
            base.OnEnter();
        }

        public override void OnUpdate()
        {
            // When BaseUpdate returns true, the rest of this frame's stroll logic is skipped.
            if (this.BaseUpdate())
            {
                return;
            }

            // Counting only happens while the grid position is outside the building map and passes
            // CheckPosIsAble.
            if (!QuavaNix.QuavaNixDataManager.instance.IsBuildingMapContain(_parentInfo.patient.gridPos) && QuavaNix.QuavaNixDataManager.instance.CheckPosIsAble(_parentInfo.patient.gridPos))
            {
                // The counter grows by frame time and the whole seconds left are reported; with
                // badGuyFireThrowSpace 10 and a counter of 3.2, 6 is registered.
                _parentInfo._rubbishCounter += Time.deltaTime;
                
                (_parentInfo as BadManInfo)._badGuy.RegisterFireTime((int)(GlobalConfig.GetInstance().badGuyFireThrowSpace - _parentInfo._rubbishCounter));

                // The threshold is one second short of the configured space, so with 10 it
                // triggers once the counter reaches 9, then resets.
                if (_parentInfo._rubbishCounter >= GlobalConfig.GetInstance().badGuyFireThrowSpace - 1)
                {
                    _parentInfo._rubbishCounter = 0f;
                    int temp = Random.Range(0, 101);
                    // temp is 0 to 100 inclusive; values up to badGuyFireWhenGarbage throw fire
                    // (31 of 101 at 30), the rest roll patientRubbishRate for garbage.
                    if(temp > GlobalConfig.GetInstance().badGuyFireWhenGarbage)
                    {
                        int j = Random.Range(0, 101);
                        if (j <= GlobalConfig.GetInstance().patientRubbishRate)
                        {
                            _parentInfo.patient.ThrownGarbage();
                        }
                    }
                    else
                    {
                        (_parentInfo as BadManInfo)._badGuy.ThrowFire();
                    }
                }
            }
        }

        public override void OnExit()
        {
            // Leaving the stroll resets the registered fire time to zero.
            base.OnExit();
            (_parentInfo as BadManInfo)._badGuy.RegisterFireTime(0);
        }
    }

    protected class BadManStandQueueUpState : StandQueueUpState
    {
        public BadManStandQueueUpState(PatientInfo info)
            : base(info)
        {
        }

        public override void OnUpdate()
        {
            // Only BaseUpdate runs; StandQueueUpState's own OnUpdate logic is not called.
            this.BaseUpdate();
        }
    }
}
