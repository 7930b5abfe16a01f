/*
 * Has a clerk clean up a garbage object over a timed interval with a progress bar, then marks the
 * garbage for deletion and applies the clerk's rewards and costs. Activate starts the interaction,
 * marks the clerk as working, computes the duration and resets the counter; Process counts frame
 * time and applies the results once the duration is reached; End clears the progress bar and stops
 * the interaction.
 */
using UnityEngine;
using BehaviorTree;
using QuavaNix;
using VirtualHospitalManagerSystem;
namespace BehaviorTree
{
    public class CleanGarbage : BaseBehavior, ISoluble
    {
        /// <summary>
        /// 操作者
        /// </summary>
        private QuavaNixClerk _operator;

        /// <summary>
        /// Cleaning duration in seconds, computed in Activate from rubbishCleanTime and the clerk's
        /// effectiveness.
        /// </summary>
        private float _needTime;

        private float _timeCounter = 0.0f;

        private bool isBackground = false;

        private float enterBackgroundTime;


        public override BehaviorType behavior { get { return BehaviorType.CleanGarbage; } }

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
        /// 激活时，需要获得Parm修改操作者，同时动画的参数修改
        /// </summary>
        public override void Activate()
        {
            //访问容器的参数，修改操作者
            this._operator = (QuavaNixClerk)this.Parm[ParmKey.Operator];

            //开启互动
            _operator.StartInteraction();
            this._operator.data.UpdateState(QuavaNixObjState.Work);

            //这里将需要的时间计算好，做进度条
            _needTime = GlobalConfig.GetInstance().rubbishCleanTime * (1 - 1.0f * this._operator.data.GetEffective(null) / 100);
            //不能提速到最短工作时间以下
            if (_needTime < GlobalConfig.GetInstance().clerkWorkMinTime)
            {
                // Example: rubbishCleanTime 10 and effective 30 give 10 × 0.7 = 7 seconds;
                // effective 100 would give 0 and is raised to clerkWorkMinTime here. GetEffective
                // is given null, where AutoCurePatient passes the patient's config.
                _needTime = GlobalConfig.GetInstance().clerkWorkMinTime;
            }
            // Reset on every activation, unlike AutoCurePatient, so a reused instance always
            // counts from zero. The progress bar below gets the duration cast to int, so 7.9
            // seconds shows as 7.
            _timeCounter = 0.0f;

            //老方法
            this._operator.RegisterHudState(0, (int)_needTime);
        }

        protected override void Process()
        {
            //让计时器开始
            _timeCounter += Time.deltaTime;
            // If the clerk no longer has a building, the behavior succeeds at once with no
            // deletion, reward or server message.
            if (_operator.mBuilding == null)
            {
                state = BehaviorState.Success;
                return;
            }

            //计时器计满
            if (_timeCounter >= _needTime)
            {
				// Runs on the first frame where the counter reaches _needTime: the garbage
				// building is marked Delete, the clerk gains rubbishCleanExp, AddMainLineValue
				// gets 7 and the clerk's level, and rubbishCleanEnergyCost is subtracted from
				// energy.
				_operator.mBuilding.data.UpdateState(QuavaNixObjState.Delete);

                _operator.data.exp += GlobalConfig.GetInstance().rubbishCleanExp;
                MainLineManager.GetInstance().AddMainLineValue(7, _operator.data.level);
                _operator.data.energy -= GlobalConfig.GetInstance().rubbishCleanEnergyCost; 
                //删除垃圾
                SocketNetCommand command = new SocketNetCommand((short)22111, SuccessFunc);
                command.AddField("workerId", _operator.data.uId);
                command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
                // Command 22111 carries the clerk's uId and the current game time; SuccessFunc
                // ignores the reply.
                SocketDelayManager.Instance.SendDelay(command);

                state = BehaviorState.Success;

                // The clerk is switched back to Move and sent YOU_BUILDING_UP after Success has
                // already been set.
                _operator.data.UpdateState(QuavaNixObjState.Move);

                BehaviorMessageCenter.instance.SendMessage(_operator, new BehaviorMessageData(BehaviorMsgType.YOU_BUILDING_UP), true);
            }
        }
        protected override void End()
        {
            // -1 clears the progress bar registered in Activate; this also runs when Process ended
            // early because the building was gone.
            _operator.RegisterHudState(-1, 0);
            _operator.StopInteraction();
        }

        /// <summary>
        /// 清理垃圾的服务器回调
        /// </summary>
        /// <param name="json"></param>
        private void SuccessFunc(JsonValue json)
        {

        }

        //用于处理后台时无法倒计时的问题
        private void OnBackground(bool isPause)
        {
            // A pause records the real time; a resume after a recorded pause adds the gap to
            // _timeCounter, so time away counts toward _needTime.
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
