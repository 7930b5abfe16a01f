/*
 * Composite that has a clerk walk to its building's activation position and then study there. It
 * marks the clerk as moving, queues ToBuildingActivatePos and Study in that order, and clears both
 * on End.
 */
namespace BehaviorTree
{
    using QuavaNix;
    /**
     *@brief 学习室操作
     */
    public class StudyOperation : BehaviorComposite,ISoluble
    {
        private QuavaNixClerk _operator;                 //操作者

        public StudyOperation()
        {
        }
        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.StudyOperation; }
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
            // Move holds only during the walk; Study switches the state to Study when it
            // activates.
            _operator.data.UpdateState(QuavaNixObjState.Move);


            AddChild(PoolManager.instance.GetOrCreateInstance<ToBuildingActivatePos>());
            AddChild(PoolManager.instance.GetOrCreateInstance<Study>());
        }
        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }
    }
}
