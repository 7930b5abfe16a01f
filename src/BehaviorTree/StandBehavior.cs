/*
 * Idles in place until strollStandTime seconds of frame time have passed, then reports Success.
 * Activate does nothing, so only ResetData restarts the timer.
 */
using QuavaNix;
using UnityEngine;

namespace BehaviorTree
{
    public class StandBehavior : BaseBehavior, ISoluble
    {
        private QuavaNixCreature _operator;

        private float _timeCounter;

        public override BehaviorType behavior
        {
            get { return BehaviorType.StandBehavior; }
        }

        public override void ResetData()
        {
            base.ResetData();
            _timeCounter = 0;
        }
        /***
		 * 清空数据
		 */
        public override void ClearData()
        {

        }

        public override void Activate()
        {

        }

        protected override void Process()
        {
            _timeCounter += UnityEngine.Time.deltaTime;
            // Frame time is summed, so the wait lengthens when updates stop. The configured time
            // is read again on every tick.
            if (_timeCounter >= GlobalConfig.GetInstance().strollStandTime)
            {
                state = BehaviorState.Success;
            }
        }

        protected override void End()
        {

        }

    }
}
