/*
 * A patient variant whose stroll state counts time spent on passable ground outside buildings.
 * When the count reaches shitSpace minus one, the state shows a diarrhea point-out, removes the
 * patient from the waitlist and sends a HOLY_SHIT behavior message. The remaining seconds are
 * pushed to the NAMEKUJI controller each frame and reset to 0 when the stroll ends. _namekuji is
 * reassigned in BindPatient so it follows the bound controller; it is null when that controller is
 * not a NAMEKUJI.
 */
using UnityEngine;
using QuavaNix;
using VirtualHospitalManagerSystem;
using BehaviorTree;

public class NAMEKUJIInfo : PatientInfo
{
    private NAMEKUJI _namekuji;

    public NAMEKUJIInfo(QuavaNixPatient ctrl, IsOtherPatient isOther, SpecialPatientInfo specialInfo = null)
        : base(ctrl, isOther, specialInfo)
    {
        _namekuji = ctrl as NAMEKUJI;
    }

    public override void BindPatient(QuavaNixPatient patient)
    {
        base.BindPatient(patient);
        _namekuji = patient as NAMEKUJI;
    }

    public override void StateActionInit()
    {
        // The health machine is put into Healthy before this class's patient states are
        // registered.
        healthInfo.UpdateState(QuavaNixObjState.Healthy);
        stateAction[QuavaNixObjState.Stroll] = new ShitStroll(this);
        stateAction[QuavaNixObjState.StandQueueUp] = new ShitStandQueueUpState(this);
        stateAction[QuavaNixObjState.SitQueueUp] = new SitQueueUpState(this);
        stateAction[QuavaNixObjState.Move] = new MoveState(this);
        stateAction[QuavaNixObjState.CureOperation] = new CureOperationState(this);
        stateAction[QuavaNixObjState.CureEnd] = new CureEndState(this);
        stateAction[QuavaNixObjState.CureSuccess] = new CureSuccessState(this);
        stateAction[QuavaNixObjState.CureFailed] = new CureFailedState(this);
    }

    protected class ShitStroll : StrollState
    {
        public ShitStroll(PatientInfo info) : base(info) { }
        public override void OnEnter()
        {
            base.OnEnter();
        }

        public override void OnUpdate()
        {
            // When BaseUpdate returns true, the rest of this frame's checks are skipped.
            if (BaseUpdate()) return;
            // Time counts only while the grid position is outside the building map and
            // CheckPosIsAble accepts it.
            if (!QuavaNixDataManager.instance.IsBuildingMapContain(_parentInfo.patient.gridPos)
               && QuavaNixDataManager.instance.CheckPosIsAble(_parentInfo.patient.gridPos))
            {
                // The displayed value is the truncated remainder: with shitSpace 30 and a counter
                // of 12.4, it shows 17.
                _parentInfo._rubbishCounter += UnityEngine.Time.deltaTime;
                (_parentInfo as NAMEKUJIInfo)._namekuji.RegisterShitTime((int)( GlobalConfig.GetInstance().shitSpace - _parentInfo._rubbishCounter));    
                // With shitSpace 30, this fires once the counter passes 29, which is the frame
                // where the displayed remainder truncates to 0.
                if (_parentInfo._rubbishCounter >= GlobalConfig.GetInstance().shitSpace - 1)
                {
                    _parentInfo._rubbishCounter = 0;

                    EventNotificationCenter.GetInstance().Broadcast<int>("show_point_out", (int)PointOutKind.Diarrhea);
                    HospitalManagerSystem.instance.RemoveAPatientFromWaitlist(_parentInfo.patient ,false);
                    
                    BehaviorMessageCenter.instance.SendMessage(_parentInfo.patient, new BehaviorMessageData(BehaviorMsgType.HOLY_SHIT), true);
                }
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            (_parentInfo as NAMEKUJIInfo)._namekuji.RegisterShitTime(0);
        }
    }

   

    protected class ShitStandQueueUpState : StandQueueUpState
    {
        public ShitStandQueueUpState(PatientInfo info) : base(info) { }
        /// <summary>
        /// Only BaseUpdate runs here, and its result is ignored; the base
        /// StandQueueUpState.OnUpdate is not called.
        /// </summary>
        public override void OnUpdate()
        {
            BaseUpdate();
           
        }
    }
}
