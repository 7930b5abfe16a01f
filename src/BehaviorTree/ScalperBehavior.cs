/*
 * Runs a scalper character that starts by standing and answers two messages. TO_GIVE_TICKETS
 * queues a ticket behavior. BACK_TO_REST frees the current target, walks back to a fixed position
 * and stands again. Every message is refused while a friend visit is in progress, and an empty
 * queue falls back to a NullBehavior that shares Parm.
 */
using QuavaNix;
using System.Collections.Generic;

namespace BehaviorTree
{
    public class ScalperBehavior : BehaviorComposite, ISoluble<Scalper>
    {
        protected Scalper _scalper;
        protected float _timeCounter;

        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.ScalperBehavior; }
        }

        public void ResetData(Scalper scalper)
        {
            base.ResetData();
            _scalper = scalper;

            Parm = new Dictionary<string, object>();
            Parm["operator"] = scalper;
        }

        public override void ClearData()
        {
        }

        public override void Activate()
        {
            _timeCounter = 0;
            // Standing is queued on the first Update, before Process runs, so the scalper never
            // starts with an empty queue.
            AddChild(PoolManager.instance.GetOrCreateInstance<ScalperStand>()); 
        }
        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }

        protected override bool CompositeHandleMessage(BehaviorMessageData data)
        {
            // While visiting, every message is refused, so the current chain keeps running.
            if (FriendManager.instance.IsVisiting())
            {
                return false;
            }
            switch (data.type)
            {
                case BehaviorMsgType.TO_GIVE_TICKETS:
                    TerminateNowAndRemoveAll();
                    _ToGiveTickets();
                    return true;
                case BehaviorMsgType.BACK_TO_REST:
                    TerminateNowAndRemoveAll();
                    _BackToRest();
                    return true;
            }

            return false;
        }

        protected override BaseBehavior GetDefualtBehavior()
        {
            currentState = BehaviorType.NullBehavior;
            NullBehavior behavior = PoolManager.instance.GetOrCreateInstance<NullBehavior>();
            behavior.Parm = Parm;
            return behavior; 
        }

        private void _ToGiveTickets()
        {
           AddChild(PoolManager.instance.GetOrCreateInstance<TicketsTickets>());
        }
        private void _BackToRest()
        {
            Parm["endPos"] = new Vector2i(81, -9);
            // The target is freed at once when the message is handled, before either queued step
            // runs.
            _scalper.FreeTarget();
            AddChild(PoolManager.instance.GetOrCreateInstance<MoveHandle>());
            AddChild(PoolManager.instance.GetOrCreateInstance<ScalperStand>()); 
        }
    }
}
