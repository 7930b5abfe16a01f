/*
 * Patient info that registers the standard patient states except CureSuccess, which is replaced by
 * a state that, after the normal success handling, may make this patient bite another one waiting
 * in the same building.
 */
using UnityEngine;
using System.Collections.Generic;

public class BloodPhobiaInfo : PatientInfo
{
    QuavaNix.BloodPhobia _vampire;
    public BloodPhobiaInfo(QuavaNix.QuavaNixPatient ctrl, IsOtherPatient isOther, SpecialPatientInfo specialInfo = null)
        : base(ctrl, isOther, specialInfo) 
    {
        // The cast throws if ctrl is not a BloodPhobia; BindPatient repeats it so _vampire follows
        // rebinding.
        _vampire = (QuavaNix.BloodPhobia)ctrl;
    }

    public override void BindPatient(QuavaNix.QuavaNixPatient patient)
    {
        base.BindPatient(patient);

        _vampire = (QuavaNix.BloodPhobia)patient;
    }

    public override void StateActionInit()
    {
        // Health is set to Healthy before the state actions are registered.
        healthInfo.UpdateState(QuavaNixObjState.Healthy);

        stateAction[QuavaNixObjState.Stroll] = new StrollState(this);
        stateAction[QuavaNixObjState.StandQueueUp] = new StandQueueUpState(this);
        stateAction[QuavaNixObjState.SitQueueUp] = new SitQueueUpState(this);
        stateAction[QuavaNixObjState.Move] = new MoveState(this);
        stateAction[QuavaNixObjState.CureOperation] = new CureOperationState(this);
        stateAction[QuavaNixObjState.CureEnd] = new CureEndState(this);
        stateAction[QuavaNixObjState.CureSuccess] = new BloodCureSuccessState(this);
        stateAction[QuavaNixObjState.CureFailed] = new CureFailedState(this);
    }

    protected class BloodCureSuccessState : CureSuccessState
    {
        public BloodCureSuccessState(PatientInfo info)
            : base(info)
        {
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // Without a building there is no wait list, so nothing happens.
            if (_parentInfo.patient.mBuilding != null)
            {
                // r is 0 to 100 inclusive, so a vampireBitePersonRate of 20 bites on 21 of 101
                // values.
                int r = Random.Range(0, 101);
                if (r <= GlobalConfig.GetInstance().vampireBitePersonRate)
                {
                    List<QuavaNix.QuavaNixPatient> waitList = _parentInfo.patient.mBuilding.GetWaitList();
                    List<QuavaNix.QuavaNixPatient> canBeBitList = new List<QuavaNix.QuavaNixPatient>();
                    for (int i = 0; i < waitList.Count; i++)
                    {
                        // Other BloodPhobia patients and emergency or medical patients cannot be
                        // bitten.
                        if (waitList[i].objType != QuavaNixObjType.BloodPhobia && !waitList[i].data.isEmergency && !waitList[i].data.isMedical)
                        {
                            canBeBitList.Add(waitList[i]);
                        }
                    }
                    // With no candidates it returns before any bite or broadcast.
                    if (canBeBitList.Count == 0) return;
                    // r is reused as an index; the integer Range excludes its upper bound, so it
                    // stays within the list.
                    r = Random.Range(0, canBeBitList.Count);
                    QuavaNix.BloodPhobia.BiteAPatient(canBeBitList[r]);
                    EventNotificationCenter.GetInstance().Broadcast<int>("show_point_out", 7);
                }
            }
        }
    }
}
