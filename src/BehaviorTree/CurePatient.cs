/*
 * Leaf node in which a clerk starts treating its work target. Activate computes the cure time,
 * sends it to the patient in a CLERK_IS_PREPARED message and starts the clerk's interaction. No
 * shown method sets the node's state, so it keeps running until it is ended from outside, and End
 * then stops the interaction.
 */
namespace BehaviorTree
{
    using UnityEngine;
    using QuavaNix;

    /** 
     *@brief 治疗病人行为
     */
    public class CurePatient : BaseBehavior, ISoluble
    {
        private QuavaNixClerk _operator;          //操作者

        public CurePatient()
        {
        }
        public override BehaviorType behavior
        {
            get { return BehaviorType.CurePatient; }
        }
        public override void ResetData()
        {
            base.ResetData();
        }
        public override void ClearData()
        {
        }
        public override void Activate()
        {
            _operator = (QuavaNixClerk)Parm["operator"];

            // The building's base cure time is reduced by the clerk's effectiveness percentage for
            // this patient; a base of 10 with effectiveness 30 gives 10 × (1 − 0.3) = 7. The 1f
            // forces float division.
            float time = _operator.mBuilding.data.GetCureNeedTime() * (1 - 1f * _operator.data.GetEffective(_operator.workTarget.data.config) / 100);        //治疗所需时间

            // The time is raised to the configured minimum, so effectiveness of 100 or more cannot
            // bring it to zero or below.
            if (time < GlobalConfig.GetInstance().clerkWorkMinTime)
                time = GlobalConfig.GetInstance().clerkWorkMinTime;

            if (_operator.workTarget.data._specialInfo != null && _operator.workTarget.data._specialInfo.HasBuff(PatientBuffType.UnmentionableDisease))     //如果为难言之隐
            {
                PatientBuffConfig buff = _operator.workTarget.data._specialInfo.GetBuffConfig(PatientBuffType.UnmentionableDisease);

                // The buff factor is added after the clamp, so it lengthens the time even when the
                // minimum applied.
                time += buff.factor;

                _operator.workTarget.data.patient.RefreshBuffHUD(PatientBuffType.UnmentionableDisease);
            }

            BehaviorMessageCenter.instance.SendMessage(                                               //向病人发送预处理消息
               _operator.workTarget,
               new BehaviorMessageData(
                   BehaviorMsgType.CLERK_IS_PREPARED,
                   new object[] { time }),
               true
               );

            _operator.StartInteraction();

        }

        protected override void Process()
        {
        }

        protected override void End()
        {
            _operator.StopInteraction();
        }
    }
}
