/*
 * Composite that gets the operator into a wall building. If the creature's depthParent is not
 * already the target building, it queues three children in order: look up the building's entrance
 * in the operator's grid, move there, then pass through the door and take the building as parent.
 * Otherwise it succeeds at once without adding children.
 */
using QuavaNix;

namespace BehaviorTree
{
    public class EnterWallBuilding : BehaviorComposite, ISoluble
    {
        private QuavaNixCreature _operator;
        private QuavaNixWallBuilding _targetBuilding;
        public EnterWallBuilding()
        {

        }
        protected override BehaviorType mBehavior
        {
            get
            {
                return BehaviorType.EnterWallBuilding;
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
            _operator = (QuavaNixCreature)Parm["operator"];
            _targetBuilding = (QuavaNixWallBuilding)Parm["targetBuilding"];
            // Having the building as depthParent already means the creature is inside, so no
            // children are queued.
            if ( _operator.depthParent != _targetBuilding)
            {
                AddChild(PoolManager.instance.GetOrCreateInstance<GetWallBuildingEntrance>());
                AddChild(PoolManager.instance.GetOrCreateInstance<MoveHandle>());
                AddChild(PoolManager.instance.GetOrCreateInstance<ThroughTheDoorAndExchangeParentToBuilding>());
            }
            else
            {
                state = BehaviorState.Success;
            }
        }
        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }

        /// <summary>
        /// Returns false for every message, so this composite handles none itself.
        /// </summary>
        protected override bool CompositeHandleMessage(BehaviorMessageData data)
        {
            return false;
        }
    }
}
