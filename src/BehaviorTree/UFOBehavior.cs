/*
 * Runs a UFO character that starts a DieGarbage behavior on activation and, once nothing is left
 * in its queue, heads to the nearest exit and is destroyed. The default-behavior hook does not
 * return a behavior: it sends GO_HOME straight to the UFO's main AI, and handling that message
 * queues the exit chain and sets banMessage. The base's own GetDefualtBehavior result, null, is
 * what gets returned.
 */
using QuavaNix;
using System.Collections.Generic;

namespace BehaviorTree
{
    public class UFOBehavior : BehaviorComposite, ISoluble<UFO>
    {
        protected UFO _ufo;
        protected float _timeCounter;

        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.UFOBehavior; }
        }

        public override void Activate()
        {
            _timeCounter = 0;
            AddChild(PoolManager.instance.GetOrCreateInstance<DieGarbage>()); 
        }
        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }

        public void ResetData(UFO ufo)
        {
            base.ResetData();
            _ufo = ufo;

            Parm = new Dictionary<string, object>();
            Parm["operator"] = ufo;
        }

        public override void ClearData()
        {
        }

        protected override bool CompositeHandleMessage(BehaviorMessageData data)
        {
            switch (data.type)
            {
                case BehaviorMsgType.GO_HOME:
                    TerminateNowAndRemoveAll();
                    _GoHome();
                    return true;
            }

            return false;
        }

        protected override BaseBehavior GetDefualtBehavior()
        {
            // With isImmediately true, the message reaches the UFO's main AI during this call
            // instead of waiting for the message center's next Update.
            BehaviorMessageCenter.instance.SendMessage(_ufo, new BehaviorMessageData(BehaviorMsgType.GO_HOME), true); 
            return base.GetDefualtBehavior();
        }

        protected void _GoHome() {
            // Blocks later messages, including the GO_HOME sent again if the queue empties, so the
            // exit chain is not restarted.
            banMessage = true;
            AddChild(PoolManager.instance.GetOrCreateInstance<GetNearestExit>());
            AddChild(PoolManager.instance.GetOrCreateInstance<MoveHandle>());
            AddChild(PoolManager.instance.GetOrCreateInstance<Destroy>()); 
        }
    }
}
