/*
 * Drives a patient character. Messages about queuing, treatment, leaving, fleeing and dying each
 * clear the current child queue and queue a new chain of pooled behaviors; a stroll fills in when
 * nothing is queued. The patient sits in Parm under "operator". Helpers store "targetBuilding",
 * "awayTarget", "looktarget" or "followTarget" there for the queued children, and several of them
 * also update the patient's data state to match the new chain. On CURE_END, the treatment results
 * may be applied, reported through a delayed socket command and charged for before the patient
 * leaves the building.
 */
using QuavaNix;
using System.Collections.Generic;

namespace BehaviorTree
{
    public class NomalPatient : BehaviorComposite, ISoluble<QuavaNixPatient>
    {
        protected QuavaNixPatient _patient;

        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.NomalPatient; }
        }

        /// <summary>
        /// Must run before the patient AI is used: base.ResetData nulls Parm, so a new dictionary
        /// holding the patient is built here.
        /// </summary>
        public void ResetData(QuavaNixPatient patient)
        {
            base.ResetData();

            _patient = patient;
            Parm = new Dictionary<string, object>();
            Parm["operator"] = patient;
        }

        public override void ClearData()
        {
        }

        public override void Activate()
        {
           
        }
        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }

        /// <summary>
        /// Every handled case terminates the running chain before queuing a new one. Unmatched
        /// types reach return false.
        /// </summary>
        protected override bool CompositeHandleMessage(BehaviorMessageData data)
        {
            switch (data.type)
            {

                case BehaviorMsgType.TO_BUILDING_SIDE_THEN_ASK_FOR_QUEUE:
                    TerminateNowAndRemoveAll();
                    _ToBuildingSideThenAskForQueue(data.parm);
                    return true;
                case BehaviorMsgType.TO_BUILDING_QUEUE_UP:
                    currentState = BehaviorType.QueueUp;
                    TerminateNowAndRemoveAll();
                    _ToQueueUp(data.parm);
                    return true;  
                case BehaviorMsgType.TO_BUILDING_CURE:
                    currentState = BehaviorType.CureOperation;
                    TerminateNowAndRemoveAll();
                    _ToBuildingCure(data.parm);
                    return true;
                case BehaviorMsgType.CURE_END:
                    TerminateNowAndRemoveAll();
                    _LeaveBuildingAndCheckNext(data.parm);
                     return true;
                case BehaviorMsgType.GO_HOME:
                    TerminateNowAndRemoveAll();
                    _GoHome();
                    return true;
                case BehaviorMsgType.YOU_BUILDING_UP:
                    TerminateNowAndRemoveAll();
                    _RetreatFromBuilding();
                     return true;
                case BehaviorMsgType.YOU_OPERATOR_IS_GONE:
                    TerminateNowAndRemoveAll();
                    // Takes the same retreat path as YOU_BUILDING_UP.
                    _RetreatFromBuilding();
                     return true;
                case BehaviorMsgType.YOU_FUCK_OFF:
                    TerminateNowAndRemoveAll();
                    _BeKickedOut();
                    return true;
                case BehaviorMsgType.YOU_DIE:
                    TerminateNowAndRemoveAll();
                    _IMDie();
                    return true;
                case BehaviorMsgType.TO_SOME_SPECIAL_BUILDING:
                    TerminateNowAndRemoveAll();
                    _ToSomeSpecialBuilding(data.parm);
                    return true;

                case BehaviorMsgType.RUN_BABY:
                    TerminateNowAndRemoveAll();
                    _RunAwayFromSomeone(data.parm);
                    return true;
                case BehaviorMsgType.GOT_YOU_BABY:
                    TerminateNowAndRemoveAll();
                    _YouGotMe(data.parm);
                    return true;
                case BehaviorMsgType.YOU_ARE_FREE_NOW:
                    TerminateNowAndRemoveAll();
                    _DeathLeave();
                    return true;
                case BehaviorMsgType.COME_HERE_BABY:
                    TerminateNowAndRemoveAll();
                    _ComeToSomeone(data.parm);
                    return true; 
            }
           
            return false;
        }

        /// <summary>
        /// Runs each time the queue empties, so the patient's data state is reset to Stroll
        /// whenever the default is created.
        /// </summary>
        protected override BaseBehavior GetDefualtBehavior()
        {

            currentState = BehaviorType.Stroll;
            _patient.data.UpdateState(QuavaNixObjState.Stroll);
            Stroll behavior = PoolManager.instance.GetOrCreateInstance<Stroll>();
            behavior.Parm = Parm;
            return behavior;
        }

    

        /// <summary>
        /// Queues the walk to the building side and the queue-up step, then _ToQueueUp adds the
        /// queue decision, so three children run in that order. currentState ends as QueueDecision
        /// because _ToQueueUp overwrites it.
        /// </summary>
        protected void _ToBuildingSideThenAskForQueue(object[] parms) {
            currentState = BehaviorType.ToBuildingQueueUp;
            Parm["targetBuilding"] = parms[0];
            _patient.data.UpdateState(QuavaNixObjState.StandQueueUp);
            AddChild(PoolManager.instance.GetOrCreateInstance<ToBuildingSide>());
            AddChild(PoolManager.instance.GetOrCreateInstance<ToBuildingQueueUp>());
            _ToQueueUp(parms);
        }
        protected void _ToQueueUp(object[] parms) {
            currentState = BehaviorType.QueueDecision;
            Parm["targetBuilding"] = parms[0];
            AddChild(PoolManager.instance.GetOrCreateInstance<QueueDecision>());
        }
        /// <summary>
        /// The order is: walk to the activation position, notify the clerk, then start the
        /// operation. The patient's data is marked Move for the walk.
        /// </summary>
        protected void _ToBuildingCure(object[] parms) {
            currentState = BehaviorType.StartCureOperation;
            Parm["targetBuilding"] = parms[0];
            _patient.data.UpdateState(QuavaNixObjState.Move);
            AddChild(PoolManager.instance.GetOrCreateInstance<ToBuildingActivatePos>());
            AddChild(PoolManager.instance.GetOrCreateInstance<NoticeClerkImComeInAndWait>());
            AddChild(PoolManager.instance.GetOrCreateInstance<StartCureOperation>()); 
        }

        /// <summary>
        /// Results are applied only in one case. The patient's state must be neither CureSuccess
        /// nor CureFailed, and the patient must not be Dead. The building must report
        /// IsOperatorMax, and its first operator must be neither on Strike nor Tied. In every other
        /// case the patient just leaves.
        /// </summary>
        protected void _LeaveBuildingAndCheckNext(object[] parms)
        {
            //We can't check status in sub-behavior cause this people is still in queneDic.
            if (_patient.data.currentState != QuavaNixObjState.CureSuccess && _patient.data.currentState != QuavaNixObjState.CureFailed &&
                (_patient.data.healthInfo == null || _patient.data.healthInfo.currentState != QuavaNixObjState.Dead) &&
                _patient.mBuilding.IsOperatorMax() && ((QuavaNixClerk)_patient.mBuilding.GetOperatorList()[0]).data.currentState != QuavaNixObjState.Strike &&
                ((QuavaNixClerk)_patient.mBuilding.GetOperatorList()[0]).data.currentState != QuavaNixObjState.Tied)
            {
                // When not empty, parms holds: [0] progress added to _currentProcess, [1] a cure
                // amount, [2] a mood change, [3] a seed and [4] energy. [0] to [2] must be boxed
                // ints and [3] a boxed ulong, since unboxing to any other type throws.
                if (parms.Length != 0)
                {
                    _patient._currentProcess += (int)parms[0];
                    int c = (int)(parms[1]);
                    _patient.data.cureProcess += c;
                    _patient.data.mood.current += (int)parms[2];
                    // For example, c = 5 creates the cure display object, while c = 0 or a
                    // negative amount does not.
                    if (c > 0)
                    {
                        QuavaNixCureObj.Create(c, _patient.gameObject, true);
                    }
                    // The command carries the building uid, the new total cure progress, the
                    // current game time, the patient id and the energy value. It goes to the
                    // delayed sender rather than being sent at once.
                    SocketNetCommand socketINFO = new SocketNetCommand((short)22319, PatientManager.GetInstance()._SuccessFunc);
                    socketINFO.AddField("buildId", ((QuavaNixUsefulBuilding)Parm["targetBuilding"]).data.uid);
                    socketINFO.AddField("value", _patient.data.cureProcess);
                    socketINFO.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
                    socketINFO.AddField("patientId", _patient.data.uId);
                    socketINFO.AddField("energy", parms[4]);
                    // The seed field is added only when the seed is non-zero.
                    if ((ulong)parms[3] != 0)
                    {
                        socketINFO.AddField("seed", (ulong)parms[3]);
                    }
                    // A non-zero cost is deducted locally as diamonds and also added to the
                    // command.
                    if (_patient.costMoney != 0)
                    {
                        KnapsackItem currentItem = new KnapsackItem(KnapsackType.Diamond, _patient.costMoney);
                        RewardInfo db = new RewardInfo();
                        db.AddCostItem(currentItem);
                        KnapsackManager.GetInstance().ProcessCurrency(db);
                        socketINFO.AddField("costMoney", _patient.costMoney);
                    }
                    SocketDelayManager.Instance.SendDelay(socketINFO, false);

                    _patient.mBuilding.NoticeOperatorAddCureExp();
                }
                // CureEnd runs only in the checked branch, after any results have been applied.
                _patient.CureEnd();
            }
            // The leave step is queued whether or not results were applied.
            currentState = BehaviorType.LeaveTheBuildingAndCheckNext;
            AddChild(PoolManager.instance.GetOrCreateInstance<LeaveTheBuildingAndCheckNext, bool>(false)); 
        }

        protected void _GoHome() {
            currentState = BehaviorType.Destroy;
            // Blocks later messages so that the walk to the exit and Destroy finish.
            banMessage = true;
            AddChild(PoolManager.instance.GetOrCreateInstance<GetNearestExit>());
            AddChild(PoolManager.instance.GetOrCreateInstance<MoveHandle>());
            AddChild(PoolManager.instance.GetOrCreateInstance<Destroy>()); 
        }

        protected void _RetreatFromBuilding()
        {
            currentState = BehaviorType.LeaveTheBuildingAndCheckNext;
            _patient.data.UpdateState(QuavaNixObjState.Move);
            AddChild(PoolManager.instance.GetOrCreateInstance<LeaveTheBuildingAndCheckNext, bool>(true));  
        }
        protected void _BeKickedOut()
        {
            currentState = BehaviorType.Destroy;
            banMessage = true;
            AddChild(PoolManager.instance.GetOrCreateInstance<BeKickOut, bool>(false)); 
            AddChild(PoolManager.instance.GetOrCreateInstance<GetNearestExit>());
            AddChild(PoolManager.instance.GetOrCreateInstance<MoveHandle>());
            AddChild(PoolManager.instance.GetOrCreateInstance<Destroy>());
        }

        protected void _IMDie() {
            currentState = BehaviorType.NullBehavior;
            // After banning messages, the chain removes the patient from the building, plays the
            // death animation and ends in NullBehavior. The queue therefore stays non-empty, and
            // no stroll is created while NullBehavior runs.
            banMessage = true;
            AddChild(PoolManager.instance.GetOrCreateInstance<RemoveThePersonFromBuilding, bool>(false));
            AddChild(PoolManager.instance.GetOrCreateInstance<DieAnim>());
            AddChild(PoolManager.instance.GetOrCreateInstance<NullBehavior>()); 
        }

        /// <summary>
        /// Walks in, runs the building's own AI, then leaves with false. currentState is set to
        /// LeaveTheBuildingAndCheckNext from the start.
        /// </summary>
        protected void _ToSomeSpecialBuilding(object[] parms)
        {
            currentState = BehaviorType.LeaveTheBuildingAndCheckNext;
            Parm["targetBuilding"] = parms[0];
            _patient.data.UpdateState(QuavaNixObjState.Move);
            AddChild(PoolManager.instance.GetOrCreateInstance<ToBuildingActivatePos>());
            AddChild(((QuavaNixUsefulBuilding)parms[0]).GetBuildingAI());
            AddChild(PoolManager.instance.GetOrCreateInstance<LeaveTheBuildingAndCheckNext, bool>(false)); 
        }

        protected void _RunAwayFromSomeone(object[] parms)
        {
            currentState = BehaviorType.RunAway;
            _patient.data.UpdateState(QuavaNixObjState.Move);
            Parm["awayTarget"] = parms[0];
            // The Fear HUD state registered here is released by _DeathLeave on YOU_ARE_FREE_NOW.
            _patient.RegisterHudState(PersonHudController.PersonState.Fear);
            AddChild(PoolManager.instance.GetOrCreateInstance<RunAway>()); 
        }

        protected void _YouGotMe(object[] parms)
        {
            currentState = BehaviorType.NullBehavior;
            // parms[0] is stored for the queued StandLookTarget child, and currentState is set to
            // NullBehavior.
            Parm["looktarget"] = parms[0];
            AddChild(PoolManager.instance.GetOrCreateInstance<StandLookTarget>());
            
        }
        protected void _DeathLeave()
        {
            currentState = BehaviorType.CheckNext;
            _patient.ReleaseHudState(PersonHudController.PersonState.Fear);
            AddChild(PoolManager.instance.GetOrCreateInstance<CheckNext>());            
        }

        protected void _ComeToSomeone(object[] parms)
        {
            currentState = BehaviorType.ComeHereBaby;
            // parms[0] is stored under "followTarget" in the shared Parm before ToAPersonSide is
            // queued.
            Parm["followTarget"] = parms[0];
            AddChild(PoolManager.instance.GetOrCreateInstance<ToAPersonSide>());            
        }
    }
}
