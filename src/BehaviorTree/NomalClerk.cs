/*
 * Drives a clerk character. It keeps the clerk in the shared Parm under "operator" and strolls by
 * default. Each message it handles drops the current chain and queues a new one. Each message type
 * maps to a helper that sets currentState, may store a target building in Parm, and enqueues
 * pooled behaviors or the building's own AI. The base composite runs these in order and brings
 * back the stroll once the queue empties. Unknown message types return false.
 */
using QuavaNix;
using System.Collections.Generic;

namespace BehaviorTree
{
    public class NomalClerk : BehaviorComposite, ISoluble<QuavaNixClerk>
    {
        protected QuavaNixClerk _clerk;

        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.NomalClerk; }
        }

        /// <summary>
        /// Must run before the clerk AI is used: base.ResetData nulls Parm, so a fresh dictionary
        /// is built here and the clerk is stored in it for the children to read.
        /// </summary>
        public void ResetData(QuavaNixClerk clerk)
        {
            base.ResetData();

            _clerk = clerk;
            Parm = new Dictionary<string, object>();
            Parm["operator"] = clerk;
        }

        public override void ClearData()
        {
        }

        /// <summary>
        /// Writes into the existing dictionary, so queued children that share it see the new clerk.
        /// </summary>
        public void RebindClerk(QuavaNixClerk clerk)
        {
            _clerk = clerk;
            Parm["operator"] = clerk;
        }

        //Composite use it to do something.
        public override void Activate()
        {
        }
        /// <summary>
        /// Terminates the running child and recycles the rest.
        /// </summary>
        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }

        /// <summary>
        /// Each handled case empties the queue before calling its helper, so a new order replaces
        /// the old chain rather than extending it.
        /// </summary>
        protected override bool CompositeHandleMessage(BehaviorMessageData data)
        {
            switch (data.type)
            {
                case BehaviorMsgType.DO_NOTHING:
                    TerminateNowAndRemoveAll();
                    _DoNothing();
                    return true; 
                case BehaviorMsgType.TO_BUILDING_WORK:
                    currentState = BehaviorType.Work;
                    TerminateNowAndRemoveAll();
                    _ToBuildingWork(data.parm);
                    return true;
                case BehaviorMsgType.YOU_BUILDING_UP:
                    TerminateNowAndRemoveAll();
                    _RetreatFromBuilding();
                    return true;
                case BehaviorMsgType.EXCHANGE_OPERATOR:
                    TerminateNowAndRemoveAll();
                    _ExchangeOperator(data.parm);
                    return true;
                case BehaviorMsgType.DOWN_TO_BUILDING:
                    TerminateNowAndRemoveAll();
                    _DownToStartWork(data.parm);
                    return true; 
                case BehaviorMsgType.STOP_WORK:
                    TerminateNowAndRemoveAll();
                    _StopWorkNow();
                    return true;  
              case BehaviorMsgType.TO_REST:
                    TerminateNowAndRemoveAll();
                    _ToRest(data.parm);
                    return true;
                case BehaviorMsgType.OOPS_YOU_BE_FIRED:
                    TerminateNowAndRemoveAll();
                    _FuckOff();
                    return true;
                case BehaviorMsgType.LEAVE_THE_BUILD_IMMEDIATLY:
                    TerminateNowAndRemoveAll();
                    _LeaveTheBuildingImmediatly();
                    return true;
                default :
                    return false;

            }
        }

        /// <summary>
        /// Called by the base whenever the queue is empty. The stroll is given the shared Parm so
        /// it can read the clerk.
        /// </summary>
        protected override BaseBehavior GetDefualtBehavior()
        {

            currentState = BehaviorType.Stroll;
            Stroll behavior = PoolManager.instance.GetOrCreateInstance<Stroll>();
            behavior.Parm = Parm;
            return behavior;
        }



        /// <summary>
        /// parm[0] must be a QuavaNixUsefulBuilding. The walk step reads "targetBuilding", so it
        /// is stored before the step is queued.
        /// </summary>
        protected void _ToBuildingWork(object[] parm)
        {
           
                    currentState = BehaviorType.Work;
                    Parm["targetBuilding"] = parm[0];
                    AddChild(PoolManager.instance.GetOrCreateInstance<ToBuildingActivatePos>());
                    // The building's AI is queued second, so it starts only after the walk step
                    // has finished.
                    AddChild(((QuavaNixUsefulBuilding)parm[0]).GetBuildingAI()); 
                

        }

        protected void _RetreatFromBuilding() {
            currentState = BehaviorType.LeaveTheBuildingAndCheckNext;
            // Passes true into the pooled LeaveTheBuildingAndCheckNext.
            AddChild(PoolManager.instance.GetOrCreateInstance<LeaveTheBuildingAndCheckNext, bool>(true)); 
        }
        protected void _ExchangeOperator(object[] parm)
        {
            currentState = BehaviorType.LeaveTheBuildingImmediatly;
            // parm[0] must be the replacement clerk. The building under "targetBuilding" must
            // already be set by an earlier work or rest order, because the swap of staff reads it
            // before this clerk is sent out.
            QuavaNixClerk newClerk = (QuavaNixClerk)parm[0];
            ((QuavaNixUsefulBuilding)Parm["targetBuilding"]).RemoveAPerson(_clerk);
            ((QuavaNixUsefulBuilding)Parm["targetBuilding"]).AddAPerson(newClerk);
            newClerk.ActuallyDown(false);
            AddChild(PoolManager.instance.GetOrCreateInstance<LeaveTheBuildingImmediatly>()); 
                
        }

        protected void _LeaveTheBuildingImmediatly()
        {
            currentState = BehaviorType.LeaveTheBuildingImmediatly;
            AddChild(PoolManager.instance.GetOrCreateInstance<LeaveTheBuildingImmediatly>());
        }

        protected void _DownToStartWork(object[] parm) {
            currentState = BehaviorType.Work;
            Parm["targetBuilding"] = parm[0];
            // Unlike _ToBuildingWork, no walk step is queued, so the building's AI is the first
            // child to run.
            AddChild(((QuavaNixUsefulBuilding)parm[0]).GetBuildingAI());
        }

        protected void _StopWorkNow() {
            currentState = BehaviorType.BeKickOut;
            // Passes false into the pooled BeKickOut.
            AddChild(PoolManager.instance.GetOrCreateInstance<BeKickOut, bool>(false)); 
        }

        protected void _ToRest(object[] parm)
        {
            currentState = BehaviorType.RestRoomOperation;
            Parm["targetBuilding"] = parm[0];
            AddChild(PoolManager.instance.GetOrCreateInstance<ToBuildingActivatePos>());
            AddChild(((RestRoom)parm[0]).GetBuildingAI());
           
        }
        protected void _FuckOff()
        {
            currentState = BehaviorType.Destroy;
            // Blocks every later message until ResetData, so the five-step chain ending in Destroy
            // cannot be replaced.
            banMessage = true;
            AddChild(PoolManager.instance.GetOrCreateInstance<BeKickOut, bool>(false));
            AddChild(PoolManager.instance.GetOrCreateInstance<BeFired>());
            AddChild(PoolManager.instance.GetOrCreateInstance<GetNearestExit>());
            AddChild(PoolManager.instance.GetOrCreateInstance<MoveHandle>());
            AddChild(PoolManager.instance.GetOrCreateInstance<Destroy>());
             
        }

        protected void _DoNothing() {
            currentState = BehaviorType.NullBehavior;
            // A NullBehavior is queued so the queue is not empty and the stroll default is not
            // created while it runs.
            AddChild(PoolManager.instance.GetOrCreateInstance<NullBehavior>()); 
         }
    }
}
