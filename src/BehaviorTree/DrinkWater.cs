/*
 * Has a patient drink at a drink machine for drinkWaterTime seconds, then refills the patient's
 * water, credits the building's service value and reports to the server. ResetData(DrinkMachine)
 * supplies the machine before reuse; Activate reads the patient from Parm, starts the interaction
 * and the progress bar; Process only counts time; End applies all the effects, skipping them when
 * the patient's cure has already succeeded or failed or the patient is dead.
 */
using UnityEngine;
using BehaviorTree;
using QuavaNix;
using VirtualHospitalManagerSystem;
namespace BehaviorTree {
	public class DrinkWater : BaseBehavior, ISoluble<DrinkMachine> {

		#region 变量
		/// <summary>
		/// 操作者
		/// </summary>
		private QuavaNixPatient _operator;
		/// <summary>
		///私有计数器，用于记录饮水的时间计数
		/// </summary>
		private float _drinkTimeCounter = 0.0f;
        /// <summary>
        /// 用于处理后台的逻辑
        /// </summary>
        private bool isBackground = false;
        /// <summary>
        /// 进入后台的时间
        /// </summary>
        private float enterBackgroundTime;

        /// <summary>
        /// Set only through ResetData and may be null, in which case End skips the machine payment
        /// but still credits coins.
        /// </summary>
        private DrinkMachine drinkMachine;
		#endregion


		#region Behavior子类实现
		public override BehaviorType behavior
		{
			get
			{
				return BehaviorType.DrinkWater;
			}
		}
        /// <summary>
        /// 如果要使用resetData就一定要重载这个方法
        /// </summary>
        public void ResetData(DrinkMachine d)
        {
            base.ResetData();
            this.drinkMachine = d;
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
            _drinkTimeCounter = 0.0f;

            // The progress bar is given drinkWaterTime directly, the same value Process compares
            // against.
            _operator.RegisterHudState(0, GlobalConfig.GetInstance().drinkWaterTime);
        }

        /// <summary>
        /// 每时每刻都会自动渲染泰述框程
        /// </summary>
        protected override void Process()
        {
            //计时器开秒
            _drinkTimeCounter += Time.deltaTime;

            //计时器满了
            if (_drinkTimeCounter >= GlobalConfig.GetInstance().drinkWaterTime)
            {
                // Succeeds on the first frame the counter reaches drinkWaterTime; a configured
                // time of zero or less succeeds on the first frame.
                state = BehaviorState.Success;
            }
        }
        protected override void End()
        {
            // The progress bar is cleared before the early return, so it disappears even when the
            // other effects are skipped.
            _operator.RegisterHudState(-1, 0);

            // This early return also skips StopInteraction and the 22308 command, so a cured,
            // failed or dead patient gets no refill, no coins and no report.
            if (_operator.data.currentState == QuavaNixObjState.CureSuccess ||
                _operator.data.currentState == QuavaNixObjState.CureFailed || 
                (_operator.data.healthInfo != null && _operator.data.healthInfo.currentState == QuavaNixObjState.Dead)
                )
                return;

            // 喝茶喝水
            _operator.data.water.ToMax();
            // Coins are added for any serviceValue, even zero or negative, while the machine
            // payment and income broadcast below happen only for a positive value.
            KnapsackManager.GetInstance().AddItem(KnapsackType.Coin, _operator.mBuilding.data.config.serviceValue);
            //关闭互动
            _operator.StopInteraction();

            int result = _operator.mBuilding.data.config.serviceValue;
            if (result > 0)
            {
                if (drinkMachine != null)
                {
                    // With serviceValue 5, AddItem above receives 5 coins, PayMoney receives a
                    // 5-coin KnapsackItem for the machine's game object, and overview_income is
                    // broadcast with 5.
                    drinkMachine.PayMoney(drinkMachine.gameObject, new KnapsackItem(KnapsackType.Coin, result));
                }
                EventNotificationCenter.GetInstance().Broadcast("overview_income", result);
            }
            // Sent with the patient's uId and the current game time; _Success ignores the reply.
            SocketNetCommand command = new SocketNetCommand((short)22308, _Success);
            command.AddField("patientId", _operator.data.uId);
            command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
            SocketDelayManager.Instance.SendDelay(command);
        }

        private void _Success(JsonValue json)
        {
        }
        #endregion

        /// <summary>
        /// A pause records the real time; a resume after a recorded pause adds the gap to
        /// _drinkTimeCounter, so time away counts toward drinkWaterTime.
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

                    _drinkTimeCounter += (Time.realtimeSinceStartup - enterBackgroundTime);
                }
            }
        }
    }
}
