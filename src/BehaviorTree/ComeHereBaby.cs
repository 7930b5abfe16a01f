/*
 * Lets a scalper invite its current target patient over in a single step. Activate checks the
 * target's data, sends the patient a COME_HERE_BABY message carrying the scalper when it
 * qualifies, and then the behavior succeeds at once.
 */
using UnityEngine;

namespace BehaviorTree
{
    public class ComeHereBaby : BaseBehavior, ISoluble
    {
        private QuavaNix.Scalper _scalper;
        public override BehaviorType behavior
        {
            get { return BehaviorType.ComeHereBaby; }
        }

        public override void ResetData()
        {
            base.ResetData();
        }

        public override void ClearData() { }

        public override void Activate()
        {
            _scalper = (QuavaNix.Scalper)Parm["operator"];
            // Targets with no data, a failed cure or a dead health state get no message, and the
            // empty branch still falls through to success.
            if (_scalper.target.data == null ||_scalper.target.data.currentState == QuavaNixObjState.CureFailed || 
                (_scalper.target.data.healthInfo != null && _scalper.target.data.healthInfo.currentState == QuavaNixObjState.Dead))
            {
            }
            else
            {
                BehaviorMessageCenter.instance.SendMessage(_scalper.target,
                    new BehaviorMessageData(BehaviorMsgType.COME_HERE_BABY, _scalper), false);
            }
            state = BehaviorState.Success;
        }

        protected override void Process()
        {
            state = BehaviorState.Success;
        }

        protected override void End() { }
    }
}
