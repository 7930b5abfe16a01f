/*
 * Chooses a wander destination. It asks the operator's depthParent for a random available position
 * based on the creature's current gridPos, stores it in Parm "endPos" and succeeds in Activate.
 * Process also reports Success.
 */
using QuavaNix;

namespace BehaviorTree
{
    public class FindStrollTarget : BaseBehavior, ISoluble
    {
        private QuavaNixCreature _operator;
        public FindStrollTarget()
        {
        }
        public override BehaviorType behavior
        {
            get
            {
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
            // The returned position is stored as is; no walkability check happens here.
            Parm["endPos"] = _operator.depthParent.GetRandomAvailablePosition(_operator.gridPos);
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
