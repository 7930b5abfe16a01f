/*
 * Leaf node in which the operator turns toward the patient it follows and sends that patient a
 * GOT_YOU_BABY message carrying the operator. The node succeeds within Activate.
 */
namespace BehaviorTree
{
    using UnityEngine;
    using QuavaNix;

    /**
    *@brief 别动把手举起来
    */
    public class DontMovePutYourHandsUp : BaseBehavior, ISoluble
    {
        private QuavaNixCreature _operator;             //操作者
        private QuavaNixPatient _followTarget;           //跟随目标

        public DontMovePutYourHandsUp()
        {
        }
        /**
         * @brif 对应的行为
         */
        public override BehaviorType behavior
        {
            get { return BehaviorType.DontMovePutYourHandsUp; }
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
            // Unlike CheckOperatorOnTargetSide, this node needs the follow target to be a
            // QuavaNixPatient, or the cast throws.
            _followTarget = (QuavaNixPatient)Parm["followTarget"];

            // The integer value of the direction from the operator to the patient, as returned by
            // GetDirectionByVector, is added to StandByUp. The resulting facing therefore depends
            // on that function's numbering.
            _operator.animCtrl.ChangeState((Anim2DState)((int)Anim2DState.StandByUp + (int)QuavaNixUtility.GetDirectionByVector(_followTarget.gridPos - _operator.gridPos)),false);

            // The message's only parameter is the operator.
            BehaviorMessageCenter.instance.SendMessage(_followTarget,new BehaviorMessageData(BehaviorMsgType.GOT_YOU_BABY,new object[] { _operator }),true);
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
