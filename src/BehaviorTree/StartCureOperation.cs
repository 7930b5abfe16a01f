/*
 * Counts down a patient's cure time at its building. Activate starts the cure and records half of
 * the remaining time. Each tick subtracts frame time and tells the building once when the halfway
 * mark is passed and once when the time runs out. CURE_SPEED_UP zeroes the remaining time, and
 * OnBackground subtracts the real time spent paused.
 */
using QuavaNix;
using UnityEngine;

namespace BehaviorTree
{
    public class StartCureOperation : BaseBehavior, ISoluble
    {
        private QuavaNixPatient _operator;
        private QuavaNixUsefulBuilding _targetBuilding;

        private bool isBackground;
        private float enterBackgroundTime;

        /// <summary>
        /// Half of remainCureTime at activation; for example, 10 seconds left puts the mark at 5.
        /// </summary>
        private float _halfCureTime;

        private bool isDone;
        private bool isAceCheck;

        public override BehaviorType behavior
        {
            get { return BehaviorType.StartCureOperation; }
        }

        public override void ResetData()
        {
            base.ResetData();
            isBackground = false;
            enterBackgroundTime = 0;
            isDone = false;
            isAceCheck = false;
        }

        public override void ClearData()
        {

        }

        public override void Activate()
        {
            _operator = (QuavaNixPatient)Parm["operator"];
            _operator.StartCure();
            _targetBuilding = (QuavaNixUsefulBuilding)Parm["targetBuilding"];
            _operator.StartInteraction();
            _halfCureTime = _operator.remainCureTime / 2.0f;
        }

        protected override void Process()
        {
            _operator.remainCureTime -= Time.deltaTime;
            // isDone limits the end notice to one call. The return skips the halfway check only on
            // that tick, so when time jumps past both marks the halfway notice follows on the next
            // tick.
            if (_operator.remainCureTime <= 0 && !isDone)
            {
                isDone = true;
                _targetBuilding.NoticeOperatorCureEnd(_operator);
                return;
            }

            if(_operator.remainCureTime <= _halfCureTime && !isAceCheck)
            {
                isAceCheck = true;
                _targetBuilding.NoticeOperatorCheckAce(_operator);
            }
        }

        protected override void End()
        {
            _operator.StopInteraction();
        }

        public override bool HandleMessage(BehaviorMessageData data)
        {
            switch (data.type)
            {
                case BehaviorMsgType.CURE_SPEED_UP:
                    _operator.remainCureTime = 0;
                    return true;
            }
            return false;
        }

		void OnBackground(bool isPause)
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
					// Real time is used because frame time does not advance while paused. The
					// result is clamped at zero.
					_operator.remainCureTime -= (Time.realtimeSinceStartup - enterBackgroundTime);
					if(_operator.remainCureTime < 0)
					{
						_operator.remainCureTime = 0;
					}
				}
			}
		}
    }
}
