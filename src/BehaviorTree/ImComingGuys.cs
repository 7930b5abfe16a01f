/*
 * Composite run by a Death. It stores the Death's target in Parm "followTarget" and queues three
 * children in order: FearMeAsshole, ToAPersonSide and DontMovePutYourHandsUp. End terminates and
 * removes all children.
 */
using QuavaNix;
using UnityEngine;

namespace BehaviorTree
{
    public class ImComingGuys : BehaviorComposite,ISoluble
    {
        QuavaNix.Death _death;
        public ImComingGuys()
        {
        }
        protected override BehaviorType mBehavior
        {
            get
            {
                return BehaviorType.ImComingGuys;
            }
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
            _death = (QuavaNix.Death)Parm["operator"];
            Parm["followTarget"] = _death.target;
            // FearMeAsshole sends the target its run message before the approach steps.
            AddChild(PoolManager.instance.GetOrCreateInstance<FearMeAsshole>());
            AddChild(PoolManager.instance.GetOrCreateInstance<ToAPersonSide>());
            AddChild(PoolManager.instance.GetOrCreateInstance<DontMovePutYourHandsUp>());
        }
        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }
    }
}
