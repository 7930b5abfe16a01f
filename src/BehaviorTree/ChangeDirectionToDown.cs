/*
 * Leaf node that makes a clerk face down. Activate reads the clerk from Parm["operator"], switches
 * its animation straight to StandByDown and reports Success, so the node finishes in its
 * activation step.
 */
namespace BehaviorTree
{
    using QuavaNix;

    /**
    *@brief 员工改变朝向至见下
    */
    public class ChangeDirectionToDown : BaseBehavior, ISoluble
    {
        private QuavaNixClerk _operator;             //操作者

        public ChangeDirectionToDown()
        {
        }
        /**
         * @brif 对应的行为
         */
        public override BehaviorType behavior
        {
            get { return BehaviorType.ChangeDirectionToDown; }
        }
        /**
         * @brief 重置数据
         */
        public override void ResetData()
        {
            base.ResetData();
        }
        /**
         * @brief 清除数据
         */
        public override void ClearData()
        {
        }
        /**
         * @brief 激活
         */
        public override void Activate()
        {
            // The cast needs a QuavaNixClerk; an operator of any other creature type makes it
            // throw InvalidCastException.
            _operator = (QuavaNixClerk)Parm["operator"];
            _operator.animCtrl.ChangeState(Anim2DState.StandByDown,false);
            state = BehaviorState.Success;
        }
        /**
         * @brief 具体行为
         */
        protected override void Process()
        {
            state = BehaviorState.Success;
        }
        /**
         * @brief 结束时处理
         */
        protected override void End()
        {
        }
    }
}
