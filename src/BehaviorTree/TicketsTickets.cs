/*
 * Controls a Scalper. When idle, it falls back to a ScalperStroll that uses this composite's Parm
 * table. A COME_HERE_BABY message replaces the children with four steps that reach the scalper's
 * target and hand over tickets. Each update first compares the scalper's end time with the game
 * clock and sends BACK_TO_REST once it has passed. Otherwise it drops all children if the target
 * has lost its game object or data, failed its cure, or is dead.
 */
namespace BehaviorTree
{
    /***
     * 特殊建筑：票务
     */
    public class TicketsTickets : BehaviorComposite, ISoluble
    {
        QuavaNix.Scalper _scalper;

        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.TicketsTickets; }
        }

        public override void ResetData()
        {
            base.ResetData();
        }

        public override void ClearData()
        {

        }

        public override void Activate()
        {
            _scalper = (QuavaNix.Scalper)Parm["operator"];
        }

        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }

        protected override BaseBehavior GetDefualtBehavior()
        {
            // Records Stroll as the current state while the default child runs.
            this.currentState = BehaviorType.Stroll;
            ScalperStroll scalperStroll = PoolManager.instance.GetOrCreateInstance<ScalperStroll>();
            // Gives the stroll this composite's Parm, so it reads the same operator and keys.
            scalperStroll.Parm = this.Parm;
            return scalperStroll;
        }

        protected override bool CompositeHandleMessage(BehaviorMessageData data)
        {
            switch (data.type)
            {
                case BehaviorMsgType.COME_HERE_BABY:
                    TerminateNowAndRemoveAll();
                    _ToMeetPerson(data.parm);
                    return true;
                default:
                    break;
            }

            return false;
        }

        protected override void OnUpdate()
        {
            // Checked before the target, so an expired scalper is sent to rest even mid-meeting.
            // The message repeats every frame until this behavior is ended.
            if (_scalper.data.endTime < GameManager.GetInstance().GetCurrentTime())
            {
                BehaviorMessageCenter.instance.SendMessage(_scalper, new BehaviorMessageData(BehaviorMsgType.BACK_TO_REST), true);
                return;
            }
            if (_scalper.target != null)
            {
                if (_scalper.target.gameObject == null ||
                    _scalper.target.data == null ||
                    _scalper.target.data.currentState == QuavaNixObjState.CureFailed ||
                    (_scalper.target.data.healthInfo != null && _scalper.target.data.healthInfo.currentState == QuavaNixObjState.Dead))
                {
                    TerminateNowAndRemoveAll();
                }
            }
        }

        void _ToMeetPerson(object[] parm)
        {
            // ToAPersonSide reads followTarget as the creature to approach.
            Parm["followTarget"] = _scalper.target;
            AddChild(PoolManager.instance.GetOrCreateInstance<ComeHereBaby>());
            AddChild(PoolManager.instance.GetOrCreateInstance<ToAPersonSide>());
            AddChild(PoolManager.instance.GetOrCreateInstance<DontMovePutYourHandsUp>());
            AddChild(PoolManager.instance.GetOrCreateInstance<HereYourTickets>());
        }
    }
}
