/*
 * Runs a police character that works or rests depending on a cooldown when it starts, and later
 * switches on TO_WORK and TO_REST messages. Activate compares the security cooldown time with the
 * current game time: a cooldown still in the future starts work, and anything else starts rest.
 * Rest walks to a fixed grid position, hides and then idles. An empty queue falls back to a
 * NullBehavior.
 */
using QuavaNix;
using System.Collections.Generic;

namespace BehaviorTree
{
    public class PoliceBehavior : BehaviorComposite, ISoluble<Police>
    {
        protected Police _police;

        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.PoliceBehavior; }
        }

        public override void Activate()
        {
            // For example, a cooldown time of 1000 at time 900 gives 100 > 0, so the police works.
            // At 1000 or later the difference is at most 0, so it rests.
            if (TrickyManager.GetInstance().securityCdTime - GameManager.GetInstance().GetCurrentTime() > 0)
            {
                _ToWork();
            }
            else {
                _ToRest();
            }
        }
        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }

        public void ResetData(Police police )
        {
            base.ResetData();
            _police = police;

            Parm = new Dictionary<string, object>();
            Parm["operator"] = _police;
        }

        public override void ClearData()
        {
        }

        protected override bool CompositeHandleMessage(BehaviorMessageData data)
        {
            switch (data.type)
            {
                case BehaviorMsgType.TO_WORK:
                    TerminateNowAndRemoveAll();
                    _ToWork();
                    return true;

                 case BehaviorMsgType.TO_REST:
                    TerminateNowAndRemoveAll();
                    _ToRest();
                    return true;
            
            }

            return false;
        }

        /// <summary>
        /// This NullBehavior does not get Parm assigned, unlike the children queued by AddChild.
        /// </summary>
        protected override BaseBehavior GetDefualtBehavior()
        {
            
                return PoolManager.instance.GetOrCreateInstance<NullBehavior>();


        }

        private void _ToWork() {
            currentState = BehaviorType.Work; 
                AddChild(PoolManager.instance.GetOrCreateInstance<PoliceWork>());


        }
        protected void _ToRest()
        {
            currentState = BehaviorType.Rest;
            // The destination is written into the shared Parm before the move step is queued.
            Parm["endPos"] = new Vector2i(87, 49);
            AddChild(PoolManager.instance.GetOrCreateInstance<MoveHandle>());
            AddChild(PoolManager.instance.GetOrCreateInstance<HideBehavior>());
            AddChild(PoolManager.instance.GetOrCreateInstance<NullBehavior>());
        }
    }
}
