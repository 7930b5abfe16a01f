/*
 * Builds a short child sequence that takes a creature out of a target building: an optional step
 * to leave a wall building, then a removal step configured by the shouldNotAdd flag.
 * ResetData(bool) must be called before reuse so the flag reaches the removal child.
 */
using UnityEngine;
using BehaviorTree;
using QuavaNix;
using VirtualHospitalManagerSystem;
namespace BehaviorTree {
    public class BeKickOut : BehaviorComposite, ISoluble<bool> {

        #region 变量
        //操作者
        private QuavaNixCreature _operator;
        //用于目标房间
        private QuavaNixUsefulBuilding _targetBuilding;
        /// <summary>
        /// 是否不该加入闲暇逛逛死循环
        /// </summary>
        private bool shouldNotAdd;
        #endregion


        #region Behavior子类实现
        protected override BehaviorType mBehavior
        {
            get
            {
                return BehaviorType.BeKickOut;
            }
        }
        /// <summary>
        /// 如果要使用resetData就一定要重载这个方法
        /// </summary>
        public void ResetData(bool shouldNotAdd)
        {
            base.ResetData();
            // Stored here and read only in Activate when the removal child is created, so the
            // value set before activation is the one used.
            this.shouldNotAdd = shouldNotAdd;
        }
        public override void ClearData()
        {

        }
        /// <summary>
        /// 激活时，需要获得Parm修改操作者
        /// </summary>
        public override void Activate()
        {
            //访问容器的参数，修改操作者
            _operator = (QuavaNixCreature)Parm[ParmKey.Operator];
            //如果目标房间不存在就不执行行为树了
            if (!Parm.ContainsKey(ParmKey.TargetBuilding))
                return;
            //这个不用预处理，直接访问即可，因为最高节点中的Parm的存储顺序最先，这个Parm会随着Behavior的复用一直存在
            _targetBuilding = (QuavaNixUsefulBuilding)Parm[ParmKey.TargetBuilding];

            // The wall exit is queued first only when the target is a wall building and the
            // creature is currently parented under it; otherwise removal is the only child.
            if (_targetBuilding.isWallBuild && _operator.depthParent == _targetBuilding)
            {
                AddChild(PoolManager.instance.GetOrCreateInstance<OutAWallBuilding>());
            }
            // Added last so removal runs after any wall exit. Without a TargetBuilding entry in
            // Parm, Activate returns before this line and no child is added.
            AddChild(PoolManager.instance.GetOrCreateInstance<RemoveThePersonFromBuilding, bool>(shouldNotAdd));
        }
        protected override void End()
        {
            // Terminates and removes every child so a pooled instance starts its next activation
            // with an empty child list.
            TerminateNowAndRemoveAll();
        }
        #endregion
    }
}
