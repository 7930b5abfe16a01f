/*
 * Patrol composite for an inspector. Each batch queues find-target, move, stand, find-target,
 * move, stand. The first MoveHandle's onBehaviorEnd calls _AddChild again, so each time that move
 * ends, another six children are appended.
 */
using QuavaNix;

namespace BehaviorTree
{
    public class InspectorStroll : BehaviorComposite, ISoluble
    {
        public InspectorStroll()
        {

        }
        protected override BehaviorType mBehavior
        {
            get
            {
                return BehaviorType.InspectorStroll;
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
            _AddChild();
        }
        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }
        void _AddChild()
        {
            var instance = PoolManager.instance.GetOrCreateInstance<MoveHandle>();
            // Only the first move carries the callback, so one batch is added per cycle rather
            // than two.
            instance.onBehaviorEnd = _AddChild;

            AddChild(PoolManager.instance.GetOrCreateInstance<InspectorFindStrollTarget>());
            AddChild(instance);
            AddChild(PoolManager.instance.GetOrCreateInstance<StandBehavior>());
            AddChild(PoolManager.instance.GetOrCreateInstance<InspectorFindStrollTarget>());
            AddChild(PoolManager.instance.GetOrCreateInstance<MoveHandle>());
            AddChild(PoolManager.instance.GetOrCreateInstance<StandBehavior>());
        }
    }
}
