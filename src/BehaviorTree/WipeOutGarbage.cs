/*
 * Removes a garbage object in one step. Activate releases everyone cleaning it, drops it from
 * HospitalManagerSystem's building data, deletes it and succeeds, so Process has nothing left to
 * do.
 */
using UnityEngine;
using QuavaNix;
using VirtualHospitalManagerSystem;
using AStarPath;

namespace BehaviorTree
{
    public class WipeOutGarbage : BaseBehavior, ISoluble
    {
        Garbage _garbage;

        public override BehaviorType behavior { get { return BehaviorType.WipeOutGarbage; } }

        public override void ResetData()
        {
            base.ResetData();
        }

        /// <summary>
        /// 清除当前操作目标数据（最终状态，下个轮回时重置）
        /// </summary>
        public override void ClearData()
        {
        }

        /// <summary>
        /// 开始行为（Root状态下开始一次完整的逻辑流程）
        /// </summary>
        public override void Activate()
        {
            // The garbage object arrives under the "targetBuilding" parameter key.
            _garbage = (Garbage)Parm["targetBuilding"];
            // Runs first, so no cleaner is still attached when the object is removed and deleted.
            _garbage.ReleaseAllPerson();  //剔除所有在打扫的人
            HospitalManagerSystem.instance._RemoveABuildingFromData(_garbage);
            _garbage.DeleteBuilding();
            state = BehaviorState.Success;
        }

        /// <summary>
        ///操作过程 行为处理的主要逻辑过程
        /// </summary>
        protected override void Process()
        {
            // Only reports Success, because the removal already finished in Activate.
            state = BehaviorState.Success;
        }


        /// <summary>
        /// 行为结束（Completed/Paused状态下被调用）
        /// 用于处理状态结束恢复状态时的处理
        /// </summary>
        protected override void End()
        {
        }
    }
}
