/*
 * Converts the wall building's exit cell from the building's own grid into the grid of the
 * operator's depthParent, then stores it in Parm "endPos" for a following move and succeeds, all
 * inside Activate.
 */
using QuavaNix;

namespace BehaviorTree
{
    public class GetWallBuildingExit : BaseBehavior, ISoluble
    {
        private QuavaNixCreature _operator;
        private QuavaNixWallBuilding _targetBuilding;
        public GetWallBuildingExit()
        {

        }
        public override BehaviorType behavior
        {
            get
            {
                return BehaviorType.GetWallBuildingExit;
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
            // Without the conversion, a move in the parent's grid would aim at the building-local
            // exit coordinates.
            var targetPos = QuavaNixUtility.ExchangeAGridPosToBGridPos(_targetBuilding, _operator.depthParent, _targetBuilding.exit);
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
