/*
 * Converts the wall building's entrance cell from the building's own grid into the grid of the
 * operator's depthParent, then stores it in Parm "endPos" and succeeds. EnterWallBuilding queues
 * this step before the MoveHandle that walks there.
 */
using QuavaNix;

namespace BehaviorTree
{
    public class GetWallBuildingEntrance : BaseBehavior, ISoluble
    {
        private QuavaNixCreature _operator;
        private QuavaNixWallBuilding _targetBuilding;
        public GetWallBuildingEntrance()
        {

        }
        public override BehaviorType behavior
        {
            get
            {
                return BehaviorType.GetWallBuildingEntrance;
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
            _targetBuilding = (QuavaNixWallBuilding)Parm["targetBuilding"];
            // The conversion is needed because entrance is expressed in the building's grid, while
            // the move runs in the parent's grid.
            var targetPos = QuavaNixUtility.ExchangeAGridPosToBGridPos(_targetBuilding, _operator.depthParent, _targetBuilding.entrance);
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
