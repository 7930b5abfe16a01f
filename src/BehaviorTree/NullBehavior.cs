/*
 * A placeholder behavior whose steps are all empty. Nothing here sets its state, so when it
 * finishes depends entirely on its caller.
 */
using UnityEngine;

namespace BehaviorTree {
    public class NullBehavior : BaseBehavior, ISoluble {
        public override BehaviorType  behavior {
            get { return BehaviorType.NullBehavior; }
        }

        public override void ResetData() {
            base.ResetData();
        }

        public override void ClearData() { }

        public override void Activate() { }

        protected override void Process() { }

        protected override void End() { }
    }
}
