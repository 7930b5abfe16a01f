using QuavaNix;

namespace BehaviorTree
{
    /// <summary>
    /// Behaviour root for an elite clerk. Until hired (no clerk data yet) it waits where it is and
    /// only walks out to its place in the hiring line (GO_FOR_CHOOSE) or back to its spawn cell
    /// (RETURN_TO_BORN_BUILDING). Once hired it behaves as any other clerk.
    /// </summary>
    public class EliteClerk : NomalClerk
    {
        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.EliteClerk; }
        }

        protected override bool CompositeHandleMessage(BehaviorMessageData data)
        {
            switch (data.type)
            {
                case BehaviorMsgType.GO_FOR_CHOOSE:
                    TerminateNowAndRemoveAll();
                    _GoForChoose();
                    return true;
                case BehaviorMsgType.RETURN_TO_BORN_BUILDING:
                    TerminateNowAndRemoveAll();
                    _ReturnToBornPos();
                    return true;
                default:
                    return base.CompositeHandleMessage(data);
            }
        }

        /// <summary>
        /// An elite not yet hired stands still instead of strolling.
        /// </summary>
        protected override BaseBehavior GetDefualtBehavior()
        {
            if (_clerk.data != null)
            {
                return base.GetDefualtBehavior();
            }
            currentState = BehaviorType.NullBehavior;
            NullBehavior behavior = PoolManager.instance.GetOrCreateInstance<NullBehavior>();
            behavior.Parm = Parm;
            return behavior;
        }

        /// <summary>
        /// Walks to its place in the hiring line and turns to face the player.
        /// </summary>
        protected void _GoForChoose()
        {
            currentState = BehaviorType.GetEliteChoosePos;
            AddChild(PoolManager.instance.GetOrCreateInstance<GetEliteChoosePos>());
            AddChild(PoolManager.instance.GetOrCreateInstance<MoveHandle>());
            AddChild(PoolManager.instance.GetOrCreateInstance<ChangeDirectionToDown>());
        }

        protected void _ReturnToBornPos()
        {
            currentState = BehaviorType.MoveHandle;
            AddChild(PoolManager.instance.GetOrCreateInstance<GetEliteBornPos>());
            AddChild(PoolManager.instance.GetOrCreateInstance<MoveHandle>());
        }
    }
}
