/*
 * Keeps a patient standing in a queue with no work per tick, and turns path failures or
 * path-blocker changes into a RE_QUEUE request.
 */
using QuavaNix;
using UnityEngine;

namespace BehaviorTree
{
    public class StandQueue : BaseBehavior, ISoluble
    {
        private QuavaNixPatient _operator;

        public override BehaviorType behavior
        {
            get { return BehaviorType.StandQueue; }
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
            _operator = (QuavaNixPatient)Parm["operator"];
        }

        protected override void Process()
        {

        }

        protected override void End()
        {
        }

        public override bool HandleMessage(BehaviorMessageData data)
        {
            switch (data.type)
            {
                case BehaviorMsgType.CHANGE_PATH_FAILED:
                case BehaviorMsgType.ON_PATH_BLOCKER_CHANGE:
                    // RE_QUEUE goes to the operator read fresh from Parm, not the cached field,
                    // and carries the targetBuilding entry as its parameter. Returning true marks
                    // the message as handled here.
                    BehaviorMessageCenter.instance.SendMessage((QuavaNixCreature)Parm["operator"], new BehaviorMessageData(BehaviorMsgType.RE_QUEUE, Parm["targetBuilding"]), true);
                    return true;
            }
            return false;
        }

    }
}
