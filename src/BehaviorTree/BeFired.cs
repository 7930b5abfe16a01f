/*
 * Ends a clerk's employment on the server: Activate reads the clerk from Parm, queues command
 * 22106 with the clerk's uId and the current game time through SocketDelayManager, and reports
 * Success in the same call without waiting for a reply.
 */
using UnityEngine;
using BehaviorTree;
using QuavaNix;
using VirtualHospitalManagerSystem;
namespace BehaviorTree {
    public class BeFired : BaseBehavior, ISoluble {

        #region 变量
        /// <summary>
        /// 操作者
        /// </summary>
        private QuavaNixClerk _operator;
        #endregion

        #region Behavior子类实现
        public override BehaviorType behavior
        {
            get
            {
                return BehaviorType.Destroy;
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
            //访问容器的参数，修改操作者
            _operator = (QuavaNixClerk)Parm[ParmKey.Operator];

            // FireSuccess is passed as the reply callback; the command is queued through the delay
            // manager rather than sent and awaited here.
            var command = new SocketNetCommand((short)22106, FireSuccess);
            //添加解除劳动关系
            command.AddField("workerId", _operator.data.uId);
            command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
            SocketDelayManager.Instance.SendDelay(command);
            //结束
            state = BehaviorState.Success;
        }
        protected override void Process()
        {
            // Activate has already set Success, so this only finishes the node if Process is
            // reached anyway.
            state = BehaviorState.Success;
        }
        protected override void End()
        {
        }
        #endregion

        #region 服务器
        /// <summary>
        /// Callback for the 22106 reply; it does nothing, so the reply has no effect on the clerk
        /// or the tree.
        /// </summary>
        private void FireSuccess(JsonValue json)
        {

        }
        #endregion
    }
}
