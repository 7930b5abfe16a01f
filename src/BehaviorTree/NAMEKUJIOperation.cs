using QuavaNix;

namespace BehaviorTree
{
    /// <summary>
    /// Behaviour root for the patient who soils the floor. HOLY_SHIT (sent when its countdown ends)
    /// sends it running about (ShitStroll) until that run tells it to go on with its visit;
    /// everything else is handled as for any patient.
    /// </summary>
    public class NAMEKUJIOperation : NomalPatient
    {
        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.NAMEKUJIOperation; }
        }

        protected override bool CompositeHandleMessage(BehaviorMessageData data)
        {
            if (data.type == BehaviorMsgType.HOLY_SHIT)
            {
                TerminateNowAndRemoveAll();
                _HolyShit();
                return true;
            }
            return base.CompositeHandleMessage(data);
        }

        protected void _HolyShit()
        {
            currentState = BehaviorType.ShitStroll;
            _patient.data.UpdateState(QuavaNixObjState.Move);
            AddChild(PoolManager.instance.GetOrCreateInstance<ShitStroll>());
        }
    }
}
