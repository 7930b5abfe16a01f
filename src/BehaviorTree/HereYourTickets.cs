/*
 * Plays a scalper's ticket-handing animation, and once it has run its full length, makes the
 * followed patient a VIP and releases it. Activate picks the animation and its duration. Process
 * counts frame time against that duration and ends as soon as the patient is gone or already a
 * VIP.
 */
using UnityEngine;

namespace BehaviorTree
{
    public class HereYourTickets : BaseBehavior, ISoluble
    {
        private QuavaNix.Scalper _scalper;
        private QuavaNix.QuavaNixPatient _followTarget;
        private float _timeCounter;
        private float _operaTime;
        public override BehaviorType behavior
        {
            get { return BehaviorType.HereYourTickets; }
        }

        public override void ResetData()
        {
            base.ResetData();
        }

        public override void ClearData() { }

        public override void Activate()
        {
            _scalper = (QuavaNix.Scalper)Parm["operator"];
            _followTarget = (QuavaNix.QuavaNixPatient) Parm["followTarget"];
            // The animation is chosen from the last digit of the current state, so a state value
            // of 23 gives 23 % 10 + 160 = 163.
            var anim = (int)_scalper.animCtrl.currentState % 10 + 160;
            // Duration is frame count times frame time, so 8 frames of 0.1 s give 0.8 s.
            _operaTime = _scalper.animCtrl.GetAnimData((QuavaNix.Anim2DState)anim).frameImage.Count * _scalper.animCtrl.GetAnimData((QuavaNix.Anim2DState)anim).frameTime;
            _timeCounter = 0;
            _scalper.animCtrl.ChangeState((QuavaNix.Anim2DState)anim, false);
        }

        protected override void Process()
        {
            if (_followTarget == null || _followTarget.gameObject == null)
            {
                state = BehaviorState.Success;
                return;
            }
            // The timer is advanced only after these checks, so the first Process call sees 0 and
            // the patient is freed on the first tick where the counter has reached the duration.
            if (_timeCounter >= _operaTime)
            {
                if (!_followTarget.isVip)
                {
                    _followTarget.isVip = true;
                    _followTarget.RegisterHudState(QuavaNix.PersonHudController.PersonState.VIP);
                    _scalper.target = null;
                    BehaviorMessageCenter.instance.SendMessage(_followTarget, 
                        new BehaviorMessageData(BehaviorMsgType.YOU_ARE_FREE_NOW), true);
                    state = BehaviorState.Success;
                }
            }

            // This also ends the behavior when the patient was made a VIP some other way before
            // the animation finished.
            if (_followTarget.isVip)
                state = BehaviorState.Success;
            _timeCounter += Time.deltaTime;
        }

        protected override void End() { }
    }
}
