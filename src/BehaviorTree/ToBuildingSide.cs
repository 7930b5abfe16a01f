/*
 * Walks an operator to a side position of its target building in two steps: get the side position,
 * then move there. If the path fails, it sends TO_BUILDING_SIDE_THEN_ASK_FOR_QUEUE with the target
 * building to its own operator rather than retrying itself.
 */
using QuavaNix;
using UnityEngine;

namespace BehaviorTree
{
    /***
     * 向指定建筑侧面移动
     */
    public class ToBuildingSide : BehaviorComposite, ISoluble
    {
        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.ToBuildingSide; }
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
            AddChild(PoolManager.instance.GetOrCreateInstance<GetBuildingSidePos>());
            AddChild(PoolManager.instance.GetOrCreateInstance<MoveToBuildingSide>());
        }

        protected override bool CompositeHandleMessage(BehaviorMessageData data)
        {
            switch (data.type)
            {
                case BehaviorMsgType.CHANGE_PATH_FAILED:
                    // The children are left in place here; what follows depends on how the
                    // operator handles this message.
                    BehaviorMessageCenter.instance.SendMessage((QuavaNixCreature)Parm["operator"], new BehaviorMessageData(BehaviorMsgType.TO_BUILDING_SIDE_THEN_ASK_FOR_QUEUE, Parm["targetBuilding"]), true);
                    return true;
            }
            return false;
        }

        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }

    }
}
