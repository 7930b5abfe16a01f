/*
 * Composite patrol for a police officer that alternates moves between two fixed grid points, with
 * a stand after each move. OnUpdate sends the officer TO_REST once the security cooldown time has
 * been reached.
 */
using UnityEngine;

namespace BehaviorTree {
    public class PoliceWork : BehaviorComposite, ISoluble {
        private QuavaNix.Police _police;

        private bool _posTriger = false;
        protected override BehaviorType mBehavior {
            get { return BehaviorType.Stroll; }
        }

        public override void ResetData() {
            base.ResetData();
        }

        public override void ClearData() { }

        public override void Activate() {
            // Reset so that each activation starts by moving to (87, 39).
            _posTriger = false;
            _police    = (QuavaNix.Police) Parm["operator"];
            _AddChild();
        }

        protected override void End() {
            TerminateNowAndRemoveAll();
        }


        protected override bool CompositeHandleMessage(BehaviorMessageData data) {
            switch (data.type) {
                case BehaviorMsgType.TO_WORK:
                    return true;
                default:
                    return false;
            }
        }

        private void _AddChild() {
            Parm["endPos"] = _posTriger ? new Vector2i(87, 55) : new Vector2i(87, 39);
            _posTriger     = !_posTriger;
            var moveHandle = PoolManager.instance.GetOrCreateInstance<MoveHandle>();
            // When this move ends, another move and stand pair is appended using the other point.
            // The patrol therefore repeats until the composite is ended.
            moveHandle.onBehaviorEnd = _AddChild;
            AddChild(moveHandle);
            AddChild(PoolManager.instance.GetOrCreateInstance<StandBehavior>());
        }

        protected override void OnUpdate() {
            base.OnUpdate();
            // TO_REST is sent on every update while the cooldown time is at or before the current
            // time, not just once.
            if ((TrickyManager.GetInstance().securityCdTime - GameManager.GetInstance().GetCurrentTime()) <= 0)
                BehaviorMessageCenter.instance.SendMessage(_police, new BehaviorMessageData(BehaviorMsgType.TO_REST),
                                                           true);
        }
    }
}
