/*
 * Composite that gets a creature out of the wall building it is in. Activate succeeds at once when
 * the building is not a wall building or the creature's parent is not that building. Otherwise it
 * queues three children in order: find the exit, move, and step out the door. End terminates and
 * removes any children that are left.
 */
using UnityEngine;

namespace BehaviorTree {
    public class OutAWallBuilding : BehaviorComposite, ISoluble {
        private QuavaNix.QuavaNixCreature _operator;

        private QuavaNix.QuavaNixUsefulBuilding _targetBuilding;

        protected override BehaviorType mBehavior {
            get { return BehaviorType.OutAWallBuilding; }
        }

        public override void ResetData() {
            base.ResetData();
        }

        public override void ClearData() { }

        public override void Activate() {
            _operator       = (QuavaNix.QuavaNixCreature) Parm["operator"];
            _targetBuilding = (QuavaNix.QuavaNixUsefulBuilding) Parm["targetBuilding"];
            if (_targetBuilding.isWallBuild == false) {
                state = BehaviorState.Success;
                return;
            }

            if (_operator.depthParent == _targetBuilding) {
                AddChild(PoolManager.instance.GetOrCreateInstance <GetWallBuildingExit>() );
                AddChild(PoolManager.instance.GetOrCreateInstance<MoveHandle>() );
                AddChild(PoolManager.instance.GetOrCreateInstance<OutTheDoorAndExchangeParentToWorld>() );
            } else {
                state = BehaviorState.Success;
            }
        }

        protected override void End() {
            TerminateNowAndRemoveAll();
        }
    }
}
