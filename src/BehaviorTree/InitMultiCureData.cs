/*
 * Binds the operator clerk to the patient in the public workTarget field. It then finds that
 * patient's interaction data in the clerk's building interaction list, passes the index to
 * ChangeAPersonAnimData, and succeeds.
 */
using System;
using QuavaNix;

namespace BehaviorTree
{
    public class InitMultiCureData : BaseBehavior, ISoluble
    {
        private QuavaNixClerk _operator;
        /// <summary>
        /// Must be assigned before activation; it is not read from Parm.
        /// </summary>
        public QuavaNixPatient workTarget;
        public InitMultiCureData()
        {

        }
        public override BehaviorType behavior
        {
            get
            {
                return BehaviorType.InitMultiCureData;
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
            _operator = (QuavaNixClerk)Parm["operator"];
            _operator.workTarget = this.workTarget;
            // IndexOf returns -1 when the patient's data is not in the list, and that value is
            // passed on unchanged.
            var index = _operator.mBuilding.GetUserInteractionList().IndexOf(_operator.workTarget.mBuildingInteractionData);
            _operator.mBuilding.ChangeAPersonAnimData(_operator, index);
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
