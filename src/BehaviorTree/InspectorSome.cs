/*
 * Plays the Inspector's exam animation, passing the Parm "boolean" flag to PlayAnim to choose the
 * variant. It stays running until the inspector's isExamAnim turns false, then succeeds.
 */
using QuavaNix;
using UnityEngine;

namespace BehaviorTree
{
    public class InspectorSome : BaseBehavior, ISoluble
    {
        Inspector _inspector;
        bool _isRight;
        public InspectorSome()
        {
        }
        public override BehaviorType behavior
        {
            get
            {
                return BehaviorType.InspectorSome;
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
            _inspector = (Inspector)Parm["operator"];
            _isRight = (bool)Parm["boolean"];
            _inspector.PlayAnim(_isRight);
        }
        protected override void Process()
        {
            // Checked on every Process call; if the flag never clears, this behavior keeps
            // running.
            if (!_inspector.isExamAnim)
            {
                state = BehaviorState.Success;
            }
        }
        protected override void End()
        {
        }
    }
}
