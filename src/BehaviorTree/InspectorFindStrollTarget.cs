/*
 * Asks the operator's depthParent for a random available position using the fixed reference point
 * (999,999) instead of the creature's own gridPos, stores it in Parm "endPos", and succeeds.
 */
using QuavaNix;

namespace BehaviorTree
{
    public class InspectorFindStrollTarget : BaseBehavior, ISoluble
    {
        private QuavaNixCreature _operator;
        public InspectorFindStrollTarget()
        {
        }
        public override BehaviorType behavior
        {
            get
            {
                // Reports the same BehaviorType as FindStrollTarget.
                return BehaviorType.FindStrollTarget;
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
            _operator = (QuavaNixCreature)Parm["operator"];
            Parm["endPos"] = _operator.depthParent.GetRandomAvailablePosition(new Vector2i(999,999));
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
