/*
 * Picks a destination for fleeing. It takes a random available position from the operator's
 * depthParent and stores it as Parm "endPos" only if it does not lie toward "awayTarget".
 * Otherwise it stores the current position, so a following Move succeeds at once.
 */
using QuavaNix;
using UnityEngine;

namespace BehaviorTree
{
    public class FindRunAwayPos : BaseBehavior, ISoluble
    {
        protected QuavaNix.QuavaNixCreature _operator;
        QuavaNix.QuavaNixObj _awayTarget;
        public FindRunAwayPos()
        {
        }
        public override BehaviorType behavior
        {
            get
            {
                return BehaviorType.FindRunAwayPos;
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
            _operator = (QuavaNix.QuavaNixCreature)Parm["operator"];
            _awayTarget = (QuavaNix.QuavaNixObj)Parm["awayTarget"];
            //无脑跑
            Vector2i pos = _operator.depthParent.GetRandomAvailablePosition(_operator.gridPos);
            // Dot product of the vector to the threat and the vector to the candidate. With the
            // threat at (+3,0) and the candidate at (-2,1) the result is -6, so the candidate is
            // kept; a candidate at (2,0) gives 6 and is rejected.
            if (Vector2i.Dot(_awayTarget.gridPos - _operator.gridPos, pos - _operator.gridPos) <= 0)
            {
                Parm["endPos"] = pos;
            }
            else
            {
                Parm["endPos"] = _operator.gridPos;
            }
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
