/*
 * Makes a creature wander by queuing find-target, move and stand twice. When the first MoveHandle
 * ends, its callback queues six more steps, so the stroll continues until End removes all
 * children.
 */
namespace BehaviorTree
{
    public class Stroll : BehaviorComposite, ISoluble
    {
        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.Stroll; }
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
            MoveHandle moveHandle = PoolManager.instance.GetOrCreateInstance<MoveHandle>();
            // Only the first of the two MoveHandle instances carries this callback.
            moveHandle.onBehaviorEnd = _AddChild;
            AddChild(PoolManager.instance.GetOrCreateInstance<FindStrollTarget>());
            AddChild(moveHandle);
            AddChild(PoolManager.instance.GetOrCreateInstance<StandBehavior>());

            AddChild(PoolManager.instance.GetOrCreateInstance<FindStrollTarget>());
            AddChild(PoolManager.instance.GetOrCreateInstance<MoveHandle>());
            AddChild(PoolManager.instance.GetOrCreateInstance<StandBehavior>());
        }
    }
}
