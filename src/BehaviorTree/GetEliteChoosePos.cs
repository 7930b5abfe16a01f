/*
 * Asks ClerkManager, through GetEliteClerkWaitPos, for the wait position of the operator clerk. It
 * stores that position in Parm "endPos" and succeeds during Activate; Process only repeats
 * Success.
 */
using QuavaNix;

namespace BehaviorTree
{
    public class GetEliteChoosePos : BaseBehavior, ISoluble
    {
        private QuavaNixClerk _operator;
        public GetEliteChoosePos()
        {
        }
        public override BehaviorType behavior
        {
            get
            {
                return BehaviorType.GetEliteChoosePos;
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
            // The operator must be a QuavaNixClerk, or this cast throws.
            _operator = (QuavaNixClerk)Parm["operator"];
            var targetPos = ClerkManager.GetInstance().GetEliteClerkWaitPos(_operator);
            Parm["endPos"] = targetPos;
            state = BehaviorState.Success;
        }
        protected override void Process()
        {
            state = BehaviorState.Success;
        }
        protected override void End()
        {
        }
    }
}
