/*
 * Makes a clerk wait until its building can take in a patient. Activate caches the clerk, and each
 * Process tick checks that someone is waiting and that the building accepts a patient. When both
 * checks pass, the tick asks HospitalManagerSystem to call one waiter in and succeeds.
 */
using UnityEngine;
using QuavaNix;
using VirtualHospitalManagerSystem;
using AStarPath;

namespace BehaviorTree
{
    public class WaitAndCallAPatient : BaseBehavior, ISoluble
    {
        QuavaNixClerk _operator;

        public override BehaviorType behavior { get { return BehaviorType.WaitAndCallAPatient; } }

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
            // Activate leaves the state unchanged, so the behavior keeps running and Process does
            // the polling.
            _operator = (QuavaNixClerk)Parm["operator"];
        }

        /// <summary>
        ///操作过程 行为处理的主要逻辑过程
        /// </summary>
        protected override void Process()
        {
            // Both checks must pass; otherwise the state is untouched and the check repeats next
            // tick, with no timeout.
            if (_operator.mBuilding.GetWaiterCount() > 0 && _operator.mBuilding.TestCanCallPatientIn())
            {
                HospitalManagerSystem.instance._CallAWaiterIn(_operator.mBuilding);
                state = BehaviorState.Success;
            }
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
