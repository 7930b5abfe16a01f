/*
 * Assigns the operator a standing queue spot at Parm "targetBuilding". It marks a patient's data
 * as StandQueueUp and sets the creature's sitState to Queue. It then asks the building's
 * GetWaitPos for a position and a facing, writes them to Parm "endPos" and "direction" for later
 * behaviors, and succeeds.
 */
using QuavaNix;

namespace BehaviorTree
{
    public class FindStandWaitPos : BaseBehavior, ISoluble
    {
        private QuavaNixCreature _operator;
        private QuavaNixUsefulBuilding _targetBuilding;
        public FindStandWaitPos()
        {
        }
        public override BehaviorType behavior
        {
            get
            {
                return BehaviorType.FindStandWaitPos;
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
            _targetBuilding = (QuavaNixUsefulBuilding)Parm["targetBuilding"];
            // Only patients get the data state update; every creature still gets the Queue
            // sitState.
            if (_operator is QuavaNixPatient)
            {
                ((QuavaNixPatient)_operator).data.UpdateState(QuavaNixObjState.StandQueueUp);
            }
            _operator.sitState = QuavaNixCreature.WaitState.Queue;
            DirectionType directionType;
            Vector2i sitWaitPos = _targetBuilding.GetWaitPos(_operator, out directionType);
            Parm["endPos"] = sitWaitPos;
            Parm["direction"] = directionType;
            state = BehaviorState.Success;
        }
        protected override void Process()
        {
            // Activate has already succeeded, so this only repeats Success if Process runs.
            state = BehaviorState.Success;
        }
        protected override void End()
        {
        }
    }
}
