/*
 * Tells the target building that a patient has arrived, then waits until a CLERK_IS_PREPARED
 * message reaches this behavior. It succeeds on the next Process after that message.
 */
using UnityEngine;

namespace BehaviorTree {
    public class NoticeClerkImComeInAndWait : BaseBehavior, ISoluble {
        private QuavaNix.QuavaNixUsefulBuilding _targetBuilding;

        private QuavaNix.QuavaNixPatient _operator;

        private bool _isClerkPrepared;

        public override BehaviorType        behavior {
            get { return BehaviorType.NoticeClerkImComeInAndWait; }
        }

        public override void ResetData() {
            base.ResetData();
            // Cleared on reset so that a pooled instance does not succeed straight away when
            // reused.
            _isClerkPrepared = false;
        }

        public override void ClearData() { }

        public override void Activate() {
            _targetBuilding = (QuavaNix.QuavaNixUsefulBuilding) Parm["targetBuilding"];
            _operator       = (QuavaNix.QuavaNixPatient) Parm["operator"];
            _targetBuilding.NoticeOperator(_operator);
        }

        protected override void Process() {
            if (_isClerkPrepared)
                state = BehaviorState.Success;
        }

        protected override void End() { }




        public override bool HandleMessage(BehaviorMessageData data) {
            switch (data.type) {
                case BehaviorMsgType.CLERK_IS_PREPARED:
                    _isClerkPrepared = true;

                    // parm[0] must be a boxed float, because the unboxing cast fails for any other
                    // type. It becomes the patient's cure time.
                    _operator.SetCureTime((float) data.parm[0]);
                    return true;
                default:
                    return false;
            }
        }
    }
}
