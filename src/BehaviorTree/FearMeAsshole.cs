/*
 * One-shot behavior whose operator is a Death. In Activate it sends a RUN_BABY message carrying
 * the Death to its target, unless the target has no data, its data state is CureFailed, or its
 * health state is Dead. It then succeeds whether or not a message was sent.
 */
using QuavaNix;
using UnityEngine;

namespace BehaviorTree
{
    public class FearMeAsshole : BaseBehavior, ISoluble
    {
        QuavaNix.Death _death;
        public FearMeAsshole()
        {
        }
        public override BehaviorType behavior
        {
            get
            {
                return BehaviorType.FearMeAsshole;
            }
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

            _death = (QuavaNix.Death)Parm["operator"];
            // The null check on healthInfo runs before its state is read, so a target without
            // health info still gets the message.
            if (_death.target.data == null || _death.target.data.currentState == QuavaNixObjState.CureFailed || (_death.target.data.healthInfo != null && _death.target.data.healthInfo.currentState == QuavaNixObjState.Dead))
            {
                
            }
            else
            {
                BehaviorMessageCenter.instance.SendMessage(_death.target, new BehaviorMessageData(BehaviorMsgType.RUN_BABY,_death), false);
            }
            //发送run
            state = BehaviorState.Success;
        }
        protected override void Process()
        {
        }
        protected override void End()
        {
        }
    }
}
