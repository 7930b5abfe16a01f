/*
 * Leaf behavior that does all of its work in Activate. It casts the Parm entry "operator" to a
 * creature and calls DestroyThisObj(true) on it. Process and End are empty, and this class never
 * assigns state itself.
 */
using QuavaNix;
using UnityEngine;

namespace BehaviorTree
{
    public class Destroy : BaseBehavior, ISoluble
    {
        QuavaNix.QuavaNixCreature _operator;
        public Destroy()
        {
        }
        public override BehaviorType behavior
        {
            get
            {
                return BehaviorType.Destroy;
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
            _operator.DestroyThisObj(true);
        }
        protected override void Process()
        {
        }
        protected override void End()
        {
        }
    }
}
