using QuavaNix;

namespace BehaviorTree
{
    /// <summary>
    /// Behaviour root for the sleepy patient. GOOD_NIGHT (sent when its countdown ends) makes it
    /// stop where it stands and sleep until woken (the wake click sends YOU_BUILDING_UP, which
    /// sends it on with its visit); everything else is handled as for any patient.
    /// </summary>
    public class NarcolepsyOperation : NomalPatient
    {
        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.NarcolepsyOperation; }
        }

        protected override bool CompositeHandleMessage(BehaviorMessageData data)
        {
            if (data.type == BehaviorMsgType.GOOD_NIGHT)
            {
                TerminateNowAndRemoveAll();
                _GoodNight();
                return true;
            }
            return base.CompositeHandleMessage(data);
        }

        protected void _GoodNight()
        {
            currentState = BehaviorType.NarcolepsyOperation;
            _patient.data.UpdateState(QuavaNixObjState.Move);
            AddChild(PoolManager.instance.GetOrCreateInstance<NullBehavior>());
        }
    }
}
