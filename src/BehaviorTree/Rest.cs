/*
 * Keeps a clerk resting in its building until its mood and energy are full and no friend visit is
 * in progress. Activate marks the rest state, records the building id and calls StartWork on the
 * clerk manager. End switches the clerk back to moving and calls StopWork.
 */
using UnityEngine;

namespace BehaviorTree {
    public class Rest : BaseBehavior, ISoluble {
        private QuavaNix.QuavaNixClerk _operator;

        public override BehaviorType behavior {
            get { return BehaviorType.Rest; }
        }

        public override void ResetData() {
            base.ResetData();
        }

        public override void ClearData() { }

        public override void Activate() {
            _operator = (QuavaNix.QuavaNixClerk) Parm["operator"];
            _operator.data.UpdateState(QuavaNixObjState.Rest);
            _operator.data.myBuildId = _operator.mBuilding.data.uid;
            // When banNetWhenDown is set, the StartWork call is skipped once and the flag is
            // cleared. End clears it again.
            if (_operator.data.banNetWhenDown) {
                _operator.data.banNetWhenDown = false;
            } else {
                ClerkManager.GetInstance().StartWork(_operator, -100, -100);
            }
            _operator.StartInteraction();
        }

        protected override void Process() {
            if (_operator.data.mood.IsMax() && _operator.data.IsEnergyMax()
                                            && !QuavaNix.FriendManager.instance.IsVisiting())
                state = BehaviorState.Success;
        }

        protected override void End() {
            _operator.data.UpdateState(QuavaNixObjState.Move);
            _operator.data.banNetWhenDown = false;
            ClerkManager.GetInstance().StopWork(_operator);
            _operator.StopInteraction();
        }
    }
}
