/*
 * Leaf node that checks whether the operator stands next to its follow target on the grid and, if
 * it does not, sends the operator a RE_FOLLOW message. The node reports Success either way, so the
 * outcome is signalled only through that message.
 */
namespace BehaviorTree
{
    using UnityEngine;
    using QuavaNix;

    /**
    *@brief 检查行为者是否在目标侧边
    */
    public class CheckOperatorOnTargetSide : BaseBehavior, ISoluble 
    {
        private QuavaNixCreature _operator;             //操作者
        private QuavaNixCreature _followTarget;         //跟随目标

        public CheckOperatorOnTargetSide()
        {
        }
        /**
         * @brif 对应的行为
         */
        public override BehaviorType behavior
        {
            get { return BehaviorType.CheckOperatorOnTargetSide; }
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
            _operator = (QuavaNixCreature)Parm["operator"];                                             
            _followTarget = (QuavaNixCreature)Parm["followTarget"];

            // Grid offset from the operator to the target: target position minus operator
            // position.
            Vector2 distance = _followTarget.gridPos - _operator.gridPos;

            // State is set before the check, so the node succeeds even when it asks for a
            // re-follow.
            state = BehaviorState.Success;

            // Adjacent means both axes differ by at most 1, which includes diagonals and the same
            // cell. An offset of (1,-1) passes, while (2,0) sends RE_FOLLOW.
            if(Mathf.Abs(distance.x) <= 1 && Mathf.Abs(distance.y) <= 1)
            {
            }
            else
            {
                BehaviorMessageCenter.instance.SendMessage(_operator, new BehaviorMessageData(BehaviorMsgType.RE_FOLLOW), true);
            }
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
