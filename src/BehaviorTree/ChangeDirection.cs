/*
 * Behavior-tree leaf that turns a creature in a given direction in one step. Activate reads the
 * operator and direction from Parm, keeps the operator's current animation family (None, StandBy
 * or Sit, chosen from the numeric range of its current state), adds the direction value to that
 * family and reports Success at once. It also answers two path messages by asking the operator to
 * queue again for its target building.
 */
namespace BehaviorTree
{
    using QuavaNix;
    using UnityEngine;

    /**
    *@brief 改变朝向
    */
    public class ChangeDirection : BaseBehavior, ISoluble
    {
        private QuavaNixCreature _operator;             //操作者
        private DirectionType _direction;               //方向

        public ChangeDirection()
        {
        }
        /**
         * @brif 对应的行为
         */
        public override BehaviorType behavior
        {
            get { return BehaviorType.ChangeDirection; }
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
            _direction = (DirectionType)Parm["direction"];

            // The new state is the family's value plus the direction's integer value; for example,
            // a current state between 1000 and 2000 gives StandBy, so the result is StandBy plus
            // the direction.
            _operator.animCtrl.ChangeState((Anim2DState)((int)_GetAnimState(_operator.animCtrl.currentState) + (int)_direction),false);

            // Success is set inside Activate, so the node can finish without Process; Process also
            // only reports Success.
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


        public override bool HandleMessage(BehaviorMessageData data)
        {
            switch (data.type)
            {
                case BehaviorMsgType.CHANGE_PATH_FAILED:
                case BehaviorMsgType.ON_PATH_BLOCKER_CHANGE:
                    // Both path messages are handled the same way: a RE_QUEUE message carrying
                    // Parm["targetBuilding"] goes to the operator. The method returns true for
                    // these two types and false for any other.
                    BehaviorMessageCenter.instance.SendMessage((QuavaNixCreature)Parm["operator"], new BehaviorMessageData(BehaviorMsgType.RE_QUEUE, new object[] { Parm["targetBuilding"] }),true);
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Maps a state to its family by value: below 1000 gives None, 1000 through 2000 gives
        /// StandBy, and above that gives Sit, so 2005 yields Sit.
        /// </summary>
        private Anim2DState _GetAnimState(Anim2DState state)
        {
            if ((int)state < 1000)
            {
                return Anim2DState.None;
            }
            else if ((int)state >= 1000 && (int)state <= 2000)
            {
                return Anim2DState.StandBy;
            }
            else if ((int)state >= 2000)
            {
                return Anim2DState.Sit;
            }

            return Anim2DState.None;
        }
    }
}
