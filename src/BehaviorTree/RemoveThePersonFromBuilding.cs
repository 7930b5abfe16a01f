/*
 * Takes a creature out of the building it belongs to through the hospital manager system and
 * succeeds within the same Activate call. The flag given to ResetData is passed on to that removal
 * call unchanged.
 */
using BehaviorTree;

using Newtonsoft.Json;
using QuavaNix;
using UnityEngine;

namespace BehaviorTree {
    public class RemoveThePersonFromBuilding : BaseBehavior, ISoluble<bool> {
        private QuavaNix.QuavaNixCreature _operator;

        private QuavaNix.QuavaNixUsefulBuilding _targetBuilding;

        private bool shouldNotAdd;

        public override BehaviorType  behavior {
            get { return BehaviorType.RemoveThePersonFromBuilding; }
        }

        public void ResetData(bool shouldNotAdd) {
            base.ResetData();
            this.shouldNotAdd = shouldNotAdd;
        }


        public override void ClearData() { }

        public override void Activate() {
            _operator = (QuavaNix.QuavaNixCreature) Parm["operator"];

            // A creature with no building has nothing to remove, so the behavior succeeds straight
            // away.
            if (_operator.mBuilding == null) {
                state = BehaviorState.Success;
                return;
            }
            _targetBuilding = _operator.mBuilding;
            VirtualHospitalManagerSystem.HospitalManagerSystem.instance.RemoveAPersonFromBuilding(_operator, _targetBuilding, shouldNotAdd);
            state = BehaviorState.Success;
        }

        protected override void Process() {
            state = BehaviorState.Success;
        }

        protected override void End() { }
    }
}
