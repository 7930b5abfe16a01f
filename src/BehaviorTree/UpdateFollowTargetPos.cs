/*
 * Copies the follow target's current grid cell into the "endPos" parameter and succeeds at once. A
 * behavior that reads endPos from the same parameters, as UFOMove does, then heads for where the
 * target is now.
 */
using UnityEngine;
using QuavaNix;
using VirtualHospitalManagerSystem;
using AStarPath;

namespace BehaviorTree
{
    public class UpdateFollowTargetPos : BaseBehavior, ISoluble
    {
        QuavaNixCreature _followTarget;

        public override BehaviorType behavior { get { return BehaviorType.UpdateFollowTargetPos; } }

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
            _followTarget = (QuavaNixCreature)Parm["followTarget"];
            // The position is sampled once per activation, so later moves by the target are picked
            // up only when this behavior runs again.
            Parm["endPos"] = _followTarget.gridPos;
            state = BehaviorState.Success;
        }

        /// <summary>
        ///操作过程 行为处理的主要逻辑过程
        /// </summary>
        protected override void Process()
        {
            // All work happens in Activate, so a tick only reports Success.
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
