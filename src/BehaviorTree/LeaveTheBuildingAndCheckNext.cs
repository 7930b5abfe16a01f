/*
 * Composite that takes the operator out of Parm "targetBuilding", when that key exists, and then
 * runs CheckNext. If the operator is inside a wall building, it first adds OutAWallBuilding. It
 * then adds RemoveThePersonFromBuilding with the shouldNotAdd flag received through
 * ResetData(bool). Without a targetBuilding entry, only CheckNext is queued.
 */
using QuavaNix;

namespace BehaviorTree
{
    public class LeaveTheBuildingAndCheckNext : BehaviorComposite, ISoluble<bool>
    {
        private QuavaNixCreature _operator;
        private QuavaNixUsefulBuilding _targetBuilding;
        private bool shouldNotAdd;
        public LeaveTheBuildingAndCheckNext()
        {
        }
        protected override BehaviorType mBehavior
        {
            get
            {
                return BehaviorType.LeaveTheBuildingAndCheckNext;
            }
        }
        /// <summary>
        /// Pool setup through ISoluble&lt;bool&gt;; the flag is kept until Activate forwards it to
        /// RemoveThePersonFromBuilding.
        /// </summary>
        public void ResetData(bool shouldNotAdd)
        {
            base.ResetData();
            this.shouldNotAdd = shouldNotAdd;
        }
        public override void ClearData()
        {
        }
        public override void Activate()
        {
            _operator = (QuavaNixCreature)Parm["operator"];
            if (Parm.ContainsKey("targetBuilding"))
            {
                _targetBuilding = (QuavaNixUsefulBuilding)Parm["targetBuilding"];
                // The operator counts as inside only when its depthParent is the building itself.
                if (_targetBuilding.isWallBuild && _operator.depthParent == _targetBuilding)
                {
                    AddChild(PoolManager.instance.GetOrCreateInstance<OutAWallBuilding>());
                }
                AddChild(PoolManager.instance.GetOrCreateInstance<RemoveThePersonFromBuilding, bool>(shouldNotAdd));
            }

            AddChild(PoolManager.instance.GetOrCreateInstance<CheckNext>());
        }
        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }
    }
}
