/*
 * Leaves a building without removing the person from it. OutAWallBuilding is added only when the
 * building is a wall building and the operator's depthParent is that building; CheckNext follows
 * in every case. Parm must contain "targetBuilding", because it is read without a ContainsKey
 * check.
 */
using QuavaNix;

namespace BehaviorTree
{
    public class LeaveTheBuildingImmediatly : BehaviorComposite, ISoluble
    {
        private QuavaNixCreature _operator;
        private QuavaNixUsefulBuilding _targetBuilding;
        public LeaveTheBuildingImmediatly()
        {

        }
        protected override BehaviorType mBehavior
        {
            get
            {
                return BehaviorType.LeaveTheBuildingImmediatly;
            }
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
            _operator = (QuavaNixCreature)Parm["operator"];
            _targetBuilding = (QuavaNixUsefulBuilding)Parm["targetBuilding"];
            if (_targetBuilding.isWallBuild && _operator.depthParent == _targetBuilding)
            {
                AddChild(PoolManager.instance.GetOrCreateInstance<OutAWallBuilding>());
            }
            AddChild(PoolManager.instance.GetOrCreateInstance<CheckNext>());

        }
        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }
    }
}
