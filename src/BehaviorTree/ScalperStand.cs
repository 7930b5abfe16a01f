/*
 * Holds a scalper in the AttackDown animation. On each Process while its end time is still ahead
 * of the current game time, it sends itself TO_GIVE_TICKETS. It never sets its own state, so the
 * behavior ends only from outside.
 */
using UnityEngine;

namespace BehaviorTree
{
    public class ScalperStand : BaseBehavior, ISoluble
    {
        private QuavaNix.Scalper _scalper;
        public override BehaviorType behavior
        {
            get { return BehaviorType.ScalperStand; }
        }

        public override void ResetData()
        {
            base.ResetData();
        }

        public override void ClearData() { }

        public override void Activate()
        {
            _scalper = (QuavaNix.Scalper)Parm["operator"];
            _scalper.animCtrl.ChangeState(QuavaNix.Anim2DState.AttackDown, false);
        }

        protected override void Process()
        {
            if (_scalper.data.endTime > GameManager.GetInstance().GetCurrentTime())
            {
                BehaviorMessageCenter.instance.SendMessage(_scalper, new BehaviorMessageData(BehaviorMsgType.TO_GIVE_TICKETS), true);
            }
        }

        protected override void End() { }
    }
}
