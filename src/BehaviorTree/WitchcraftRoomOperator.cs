/*
 * Composite that takes a clerk to the room's activation position and then hands control to
 * WitcherOperator. It reads nothing from Parm itself, queues the two children in that order, and
 * clears them on End.
 */
namespace BehaviorTree
{
    using UnityEngine;
    using QuavaNix;

    /**
    *@brief 小房间操作
    */
    public class WitchcraftRoomOperator : BehaviorComposite, ISoluble
    {
        public WitchcraftRoomOperator()
        {
        }
        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.WitchcraftRoomOperator; }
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
            AddChild(PoolManager.instance.GetOrCreateInstance<ToBuildingActivatePos>());
            AddChild(PoolManager.instance.GetOrCreateInstance<WitcherOperator>());

        }
        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }
    }
}
