/*
 * Leaf node for a clerk studying in its building. Activate starts the interaction, sets the Study
 * state and building id, and, unless banNetWhenDown is set, registers the clerk with ClerkManager
 * using the study building id and study time. No shown method finishes the node; End stops the
 * interaction, puts the clerk back in Move and unregisters it.
 */
namespace BehaviorTree
{
    using QuavaNix;

    /** 
     *@brief 学习节点
     */
    public class Study : BaseBehavior, ISoluble
    {
        private QuavaNixClerk _operator;         //操作者
        public Study()
        {
        }
        public override BehaviorType behavior
        {
            get { return BehaviorType.Study; }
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
            _operator.StartInteraction();
            _operator.data.UpdateState(QuavaNixObjState.Study);
            _operator.data.myBuildId = _operator.mBuilding.data.uid;

            // The flag skips registration once and is cleared here; End still calls StopWork
            // regardless.
            if(_operator.data.banNetWhenDown)
            {
                _operator.data.banNetWhenDown = false;
                return;
            }

            ClerkManager.GetInstance().StartWork(_operator, (int)_operator.data.GetStudyBuildId(), _operator.data.GetStudyTime());        //开始工作，登入Manager
        }

        protected override void Process()
        {
        }

        protected override void End()
        {
            _operator.StopInteraction();
            _operator.data.banNetWhenDown = false;
            _operator.data.UpdateState(QuavaNixObjState.Move);


            ClerkManager.GetInstance().StopWork(_operator);
        }
    }
}
