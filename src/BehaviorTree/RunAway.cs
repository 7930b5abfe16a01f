/*
 * Flee composite. Each batch queues FindRunAwayPos, MoveHandle, FindRunAwayPos, MoveHandle. The
 * first MoveHandle's onBehaviorEnd adds another batch, so fleeing continues. A CHANGE_PATH_FAILED
 * message drops all children and starts a fresh batch.
 */
using QuavaNix;

namespace BehaviorTree
{
    public class RunAway : BehaviorComposite, ISoluble
    {
        public RunAway()
        {

        }
        protected override BehaviorType mBehavior
        {
            get
            {
                return BehaviorType.RunAway;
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
            _ChildAdd();
        }
        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }
        protected override bool CompositeHandleMessage(BehaviorMessageData data)
        {
            BehaviorMsgType msgType = data.type;
            switch (msgType)
            {
                case BehaviorMsgType.CHANGE_PATH_FAILED:
                    // Clearing first stops the failed move and its stale target before the new
                    // batch runs.
                    TerminateNowAndRemoveAll();
                    _ChildAdd();
                    return true;
            }
            return false;
        }
        void _ChildAdd()
        {
            var instance = PoolManager.instance.GetOrCreateInstance<MoveHandle>();
            // Only the first MoveHandle re-adds children, so one batch is appended per completed
            // cycle.
            instance.onBehaviorEnd = _ChildAdd;

            AddChild(PoolManager.instance.GetOrCreateInstance<FindRunAwayPos>());
            AddChild(instance);
            AddChild(PoolManager.instance.GetOrCreateInstance<FindRunAwayPos>());
            AddChild(PoolManager.instance.GetOrCreateInstance<MoveHandle>());
        }
    }
}
