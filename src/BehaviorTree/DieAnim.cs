/*
 * Leaf behavior that switches the operator creature's animation controller to the Die state once,
 * during Activate, using the "operator" entry of Parm. Process and End are empty, and this class
 * never sets state, so nothing here finishes the behavior.
 */
using QuavaNix;
using UnityEngine;

namespace BehaviorTree
{
    public class DieAnim : BaseBehavior, ISoluble
    {
        QuavaNix.QuavaNixCreature _operator;
        public DieAnim()
        {
        }
        public override BehaviorType behavior
        {
            get
            {
                return BehaviorType.DieAnim;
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
            _operator = (QuavaNix.QuavaNixCreature)Parm["operator"];
            _operator.animCtrl.ChangeState(QuavaNix.Anim2DState.Die);
        }
        protected override void Process()
        {
        }
        protected override void End()
        {
        }
    }
}
