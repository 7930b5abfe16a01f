/*
 * Composite that sends a clerk to rest. Activate marks the clerk as moving, then queues Rest
 * followed by LeaveTheBuildingAndCheckNext, which is created with false. End clears whichever
 * children remain.
 */
namespace BehaviorTree
{
    using QuavaNix;
    /**
     *@brief 休憩室操作
     */
    public class RestRoomOperation : BehaviorComposite,ISoluble
    {
        private QuavaNixClerk _operator;                 //操作者

        public RestRoomOperation()
        {
        }
        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.RestRoomOperation; }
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
            _operator = (QuavaNixClerk)Parm["operator"];
            // The state is set to Move, not a rest state, before the children run.
            _operator.data.UpdateState(QuavaNixObjState.Move);

            AddChild(PoolManager.instance.GetOrCreateInstance<Rest>());
            AddChild(PoolManager.instance.GetOrCreateInstance<LeaveTheBuildingAndCheckNext, bool>(false));
        }
        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }

    }
}
