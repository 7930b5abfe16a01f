/*
 * Runs a garbage-clearing loop for a UFO operator: find the nearest target, move to it, wipe it
 * out, then idle in a NullBehavior child. Each update watches the UFO's target. Once a target that
 * was set becomes null again, the composite sends NOT_OVER_YET to its own operator. Handling that
 * message clears the children and queues the same four steps again, so the cycle repeats until
 * FindGarbage reports nothing left.
 */
namespace BehaviorTree
{
    public class DieGarbage : BehaviorComposite, ISoluble
    {
        private QuavaNix.UFO _ufo;
        /// <summary>
        /// Set while the UFO has a target, so that a later null target counts as a loss only once.
        /// </summary>
        private bool _nullCheckTrigger;
        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.DieGarbage; }
        }

        public override void ResetData()
        {
            base.ResetData();
            _nullCheckTrigger = false;
        }

        public override void ClearData()
        {

        }

        public override void Activate()
        {
            _ufo = (QuavaNix.UFO)Parm["operator"];
            _AddChild();
        }

        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }

        void _AddChild()
        {
            AddChild(PoolManager.instance.GetOrCreateInstance<FindGarbage>());
            AddChild(PoolManager.instance.GetOrCreateInstance<MoveHandle>());
            AddChild(PoolManager.instance.GetOrCreateInstance<WipeOutGarbage>());
            AddChild(PoolManager.instance.GetOrCreateInstance<NullBehavior>());
        }

        protected override bool CompositeHandleMessage(BehaviorMessageData data)
        {
            switch (data.type)
            {
                case BehaviorMsgType.NOT_OVER_YET:
                    // Drops whatever step is running and restarts the chain from the search step.
                    TerminateNowAndRemoveAll();
                    _AddChild();
                    return true;
            }
            return false;
        }

        protected override void OnUpdate()
        {
            if (_ufo.target != null)  //UFO(派出所)中的车子在玩家的控制中 被玩家强制停下
            {
                _nullCheckTrigger = true;
            }
            else if (_nullCheckTrigger && _ufo.target == null)
            {
                _nullCheckTrigger = false;
                BehaviorMessageCenter.instance.SendMessage(_ufo,
                    new BehaviorMessageData(BehaviorMsgType.NOT_OVER_YET), true);
            }
        }
    }
}
