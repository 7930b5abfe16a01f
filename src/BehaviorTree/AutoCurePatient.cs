/*
 * Waits a short fixed delay, then works out how long a clerk's cure of its current work target
 * should take and sends that time to the target as a CLERK_IS_PREPARED message, finishing with
 * Success in the same frame. Activate reads the clerk from the shared Parm dictionary, Process
 * runs the delay and the calculation, and End stops the clerk's interaction only if Process got as
 * far as starting it. The cure itself is not timed here; the receiver of the message gets the
 * duration.
 */
using UnityEngine;
using BehaviorTree;
using QuavaNix;
using VirtualHospitalManagerSystem;

namespace BehaviorTree
{
    /// <summary>
    /// 自动治疗病人，只需要使用计时器，计满后自动从治疗室的互动点提取病人，然后治疗病人
    /// </summary>
    public class AutoCurePatient : BaseBehavior, ISoluble
    {
        #region 变量
        /// <summary>
        /// 操作者
        /// </summary>
        private QuavaNixClerk _operator;
        /// <summary>
        /// 最少激活
        /// </summary>
        private const float activateTime = 0.5f;
        /// <summary>
        /// 用于计算治疗开始的时间计数器
        /// </summary>
        private float _timeCounter = 0.0f;
        /// <summary>
        /// 用于处理后台的逻辑
        /// </summary>
        private bool isBackground = false;
        /// <summary>
        /// 进入后台的时间
        /// </summary>
        private float enterBackgroundTime;
        /// <summary>
        /// 是否开启过互动
        /// </summary>
        private bool _isInteraction;
        #endregion

        #region Behavior子类实现
        public override BehaviorType behavior
        {
            get
            {
                return BehaviorType.CurePatient;
            }
        }
        public override void ResetData()
        {
            base.ResetData();
            // Only ResetData zeroes the delay counter; Activate leaves it alone, so a pooled
            // instance that is activated again without ResetData carries its old count over.
            _timeCounter = 0.0f;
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
            _operator = (QuavaNixClerk)Parm[ParmKey.Operator];

            // Cleared on each activation so End won't call StopInteraction for an interaction this
            // run never started.
            _isInteraction = false;
        }

        /// <summary>
        /// 当时间到达时间时，让病人进入治疗，并对视图修改动画
        /// </summary>
        protected override void Process()
        {
            //让计时器开始
            _timeCounter += Time.deltaTime;
            // activateTime is 0.5 seconds, so the cure starts on the first frame where the
            // accumulated frame time reaches half a second.
            if (_timeCounter >= activateTime)
            {
                //*******************治疗开始***********************
                //治疗肯定是只有一个病人进入的，这个就不用列表了
                float needTime = _operator.mBuilding.data.GetCureNeedTime() * (1 - 1.0f * _operator.data.GetEffective(_operator.workTarget.data.config) / 100);
                //不能提速到最短工作时间以下
                if (needTime < GlobalConfig.GetInstance().clerkWorkMinTime)
                {
                    // Effectiveness of 100 or more would give zero or a negative time, so the
                    // floor is clerkWorkMinTime. Example: cure time 10 and effective 20 give 10 ×
                    // (1 − 20/100) = 8, which stays 8 with a minimum of 5; effective 60 would give
                    // 4 and is raised to 5. The 1.0f factor keeps the division in floating point.
                    needTime = GlobalConfig.GetInstance().clerkWorkMinTime;
                }

                if ((_operator.workTarget.data._specialInfo != null) && _operator.workTarget.data._specialInfo.HasBuff(PatientBuffType.UnmentionableDisease))
                {
                    //隐疾 治疗时间延长
                    PatientBuffConfig buffCfg = _operator.workTarget.data._specialInfo.GetBuffConfig(PatientBuffType.UnmentionableDisease);
                    // The buff factor is added after the clamp, so this extra time is not limited
                    // by the minimum: 8 plus a factor of 3 gives 11.
                    needTime += buffCfg.factor;
                    _operator.workTarget.data.patient.RefreshBuffHUD(PatientBuffType.UnmentionableDisease);
                }
                // The work target receives the final duration; this behavior doesn't wait for the
                // cure and ends right after sending.
                BehaviorMessageCenter.instance.SendMessage(_operator.workTarget, new BehaviorMessageData(BehaviorMsgType.CLERK_IS_PREPARED, needTime), true);

                _operator.StartInteraction();
                // Set together with StartInteraction so that End knows a matching StopInteraction
                // is owed.
                _isInteraction = true;

                //结束
                state = BehaviorState.Success;
            }
        }
        protected override void End()
        {
            if (_isInteraction)
            {
                _operator.StopInteraction();
            }
        }
        #endregion

        /// <summary>
        /// Adds real time spent paused to the delay counter: a pause records realtimeSinceStartup,
        /// and a resume after a recorded pause adds the gap. Paused at 100.0 and resumed at 130.0
        /// adds 30 seconds, which alone passes the 0.5 second delay.
        /// </summary>
        private void OnBackground(bool isPause)
        {
            if (isPause)
            {
                isBackground = true;
                enterBackgroundTime = Time.realtimeSinceStartup;
            }
            else
            {
                if (isBackground)
                {
                    isBackground = false;
                    _timeCounter += (Time.realtimeSinceStartup - enterBackgroundTime);
                }
            }
        }
    }
}
