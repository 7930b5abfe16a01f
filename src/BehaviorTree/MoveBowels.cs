/*
 * Has a patient use a bathroom for a duration taken from the building's current level config, then
 * fills the patient's bathroom need to its maximum. Activate reads the patient, starts the
 * interaction, fixes the duration and shows a progress bar; Process counts frame time until the
 * duration is reached; End clears the bar, refills the need and stops the interaction.
 */
using UnityEngine;
using BehaviorTree;
using QuavaNix;
using VirtualHospitalManagerSystem;
namespace BehaviorTree {
    public class MoveBowels : BaseBehavior, ISoluble {

        #region 变量
        /// <summary>
        /// 操作者
        /// </summary>
        private QuavaNixPatient _operator;

        /// <summary>
        /// 需要多少时间
        /// </summary>
        private float _needTime;
        /// <summary>
        ///私有计数器，用于记录如厕的时间计数
        /// </summary>
        private float _readTimeCounter = 0.0f;
        /// <summary>
        /// 用于处理后台的逻辑
        /// </summary>
        private bool isBackground = false;
        /// <summary>
        /// 进入后台的时间
        /// </summary>
        private float enterBackgroundTime;
        #endregion


        #region Behavior子类实现
        public override BehaviorType behavior
        {
            get
            {
                return BehaviorType.MoveBowels;
            }
        }
        /// <summary>
        /// 如果要使用resetData就一定要重载这个方法
        /// </summary>
        public override void ResetData()
        {
            base.ResetData();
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
            _operator = (QuavaNixPatient)Parm[ParmKey.Operator];
            //开启互动
            _operator.StartInteraction();

            //这里将需要的时间计算好，做进度条
            _needTime = _operator.mBuilding.data.GetCurrentLevelConfig().solveTime;
            //重置计时器
            _readTimeCounter = 0.0f;

            // The bar gets the duration cast to int, which truncates: a solveTime of 4.8 shows 4
            // while Process still waits the full 4.8 seconds.
            _operator.RegisterHudState(0, (int)_needTime);
        }

        /// <summary>
        /// 每时每刻都会自动渲染泰述框程
        /// </summary>
        protected override void Process()
        {
            // The duration was fixed in Activate, so a change of the building's level during use
            // doesn't change how long this takes.
            this._readTimeCounter += UnityEngine.Time.deltaTime;

            //计时器满了
            if (this._readTimeCounter >= _needTime)
            {
                state = BehaviorState.Success;
            }
        }
        protected override void End()
        {
            // End refills the need without checking the patient's state, unlike DrinkWater.
            _operator.RegisterHudState(-1, 0);
            //满值
            _operator.data.bathroom.ToMax();
            //关闭互动
            _operator.StopInteraction();
        }
        #endregion

        /// <summary>
        /// A pause records the real time; a resume after a recorded pause adds the gap to
        /// _readTimeCounter, so time away counts toward _needTime.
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

                    _readTimeCounter += (Time.realtimeSinceStartup - enterBackgroundTime);
                }
            }
        }
    }
}
