using QuavaNix;
using System.Collections.Generic;

namespace BehaviorTree
{
    /// <summary>
    /// Behaviour root for the inspector. It makes four rounds: walk to a random spot, stand, then
    /// inspect one thing (Inspector.InspectStep 1 to 4: greenery, warmth, litter, idle patients).
    /// Each inspection answers with INSPECTOR_SOME, which plays the good or bad reaction
    /// (InspectorSome). After the fourth round it hands in its score (Inspector.Leave), walks back
    /// to where it came in and is removed.
    /// </summary>
    public class InspectorBehavior : BehaviorComposite, ISoluble<Inspector>
    {
        const int StepCount = 4;

        protected Inspector _inspector;
        protected int _step;
        protected bool _isLeaving;

        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.InspectorBehavior; }
        }

        public void ResetData(Inspector inspector)
        {
            base.ResetData();
            _inspector = inspector;
            _step = 0;
            _isLeaving = false;

            Parm = new Dictionary<string, object>();
            Parm["operator"] = inspector;
        }

        public override void ClearData()
        {
        }

        public override void Activate()
        {
            _Patrol();
        }

        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }

        protected override bool CompositeHandleMessage(BehaviorMessageData data)
        {
            switch (data.type)
            {
                case BehaviorMsgType.INSPECTOR_SOME:
                    currentState = BehaviorType.InspectorSome;
                    Parm["boolean"] = data.parm[0];
                    AddChild(PoolManager.instance.GetOrCreateInstance<InspectorSome>());
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A round ends when its queue runs dry; the next one starts from here.
        /// </summary>
        protected override void OnUpdate()
        {
            if (_isLeaving || !IsChildEmpty())
            {
                return;
            }
            if (_step < StepCount)
            {
                _step++;
                _inspector.InspectStep(_step);
                _Patrol();
            }
            else
            {
                _Leave();
            }
        }

        protected void _Patrol()
        {
            currentState = BehaviorType.InspectorStroll;
            AddChild(PoolManager.instance.GetOrCreateInstance<InspectorFindStrollTarget>());
            AddChild(PoolManager.instance.GetOrCreateInstance<MoveHandle>());
            AddChild(PoolManager.instance.GetOrCreateInstance<StandBehavior>());
        }

        /// <summary>
        /// banMessage makes the exit final.
        /// </summary>
        protected void _Leave()
        {
            _isLeaving = true;
            banMessage = true;
            currentState = BehaviorType.Destroy;
            _inspector.Leave();
            Parm["endPos"] = Inspector.inspectorBornPos;
            AddChild(PoolManager.instance.GetOrCreateInstance<MoveHandle>());
            AddChild(PoolManager.instance.GetOrCreateInstance<Destroy>());
        }
    }
}
