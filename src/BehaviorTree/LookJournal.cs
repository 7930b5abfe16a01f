/*
 * Has a patient read a journal for lookJournalTime seconds, then raises the patient's mood by the
 * building's service value and records the building as a journal the patient has seen. Activate
 * reads the patient from Parm, starts the interaction, zeroes the counter and shows a progress
 * bar; Process only accumulates frame time; End applies the effects and stops the interaction.
 */
using UnityEngine;
using BehaviorTree;
using QuavaNix;
using VirtualHospitalManagerSystem;
namespace BehaviorTree {
	public class LookJournal : BaseBehavior, ISoluble {

		#region 变量
		/// <summary>
		/// 操作者
		/// </summary>
		private QuavaNixPatient _operator;
        /// <summary>
        ///私有计数器，用于记录阅读的时间计数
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
				return BehaviorType.LookJournal;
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
            //重置计时器
            _readTimeCounter = 0.0f;

            // The bar length and the Process threshold are the same config value.
            _operator.RegisterHudState(0, GlobalConfig.GetInstance().lookJournalTime);
        }

        /// <summary>
        /// 每时每刻都会自动渲染泰述框程
        /// </summary>
        protected override void Process()
        {
            //计时器开秒
            _readTimeCounter += Time.deltaTime;

            //计时器满了
            if (_readTimeCounter >= GlobalConfig.GetInstance().lookJournalTime)
            {
                state = BehaviorState.Success;
            }
        }
        protected override void End()
        {
            // Unlike DrinkWater, End applies its effects without checking the patient's state.
            _operator.RegisterHudState(-1, 0);
			
            // serviceValue is added to mood.current as it is, so a negative value would lower
            // mood.
            _operator.data.mood.current += _operator.mBuilding.data.config.serviceValue;	// 恢复心情值
            _operator.data.AddHaveSeenJournal(_operator.mBuilding);                         //记录病人阅读过的报纸
            //关闭互动	
            _operator.StopInteraction();
		}
        #endregion

        /// <summary>
        /// A pause records the real time; a resume after a recorded pause adds the gap to
        /// _readTimeCounter, so time away counts toward lookJournalTime.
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
