/*
 * Switches the operator's animation to Hide on activation and succeeds on the first Process.
 */
using QuavaNix;

namespace BehaviorTree
{
    public class HideBehavior : BaseBehavior, ISoluble
    {
        public HideBehavior()
        {

        }
        public override BehaviorType behavior
        {
            get
            {
                return BehaviorType.Hide;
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
            // The as-cast yields null for an operator of another type, and the Unity object truth
            // test also rejects destroyed objects, so in those cases no animation change happens.
            var op = Parm["operator"] as QuavaNixCreature;
            if (op && op.animCtrl != null)
            {
                op.animCtrl.ChangeState(Anim2DState.Hide);
            }
        }
        protected override void Process()
        {
            state = BehaviorState.Success;
        }
        protected override void End()
        {
        }
    }
}
