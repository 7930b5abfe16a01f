/*
 * Runs a hospital room that seats clerks (operators) and patients (users) in animation interaction
 * slots and keeps two patient queues. A person enters through AddAPerson, which takes the first
 * free slot with a passable activate position on the floor grid (or the first free slot for wall
 * buildings), and leaves through RemoveAPerson. Both keep occupyData, the slot's occupier and the
 * person's mBuilding and mBuildingInteractionData in step. Patients wait first in a pre-wait list,
 * then in a wait list where VIPs go ahead of the rest, and GetWaitPos lays the queue out along
 * passable cells. Notices about treatment go to the first operator, mostly as
 * BehaviorMessageCenter messages.
 */
using BehaviorTree;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VirtualHospitalManagerSystem;

namespace QuavaNix
{
    public class QuavaNixUsefulBuilding : QuavaNixBuilding
    {
        /// <summary>
        /// Operator slots. Each AnimInteraction carries activatePos entries in building-local
        /// coordinates plus occupier/isOccupy, and AddAPerson only takes a slot when isOccupy is
        /// false.
        /// </summary>
        [HideInInspector][SerializeField] List<AnimInteraction> _operatorActionList = new List<AnimInteraction>();
        /// <summary>
        /// Patient slots, handled the same way as the operator slots but capped by _maxUserNum
        /// instead of needOperatorNum.
        /// </summary>
        [HideInInspector][SerializeField] List<AnimInteraction> _userActionList = new List<AnimInteraction>();

        [HideInInspector][SerializeField] QuavaNixObjType _needOperatorType = QuavaNixObjType.Doctor;
        /// <summary>
        /// Cap on seated operators used by IsOperatorMax; a value of 0 makes the building count as
        /// full for clerks.
        /// </summary>
        [HideInInspector][SerializeField] int _needOperatorNum;
        /// <summary>
        /// Cap on seated patients used by IsUserMax; a value of 0 also makes IsWaiterMax and
        /// IsTotalWaiterMax report full, so no one can queue.
        /// </summary>
        [HideInInspector][SerializeField] int _maxUserNum;

        public Image noPersonTip;

        /// <summary>
        /// Maps each seated person to the slot they hold; a key here means the person is already in
        /// this building, and every add path refuses such a person.
        /// </summary>
        Dictionary<QuavaNixCreature, AnimInteraction> occupyData = new Dictionary<QuavaNixCreature, AnimInteraction>();
        readonly List<QuavaNixCreature> _operators  = new List<QuavaNixCreature>();
        readonly List<QuavaNixCreature> _users      = new List<QuavaNixCreature>();
        /// <summary>
        /// Patients heading for the building who are not yet in the real queue; they count toward
        /// IsTotalWaiterMax but do not get queue positions from GetWaitPos.
        /// </summary>
        readonly List<QuavaNixPatient>  _preWaitList  = new List<QuavaNixPatient>();
        /// <summary>
        /// The real queue, with VIPs kept at the front by AddAWaiter; index 0 is the next one out
        /// through WaitListDequeue.
        /// </summary>
        readonly List<QuavaNixPatient>  _waitList   = new List<QuavaNixPatient>();

        /// <summary>
        /// Called with no arguments by AddAWaiter, RemoveAWaiter and WaitListDequeue whenever
        /// _waitList changes; pre-wait list changes do not fire it.
        /// </summary>
        SystemDelegate.VoidDelegate _onWaiterListChange;

        /// <summary>
        /// Subclasses return true to skip the passability test on activate positions, so any
        /// unoccupied slot counts as reachable.
        /// </summary>
        public virtual bool isWallBuild
        {
            get{
                return false;
            }
        }

        /// <summary>
        /// The getter reads the worker type from data.config, while the setter writes
        /// _needOperatorType; the setter, like the two below, does nothing while dataLocker is set.
        /// </summary>
        public virtual QuavaNixObjType needOperatorTyp
        {
            get {
                return data.config.workerType;
            }

            set {
                if (dataLocker) return;
                _needOperatorType = value;
            }
        }

        public int needOperatorNum
        {
            get { return _needOperatorNum; }

            set {
                if (dataLocker) return;
                _needOperatorNum = value;
            }
        }

        public int maxUserNum
        {
            get {
                return _maxUserNum;
            }

            set {
                if (dataLocker) return;
                _maxUserNum = value;
            }
        }

        public void AddWaiterChangeListener(SystemDelegate.VoidDelegate onWaiterListChange)
        {
            _onWaiterListChange += onWaiterListChange;
        }

        public void RemoveWaiterChangeListener(SystemDelegate.VoidDelegate onWaiterListChange)
        {
            _onWaiterListChange -= onWaiterListChange;
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers that change it bypass the null cleanup and
        /// the change listener.
        /// </summary>
        public List<QuavaNixPatient> GetPreWaitList()
        {
            return _preWaitList;
        }

        public List<QuavaNixPatient> GetWaitList()
        {
            return _waitList;
        }

        /// <summary>
        /// Returns true while anyone is seated, queued or pre-queued, so only an empty building
        /// reports false.
        /// </summary>
        public override bool DragProtect()
        {
            if (_operators.Count == 0 && _users.Count == 0 && _waitList.Count == 0 && _preWaitList.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Picks the tip icon from the building config's worker type: a nurse icon for Nurse
        /// workers and a doctor icon for any other type.
        /// </summary>
        protected override void OnBehaviorAwake()
        {
            base.OnBehaviorAwake();

            if (noPersonTip != null)
            {
                var ct = BuildingManager.GetInstance().GetBuildingConfig(objType).workerType == QuavaNixObjType.Nurse ? "nurse-p" : "Doctors-gr";
                noPersonTip.sprite = QuavaNixUtility.GetSprite("UI",ct);
            }
        }

        /// <summary>
        /// Hides the no-person tip after the base class lifts the building.
        /// </summary>
        public override void UpBuilding()
        {
            base.UpBuilding();

            if (noPersonTip != null) noPersonTip.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the no-person tip again once the building is put down, because no operator is
        /// seated yet.
        /// </summary>
        public override void DownBuilding(bool ignoreCanBuild = false)
        {
            base.DownBuilding(ignoreCanBuild);
            if (noPersonTip != null) noPersonTip.gameObject.SetActive(true);
        }

        public override void ToServerState(BaseOperationCache.OnOperationComplete onServerStartOver = null)
        {
            // The building is registered with the hospital data before the base server-state
            // switch runs; the completion callback goes only to the registration call.
            HospitalManagerSystem.instance.AddABuildingToData(this, onServerStartOver);
            base.ToServerState();
        }

        public override void StopServerState(BaseOperationCache.OnOperationComplete onServerStopOver = null)
        {
            HospitalManagerSystem.instance.UpABuilding(this, onServerStopOver);
        }

        /// <summary>
        /// Sends YOU_BUILDING_UP, carrying this building, to every operator, user, waiter and
        /// pre-waiter. Each loop runs over a copy so that changes to the live lists during message
        /// handling cannot disturb it. Only the two queue lists are cleared here; the seated lists
        /// keep their entries.
        /// </summary>
        public void ReleaseAllPerson()
        {
            List<QuavaNixCreature> operatorCache = null;

            operatorCache = QuavaNixUtility.CopyList(_operators);

            for (int i = 0; i < operatorCache.Count; i++)
            {
                BehaviorMessageCenter.instance.SendMessage(operatorCache[i], new BehaviorMessageData(BehaviorMsgType.YOU_BUILDING_UP, this));
            }

            operatorCache = QuavaNixUtility.CopyList(_users);

            for (int i = 0; i < operatorCache.Count; i++)
            {
                BehaviorMessageCenter.instance.SendMessage(operatorCache[i], new BehaviorMessageData(BehaviorMsgType.YOU_BUILDING_UP, this));
            }

            List<QuavaNixPatient> patientCache = null;

            patientCache = QuavaNixUtility.CopyList(_waitList);

            for (int i = 0; i < patientCache.Count; i++)
            {
                BehaviorMessageCenter.instance.SendMessage(patientCache[i], new BehaviorMessageData(BehaviorMsgType.YOU_BUILDING_UP, this));
            }

            patientCache = QuavaNixUtility.CopyList(_preWaitList);

            for (int i = 0; i < patientCache.Count; i++)
            {
                BehaviorMessageCenter.instance.SendMessage(patientCache[i], new BehaviorMessageData(BehaviorMsgType.YOU_BUILDING_UP, this));
            }

            _waitList.Clear();
            _preWaitList.Clear();
        }

        /// <summary>
        /// Tells each seated patient that the operator left, iterating a copy of _users for the
        /// same reason as ReleaseAllPerson.
        /// </summary>
        public virtual void TheOperatorGone()
        {
            List<QuavaNixCreature> cache = QuavaNixUtility.CopyList(_users);
            for (int i = 0; i < cache.Count; i++)
            {
                BehaviorMessageCenter.instance.SendMessage(cache[i], new BehaviorMessageData(BehaviorMsgType.YOU_OPERATOR_IS_GONE));
            }
        }

        /// <summary>
        /// Does nothing without an operator. Otherwise only the first operator gets
        /// EXCHANGE_OPERATOR with the new clerk, and then all users hear that the operator is gone.
        /// </summary>
        public virtual void ExchangeOperator(QuavaNixClerk clerk)
        {
            if (_operators.Count == 0)
                return;

            BehaviorMessageCenter.instance.SendMessage(_operators[0], new BehaviorMessageData(BehaviorMsgType.EXCHANGE_OPERATOR, clerk));

            TheOperatorGone();
        }

        /// <summary>
        /// Needs a non-empty wait list, since index 0 is read without a check. It answers true only
        /// when the head of the queue is not yet seated here and the cap for its identity has room.
        /// Unlike TestPersonCanIn it does not check for a free or reachable slot.
        /// </summary>
        public bool TestCanCallPatientIn()
        {
            QuavaNixCreature p = _waitList[0];

            if(occupyData.ContainsKey(p))
            {
                return false;
            }

            if(p.identity == QuavaNixCreature.Identity.Clerk)
            {
                if (!IsOperatorMax())
                {
                    return true;
                }
            }
            else if (p.identity == QuavaNixCreature.Identity.Patient)
            {
                if (!IsUserMax())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 用这个要映射楼层坐标系统！！！
        /// </summary>
        public virtual bool TestPersonCanIn(QuavaNixCreature person)
        {
            // The same slot search as AddAPerson but without side effects, so a true result means
            // an AddAPerson call made right away with the same grid state would succeed.
            if (occupyData.ContainsKey(person))return false;

            if(person.identity == QuavaNixCreature.Identity.Clerk)
            {
                if (!IsOperatorMax())
                {
                    var tmpDataList = GetOperatorInteractionList();
                    for (int i = 0; i < tmpDataList.Count; i++)
                    {
                        // A slot is reachable when at least one of its activate positions, mapped
                        // from this building's coordinates into QuavaNixObjManager's, is passable
                        // on the floor grid.
                        var pathAble = false;

                        if (!isWallBuild)
                        {
                            for (int j = 0; j < tmpDataList[i].activatePos.Count; j++)
                            {
                                var pos = (Vector2i)QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(this,QuavaNixObjManager.instance,tmpDataList[i].activatePos[j]);
                                if (QuavaNixDataManager.instance.IsCanPathThrough(pos))
                                {
                                    pathAble = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            pathAble = true;
                        }

                        // Occupied slots are skipped even when reachable; the first slot that is
                        // both free and reachable decides the answer.
                        if (!tmpDataList[i].isOccupy && pathAble)
                        {
                            return true;
                        }
                    }
                }
            }
            else if (person.identity == QuavaNixCreature.Identity.Patient)
            {
                if (!IsUserMax())
                {
                    // Patient branch: the same search over user slots, limited by IsUserMax
                    // instead of IsOperatorMax.
                    var tmpDataList = GetUserInteractionList();
                    for (int i = 0; i < tmpDataList.Count; i++)
                    {
                        var pathAble = false;

                        if (!isWallBuild)
                        {
                            for (int j = 0; j < tmpDataList[i].activatePos.Count; j++)
                            {
                                var pos = (Vector2i)QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(this, QuavaNixObjManager.instance, tmpDataList[i].activatePos[j]);

                                if (QuavaNixDataManager.instance.IsCanPathThrough(pos))
                                {
                                    pathAble = true;
                                    break;
                                }

                            }
                        }
                        else
                        {
                            pathAble = true;
                        }

                        if (!tmpDataList[i].isOccupy && pathAble)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 用这个要映射楼层坐标系统！！！
        /// </summary>
        public virtual bool AddAPerson(QuavaNixCreature person)
        {
            // A person already seated here is rejected, so a clerk cannot hold two slots in one
            // building.
            if (occupyData.ContainsKey(person)) return false;

            if (person.identity == QuavaNixCreature.Identity.Clerk)
            {
                if (!IsOperatorMax())
                {
                    var tmpDataList = GetOperatorInteractionList();
                    for (int i = 0; i < tmpDataList.Count; i++)
                    {
                        var pathAble = false;

                        if (!isWallBuild)
                        {
                            // Activate positions are tried in list order, and the first passable
                            // one marks the slot as usable; the position itself is not stored.
                            for (int j = 0; j < tmpDataList[i].activatePos.Count; j++)
                            {
                                var pos = (Vector2i)QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(this, QuavaNixObjManager.instance, tmpDataList[i].activatePos[j]);
                                if (QuavaNixDataManager.instance.IsCanPathThrough(pos))
                                {
                                    pathAble = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            pathAble = true;
                        }

                        if (!tmpDataList[i].isOccupy && pathAble)
                        {
                            // The previous building is left before the new values are assigned. If
                            // the old building is of this class, its RemoveAPerson nulls
                            // person.mBuilding and mBuildingInteractionData, and running it later
                            // would wipe the assignments made just below.
                            if (person.mBuilding != null)
                            {
                                person.mBuilding.RemoveAPerson(person);
                            }

                            // The slot, occupyData, the person's back-references and _operators
                            // are all updated together; RemoveAPerson undoes exactly this set.
                            tmpDataList[i].occupier = person;
                            occupyData[person] = tmpDataList[i];
                            person.mBuildingInteractionData = tmpDataList[i];
                            person.mBuilding = this;
                            _operators.Add(person);


                            // The first operator to arrive hides the no-person tip; RemoveAPerson
                            // shows it again when the last one leaves.
                            if (noPersonTip != null) noPersonTip.gameObject.SetActive(false);

                            // In cant_out worker mode, a clerk who takes a slot is bound to this
                            // building as well. Only Doctor-identity people reach this point, and
                            // the cast assumes they are QuavaNixClerk.
                            if (OverviewManager.GetInstance().GetWorkerMv() == WorkerMove.cant_out)
                            {
                                HospitalManagerSystem.instance.BindClerkToBuilding((QuavaNixClerk)person, this);
                            }

                            return true;
                        }
                    }
                }
            }
            else if (person.identity == QuavaNixCreature.Identity.Patient)
            {
                if (!IsUserMax())
                {
                    var tmpDataList = GetUserInteractionList();
                    for (int i = 0; i < tmpDataList.Count; i++)
                    {
                        var pathAble = false;

                        if (!isWallBuild)
                        {
                            for (int j = 0; j < tmpDataList[i].activatePos.Count; j++)
                            {
                                var pos = (Vector2i)QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(this, QuavaNixObjManager.instance, tmpDataList[i].activatePos[j]);

                                if (QuavaNixDataManager.instance.IsCanPathThrough(pos))
                                {
                                    pathAble = true;
                                    break;
                                }

                            }
                        }
                        else
                        {
                            pathAble = true;
                        }

                        if (!tmpDataList[i].isOccupy && pathAble)
                        {
                            // Patients leave their old building in the same order as clerks, for
                            // the same reason.
                            if (person.mBuilding != null)
                            {
                                person.mBuilding.RemoveAPerson(person);
                            }
                            tmpDataList[i].occupier = person;
                            occupyData[person] = tmpDataList[i];
                            person.mBuildingInteractionData = tmpDataList[i];
                            person.mBuilding = this;
                            // Patients go into _users and do not touch the no-person tip or the
                            // clerk binding.
                            _users.Add(person);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// In cant_out worker mode the hospital's clerk bindings for this building are dropped when
        /// it is destroyed, matching BindClerkToBuilding in AddAPerson.
        /// </summary>
        protected override void OnObjDestroy()
        {
            base.OnObjDestroy();

            if (OverviewManager.GetInstance().GetWorkerMv() == WorkerMove.cant_out)
            {
                HospitalManagerSystem.instance.ReleaseBuildingFromBindDic(this);
            }
        }

        /// <summary>
        /// Has no effect for a person not in occupyData. Otherwise it frees the slot, clears both
        /// back-references on the person and removes them from the list for their identity.
        /// </summary>
        public virtual void RemoveAPerson(QuavaNixCreature person)
        {
            if (occupyData.ContainsKey(person))
            {
                occupyData[person].occupier = null;
                occupyData.Remove(person);
                person.mBuildingInteractionData = null;
                person.mBuilding = null;

                if (person.identity == QuavaNixCreature.Identity.Clerk)
                {
                    _operators.Remove(person);

                    // Shows the tip only when the last operator leaves; patients leaving never
                    // change it.
                    if (_operators.Count == 0 && noPersonTip != null)
                        noPersonTip.gameObject.SetActive(true);
                }
                else if (person.identity == QuavaNixCreature.Identity.Patient)
                {
                    _users.Remove(person);
                }
            }
        }

        /// <summary>
        /// Moves a person already seated here to the slot at dataIndex in their identity's list.
        /// mBuilding and the operator and user lists stay unchanged; only the held slot changes. An
        /// index at or beyond the list count throws, because the lists are indexed directly.
        /// </summary>
        public void ChangeAPersonAnimData(QuavaNixCreature person,int dataIndex)
        {
            if (occupyData.ContainsKey(person))
            {
                occupyData[person].occupier = null;
                occupyData.Remove(person);
                person.mBuildingInteractionData = null;

                if (person.identity == QuavaNixCreature.Identity.Clerk)
                {
                    var oData = GetOperatorInteractionList()[dataIndex];
                    oData.occupier = person;
                    occupyData[person] = oData;
                    person.mBuildingInteractionData = oData;
                }
                else if (person.identity == QuavaNixCreature.Identity.Patient)
                {
                    var uData = GetUserInteractionList()[dataIndex];
                    uData.occupier = person;
                    occupyData[person] = uData;
                    person.mBuildingInteractionData = uData;
                }
            }
        }

        public int GetOperatorCount()
        {
            return _operators.Count;
        }

        public int GetUserCount()
        {
            return _users.Count;
        }

        public int GetWaiterCount()
        {
            return _waitList.Count;
        }

        /// <summary>
        /// Counts pre-waiters too; this is the sum that IsTotalWaiterMax compares with the global
        /// queue limit.
        /// </summary>
        public int GetWaiterTotalCount()
        {
            return _waitList.Count + _preWaitList.Count;
        }

        /// <summary>
        /// Sends RE_QUEUE to every waiter whose sitState is Queue, skipping ignoreIndex. With the
        /// default of -1 no index is skipped. Waiters in other sit states are left alone.
        /// </summary>
        public void WaiterReQueue(int ignoreIndex = -1)
        {
            for (int i = 0; i < _waitList.Count; i++)
            {
                if (_waitList[i].sitState == QuavaNixCreature.WaitState.Queue && i != ignoreIndex)
                {
                    BehaviorMessageCenter.instance.SendMessage(_waitList[i], new BehaviorMessageData(BehaviorMsgType.RE_QUEUE, this));
                }
            }
        }

        public List<QuavaNixCreature> GetUserList()
        {
            return _users;
        }

        public List<QuavaNixCreature> GetOperatorList()
        {
            return _operators;
        }

        /// <summary>
        /// Replaces the slot list by reference. A slot that is occupied in the old list stays in
        /// occupyData until RemoveAPerson runs.
        /// </summary>
        public void SetOperatorAction(List<AnimInteraction> actionList)
        {
            _operatorActionList = actionList;
        }

        public void SetUserAction(List<AnimInteraction> actionList)
        {
            _userActionList = actionList;
        }

        public int GetOperatorActionCount()
        {
            return _operatorActionList.Count;
        }

        public int GetUserActionCount()
        {
            return _userActionList.Count;
        }

        public List<AnimInteraction> GetOperatorInteractionList()
        {
            return _operatorActionList;
        }

        public List<AnimInteraction> GetUserInteractionList()
        {
            return _userActionList;
        }

        /// <summary>
        /// An empty slot list counts as fully occupied, because the loop never finds a free slot.
        /// </summary>
        public bool IsAllOperatorInteractionOccupied()
        {
            for (int i = 0; i < _operatorActionList.Count; i++)
            {
                if (!_operatorActionList[i].isOccupy)
                {
                    return false;
                }
            }

            return true;
        }

        public bool IsAllUserInteractionOccupied()
        {
            for (int i = 0; i < _userActionList.Count; i++)
            {
                if (!_userActionList[i].isOccupy)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns null for an index at or past the end; a negative index is not guarded and
        /// throws.
        /// </summary>
        public AnimInteraction GetOperatorInteractionData(int index)
        {
            if (index >= GetOperatorActionCount()) return null;
            return _operatorActionList[index];
        }

        public AnimInteraction GetUserInteractionData(int index)
        {
            if (index >= GetUserActionCount()) return null;
            return _userActionList[index];
        }

        public void AddAOperatorAction(AnimInteraction action)
        {
            _operatorActionList.Add(action);
        }

        /// <summary>
        /// Refuses a removal that would leave fewer slots than needOperatorNum. For example, with 2
        /// slots and needOperatorNum 2, the check 2 - 1 &lt; 2 returns early.
        /// </summary>
        public void RemoveAOperatorAction(AnimInteraction action)
        {
            if (_operatorActionList.Count - 1 < needOperatorNum)
            {
                return;
            }

            _operatorActionList.Remove(action);
        }

        public void AddAUserAction(AnimInteraction action)
        {
            _userActionList.Add(action);
        }

        /// <summary>
        /// Same guard against maxUserNum. With 3 slots and maxUserNum 2, the check 3 - 1 &lt; 2 is
        /// false, so the removal goes ahead.
        /// </summary>
        public void RemoveAUserAction(AnimInteraction action)
        {
            if (_userActionList.Count - 1 < maxUserNum)
            {
                return;
            }

            _userActionList.Remove(action);
        }

        /// <summary>
        /// Counts against needOperatorNum, so that value acts as the operator cap; with
        /// needOperatorNum 0 the building is always full for clerks.
        /// </summary>
        public bool IsOperatorMax()
        {
            return _operators.Count >= needOperatorNum;
        }

        public bool IsUserMax()
        {
            return _users.Count >= _maxUserNum;
        }

        /// <summary>
        /// Drops the newest non-VIP waiter, looking at the pre-wait list first and the wait list
        /// only when the pre-wait list is empty. If the last entry is a VIP nothing happens, even
        /// when an earlier entry is not a VIP. The message sent here carries no building, unlike
        /// ReleaseAllPerson.
        /// </summary>
        public void RemoveLastWaiter()
        {
            QuavaNixPatient lastOne = null;

            if (_preWaitList.Count > 0)
            {
                lastOne = _preWaitList[_preWaitList.Count - 1];
            }
            else if (_waitList.Count > 0)
            {
                lastOne = _waitList[_waitList.Count - 1];
            }

            if (lastOne != null && !lastOne.isVip)
            {
                HospitalManagerSystem.instance.RemoveAPatientFromWaitlist(lastOne);
                BehaviorMessageCenter.instance.SendMessage(lastOne, new BehaviorMessageData(BehaviorMsgType.YOU_BUILDING_UP));
            }
        }

        /// <summary>
        /// Only a patient whose myFollower is null can pre-wait. Null entries are purged first so
        /// that destroyed waiters do not count toward the total.
        /// </summary>
        public bool AddAPreWaiter(QuavaNixPatient user)
        {
            ClearNullFromWaiterList();

            if(user.myFollower == null)
            {
                if (!IsTotalWaiterMax())
                {
                    _preWaitList.Add(user);
                    user.mPreWaitBuilding = this;
                    return true;
                }
            }


            return false;
        }

        /// <summary>
        /// Clears mPreWaitBuilding even when the patient was not in this list; the return value
        /// only tells whether a list entry was removed.
        /// </summary>
        public bool RemoveAPreWaiter(QuavaNixPatient user)
        {
            user.mPreWaitBuilding = null;
            return _preWaitList.Remove(user);
        }

        /// <summary>
        /// The limit is checked on wait plus pre-wait count, so a full pre-wait list also blocks
        /// the real queue.
        /// </summary>
        public bool AddAWaiter(QuavaNixPatient user)
        {
            ClearNullFromWaiterList();

            if (!IsTotalWaiterMax())
            {
                if (user.isVip)
                {
                    // A VIP goes after the last leading VIP. For example, the queue [V1, V2, N1]
                    // gives insertIndex 2 and becomes [V1, V2, new, N1]. WaiterReQueue(2) then
                    // asks every other queuing waiter to move to its new place.
                    var insertIndex = 0;

                    for (; insertIndex < _waitList.Count; insertIndex++)
                    {
                        if (!_waitList[insertIndex].isVip)
                            break;
                    }

                    _waitList.Insert(insertIndex, user);
                    WaiterReQueue(insertIndex);
                }
                else
                {
                    _waitList.Add(user);
                }

                user.mWaitBuilding = this;
                if (_onWaiterListChange != null) _onWaiterListChange();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Walks both lists backwards so that RemoveAt does not shift entries that have not been
        /// checked yet.
        /// </summary>
        public void ClearNullFromWaiterList()
        {
            for (int i = _waitList.Count - 1; i >= 0; i--)
            {
                if(_waitList[i] == null)
                {
                    _waitList.RemoveAt(i);
                }
            }

            for (int i = _preWaitList.Count - 1; i >= 0; i--)
            {
                if (_preWaitList[i] == null)
                {
                    _preWaitList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Fires the change listener even when the patient was not in the list.
        /// </summary>
        public void RemoveAWaiter(QuavaNixPatient waiter)
        {
            _waitList.Remove(waiter);
            waiter.mWaitBuilding = null;

            if (_onWaiterListChange != null) _onWaiterListChange();
        }

        /// <summary>
        /// Checks only the wait list against maxWaitQueueCount and ignores pre-waiters, unlike
        /// IsTotalWaiterMax.
        /// </summary>
        public bool IsWaiterMax()
        {
            if (_maxUserNum == 0) return true;

            ClearNullFromWaiterList();

            return _waitList.Count >= GlobalConfig.GetInstance().maxWaitQueueCount;
        }

        /// <summary>
        /// Example: with maxWaitQueueCount 5, three waiters and two pre-waiters give 5 &gt;= 5, so
        /// AddAWaiter and AddAPreWaiter both refuse.
        /// </summary>
        public bool IsTotalWaiterMax()
        {
            if (_maxUserNum == 0) return true;

            ClearNullFromWaiterList();

            return (_waitList.Count + _preWaitList.Count) >= GlobalConfig.GetInstance().maxWaitQueueCount;
        }

        /// <summary>
        /// Only removes the creature from _operators; its slot, its occupyData entry and its
        /// back-references stay as they are.
        /// </summary>
        public void RemoveAOperator(QuavaNixCreature oprt)
        {
            _operators.Remove(oprt);
        }

        /// <summary>
        /// Needs a non-empty wait list, since index 0 is read and removed without a check.
        /// </summary>
        public QuavaNixCreature WaitListDequeue()
        {
            QuavaNixCreature first = _waitList[0];
            first.mWaitBuilding = null;
            _waitList.RemoveAt(0);
            if (_onWaiterListChange != null) _onWaiterListChange();
            return first;
        }

        /// <summary>
        /// Returns the first passable activate position, checked in list order, after mapping it
        /// into QuavaNixObjManager coordinates. If none is passable the result is Vector2i.zero.
        /// GetWaitPos starts the queue walk from this point.
        /// </summary>
        protected virtual Vector2i GetWaitPoint(bool isClerk)
        {
            var posList = new List<Vector2>();

            if (isClerk)
            {
                for (int i = 0; i < GetOperatorActionCount(); i++)
                {
                    posList = GetOperatorInteractionData(i).activatePos;

                    for (int j = 0; j < posList.Count; j++)
                    {
                        var vec = (Vector2i)QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(this, QuavaNixObjManager.instance, posList[j]);
                        if (QuavaNixDataManager.instance.IsCanPathThrough(vec))
                        {
                            return vec;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < GetUserActionCount(); i++)
                {
                    posList = GetUserInteractionData(i).activatePos;

                    for (int j = 0; j < posList.Count; j++)
                    {
                        var vec = (Vector2i)QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(this, QuavaNixObjManager.instance, posList[j]);
                        if (QuavaNixDataManager.instance.IsCanPathThrough(vec))
                        {
                            return vec;
                        }
                    }
                }
            }

            return Vector2i.zero;
        }

        /// <summary>
        /// index counts only the waiters ahead of person whose sitState is Queue. For example,
        /// [A(Queue), B(seated), C(Queue), person] gives index 2. A person not in the wait list
        /// gets Vector2i.zero, which a failed grid walk also returns. type starts as UpLeft and is
        /// replaced by the direction that _GetCurrentPos settles on.
        /// </summary>
        public Vector2i GetWaitPos(QuavaNixCreature person, out DirectionType type)
        {
            type = DirectionType.UpLeft;

            var index = 0;
            var i = 0;

            for (; i < _waitList.Count; i++)
            {
                if (_waitList[i] == person)
                {
                    break;
                }

                if(_waitList[i].sitState == QuavaNixCreature.WaitState.Queue)
                {
                    ++index;
                }
            }

            if (i == _waitList.Count)
            {
                return Vector2i.zero;
            }
            else
            {
                if (person.identity == QuavaNixCreature.Identity.Clerk)
                {
                    return _GetCurrentPos(GetWaitPoint(true), index, type, out type);
                }
                else if (person.identity == QuavaNixCreature.Identity.Patient)
                {
                    return _GetCurrentPos(GetWaitPoint(false), index, type, out type);
                }
            }

            return Vector2i.zero;
        }

        /// <summary>
        /// Returns an empty string when no operator is seated; otherwise it returns the first
        /// operator's uId.
        /// </summary>
        public virtual string GetOperatorUId()
        {
            if (_operators.Count != 0)
            {
                // Assumes the first operator is a QuavaNixClerk.
                return ((QuavaNixClerk)_operators[0]).data.uId;
            }

            return string.Empty;
        }

        /// <summary>
        /// Each Notice method talks only to the first operator, and does nothing when no operator
        /// is seated or the patient is null.
        /// </summary>
        public virtual void NoticeOperator(QuavaNixPatient person)
        {
            if (_operators.Count != 0 && person != null)
            {
                BehaviorMessageCenter.instance.SendMessage(_operators[0], new BehaviorMessageData(BehaviorMsgType.PATIENT_COME_IN,person));
            }
        }

        /// <summary>
        /// Adds cure experience to the first operator directly, not through a message.
        /// </summary>
        public virtual void NoticeOperatorAddCureExp()
        {
            if (_operators.Count != 0 )
            {
                ((QuavaNixClerk)_operators[0]).AddCureExp();
            }
        }

        public virtual void NoticeOperatorPatientLeave(QuavaNixPatient person)
        {
            if (_operators.Count != 0 && person != null)
            {
                BehaviorMessageCenter.instance.SendMessage(_operators[0], new BehaviorMessageData(BehaviorMsgType.PATIENT_LEAVE,person));
            }
        }

        public virtual void NoticeOperatorCureEnd(QuavaNixCreature person)
        {
            if (_operators.Count != 0 && person != null)
            {
                BehaviorMessageCenter.instance.SendMessage(_operators[0], new BehaviorMessageData(BehaviorMsgType.CURE_END, person));
            }
        }

        /// <summary>
        /// Calls the first operator's AceSkill directly for the patient, instead of sending a
        /// message.
        /// </summary>
        public virtual void NoticeOperatorCheckAce(QuavaNixPatient person)
        {
            if (_operators.Count != 0 && person != null)
            {
                ((QuavaNixClerk)_operators[0]).AceSkill(person);
            }
        }

        /// <summary>
        /// The money object is spawned on the first operator's GameObject; with no operator nothing
        /// is created.
        /// </summary>
        public virtual void PayMoney(KnapsackItem item)
        {
            if (_operators.Count != 0 )
            {
                PayMoney(_operators[0].gameObject, item);
            }
        }

        /// <summary>
        /// Delays the goods object by one second through a coroutine on this building. The parent
        /// is captured when the call is made.
        /// </summary>
        public virtual void GainGoods(KnapsackItem item)
        {
            if (_operators.Count != 0)
            {
                StartCoroutine(DelayGainGoodsMove(_operators[0].gameObject, item));
            }
        }

        IEnumerator DelayGainGoodsMove(GameObject parent,KnapsackItem item)
        {
            yield return new WaitForSeconds(1f);
            QuavaNixGoodsObj.Create(item, parent);
        }

        public virtual void PayMoney(GameObject parent, KnapsackItem item)
        {
            QuavaNixMoneyObj.Create(item.num, parent);
        }

        /// <summary>
        /// Shifts the first operator's current mood by the global success or failure effect.
        /// </summary>
        public virtual void CureEnd(bool isSuccess)
        {
            if (_operators.Count != 0)
            {
                ((QuavaNixClerk)_operators[0]).data.mood.current += isSuccess ? GlobalConfig.GetInstance().cureSuccessMoodEffect : GlobalConfig.GetInstance().cureFailedMoodEffect;
            }
        }

        /// <summary>
        /// ReceptionRoom and the two multi-patient room types get their own pooled behaviours;
        /// every other type uses the normal treatment operation.
        /// </summary>
        public virtual BaseBehavior GetBuildingAI()
        {
            switch (objType)
            {

                case QuavaNixObjType.ReceptionRoom:
                    return PoolManager.instance.GetOrCreateInstance<ReceptionRoomOperation>();
                case QuavaNixObjType.SickRoom:
                case QuavaNixObjType.UltrasonicRoom:
                    return PoolManager.instance.GetOrCreateInstance<MultiTreatmentRoomOperator>();
                default:
                    return PoolManager.instance.GetOrCreateInstance<NormalTreatmentRoomOperation>();
            }
        }

        /// <summary>
        /// Walks from pos one passable neighbour at a time, testing direction values 1 to 4 in
        /// order and skipping a candidate whose inverse equals the inverse of the current facing.
        /// isOut flips on each call, so i drops only on every second step and each queue place is
        /// two cells apart. Trace: i=0 returns the first step, and i=1 steps twice, reaches 0 and
        /// returns the third cell, so place i lands on step 2i+1.
        /// </summary>
        private Vector2i _GetCurrentPos(Vector2i pos,int i, DirectionType type, out DirectionType outType, bool isOut = true)
        {
            isOut = !isOut;
            outType = type;

            for (int j = 1; j < 5; j++)
            {
                Vector2i appendV = pos + QuavaNixUtility.GetDirectionVector((DirectionType)j);

                DirectionType invDirection = QuavaNixUtility.GetInvertDirection((DirectionType)j);

                if (invDirection == QuavaNixUtility.GetInvertDirection(outType))
                {
                    continue;
                }

                if (QuavaNixDataManager.instance.IsCanPathThrough(appendV))
                {
                    // The facing becomes the inverse of the step just taken and is both the result
                    // for this step and the filter for the next call.
                    outType = invDirection;

                    if (i == 0)
                    {
                        return appendV;
                    }
                    else
                    {
                        if (isOut)
                        {
                            --i;
                        }

                        // isOut is passed on after this call flipped it, which is what makes the
                        // decrement alternate between levels.
                        return _GetCurrentPos(appendV,i,outType, out outType, isOut);
                    }

                }
            }

            // A dead end gives Vector2i.zero with facing UpRight, and that result passes up
            // unchanged through every recursive level.
            outType = DirectionType.UpRight;
            return Vector2i.zero;
        }
    }
}
