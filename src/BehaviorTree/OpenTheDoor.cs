/*
 * Registers a creature as passing through a wall building and waits for the door to be open.
 * Process succeeds once the door animator rests in StandByOpen and asks a closed door to open.
 */
using UnityEngine;

namespace BehaviorTree {
    public class OpenTheDoor : BaseBehavior, ISoluble {
        private QuavaNix.QuavaNixCreature   _operator;
        private QuavaNix.QuavaNixWallBuilding _targetBuilding;

        public override BehaviorType  behavior {
            get { return BehaviorType.OpenTheDoor; }
        }

        public override void ResetData() {
            base.ResetData();
        }

        public override void ClearData() { }

        public override void Activate() {
            _operator = (QuavaNix.QuavaNixCreature) Parm["operator"];
            _targetBuilding = (QuavaNix.QuavaNixWallBuilding) Parm["targetBuilding"];
            _targetBuilding.AddAPassanger(_operator);
        }

        protected override void Process() {
            // Only the two resting states are acted on, so a door that is mid-animation is simply
            // waited on.
            if (_targetBuilding.doorAnimator.currentState == QuavaNix.Anim2DState.StandByOpen) {
                state = BehaviorState.Success;
            } else if(_targetBuilding.doorAnimator.currentState == QuavaNix.Anim2DState.StandByClose){
                _targetBuilding.doorAnimator.ChangeState(QuavaNix.Anim2DState.Open,true);
            }
        }

        protected override void End() { }
    }
}
