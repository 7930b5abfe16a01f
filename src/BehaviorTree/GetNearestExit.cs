/*
 * Passes the operator's gridPos to QuavaNixDataManager.GetNearestExit and stores the returned
 * position in Parm "endPos" for a following move, succeeding in Activate.
 */
using QuavaNix;

namespace BehaviorTree
{
    public class GetNearestExit : BaseBehavior, ISoluble
    {
        private QuavaNixCreature _operator;
        public GetNearestExit()
        {
        }
        public override BehaviorType behavior
        {
            get
            {
                return BehaviorType.GetNearestExit;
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
            var targetPos = QuavaNixDataManager.instance.GetNearestExit(_operator.gridPos);
            Parm["endPos"] = targetPos;
            state = BehaviorState.Success;
        }
        protected override void Process()
        {
            // Process only repeats Success in case it is reached after Activate.
            state = BehaviorState.Success;
        }
        protected override void End()
        {
        }
    }
}
