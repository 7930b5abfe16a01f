/*
 * Schedules a hospital simulation: it matches waiting patients to rooms and idle clerks to
 * buildings that still need operators. Most public methods do not act at once. They wrap a private
 * underscore method in an operation cache and enqueue it, and Update drains that queue every frame
 * before any matching runs, so changes land at one fixed point in the frame. After the drain, and
 * only when no friend visit is in progress, one patient and one idle clerk are examined through
 * round-robin cursors that wrap back to the head of their lists. Two per-type dictionaries list
 * the buildings that can take operators or users. A two-way map binds clerks to buildings for the
 * cant_out worker-move setting.
 */
using System;
using System.Collections.Generic;
using QuavaNix;
using UnityEngine;
using DG.Tweening;
using SystemDelegate;

namespace VirtualHospitalManagerSystem
{
	/// <summary>
	/// Singleton component. Other code reaches it through instance, which Awake assigns.
	/// </summary>
	public class HospitalManagerSystem : MonoBehaviour
	{
		public static HospitalManagerSystem instance;

		/// <summary>
		/// Two-way building/clerk map, filled by _BindClerkToBuilding. _CallClerkToWork reads it
		/// only while the worker-move setting is cant_out: a bound clerk goes only to its own
		/// building, and bound buildings are skipped for other clerks.
		/// </summary>
		private BothwayDictionary<QuavaNixUsefulBuilding, QuavaNixClerk> _bindDic = new BothwayDictionary<QuavaNixUsefulBuilding, QuavaNixClerk>();  //绑定楼跟医生的字典
		/// <summary>
		/// Buildings keyed by the operator type they need, added when needOperatorNum &gt; 0. A key
		/// is dropped when its list empties, so ContainsKey means at least one candidate exists.
		/// _CallClerkToWork sorts these lists in place, so their order changes over time.
		/// </summary>
		private Dictionary<QuavaNixObjType, List<QuavaNixUsefulBuilding>> _noMaxUsefulBuildingForOperator = new Dictionary<QuavaNixObjType, List<QuavaNixUsefulBuilding>>(new FastEnumIntEqualityComparer<QuavaNixObjType>());
		/// <summary>
		/// Buildings keyed by their own objType, added when maxUserNum &gt; 0. Non-VIP patients
		/// look here with their currentProcess, so a process value must equal the objType of the
		/// rooms that serve it.
		/// </summary>
		private Dictionary<QuavaNixObjType, List<QuavaNixUsefulBuilding>> _noMaxUsefulBuildingForUser = new Dictionary<QuavaNixObjType, List<QuavaNixUsefulBuilding>>(new FastEnumIntEqualityComparer<QuavaNixObjType>());
		/// <summary>
		/// Idle clerks in arrival order. _leisureClerkCurrentNode walks this list one node per
		/// frame.
		/// </summary>
		private LinkedList<QuavaNixClerk> _leisureClerk = new LinkedList<QuavaNixClerk>();
		private LinkedListNode<QuavaNixClerk> _leisureClerkCurrentNode;
		/// <summary>
		/// Patients waiting for a room. _waiterCurrentNode walks this list one node per frame, and
		/// a patient is removed once a room accepts a pre-wait reservation.
		/// </summary>
		private LinkedList<QuavaNixPatient> _waiter = new LinkedList<QuavaNixPatient>();
		private LinkedListNode<QuavaNixPatient> _waiterCurrentNode;
		//Cache
		private HashSet<BehaviorTree.CompositeNode> moveAISet = new HashSet<BehaviorTree.CompositeNode>();
		private List<BehaviorTree.CompositeNode> moveAICache = new List<BehaviorTree.CompositeNode>();
		/// <summary>
		/// Deferred operations, run in FIFO order at the start of Update.
		/// </summary>
		private Queue<BaseOperationCache> _operationCache = new Queue<BaseOperationCache>();

		public float callSpaceTime = 0.2f;

		/// <summary>
		/// Set by ClearAllPatient and invoked at the end of ClearAllPatientSync. A second
		/// ClearAllPatient call before the first finishes replaces the earlier callback.
		/// </summary>
		private SystemDelegate.VoidDelegate clearAllPatientDone;

		private void Awake()
		{
			instance = this;
		}

		private void Update()
		{
			// Count is checked again on every pass, so an operation enqueued while another is
			// running executes in this same loop and does not wait a frame.
			while (_operationCache.Count != 0)
			{
				var temp = _operationCache.Dequeue();
				temp.Run();
			}

			// The queue is still drained during a visit; only the matching of patients and clerks
			// pauses.
			if (FriendManager.instance.IsVisiting())	// 处于串门状态
			{
				return;
			}

			_CallPatientToQueueUp();
			_CallClerkToWork();
		}

		/// <summary>
		/// Deferred; the patient joins the waiting list when the queue is next drained.
		/// </summary>
		public void Registering(QuavaNixPatient patient)
		{
			var cache = new OperationCache<QuavaNixPatient>(
				_Registering, patient);
			_operationCache.Enqueue(cache);
		}

		private void _Registering(QuavaNixPatient patient)
		{
			// The patient is queued even when no room can take them. The broadcasts below only
			// inform listeners, and matching keeps retrying on later frames.
			_waiter.AddLast(patient);

			if (QuavaNixDataManager.instance.GetObjListByType(patient.currentProcess) != null && QuavaNixDataManager.instance.GetObjListByType(patient.currentProcess).Count > 0)
			{
				// 如果都满了 通知病人不要等: only a room with places left and its operators present counts
				bool hasEmptyRoom = false;
				foreach (QuavaNixUsefulBuilding item in QuavaNixDataManager.instance.GetObjListByType(patient.currentProcess))
				{
					// A room counts as available only when its waiter total is below the cap and
					// its operator slots are full. If no room qualifies, queue_max is broadcast.
					if (!item.IsTotalWaiterMax() && item.IsOperatorMax())
					{
						hasEmptyRoom = true;
						break;
					}
				}
				if (!hasEmptyRoom)
				{
					EventNotificationCenter.GetInstance().Broadcast<QuavaNixPatient>(MsgType.queue_max.ToString(), patient);
				}
			}
			else      // 没有科室 通知玩家
			{
				EventNotificationCenter.GetInstance().Broadcast<QuavaNixPatient>(MsgEvent.NoDepartment, patient);
			}
		}

		/// <summary>
		/// Handles one patient per call. With N waiters, the cursor visits each in turn, then on
		/// the frame after the last it resets to the head and does nothing else. For example, 3
		/// waiters give A, B, C, reset, A.
		/// </summary>
		private void _CallPatientToQueueUp()
		{
			if (_waiterCurrentNode != null && _waiterCurrentNode.Value != null)
			{
				QuavaNixPatient patient = _waiterCurrentNode.Value;
				// The cursor moves on before the patient is handled, so removing this patient from
				// _waiter below does not leave the cursor on a detached node.
				_waiterCurrentNode = _waiterCurrentNode.Next;
				
				// On the last step, a patient whose configured technology is missing gets a
				// NoScience broadcast and stays in _waiter, so it is checked again on the next
				// pass.
				if(!TechnologyManager.GetInstance().CheckHasThisTechonolgy(patient.data.config.technologyInfo) && patient.IsLastStep())
				{
					EventNotificationCenter.GetInstance().Broadcast<PatientInfo>(MsgEvent.NoScience, patient.data);
				}
				else
				{
					// VIPs draw from every building of the process type in the data manager, not
					// only the non-full ones, and may push out another room's last waiter.
					if (patient.isVip)
					{
						List<QuavaNixObj> list = QuavaNixDataManager.instance.GetObjListByType(patient.currentProcess);
						if (list == null)
						{
							EventNotificationCenter.GetInstance().Broadcast<QuavaNixPatient>(MsgType.queue_max.ToString(), patient);
						}
						else                            // 找任意一个可就诊的房间
						{
							// The predicate returns true for entries that are not useful
							// buildings, have no data, have no operator, or are not in Normal
							// state.
							var canUserBuildings = QuavaNixUtility.CopyList<QuavaNixObj>(list, obj =>
							{
								var building = obj as QuavaNixUsefulBuilding;
								if (building == null || building.data == null || building.GetOperatorCount() == 0 || building.data.currentState != QuavaNixObjState.Normal)
									return true;
								else
									return false;
							});
							if (canUserBuildings.Count == 0)
							{
								EventNotificationCenter.GetInstance().Broadcast<QuavaNixPatient>(MsgType.queue_max.ToString(), patient);
							}
							else
							{
								// Orders by load, meaning waiters plus current users, smallest
								// first. List.Sort is not stable, so buildings with equal load may
								// come out in either order.
								canUserBuildings.Sort((a, b) =>
								{
									int aCount = (a as QuavaNixUsefulBuilding).GetWaiterTotalCount() + (a as QuavaNixUsefulBuilding).GetUserCount();
									int bCount = (b as QuavaNixUsefulBuilding).GetWaiterTotalCount() + (b as QuavaNixUsefulBuilding).GetUserCount();
									if (aCount > bCount) return 1;
									else if (aCount < bCount) return -1;
									else return 0;
								});

								List<QuavaNixUsefulBuilding> countSortedList = new List<QuavaNixUsefulBuilding>();
								countSortedList.Add(canUserBuildings[0] as QuavaNixUsefulBuilding);

								// 如果有当前排队人数与首个住院最少的房间相同的房间，则创建一个存储快列。
								var countSortCount = (canUserBuildings[0] as QuavaNixUsefulBuilding).GetWaiterTotalCount();
								for (int i = 1; i < canUserBuildings.Count; i++)
								{
									var tempCount = (canUserBuildings[i] as QuavaNixUsefulBuilding).GetWaiterTotalCount();
									if (countSortCount == tempCount)
									{
										countSortedList.Add(canUserBuildings[i] as QuavaNixUsefulBuilding);
									}
									else
									{
										break;
									}
								}

								// Within the tie group, the room nearest the patient's minomexPos
								// is tried first.
								if (countSortedList.Count > 1)
								{
									countSortedList.Sort((a, b) =>
									{
										float aDistance = Vector2.Distance(patient.minomexPos, (a as QuavaNixUsefulBuilding).minomexPos);
										float bDistance = Vector2.Distance(patient.minomexPos, (b as QuavaNixUsefulBuilding).minomexPos);
										if (aDistance > bDistance) return 1;
										else if (aDistance < bDistance) return -1;
										else return 0;
									});
								}

								for (int i = 0; i < countSortedList.Count; i++)
								{
									// 缓存区预定等候
									var targetBuilding = countSortedList[i];
									// A VIP makes space in a full room by removing that room's
									// last waiter before reserving a place.
									if (targetBuilding.IsTotalWaiterMax())	// 满员的情况下，将最后一个 done 标记
									{
										targetBuilding.RemoveLastWaiter();
									}
									// If every candidate refuses the pre-wait reservation, the
									// patient stays in _waiter and is tried again on a later pass.
									if (targetBuilding.AddAPreWaiter(patient))
									{
										// waiting
										_waiter.Remove(patient);
										BehaviorTree.BehaviorMessageCenter.instance.SendMessage(patient,
											new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.TO_BUILDING_SIDE_THEN_ASK_FOR_QUEUE, targetBuilding));
										break;
									}
								}
							}
						}
					}
					else
					{
						// If no user building exists for this process type, nothing happens and no
						// broadcast is sent; the patient simply keeps waiting.
						if (_noMaxUsefulBuildingForUser.ContainsKey(patient.currentProcess))
						{
							List<QuavaNixUsefulBuilding> data = _noMaxUsefulBuildingForUser[patient.currentProcess];

							// Filtering works on a copy, so removing unstaffed rooms does not
							// change the shared dictionary list.
							var copyedData = QuavaNixUtility.CopyList<QuavaNixUsefulBuilding>(data);

							for (int i = 0; i < copyedData.Count; i++)
							{
								if (copyedData[i].GetOperatorCount() == 0)
								{
									copyedData.RemoveAt(i);
									// Step the index back so the element shifted into slot i is
									// also checked.
									i--;
								}
							}

							if (copyedData.Count == 0)
							{
								EventNotificationCenter.GetInstance().Broadcast<QuavaNixPatient>(MsgType.queue_max.ToString(), patient);
							}
							else
							{
								copyedData.Sort((a, b) =>
								{
									int aCount = a.GetWaiterTotalCount() + a.GetUserCount();
									int bCount = b.GetWaiterTotalCount() + b.GetUserCount();
									if (aCount > bCount) return 1;
									else if (aCount < bCount) return -1;
									else return 0;
								});

								List<QuavaNixUsefulBuilding> countSortedList = new List<QuavaNixUsefulBuilding>();
								countSortedList.Add(copyedData[0]);

								// 如果有当前排队人数与首个住院最少的房间相同的房间，则创建一个存储快列。
								var countSortCount = copyedData[0].GetWaiterTotalCount();
								for (int i = 1; i < copyedData.Count; i++)
								{
									var tempCount = copyedData[i].GetWaiterTotalCount();
									if (countSortCount == tempCount)
									{
										countSortedList.Add(copyedData[i]);
									}
									else
									{
										break;
									}
								}

								if (countSortedList.Count > 1)
								{
									countSortedList.Sort((a, b) =>
									{
										float aDistance = Vector2.Distance(patient.minomexPos, a.minomexPos);
										float bDistance = Vector2.Distance(patient.minomexPos, b.minomexPos);
										if (aDistance > bDistance) return 1;
										else if (aDistance < bDistance) return -1;
										else return 0;
									});
								}

								// Unlike the VIP path, no waiter is displaced here; full rooms are
								// expected to refuse AddAPreWaiter.
								for (int i = 0; i < countSortedList.Count; i++)
								{
									if (countSortedList[i].AddAPreWaiter(patient))
									{
										// waiting
										_waiter.Remove(patient);
										BehaviorTree.BehaviorMessageCenter.instance.SendMessage(patient,
											new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.TO_BUILDING_SIDE_THEN_ASK_FOR_QUEUE, countSortedList[i]));
										break;
									}
								}
							}
						}
					}
				}
				
			}
			else
			{
				// The cursor is null either at the end of the list or when the list is empty. It
				// restarts from the head, which stays null while the list is empty.
				_waiterCurrentNode = _waiter.First;
			}
		}

		/// <summary>
		/// Deferred; see _CallAWaiterIn.
		/// </summary>
		public void CallAWaiterIn(QuavaNixUsefulBuilding building)
		{
			var cache = new OperationCache<QuavaNixUsefulBuilding>(
				_CallAWaiterIn, building);
			_operationCache.Enqueue(cache);
		}

		/// <summary>
		/// Takes the head of the building's wait list, seats it in the building unless it is
		/// already sitting, and sends it to be cured. WaiterReQueue then reorganises the remaining
		/// waiters. The dequeued waiter is used without a check, so call this only when the
		/// building has one.
		/// </summary>
		public void _CallAWaiterIn(QuavaNixUsefulBuilding building)
		{
			QuavaNixCreature waiter = building.WaitListDequeue();
			if (waiter.sitState != QuavaNixCreature.WaitState.Sit)
				building.AddAPerson(waiter);
			BehaviorTree.BehaviorMessageCenter.instance.SendMessage(waiter,
				new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.TO_BUILDING_CURE, building));
			building.WaiterReQueue();
		}

		/// <summary>
		/// Runs at once rather than being queued. It detaches the patient from its wait building,
		/// which is then requeued, from its pre-wait reservation, and from the global waiting list.
		/// </summary>
		public void RemoveAPatientFromWaitlist(QuavaNixPatient patient, bool dontAddAnyway = false)
		{
			if (patient.mWaitBuilding != null)
			{
				var building = patient.mWaitBuilding;
				building.RemoveAWaiter(patient);
				building.WaiterReQueue();
			}
			if (patient.mPreWaitBuilding != null)
			{
				var building = patient.mPreWaitBuilding;
				building.RemoveAPreWaiter(patient);
			}
			_waiter.Remove(patient);
		}

		public void StopAllAI()
		{
			var cache = new OperationCache(() => {
				_StopAllAI();
			});
			_operationCache.Enqueue(cache);
		}

		/// <summary>
		/// Stops the object manager's coroutines, bans new patient spawns, and switches off AI on
		/// every Person object. It returns early when no Person list exists.
		/// </summary>
		private void _StopAllAI()
		{
			QuavaNixObjManager.instance.StopAllCoroutines();
			PatientManager.banPatientSpawn = true;
			List<QuavaNixObj> dataSource = QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Person);
			if (dataSource == null)
				return;
			foreach (var item in dataSource)
			{
				(item as QuavaNixCreature).ChangedAIState(false);
			}
		}

		public void AddAClerkToLeisure(QuavaNixClerk clerk, BaseOperationCache.OnOperationComplete onComplete = null)
		{
			var cache = new OperationCache<QuavaNixClerk>(_AddAClerkToLeisure, clerk) {
				onOperationComplete = onComplete
			};
			_operationCache.Enqueue(cache);
		}

		private void _AddAClerkToLeisure(QuavaNixClerk clerk)
		{
			// The clerk joins the tail and is reached by the _CallClerkToWork cursor on a later
			// frame.
			_leisureClerk.AddLast(clerk);
		}

		#region GM

		// 面板医生心情值满
		public void MaxAllClerkMoodEnergy()
		{
			var cache = new OperationCache(() => { _MaxAllClerkMoodEnergy(); });
			_operationCache.Enqueue(cache);
		}

		private void _MaxAllClerkMoodEnergy()
		{
			// Energy is raised by a fixed amount rather than set to a limit, so it can go past any
			// normal maximum.
			var clerkList = ClerkManager.GetInstance().GetAllClerkInfo();
			foreach (var clerk in clerkList)
			{
				clerk.mood.ToMax();
				clerk.energy += 9999;
			}
		}

		public void KillAllEmergencyPaitnet()
		{
			var cache = new OperationCache( () => { _KillAllEmergencyPaitnet(); });
			_operationCache.Enqueue(cache);
		}

		public void _KillAllEmergencyPaitnet()
		{
			// Only entries with both health info and a scene patient are counted and marked dead
			// with EmergencyTimeout. The broadcast sends that count and the config id of the
			// list's first entry, and it reads the list before ClearEmergencyPatient empties it.
			var emergencyPatient = PatientManager.GetInstance().GetEmergencyPatient();
			int index = 0;
			foreach (var patient in emergencyPatient)
			{
				if (patient.healthInfo != null && patient.patient != null)
				{
					index ++;
					patient.RegisterDieReason(HealthInfo.DieReason.EmergencyTimeout);
					patient.healthInfo.UpdateState(QuavaNixObjState.Dead);
				}
			}

			if (index > 0)
			{
				EventNotificationCenter.GetInstance()
					.Broadcast<int, int>(MsgType.Emergency_Timeout.ToString(), 
						index,
						PatientManager.GetInstance().GetEmergencyPatient()[0].config.id);
			}
			PatientManager.GetInstance().ClearEmergencyPatient();
		}

		/// <summary>
		/// 销毁所有垃圾
		/// </summary>
		public void CleanAllGarbage()
		{
			var cache = new OperationCache(_CleanAllGarbage);
			_operationCache.Enqueue(cache);
		}

		/// <summary>
		/// Garbage and Shit objects are both handled as Garbage: each releases the people attached
		/// to it, then is marked for deletion.
		/// </summary>
		private void _CleanAllGarbage()
		{
			// clean all garbage
			var garbageList = QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Garbage);
			if (garbageList != null)
			{
				foreach (var gar in garbageList)
				{
					Garbage garbage = gar as Garbage;
					garbage.ReleaseAllPerson();
					garbage.data.UpdateState(QuavaNixObjState.Delete);
				}
			}
			// clean all shit
			garbageList = QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Shit);
			if (garbageList != null)
			{
				foreach (var gar in garbageList)
				{
					Garbage garbage = gar as Garbage;
					garbage.ReleaseAllPerson();
					garbage.data.UpdateState(QuavaNixObjState.Delete);
				}
			}
		}
		/// <summary>
		/// 销毁所有火
		/// </summary>
		public void CleanAllFire()
		{
			var cache = new OperationCache(_CleanAllFire);
			_operationCache.Enqueue(cache);
		}
		private void _CleanAllFire()
		{
			// clean all fire
			var fireList = QuavaNixUtility.CopyList<QuavaNixObj>(QuavaNixDataManager.instance.GetObjListByType (QuavaNixObjType.Fire));

			if (fireList == null) 
			{
				return;
			}

			for (int i = 0; i < fireList.Count; i++) 
			{	
				Fire fire = (Fire)fireList [i];
				if (!fire._isDeleting) 
				{
					fire.data.UpdateState (QuavaNixObjState.Delete);
				}
			}
		}

		public void RemoveAClerkFromLeisure(QuavaNixClerk clerk)
		{
			var cache = new OperationCache<QuavaNixClerk>(_RemoveAClerkFromLeisure, clerk);
			_operationCache.Enqueue(cache);
		}

		/// <summary>
		/// List.Remove drops the first node holding this clerk. The node is detached before its
		/// Next is read, and a detached LinkedListNode reports Next as null, so a cursor on this
		/// clerk ends up null and the next _CallClerkToWork restarts from the head.
		/// </summary>
		private void _RemoveAClerkFromLeisure(QuavaNixClerk clerk)
		{
			_leisureClerk.Remove(clerk);
			if (_leisureClerkCurrentNode != null && _leisureClerkCurrentNode.Value == clerk)
			{
				_leisureClerkCurrentNode = _leisureClerkCurrentNode.Next;
			}
		}

		public void AskClerkStopWork(QuavaNixClerk clerk, BaseOperationCache.OnOperationComplete onComplete = null)
		{
			var cache = new OperationCache<QuavaNixClerk>(_AskClerkStopWork, clerk) {
				onOperationComplete = onComplete
			};
			_operationCache.Enqueue(cache);
		}

		/// <summary>
		/// Takes the clerk out of the idle rotation, tells its building the operator has gone,
		/// sends STOP_WORK, then clears the clerk's other pending behavior messages.
		/// </summary>
		private void _AskClerkStopWork(QuavaNixClerk clerk)
		{
			_RemoveAClerkFromLeisure(clerk);
			if (clerk.mBuilding != null)
			{
				clerk.mBuilding.TheOperatorGone();
			}
			BehaviorTree.BehaviorMessageCenter.instance.SendMessage(clerk,
				new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.STOP_WORK));
			BehaviorTree.BehaviorMessageCenter.instance.ClearSomePersonMsg(clerk);
		}

		public void UpAClerk(QuavaNixClerk clerk, BaseOperationCache.OnOperationComplete onComplete = null)
		{
			var cache = new OperationCache<QuavaNixClerk>(_UpAClerk, clerk) {
				onOperationComplete = onComplete
			};
			_operationCache.Enqueue(cache);
		}

		/// <summary>
		/// Detaches the clerk from the idle list and from its building's people. Under cant_out it
		/// also releases the binding immediately, so the binding is gone before this operation
		/// returns.
		/// </summary>
		private void _UpAClerk(QuavaNixClerk clerk)
		{
			_RemoveAClerkFromLeisure(clerk);
			if (clerk.mBuilding != null)
			{
				var building = clerk.mBuilding;
				building.TheOperatorGone();
				building.RemoveAPerson(clerk);

				if (OverviewManager.GetInstance().GetWorkerMv() == WorkerMove.cant_out)
					instance.ReleaseClerkFromBuilding(clerk, true);
			}
		}

		public void FireAWorker(QuavaNixClerk clerk)
		{
			var cache = new OperationCache<QuavaNixClerk>(_FireAWorker, clerk);
			_operationCache.Enqueue(cache);
		}

		/// <summary>
		/// Removes the clerk's record from ClerkManager before the scene cleanup, then sends the
		/// fired message last. Unlike _UpAClerk, this does not call RemoveAPerson on the building.
		/// </summary>
		private void _FireAWorker(QuavaNixClerk clerk)
		{
			ClerkManager.GetInstance().RemoveAClerk(clerk.data.uId);
			
			_RemoveAClerkFromLeisure(clerk);
			if (clerk.mBuilding != null)
			{
				clerk.mBuilding.TheOperatorGone();
				if (OverviewManager.GetInstance().GetWorkerMv() == WorkerMove.cant_out)
					instance.ReleaseClerkFromBuilding(clerk, true);
			}
			BehaviorTree.BehaviorMessageCenter.instance.SendMessage(clerk,
				new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.OOPS_YOU_BE_FIRED));
		}

		public void ChangeWaiterIndex(QuavaNixPatient patient, int index, BaseOperationCache.OnOperationComplete onComplete = null)
		{
			var cache = new OperationCache<QuavaNixPatient, int>( _ChangeWaiterIndex,
				patient, index) {
				onOperationComplete = onComplete
			};
			_operationCache.Enqueue(cache);
		}

		/// <summary>
		/// The index applies after the patient has been removed. Example: [A, B, C] with A moved to
		/// 2 becomes [B, C] and then [B, C, A]. Index 3 there would make List.Insert throw. A
		/// patient not found in the list leaves it unchanged.
		/// </summary>
		private void _ChangeWaiterIndex(QuavaNixPatient patient, int index)
		{
			if (patient.mWaitBuilding != null)
			{
				var list = patient.mWaitBuilding.GetWaitList();
				int objIndex = list.IndexOf(patient);
				if (objIndex != -1)
				{
					list.RemoveAt(objIndex);
					list.Insert(index, patient);
				}
			}
		}
		#endregion
		
		#region UsefulBuliding Area

		public void ClerkDownToBuilding(QuavaNixClerk clerk, QuavaNixUsefulBuilding building, BaseOperationCache.OnOperationComplete onComplete = null)
		{
			var cache = new OperationCache<QuavaNixClerk, QuavaNixUsefulBuilding>( _ClerkDownToBuilding,
				clerk, building) {
				onOperationComplete = onComplete
			};
			_operationCache.Enqueue(cache);
		}

		/// <summary>
		/// If the building has a free operator slot, the clerk is added and goes down into it. A
		/// full building instead swaps its operator through ExchangeOperator.
		/// </summary>
		private void _ClerkDownToBuilding(QuavaNixClerk clerk, QuavaNixUsefulBuilding building)
		{
			if (!building.IsOperatorMax())
			{
				building.AddAPerson(clerk);
				clerk.ActuallyDown();
			}
			else	// exchange
			{
				building.ExchangeOperator(clerk);
			}
		}

		public void ClerkDownToStudy(QuavaNixClerk clerk, StudyRoom building)
		{
			var cache = new OperationCache<QuavaNixClerk, StudyRoom>( _ClerkDownToStudy,
				clerk, building);
			_operationCache.Enqueue(cache);
		}

		/// <summary>
		/// A full study room leaves the clerk where they are.
		/// </summary>
		private void _ClerkDownToStudy(QuavaNixClerk clerk, StudyRoom building)
		{
			if (!building.IsOperatorMax())
			{
				building.AddAPerson(clerk);
				clerk.ActuallyDownToStudy();
			}
		}

		/// <summary>
		/// The guards are checked when this is called, even if the binding itself is queued. Only
		/// diagnosis and treatment rooms with data and config are bound.
		/// </summary>
		public void BindClerkToBuilding(QuavaNixClerk clerk, QuavaNixUsefulBuilding build, bool immediately = false)
		{
			if (build.data == null) return;
			if (build.data.config == null) return;
			if (build.data.config.groupType != BuildGroupType.DiagnosisRoom && build.data.config.groupType != BuildGroupType.TreatmentRoom) return;
			if (immediately)
			{
				_BindClerkToBuilding(clerk, build);
			}
			else
			{
				var cache = new OperationCache<QuavaNixClerk, QuavaNixUsefulBuilding>( _BindClerkToBuilding,
					clerk, build);
				_operationCache.Enqueue(cache);
			}
		}

		private void _BindClerkToBuilding(QuavaNixClerk clerk, QuavaNixUsefulBuilding build)
		{
			// A Witcher is bound through its youBody clerk, so later lookups have to use that
			// clerk.
			if (clerk is Witcher)
				clerk = (clerk as Witcher).youBody;
			_bindDic.SafeAdd(build, clerk);
		}

		public void ReleaseClerkFromBuilding(QuavaNixClerk clerk, bool immediately = false)
		{
			if (immediately)
			{
				_ReleaseClerkFromBuilding(clerk);
			}
			else
			{
				var cache = new OperationCache<QuavaNixClerk>(_ReleaseClerkFromBuilding, clerk);
				_operationCache.Enqueue(cache);
			}
		}

		private void _ReleaseClerkFromBuilding(QuavaNixClerk clerk)
		{
			_bindDic.Remove(clerk);
		}

		public void ReleaseBuildingFromBindDic(QuavaNixUsefulBuilding building, bool immediately = false)
		{
			if (immediately)
			{
				_ReleaseBuildingFromBindDic(building);
			}
			else
			{
				var cache = new OperationCache<QuavaNixUsefulBuilding>(_ReleaseBuildingFromBindDic, building);
				_operationCache.Enqueue(cache);
			}
		}

		private void _ReleaseBuildingFromBindDic(QuavaNixUsefulBuilding building)
		{
			_bindDic.Remove(building);
		}

		public void ClearBindMap(bool immediately = false)
		{
			if (immediately)
			{
				_ClearBindMap();
			}
			else
			{
				var cache = new OperationCache(_ClearBindMap);
				_operationCache.Enqueue(cache);
			}
		}

		private void _ClearBindMap()
		{
			_bindDic.Clear();
		}

		public void BindAllClerkCurrentBuilding(bool immediately = false)
		{
			if (immediately)
			{
				_BindAllClerkCurrentBuilding();
			}
			else
			{
				var cache = new OperationCache(_BindAllClerkCurrentBuilding);
				_operationCache.Enqueue(cache);
			}
		}

		/// <summary>
		/// Rebinds every doctor and nurse that currently has a building. It binds immediately
		/// because it is either already running inside a drained operation or was asked to run at
		/// once.
		/// </summary>
		private void _BindAllClerkCurrentBuilding()
		{
			var clerkInfos = ClerkManager.GetInstance().GetClerkInfoList(ClerkType.Doctor);
			for (int i = 0; i < clerkInfos.Count; ++i)
			{
				var temp = clerkInfos[i].clerk;
				if (temp != null && temp.mBuilding != null)
				{
					BindClerkToBuilding(temp, temp.mBuilding, true);
				}
			}

			clerkInfos = ClerkManager.GetInstance().GetClerkInfoList(ClerkType.Nurse);
			for (int i = 0; i < clerkInfos.Count; ++i)
			{
				var temp = clerkInfos[i].clerk;
				if (temp != null && temp.mBuilding != null)
				{
					BindClerkToBuilding(temp, temp.mBuilding, true);
				}
			}
		}
		#endregion

		// 医生去 穿着白大褂的智能水母 处工作
		private void _CallClerkToWork()
		{
			if (_leisureClerkCurrentNode != null && _leisureClerkCurrentNode.Value != null)
			{
				QuavaNixClerk clerk = _leisureClerkCurrentNode.Value;
				_leisureClerkCurrentNode = _leisureClerkCurrentNode.Next;

				// Under cant_out, a bound clerk is sent only to its bound building, and only while
				// that building is Normal and accepts them. Otherwise the clerk just waits.
				if (OverviewManager.GetInstance().GetWorkerMv() == WorkerMove.cant_out && _bindDic.ContainsVKey(clerk))	//绑定
				{
					if (_bindDic.GetValueByVkey(clerk).data.currentState == QuavaNixObjState.Normal)
					{
						if (_bindDic.GetValueByVkey(clerk).AddAPerson(clerk))
						{
							_leisureClerk.Remove(clerk);
							BehaviorTree.BehaviorMessageCenter.instance.SendMessage(clerk,
								new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.TO_BUILDING_WORK, _bindDic.GetValueByVkey(clerk)));
						}
					}
				}
				else
				{
					// Clerk types are mapped to a shared type so that every clerk of one kind
					// searches the same operator-building list.
					var newType = QuavaNixUtility.ExchangeClerkTypeToCommonClerkType(clerk.objType);
					if (_noMaxUsefulBuildingForOperator.ContainsKey(newType))
					{
						List<QuavaNixUsefulBuilding> dataSource = _noMaxUsefulBuildingForOperator[newType];

						// Sorts the shared dictionary list in place, nearest to this clerk first.
						// The list's order therefore follows the last clerk served.
						dataSource.Sort((a, b) =>
						{
							float aDistance = Vector2.Distance(clerk.minomexPos, a.minomexPos);
							float bDistance = Vector2.Distance(clerk.minomexPos, b.minomexPos);
							if (aDistance > bDistance) return 1;
							else if (aDistance < bDistance) return -1;
							else return 0;
						});

						for (int i = 0; i < dataSource.Count; ++i)
						{
							// Under cant_out, a building bound to any clerk is kept for that
							// clerk.
							if (OverviewManager.GetInstance().GetWorkerMv() == WorkerMove.cant_out && _bindDic.ContainsTKey(dataSource[i]))
								continue;

							if (dataSource[i].AddAPerson(clerk))
							{
								_leisureClerk.Remove(clerk);
								BehaviorTree.BehaviorMessageCenter.instance.SendMessage(clerk,
									new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.TO_BUILDING_WORK, dataSource[i]));
								break;
							}
						}
					}
				}
			}
			else
			{
				_leisureClerkCurrentNode = _leisureClerk.First;
			}
		}


		/// <summary>
		/// Runs at once. A person standing in a cell that the building's check set covers is moved
		/// to the nearest pathable cell in a ring one tile outside the footprint. Every person
		/// parented directly to the object manager, moved or not, is told the path blockers
		/// changed.
		/// </summary>
		public void MoveAIRestart(QuavaNixBuilding building)
		{
			if (QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Person) == null) return;
			var checkCoveredPos = building.GetCheckPosCoveredSet();
			foreach (QuavaNixCreature quavaNixCreature in QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Person))
			{
				if (quavaNixCreature.depthParent == QuavaNixObjManager.instance)
				{
					if (checkCoveredPos.Contains(quavaNixCreature.gridPos))
					{
						List<Vector2i> sortPos = new List<Vector2i>();
						// Example: gridPos (5,5) and objSize (2,3) give useSize (4,5) and origin
						// (4,4). The top and bottom rows cover x 4 to 7 at y 4 and y 8, and the
						// sides cover y 5 to 7 at x 4 and x 7, for 14 cells.
						var useSize = (Vector2i)building.objSize + new Vector2i(2, 2);
						var builGridPos = building.gridPos - Vector2i.one;
						for (int i = 0; i < useSize.x; i++)
						{
							sortPos.Add(new Vector2i(builGridPos.x + i, builGridPos.y));
							sortPos.Add(new Vector2i(builGridPos.x + i, builGridPos.y + useSize.y - 1));
						}

						for (int i = 1; i < useSize.y - 1; i++)
						{
							sortPos.Add(new Vector2i(builGridPos.x, builGridPos.y + i));
							sortPos.Add(new Vector2i(builGridPos.x + useSize.x - 1, builGridPos.y + i));
						}

						sortPos.Sort((a, b) =>
						{
							float aDistance = Vector2i.Distance(a, quavaNixCreature.gridPos);
							float bDistance = Vector2i.Distance(b, quavaNixCreature.gridPos);
							if (aDistance > bDistance) return 1;
							else if (aDistance < bDistance) return -1;
							else return 0;
						});

						// If no ring cell can be passed through, the person's position is left
						// unchanged.
						for (int i = 0; i < sortPos.Count; i++)
						{
							if (QuavaNixDataManager.instance.IsCanPathThrough(sortPos[i]))
							{
								quavaNixCreature.minomexPos = sortPos[i];
								break;
							}
						}
					}
					BehaviorTree.BehaviorMessageCenter.instance.SendMessage(quavaNixCreature,
						new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.ON_PATH_BLOCKER_CHANGE));
				}
			}
		}

		//建造效果
		public void AddABuildingToData(QuavaNixUsefulBuilding building, BaseOperationCache.OnOperationComplete onOperationCompleteFunc = null)
		{
			var cache = new OperationCache<QuavaNixUsefulBuilding>(_AddABuildingToData, building) {
				onOperationComplete = onOperationCompleteFunc
			};
			_operationCache.Enqueue(cache);
		}

		/// <summary>
		/// A building can be listed for both operators and users.
		/// </summary>
		private void _AddABuildingToData(QuavaNixUsefulBuilding building)
		{
			if (building.needOperatorNum > 0) //需要工作人员
			{
				_AddAOperatorBuildingToData(building);
            }
			if (building.maxUserNum > 0)  //需要接待
			{
				_AddAUserBuildingToData(building);
			}
		}


		public void RemoveABuildingFromData(QuavaNixUsefulBuilding building, BaseOperationCache.OnOperationComplete onComplete = null)
		{
			var cache = new OperationCache<QuavaNixUsefulBuilding>(_RemoveABuildingFromData, building)
			{
				onOperationComplete = onComplete
			};
			_operationCache.Enqueue(cache);
		}

		/// <summary>
		/// Removes the building from both dictionaries and drops any list that empties, so the
		/// ContainsKey checks used by matching stay meaningful.
		/// </summary>
		public void _RemoveABuildingFromData(QuavaNixUsefulBuilding building)
		{
			if (_noMaxUsefulBuildingForOperator.ContainsKey(building.needOperatorTyp))
			{
				_noMaxUsefulBuildingForOperator[building.needOperatorTyp].Remove(building);
				if (_noMaxUsefulBuildingForOperator[building.needOperatorTyp].Count == 0)
				{
					_noMaxUsefulBuildingForOperator.Remove(building.needOperatorTyp);
				}
			}
			if (_noMaxUsefulBuildingForUser.ContainsKey(building.objType))
			{
				_noMaxUsefulBuildingForUser[building.objType].Remove(building);
				if (_noMaxUsefulBuildingForUser[building.objType].Count == 0)
				{
					_noMaxUsefulBuildingForUser.Remove(building.objType);
				}
			}
		}

		public void AddAOperatorBuildingToData(QuavaNixUsefulBuilding building)
		{
			var cache = new OperationCache<QuavaNixUsefulBuilding>(_AddAOperatorBuildingToData, building);
			_operationCache.Enqueue(cache);
		}

		/// <summary>
		/// The first building of a type creates that type's list.
		/// </summary>
		private void _AddAOperatorBuildingToData(QuavaNixUsefulBuilding building)
		{
			if (_noMaxUsefulBuildingForOperator.ContainsKey(building.needOperatorTyp))
			{
				_noMaxUsefulBuildingForOperator[building.needOperatorTyp].Add(building);
			}
			else
			{
				var newList = new List<QuavaNixUsefulBuilding>();
				newList.Add(building);
				_noMaxUsefulBuildingForOperator.Add(building.needOperatorTyp, newList);
			}
		}

		public void KickOutAPatient(QuavaNixPatient patient)
		{
			var cache = new OperationCache<QuavaNixPatient>(_KickOutAPatient, patient);
			_operationCache.Enqueue(cache);
		}

		/// <summary>
		/// Detaches the patient from the global queue, its wait building (then requeued) and its
		/// pre-wait reservation before its AI is told to leave.
		/// </summary>
		private void _KickOutAPatient(QuavaNixPatient patient)
		{
			_waiter.Remove(patient);

			if (patient.mWaitBuilding != null)
			{
				var building = patient.mWaitBuilding;
				building.RemoveAWaiter(patient);
				building.WaiterReQueue();
			}
			if (patient.mPreWaitBuilding != null)
			{
				var building = patient.mPreWaitBuilding;
				building.RemoveAPreWaiter(patient);
			}

			BehaviorTree.BehaviorMessageCenter.instance.SendMessage(patient, new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.YOU_FUCK_OFF));
		}

		//屎坑爆炸
		public void SurpriseBaby(QuavaNixPatient patient)
		{
			_waiter.Remove(patient);

			if (patient.mWaitBuilding != null)
			{
				var building = patient.mWaitBuilding;
				building.RemoveAWaiter(patient);
				building.WaiterReQueue();
			}
			if (patient.mPreWaitBuilding != null)
			{
				var building = patient.mPreWaitBuilding;
				building.RemoveAPreWaiter(patient);
			}

			BehaviorTree.BehaviorMessageCenter.instance.SendMessage(patient, new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.YOU_FUCK_OFF));
		}

		/// <summary>
		/// 同步执行
		/// </summary>
		public void ClearAllPatient(SystemDelegate.VoidDelegate onComplete = null)
		{
			// The work runs in a chain. It is queued here, _ClearAllPatient bans spawning and
			// starts the cloud transition, and ClearAllPatientSync runs when PlayForward calls
			// back.
			clearAllPatientDone = onComplete;
			var cache = new OperationCache(_ClearAllPatient);
			_operationCache.Enqueue(cache);
		}

		private void _ClearAllPatient()
		{
			PatientManager.banPatientSpawn = true;
			LoadCloudController.Create().PlayForward(() => {
				ClearAllPatientSync();
			});
		}

		/// <summary>
		/// A null info, or one without a scene patient, is ignored. Otherwise the patient leaves
		/// every queue first, then its AI stops, then it leaves its building and is removed, and
		/// finally the deletion is broadcast.
		/// </summary>
		public void DeletePatientOnUpdate(PatientInfo info)
		{
			if (info != null && info.patient != null)
			{
				_waiter.Remove(info.patient);

				if (info.patient.mWaitBuilding != null)
				{
					var building = info.patient.mWaitBuilding;
					building.RemoveAWaiter(info.patient);
					building.WaiterReQueue();
				}
				if (info.patient.mPreWaitBuilding != null)
				{
					var building = info.patient.mPreWaitBuilding;
					building.RemoveAPreWaiter(info.patient);
				}

				info.patient.mainAI.Terminate();
				if (info.patient.mBuilding != null)
				{
					_RemoveAPersonFromBuilding(info.patient, info.patient.mBuilding);
				}
				
				info.patient.IMGoingToHeaven();
				PatientManager.GetInstance().RemoveFromMyPatientData(info);
				EventNotificationCenter.GetInstance().Broadcast<QuavaNixPatient>(SceneEvent.OTHER_DELETE_PATIENT, info.patient);
			}
		}

		/// <summary>
		/// Runs two passes. The first deletes every patient PatientManager lists by uid; a lookup
		/// that throws is reported and leaves info null, so that entry is skipped. The second
		/// sweeps the scene's Person objects for anything still left.
		/// </summary>
		private void ClearAllPatientSync()
		{
			List<string> removeList = PatientManager.GetInstance().GetPatientUIdList();

			for (int i = 0; i < removeList.Count; i++)
			{
				PatientInfo info = null;
				try
				{
					info = PatientManager.GetInstance().GetPatientInfoByUid(removeList[i]);
				}
				catch (Exception e)
				{
					BJDebug.Log("============= id is : " + removeList[i]);
					JsonValue data = new JsonValue();
					data.Add("logString", e.Message);
					data.Add("stackTrace", e.StackTrace);
					data.Add("logType", (int)LogType.Log);
					ApplicationManager.GetInstance().SendErrorLog(data, 911);
				}
				DeletePatientOnUpdate(info);
			}

			// The sweep goes over a copy of the Person list, since objects are being removed while
			// it runs.
			var tempList = QuavaNixUtility.CopyList<QuavaNixObj>(QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Person));
			if (tempList != null)
			{
				foreach (QuavaNixCreature temp in tempList)
				{
					if (temp.identity == QuavaNixCreature.Identity.Patient)
					{
						var p = (temp as QuavaNixPatient);
						_waiter.Remove(p);

						if (p.mWaitBuilding != null)
						{
							var building = p.mWaitBuilding;
							building.RemoveAWaiter(p);
							building.WaiterReQueue();
						}
						if (p.mPreWaitBuilding != null)
						{
							var building = p.mPreWaitBuilding;
							building.RemoveAPreWaiter(p);
						}

						p.mainAI.Terminate();

						if (p.mBuilding != null)
						{
							_RemoveAPersonFromBuilding(p, p.mBuilding, false);
						}
						
						p.IMGoingToHeaven();
						if (p.data != null)
						{
							PatientManager.GetInstance().RemoveFromMyPatientData(p.data);
						}

						EventNotificationCenter.GetInstance().Broadcast<QuavaNixPatient>(SceneEvent.OTHER_DELETE_PATIENT, p);
					}
					else if (temp.identity == QuavaNixCreature.Identity.Death)
					{
						(temp as Death).DestroyImmediately();
					}
					else if (temp.identity == QuavaNixCreature.Identity.UFO)
					{
						(temp as UFO).DestroyThisObj(true);
					}
					else if (temp.identity == QuavaNixCreature.Identity.Inspector)
					{
						// Inspectors are left in place.
						continue;
					}
				}
			}
			if (LoadCloudController.Instance != null)
				LoadCloudController.Instance.PlayReverse();

			TipManager.GetInstance().StopLogTip();
			// Called directly rather than queued, because this already runs inside the transition
			// callback.
			_CleanAllGarbage();
			_CleanAllFire();

			NetHeartBeatManager.Instance.SendHeartBeatNow();
			HTSceneManager.GetInstance().SyncBasicData(true);
			if (clearAllPatientDone != null) clearAllPatientDone();
		}

		public void ClearAllChallengePatient()
		{
			var cache = new OperationCache( _ClearAllChallengePatient);
			_operationCache.Enqueue(cache);
		}

		/// <summary>
		/// Each listed patient that has a scene object leaves through ChallengeFailLeave, and a
		/// deletion is broadcast for it.
		/// </summary>
		private void _ClearAllChallengePatient()
		{
			List<string> removeList = PatientManager.GetInstance().GetPatientUIdList();

			for (int i = 0; i < removeList.Count; i++)
			{
				PatientInfo info = PatientManager.GetInstance().GetPatientInfoByUid(removeList[i]);
				if (info.patient != null)
				{
					info.patient.ChallengeFailLeave();
					EventNotificationCenter.GetInstance().Broadcast<QuavaNixPatient>(SceneEvent.OTHER_DELETE_PATIENT, info.patient);
				}
			}
		}


		public void YouAreAlreadyDie(QuavaNixPatient patient)
		{
			var cache = new OperationCache<QuavaNixPatient>(_YouAreAlreadyDie, patient);
			_operationCache.Enqueue(cache);
		}

		/// <summary>
		/// Detaches the patient from every queue, as the kick-out path does, then sends YOU_DIE.
		/// </summary>
		private void _YouAreAlreadyDie(QuavaNixPatient patient)
		{
			_waiter.Remove(patient);

			if (patient.mWaitBuilding != null)
			{
				var building = patient.mWaitBuilding;
				building.RemoveAWaiter(patient);
				building.WaiterReQueue();
			}
			if (patient.mPreWaitBuilding != null)
			{
				var building = patient.mPreWaitBuilding;
				building.RemoveAPreWaiter(patient);
			}

			BehaviorTree.BehaviorMessageCenter.instance.SendMessage(patient, new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.YOU_DIE));
		}
		
		private void _AddAUserBuildingToData(QuavaNixUsefulBuilding building)
		{
			if (_noMaxUsefulBuildingForUser.ContainsKey(building.objType))
			{
				_noMaxUsefulBuildingForUser[building.objType].Add(building);
			}
			else
			{
				var newList = new List<QuavaNixUsefulBuilding>();
				newList.Add(building);
				_noMaxUsefulBuildingForUser.Add(building.objType, newList);
			}
		}

		public void AddAUserBuildingToData(QuavaNixUsefulBuilding building)
		{
			var cache = new OperationCache<QuavaNixUsefulBuilding>(_AddAUserBuildingToData, building);
			_operationCache.Enqueue(cache);
		}


		public void UpABuilding(QuavaNixUsefulBuilding building, BaseOperationCache.OnOperationComplete onOperationCompleteFunc = null)
		{
			var cache = new OperationCache<QuavaNixUsefulBuilding>(_UpABuilding, building)
			{
				onOperationComplete = onOperationCompleteFunc
			};
			_operationCache.Enqueue(cache);			
		}
		
		/// <summary>
		/// Removes the building from both dictionaries first, so matching no longer offers it, then
		/// releases everyone inside.
		/// </summary>
		private void _UpABuilding(QuavaNixUsefulBuilding building)
		{
			_RemoveABuildingFromData(building);
			building.ReleaseAllPerson();
		}

		public void RemoveAPersonFromBuilding(QuavaNixCreature c, QuavaNixUsefulBuilding targetBuilding, bool shouldNotAdd)
		{
			var cache = new OperationCache<QuavaNixCreature, QuavaNixUsefulBuilding, bool>
				(_RemoveAPersonFromBuilding, c, targetBuilding, shouldNotAdd);
			_operationCache.Enqueue(cache);
		}

		/// <summary>
		/// The operator is told a patient left only when three things hold: the person is a
		/// patient, the building is below its user cap after the removal, and shouldNotAdd is
		/// false.
		/// </summary>
		private void _RemoveAPersonFromBuilding(QuavaNixCreature c, QuavaNixUsefulBuilding targetBuilding, bool shouldNotAdd = false)
		{
			targetBuilding.RemoveAPerson(c);
			if (!targetBuilding.IsUserMax() && c.identity == QuavaNixCreature.Identity.Patient && !shouldNotAdd)
			{
				targetBuilding.NoticeOperatorPatientLeave(c as QuavaNixPatient);
			}
		}

		private void _RemoveAUserBuildingFromData(QuavaNixUsefulBuilding building)
		{
			if (_noMaxUsefulBuildingForUser.ContainsKey(building.objType))
			{
				_noMaxUsefulBuildingForUser[building.objType].Remove(building);
				if (_noMaxUsefulBuildingForUser[building.objType].Count == 0)
				{
					_noMaxUsefulBuildingForUser.Remove(building.objType);
				}
			}
		}

		/// <summary>
		/// Buildings whose needOperatorTyp is None are skipped.
		/// </summary>
		private void _RemoveAOperatorBuildingFromData(QuavaNixUsefulBuilding building)
		{
			if (building.needOperatorTyp != QuavaNixObjType.None)
			{
				_noMaxUsefulBuildingForOperator[building.needOperatorTyp].Remove(building);
				if (_noMaxUsefulBuildingForOperator[building.needOperatorTyp].Count == 0)
				{
					_noMaxUsefulBuildingForOperator.Remove(building.needOperatorTyp);
				}
			}
		}

		private bool _CheckTypeIsBuilding(QuavaNixObjType type)
		{
			if ((int)type > 10000 && (int)type < 20000)
				return true;
			else
				return false;
		}
	}
}
