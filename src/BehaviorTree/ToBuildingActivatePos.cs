/*
 * Brings an operator to a usable spot at its target building. Wall buildings first get an
 * EnterWallBuilding step, and then a position is chosen and walked to. On CHANGE_PATH_FAILED it
 * drops the children and queues only the choose and move steps, so a retry never enters the wall
 * building again.
 */
using QuavaNix;
using UnityEngine;
namespace BehaviorTree
{
    /***
     * 移动到合法范围
     */
    public class ToBuildingActivatePos : BehaviorComposite, ISoluble
    {
        private QuavaNixUsefulBuilding _targetBuilding;

        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.ToBuildingActivatePos; }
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
            _targetBuilding = (QuavaNixUsefulBuilding)Parm["targetBuilding"];
            // isWallBuild is read once, at activation, to decide on the entry step.
            if (_targetBuilding.isWallBuild)
            {
                AddChild(PoolManager.instance.GetOrCreateInstance<EnterWallBuilding>());
            }
            AddChild(PoolManager.instance.GetOrCreateInstance<ChooseAndExchangeActivatePos>());
            AddChild(PoolManager.instance.GetOrCreateInstance<MoveHandle>());
        }

        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }

        protected override bool CompositeHandleMessage(BehaviorMessageData data)
        {
            switch (data.type)
            {
                case BehaviorMsgType.CHANGE_PATH_FAILED:
                    TerminateNowAndRemoveAll();
                    // The retry chooses a position again before moving, rather than reusing the
                    // failed one.
                    AddChild(PoolManager.instance.GetOrCreateInstance<ChooseAndExchangeActivatePos>());
                    AddChild(PoolManager.instance.GetOrCreateInstance<MoveHandle>());
                    return true;
            }
            return false;
        }
    }
}
