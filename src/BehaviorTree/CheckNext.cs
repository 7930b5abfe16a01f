/*
 * Leaf node that calls the operator's own CheckNext. When the operator is a clerk, it also resets
 * the clerk's data state to Normal. It reports Success in the same step.
 */
namespace BehaviorTree
{
    using QuavaNix;

    /**
     * @brief 检查队列的下一位
     */
    public class CheckNext : BaseBehavior, ISoluble
    {
        private QuavaNixCreature _operator;             //操作者

        public CheckNext()
        {
        }
        /**
         * @brif 对应的行为
         */
        public override BehaviorType behavior
        {
            get { return BehaviorType.CheckNext; }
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
            _operator = (QuavaNixCreature)Parm["operator"];                                                  //获取操作者
            // CheckNext runs before the state reset, so anything it reads still sees the clerk's
            // previous state.
            _operator.CheckNext();

            // The type test keeps the cast below from throwing for creatures that are not clerks.
            // Those skip the reset but still succeed.
            if(_operator is QuavaNixClerk)
            {
                ((QuavaNixClerk)_operator).data.UpdateState(QuavaNixObjState.Normal);     
            }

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
