/*
 * Leaf node that picks where the operator should stand to use a target building. Activate walks
 * the operator's activatePos list in order, converts each entry from the building's grid to the
 * operator's depthParent grid, and stores the first passable position in Parm["endPos"] for later
 * nodes. It fails when the operator has no interaction data or when no candidate is passable.
 */
namespace BehaviorTree
{
    using UnityEngine;
    using QuavaNix;

    /**
     *@brief 选择且替换活动位置
     */
    public class ChooseAndExchangeActivatePos : BaseBehavior, ISoluble
    {
        private QuavaNixCreature _operator;             //操作者
        private QuavaNixUsefulBuilding _targetBuilding;      //目标建筑

        public ChooseAndExchangeActivatePos()
        {
        }
        /**
         * @brif 对应的行为
         */
        public override BehaviorType behavior
        {
            get { return BehaviorType.ChooseAndExchangeActivatePos; }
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
            _targetBuilding = (QuavaNixUsefulBuilding)Parm["targetBuilding"];

            // (-998,-998) serves as the not-found marker that is compared against after the loop.
            Vector2i result = new Vector2i(-998,-998);

            if (_operator.mBuildingInteractionData == null)
            {
                state = BehaviorState.Failed;
                return;
            }

            // List order is the priority: the first passable position wins and later ones are not
            // examined. An empty list leaves the marker in place, which leads to Failed.
            foreach (Vector2i it in _operator.mBuildingInteractionData.activatePos)
            {
                Vector2i scanPos = QuavaNixUtility.ExchangeAGridPosToBGridPos(_targetBuilding,_operator.depthParent,it);


                if (_operator.depthParent.IsCanThrough(scanPos))
                {
                    result = scanPos;
                    break;
                }
            }

            if(result == new Vector2i(-998,-998))
            {
                state = BehaviorState.Failed;
                return;
            }

            // The result goes into Parm rather than a field, so any node reading the same
            // parameter set can use endPos.
            Parm["endPos"] = result;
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
