/*
 * Writes the data manager's eliteBornPos into Parm "endPos" and succeeds in Activate; no operator
 * is read. Its behavior property returns BehaviorType.GetEliteChoosePos.
 */
using QuavaNix;

namespace BehaviorTree
{
    public class GetEliteBornPos : BaseBehavior, ISoluble
    {
        public GetEliteBornPos()
        {
        }
        public override BehaviorType behavior
        {
            get
            {
                return BehaviorType.GetEliteChoosePos;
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
            Parm["endPos"] = QuavaNixDataManager.instance.eliteBornPos;
            state = BehaviorState.Success;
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
