/*
 * Composite that runs the Death's visit to its target as two queued children, ImComingGuys and
 * then DieDieDieDie. On every update it checks whether the target's fate was settled by some other
 * cause, and if so sends the Death an EIAAAAAA_DONT_RUN message.
 */
namespace BehaviorTree
{
    using UnityEngine;
    using QuavaNix;

    /** 
     * @brief 去你妈的
     */
    public class DieMotherFvcker : BehaviorComposite,ISoluble
    {
        private Death _death;       //死神

        public DieMotherFvcker()
        {
        }
        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.DieMotherFvcker; }
        }
        public override void ResetData()
        {
            base.ResetData();
        }
        public override void ClearData()
        {
        }
        public override void Activate()                                                                //所做操作：播放动画：登场动画
        {
            _death = (Death)Parm["operator"];
 
            AddChild(PoolManager.instance.GetOrCreateInstance<ImComingGuys>());
            AddChild(PoolManager.instance.GetOrCreateInstance<DieDieDieDie>()); 
        }
        protected override void End()
        {
            // Drops both children if the composite ends before they finish.
            TerminateNowAndRemoveAll();
        }

        protected override void OnUpdate()
        {
            // && binds tighter than ||, so this fires when the data is gone, when the patient is
            // CureFailed for a reason other than Death, or when it is dead for a reason other than
            // Death. Outcomes registered with the Death reason, as DieDieDieDie does, do not
            // trigger it.
            if(_death.target.data == null || _death.target.data.currentState == QuavaNixObjState.CureFailed && _death.target.data.GetCureFailedReason() != PatientInfo.CureFailedReason.Death 
                || _death.target.data.healthInfo != null && _death.target.data.healthInfo.currentState == QuavaNixObjState.Dead && _death.target.data.healthInfo.GetDieReason() != HealthInfo.DieReason.Death)  //当病人状态已经被修改了之后
            {
                BehaviorMessageCenter.instance.SendMessage(_death, new BehaviorMessageData(BehaviorMsgType.EIAAAAAA_DONT_RUN), true);
            }
        }

    }
}
