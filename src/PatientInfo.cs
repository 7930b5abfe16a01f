using System;
using System.Collections.Generic;
using UnityEngine;
using QuavaNix;
using VirtualHospitalManagerSystem;
using BehaviorTree;
using Newtonsoft.Json;

public class PatientInfo : BaseObjInfo
{
	/// <summary>
	/// Raised by the private _cureProcess setter on every write, including a clamped write that
	/// leaves the number unchanged. Subscribers are added and removed through AddProcessListener
	/// and RemoveProcessListener.
	/// </summary>
	private SystemDelegate.VoidDelegate processChange;

	/// <summary>
	/// Raised on every assignment to value. That happens in the constructor, during challenge or
	/// SeriousIllness scaling, and on each Deterioration step. Subscribers are managed through
	/// AddNeedProcessListener.
	/// </summary>
	private SystemDelegate.VoidDelegate needProcessChange;
	//设置病人治疗进度
	private int __cureProcess;

	/// <summary>
	/// Holds the emergency and medical flags. isEmergency and isMedical read and write through this
	/// object and keep no copy of their own.
	/// </summary>
	public IsOtherPatient isOther;

	private int _value;

	/// <summary>
	/// Seconds counted toward the next garbage roll. The stroll and standing-queue handlers add
	/// frame time to it and set it back to 0 once it reaches rubbishTime.
	/// </summary>
	public float _rubbishCounter;

	/// <summary>
	/// Journals recorded through AddHaveSeenJournal. Every journal search in the stroll and queue
	/// handlers passes this set to CopyList when it builds its candidate list.
	/// </summary>
	private HashSet<QuavaNixObj> _haveSeenSet = new HashSet<QuavaNixObj>();

	public QuavaNixPatient patient { get; protected set; }

	public string uId {
		get;
		protected set;
	}

	/// <summary>
	/// Progress is always written through this wrapper so that processChange fires on each write,
	/// even when the stored number stays the same.
	/// </summary>
	private int _cureProcess {
		get { return __cureProcess; }
		set {
			__cureProcess = value;
			if (processChange != null)
				processChange();
		}
	}
	//判断病人治疗进度
	public int cureProcess { 
		get { return _cureProcess; } 
		// Clamps progress to the cure target. With value 120, assigning 150 stores 120 and
		// assigning 90 stores 90. Negative input is stored as given, and lowering value later does
		// not clamp progress that is already stored.
		set {
			if (value >= this.value)
				_cureProcess = this.value;
			else
				_cureProcess = value; 
		} 
	}

	public AutoReduceData mood { get; protected set; }

	public AutoReduceData warmth { get; protected set; }

	public AutoReduceData water { get; protected set; }

	public AutoReduceData bathroom { get; protected set; }

	/// <summary>
	/// The cure target. cureProcess is capped at it, and CureEndState divides progress by it to get
	/// the success chance. Every assignment fires needProcessChange.
	/// </summary>
	public int value { 
		get { return _value; } 
		set {
			_value = value;
			if (needProcessChange != null)
				needProcessChange ();
		} 
	}

	/// <summary>
	/// Seconds between garbage rolls. It starts from the config and may be scaled by the
	/// challenge's initRubbishTimeFactor.
	/// </summary>
	public float rubbishTime { get; protected set; }

	public PatientConfig config{get; private set;}

	private HealthInfo _healthInfo;
    // 病人延患
	public HealthInfo healthInfo {
		get { return _healthInfo; }
		// The outgoing HealthInfo is set to QuavaNixObjState.None before it is replaced. When the
		// end states assign null, the old health state is therefore reset as well. Assigning the
		// same object again also resets it first.
		set {
			if (_healthInfo != null)
				_healthInfo.UpdateState (QuavaNixObjState.None);
			_healthInfo = value;
		}
	}

	public SpecialPatientInfo _specialInfo { get; private set; }

	public bool isEmergency 
	{
		get{ return isOther.emergency; }
		private set{ isOther.emergency = value; }
	}

	public bool isMedical 
	{
		get{ return isOther.medical; }
		private set{ isOther.medical = value; }
	}

	/// <summary>
	/// Running total of coins paid for this patient. CureEndState adds each payment's item.num to
	/// it.
	/// </summary>
	public int payCounter { get; private set; }

	/// <summary>
	/// The setup order matters. The config must be loaded before the needs are copied from it,
	/// value must be set before cureProcess is clamped against it, and healthInfo must exist before
	/// StateActionInit calls UpdateState on it.
	/// </summary>
	public PatientInfo(QuavaNixPatient ctrl, IsOtherPatient isOther, SpecialPatientInfo specialInfo = null)
	{
		patient = ctrl;
		_specialInfo = specialInfo;
		// Each instance gets a new GUID here, independent of the controller passed in.
		uId = PlatformUtility.GenerateGUID();

		// The config is selected by the controller's object type and the level carried by the
		// isOther argument, so patients of one type can differ by level.
		config = PatientManager.GetInstance().GetPatientConfig(ctrl.objType, isOther.level);
        //设置病人状态值
		mood = config.mood.Copy();
		warmth = config.warmth.Copy();
		water = config.water.Copy();
		bathroom = config.bathroom.Copy();
        //病人的治愈值
		value = config.value;
		rubbishTime = config.rubbishTime;

		// Challenge scaling applies only to ordinary patients; a special patient skips it even
		// while a challenge is running. For example, a cureFactor of 1.5 on value 200 gives
		// (int)300, and an initMoodFactor of 0.8 on mood 50 leaves 40.
		if(ChallengeManager.GetInstance().isChallenging && specialInfo == null)
		{
			ChallengeConfig cc = ChallengeManager.GetInstance().curChallengeConfig;
			if(cc != null)
			{
				mood.current *= cc.initMoodFactor;
				warmth.current *= cc.initWarmthFactor;
				water.current *= cc.initWaterFactor;
				rubbishTime *= cc.initRubbishTimeFactor;
				value = (int)(value * cc.cureFactor);
			}
		}

		if(specialInfo != null)
		{
			if (specialInfo.HasBuff(PatientBuffType.SeriousIllness))
			{
				// Serious illness raises the target by a percentage of the config value and
				// truncates the result. With config.value 200 and a factor of 25, value becomes
				// (int)(200 * 1.25) = 250. The base is config.value, not the current value.
				value = (int)(config.value * (1 + specialInfo.GetBuffFactor(PatientBuffType.SeriousIllness) / 100f));
                patient.RefreshBuffHUD(PatientBuffType.SeriousIllness);
			}
		}

		isEmergency = isOther.emergency;
		isMedical = isOther.medical;
		// Must come before StateActionInit, which sets this HealthInfo to Healthy.
		healthInfo = new HealthInfo(this);
        //设置病人治疗进度值
		cureProcess = 0;
		// Start stamp for GetCureTime, truncated to int. The end states set endAt from the same
		// clock.
		createAt = (int)GameManager.GetInstance().GetCurrentTime();
		StateActionInit();
	}

	/// <summary>
	/// Replaces the controller. The state handlers read patient each time they run, so they use the
	/// new controller from then on.
	/// </summary>
	public virtual void BindPatient (QuavaNixPatient patient)
	{
		this.patient = patient;
	}

	/// <summary>
	/// Handler for a strolling patient. Each frame it runs the shared need logic in BaseUpdate; if
	/// the patient was neither dispatched nor sent away, it may then drop garbage on open ground.
	/// </summary>
	protected class StrollState : StateAction
	{
		protected PatientInfo _parentInfo;

		protected bool _dontNext;

		protected float _timeCounter;

		public StrollState(PatientInfo info)
		{
			_parentInfo = info;
		}

		public override void OnEnter ()
		{
			_parentInfo.BindAutoEvent();
			// The search timer starts at the full period here, not at 0 as in the queue handlers.
			// The first search therefore happens on the first frame in which a need is scarce.
			_timeCounter = GlobalConfig.GetInstance().tryFindFrequency;
			// The patient is registered with the Scalper data on entry and removed in OnExit, so
			// the registration lasts only while this state is active.
			Scalper.instance.data.CheckAndAddPatient(_parentInfo);
		}

		public override void OnExit ()
		{
			_parentInfo.RemoveAutoEvent();
			Scalper.instance.data.CheckAndRemovePatient(_parentInfo);
		}
			
		public override void OnUpdate ()
		{
			// BaseUpdate returns true when MoodUpdate found mood at or below 0, or when the
			// patient was sent to a building. The garbage step is skipped in both cases.
			if (BaseUpdate())
				return;
			// The garbage timer only advances on cells that are outside the building map and pass
			// CheckPosIsAble. Time spent anywhere else does not count toward rubbishTime.
			if(!QuavaNixDataManager.instance.IsBuildingMapContain(_parentInfo.patient.gridPos)
				&& QuavaNixDataManager.instance.CheckPosIsAble(_parentInfo.patient.gridPos))
			{
				_parentInfo._rubbishCounter += Time.deltaTime;
				if (_parentInfo._rubbishCounter >= _parentInfo.rubbishTime)
				{
					_parentInfo._rubbishCounter = 0;
					// Random.Range with int bounds excludes the upper bound, so rate lies in
					// 0..100. A patientRubbishRate of 30 passes for 31 of the 101 possible values.
					int rate = UnityEngine.Random.Range (0, 101);
					if (rate <= GlobalConfig.GetInstance().patientRubbishRate)
						_parentInfo.patient.ThrownGarbage();
				}
			}
		}

		/// <summary>
		/// Shared per-frame logic. It watches for the target building, decays and checks the needs,
		/// then, on a timer, tries to move the patient to an amenity. It returns true when the
		/// caller should stop its own update for this frame.
		/// </summary>
		protected bool BaseUpdate()
		{
			//Find our target Building
			if (!QuavaNixDataManager.instance.HasThisTypeBuild(_parentInfo.patient.currentProcess))
			{
				// targetTriger records that no building of the patient's current process type
				// exists. When such a building appears later, IHaveFoundMyTargetBuild is sent once
				// and the flag is cleared.
				if (!_parentInfo.targetTriger)
					_parentInfo.targetTriger = true;
			}
			else if (_parentInfo.targetTriger)
			{
				_parentInfo.targetTriger = false;
				_parentInfo.patient.IHaveFoundMyTargetBuild();
			}

			// Decay runs before the checks, so the checks see this frame's values; it is also why
			// `_reduceTimeCounter == 0` marks a tick frame further down. Of the four checks shown,
			// only MoodUpdate can return false, after WTFHospital at mood 0 or below.
			_parentInfo.ReduceUpdate();
			if (!_parentInfo.MoodUpdate())
                return true;
			if (!_parentInfo.WarmthUpdate())
                return true;
			if (!_parentInfo.WaterUpdate())
                return true;
			if (!_parentInfo.BathroomUpdate())
                return true;
			// Searches run only while mood or water is below its threshold or the patient wants
			// the bathroom, and then at most once every tryFindFrequency seconds.
			if (_parentInfo.mood.current < GlobalConfig.GetInstance().moodScarceThreshold ||
			    _parentInfo.water.current < GlobalConfig.GetInstance ().waterScarceThreshold ||
			    _parentInfo.patient.isWantToBathroom)
			{
				_timeCounter += Time.deltaTime;
				if (_timeCounter >= GlobalConfig.GetInstance().tryFindFrequency)
				{
					_timeCounter = 0;
					// Needs are tried in the order mood, water, bathroom. The first building that
					// accepts the patient returns true, and the remaining needs are not tried that
					// frame.
					if (_parentInfo.mood.current < GlobalConfig.GetInstance().moodScarceThreshold)
					{
						List<QuavaNixObj> journals = QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Journal);
						if (journals != null)
						{
							journals = journals.CopyList(_parentInfo._haveSeenSet);
							if (journals.Count != 0)
							{
								// Sorting by ascending distance means the first entry out of
								// tryFindRange ends the loop, because every later journal is at
								// least as far away.
								journals.Sort((a,b) => {
									float dis1 = Vector2.Distance(_parentInfo.patient.minomexPos, a.minomexPos);
									float dis2 = Vector2.Distance(_parentInfo.patient.minomexPos, b.minomexPos);
									if (dis1 > dis2)
										return 1;
									else if(dis1 < dis2)
										return -1;
									return 0;
								});
								for (int i = 0; i < journals.Count; i++) 
								{
									if (Vector2.Distance(_parentInfo.patient.minomexPos, journals[i].minomexPos) < GlobalConfig.GetInstance ().tryFindRange)
									{
										// Full buildings are skipped. AddAPerson can still refuse
										// the patient, and then the next nearest journal is tried.
										if (((QuavaNixUsefulBuilding)journals [i]).IsUserMax ())
											continue;
										if (((QuavaNixUsefulBuilding)journals [i]).AddAPerson (_parentInfo.patient))
										{
											// Once the building accepts, the patient switches to
											// Move, leaves its waiting list and is told to go to
											// that building.
											_parentInfo.UpdateState (QuavaNixObjState.Move);
											HospitalManagerSystem.instance.RemoveAPatientFromWaitlist(_parentInfo.patient, false);
											BehaviorMessageCenter.instance.SendMessage(_parentInfo.patient, new BehaviorMessageData(BehaviorMsgType.TO_SOME_SPECIAL_BUILDING, new object[]{journals[i]}), true);
											return true;
										}
									}
									else
									{
										break;
									}
								}
							}
						}
					}
					if (_parentInfo.water.current < GlobalConfig.GetInstance().waterScarceThreshold)
					{
						List<QuavaNixObj> drinks = QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.DrinkMachine);
						if (drinks != null)
						{
							// Drink machines are copied without the seen set, so a machine already
							// used stays a candidate.
							drinks = drinks.CopyList();
							if (drinks.Count != 0)
							{
								drinks.Sort((a, b) =>
								{
									float dis1 = Vector2.Distance(_parentInfo.patient.minomexPos, a.minomexPos);
									float dis2 = Vector2.Distance(_parentInfo.patient.minomexPos, b.minomexPos);
									if (dis1 > dis2)
										return 1;
									else if (dis1 < dis2)
										return -1;
									return 0;
								});
								for (int i = 0; i < drinks.Count; i++)
								{
									if (Vector2.Distance (_parentInfo.patient.minomexPos, drinks [i].minomexPos) < GlobalConfig.GetInstance ().tryFindRange)
									{
										if (((QuavaNixUsefulBuilding)drinks [i]).IsUserMax ())
											continue;
										
										if (((QuavaNixUsefulBuilding)drinks [i]).AddAPerson (_parentInfo.patient))
										{
											_parentInfo.UpdateState (QuavaNixObjState.Move);
											HospitalManagerSystem.instance.RemoveAPatientFromWaitlist(_parentInfo.patient, false);
											BehaviorMessageCenter.instance.SendMessage(_parentInfo.patient, new BehaviorMessageData(BehaviorMsgType.TO_SOME_SPECIAL_BUILDING, new object[]{drinks[i]}), true);
											return true;
										}
									}
									else
									{
										break;
									}
								}
							}
						}
                    }
                    if (_parentInfo.patient.isWantToBathroom)
                    {
                        List<QuavaNixObj> baths = QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.BathRoom);

                        if (baths != null && baths.Count>0)
                        {
                            // The predicate flags bathrooms whose building state is not Normal,
                            // and CopyList builds the candidate list from that result.
                            baths = baths.CopyList((obj) => {
                                var buildingCtrl = (QuavaNixBuilding)obj;
                                if (buildingCtrl.data.currentState != QuavaNixObjState.Normal)
                                    return true;
                                return false;
                            });

                            if (baths.Count != 0)
                            {
                                baths.Sort((a, b) =>
                                {
                                    var obj1 = (QuavaNixWallBuilding)a;
                                    var obj2 = (QuavaNixWallBuilding)b;

                                    // Distance is measured to each bathroom's entrance, converted
                                    // into the patient's depthParent space, not to the building's
                                    // own position. Bathrooms have no tryFindRange limit.
                                    float dis1 = Vector2.Distance(_parentInfo.patient.minomexPos, QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(obj1, _parentInfo.patient.depthParent, obj1.entrance));
                                    float dis2 = Vector2.Distance(_parentInfo.patient.minomexPos, QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(obj2, _parentInfo.patient.depthParent, obj2.entrance));

                                    if (dis1 > dis2)
                                        return 1;
                                    else if (dis1 < dis2)
                                        return -1;
                                    return 0;
                                });
                                for (int i = 0; i < baths.Count; i++)
                                {
                                    var bath = (QuavaNixWallBuilding)baths[i];
                                    if (bath.IsUserMax())
                                        continue;

                                    if (bath.AddAPerson(_parentInfo.patient))
                                    {
                                        _parentInfo.UpdateState(QuavaNixObjState.Move);
                                        HospitalManagerSystem.instance.RemoveAPatientFromWaitlist(_parentInfo.patient, false);
                                        BehaviorMessageCenter.instance.SendMessage(_parentInfo.patient, new BehaviorMessageData(BehaviorMsgType.TO_SOME_SPECIAL_BUILDING, new object[] { baths[i] }), true);
                                        return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Reached only when no bathroom exists at all. _reduceTimeCounter is
                            // exactly 0 only on the frame ReduceUpdate has just ticked, so the
                            // accident roll happens at most once per stateReduceSpace, and only on
                            // open ground.
                            if (_parentInfo._reduceTimeCounter == 0 && 
								!QuavaNixDataManager.instance.IsBuildingMapContain(_parentInfo.patient.gridPos) &&
								QuavaNixDataManager.instance.CheckPosIsAble(_parentInfo.patient.gridPos))
                            {
                                int rate = UnityEngine.Random.Range(0, 101);
                                if (rate <= GlobalConfig.GetInstance().patientShitRate)
                                {
                                    _parentInfo.patient.HolyShit();
                                    TipManager.GetInstance().NewLogTip (LanguageManager.GetInstance ().GetText ("patient_shit_on_ground"));
                                }
                            }
                        }
                    }
				}
			}
            return false;
        }
    }

	/// <summary>
	/// Handler for a patient standing in a queue. It uses the same decay, checks and garbage logic
	/// as strolling, but it searches for amenities only when the patient is far enough back in its
	/// waiting building's list.
	/// </summary>
	protected class StandQueueUpState : StateAction
	{
		private PatientInfo _parentInfo;

		private float _timeCounter;

		public StandQueueUpState(PatientInfo info)
		{
			_parentInfo = info;
		}

		public override void OnEnter ()
		{
			// Starting at 0 means the first amenity search waits a full tryFindFrequency after the
			// patient joins the queue.
			_timeCounter = 0;
			_parentInfo.BindAutoEvent();
			Scalper.instance.data.CheckAndAddPatient(_parentInfo);
		}

		public override void OnExit ()
		{
			_parentInfo.RemoveAutoEvent();
			Scalper.instance.data.CheckAndRemovePatient(_parentInfo);
		}

		public override void OnUpdate ()
		{
			if (BaseUpdate())
				return;
			// Unlike strolling, the garbage timer grows on every frame here; only the roll and the
			// reset wait for an open cell. After a long wait on a blocked cell, the roll fires as
			// soon as the patient stands on open ground.
			_parentInfo._rubbishCounter += Time.deltaTime;
			if (_parentInfo._rubbishCounter >= _parentInfo.rubbishTime && 
				!QuavaNixDataManager.instance.IsBuildingMapContain(_parentInfo.patient.gridPos) &&
				QuavaNixDataManager.instance.CheckPosIsAble(_parentInfo.patient.gridPos))
			{
				_parentInfo._rubbishCounter = 0;
				int rate = UnityEngine.Random.Range (0, 101);
				if (rate <= GlobalConfig.GetInstance().patientRubbishRate)
					_parentInfo.patient.ThrownGarbage();
			}
		}

		protected bool BaseUpdate()
		{
			_parentInfo.ReduceUpdate();
			if (!_parentInfo.MoodUpdate())
				return true;
			if (!_parentInfo.WarmthUpdate())
				return true;
			if (!_parentInfo.WaterUpdate())
				return true;
			if (!_parentInfo.BathroomUpdate())
				return true;
			
			// IndexOf gives the queue position. With dontRunWaitThreshold 2, positions 0 to 2 stay
			// put and position 3 or later may leave. A patient missing from the list gets -1 and
			// stays.
			if (_parentInfo.patient.mWaitBuilding != null && _parentInfo.patient.mWaitBuilding.GetWaitList().IndexOf(_parentInfo.patient) > GlobalConfig.GetInstance().dontRunWaitThreshold)
			{
				if (_parentInfo.mood.current < GlobalConfig.GetInstance().moodScarceThreshold ||
				    _parentInfo.water.current < GlobalConfig.GetInstance().waterScarceThreshold ||
				    _parentInfo.patient.isWantToBathroom)
				{
					_timeCounter += Time.deltaTime;
					if (_timeCounter >= GlobalConfig.GetInstance().tryFindFrequency)
					{
						_timeCounter = 0;
						if (_parentInfo.mood.current < GlobalConfig.GetInstance().moodScarceThreshold)
						{
							List<QuavaNixObj> journals = QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Journal);
							if (journals != null)
							{
								journals = journals.CopyList(_parentInfo._haveSeenSet);
								if (journals.Count != 0)
								{
									journals.Sort((a,b) => {
										float dis1 = Vector2.Distance(_parentInfo.patient.minomexPos, a.minomexPos);
										float dis2 = Vector2.Distance(_parentInfo.patient.minomexPos, b.minomexPos);
										if (dis1 > dis2)
											return 1;
										else if(dis1 < dis2)
											return -1;
										return 0;
									});
									for (int i = 0; i < journals.Count; i++) 
									{
										if (Vector2.Distance(_parentInfo.patient.minomexPos, journals[i].minomexPos) < GlobalConfig.GetInstance ().tryFindRange)
										{
											if (((QuavaNixUsefulBuilding)journals [i]).IsUserMax ())
												continue;
											
											if (((QuavaNixUsefulBuilding)journals [i]).AddAPerson (_parentInfo.patient))
											{
												_parentInfo.UpdateState (QuavaNixObjState.Move);
												HospitalManagerSystem.instance.RemoveAPatientFromWaitlist (_parentInfo.patient, false);
												BehaviorMessageCenter.instance.SendMessage (_parentInfo.patient, new BehaviorMessageData (BehaviorMsgType.TO_SOME_SPECIAL_BUILDING, new object[]{ journals [i] }), true);
												return true;
											}
										}
										else
										{
											break;
										}
									}
								}
							}
						}
						if (_parentInfo.water.current < GlobalConfig.GetInstance().waterScarceThreshold)
						{
							List<QuavaNixObj> drinks = QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.DrinkMachine);
							if (drinks != null)
							{
								drinks = drinks.CopyList();
								if (drinks.Count != 0)
								{
									drinks.Sort((a, b) =>
									{
										float dis1 = Vector2.Distance(_parentInfo.patient.minomexPos, a.minomexPos);
										float dis2 = Vector2.Distance(_parentInfo.patient.minomexPos, b.minomexPos);
										if (dis1 > dis2)
											return 1;
										else if (dis1 < dis2)
											return -1;
										return 0;
									});
									for (int i = 0; i < drinks.Count; i++)
									{
										if (Vector2.Distance (_parentInfo.patient.minomexPos, drinks [i].minomexPos) < GlobalConfig.GetInstance ().tryFindRange)
										{
											if (((QuavaNixUsefulBuilding)drinks [i]).IsUserMax ())
												continue;
											
											if (((QuavaNixUsefulBuilding)drinks [i]).AddAPerson (_parentInfo.patient))
											{
												_parentInfo.UpdateState (QuavaNixObjState.Move);
												HospitalManagerSystem.instance.RemoveAPatientFromWaitlist (_parentInfo.patient, false);
												BehaviorMessageCenter.instance.SendMessage (_parentInfo.patient, new BehaviorMessageData (BehaviorMsgType.TO_SOME_SPECIAL_BUILDING, new object[]{ drinks [i] }), true);
												return true;
											}
										}
										else
										{
											break;
										}
									}
								}
							}
                        }
                        if (_parentInfo.patient.isWantToBathroom)
                        {
                            List<QuavaNixObj> baths = QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.BathRoom);
                            if (baths != null && baths.Count > 0)
                            {
                                baths = baths.CopyList((obj) => {
                                    var buildingCtrl = (QuavaNixBuilding)obj;
                                    if (buildingCtrl.data.currentState != QuavaNixObjState.Normal)
                                        return true;
                                    return false;
                                });

                                //病人寻厕 add
                                if (baths.Count != 0)
                                {
                                    baths.Sort((a, b) =>
                                    {
                                        var obj1 = (QuavaNixWallBuilding)a;
                                        var obj2 = (QuavaNixWallBuilding)b;
                                        float dis1 = Vector2.Distance(_parentInfo.patient.minomexPos, QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(obj1, _parentInfo.patient.depthParent, obj1.entrance));
                                        float dis2 = Vector2.Distance(_parentInfo.patient.minomexPos, QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(obj2, _parentInfo.patient.depthParent, obj2.entrance));
                                        if (dis1 > dis2)
                                            return 1;
                                        else if (dis1 < dis2)
                                            return -1;
                                        return 0;
                                    });
                                    for (int i = 0; i < baths.Count; i++)
                                    {
                                        var bath = (QuavaNixWallBuilding)baths[i];
                                        if (bath.IsUserMax())
                                            continue;

                                        if (bath.AddAPerson(_parentInfo.patient))
                                        {
                                            _parentInfo.UpdateState(QuavaNixObjState.Move);
                                            HospitalManagerSystem.instance.RemoveAPatientFromWaitlist(_parentInfo.patient, false);
                                            BehaviorMessageCenter.instance.SendMessage(_parentInfo.patient, new BehaviorMessageData(BehaviorMsgType.TO_SOME_SPECIAL_BUILDING, new object[] { bath }), true);
                                            return true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (_parentInfo._reduceTimeCounter == 0 && 
									!QuavaNixDataManager.instance.IsBuildingMapContain(_parentInfo.patient.gridPos) &&
									QuavaNixDataManager.instance.CheckPosIsAble(_parentInfo.patient.gridPos))
                                {
                                    int rate = UnityEngine.Random.Range(0, 101);
                                    if (rate <= GlobalConfig.GetInstance().patientShitRate)
                                    {
                                        _parentInfo.patient.HolyShit();
                                        TipManager.GetInstance().NewLogTip(LanguageManager.GetInstance().GetText("patient_shit_on_ground"));
                                    }
                                }
                            }
                        }
                    }
				}
			}
            return false;
        }
    }


    /// <summary>
    /// Handler for a patient waiting seated inside a building. It raises mood by the building's
    /// serviceValue on a timer, runs decay and the checks, and can send patients far back in the
    /// wait list to an amenity.
    /// </summary>
    protected class SitQueueUpState : StateAction
	{
		private PatientInfo _parentInfo;

		private float _timeCounter;

		private float _addTimeCounter;

		public SitQueueUpState(PatientInfo info)
		{
			_parentInfo = info;
		}

		public override void OnEnter ()
		{
			_timeCounter = 0;
			_addTimeCounter = 0;
			_parentInfo.BindAutoEvent();
			Scalper.instance.data.CheckAndAddPatient(_parentInfo);
		}

		public override void OnExit ()
		{
			_parentInfo.RemoveAutoEvent();
			Scalper.instance.data.CheckAndRemovePatient(_parentInfo);
		}

		public override void OnUpdate ()
		{
			// Until the patient has a building, nothing runs, including need decay.
			if(_parentInfo.patient.mBuilding == null)
				return;
			
			_addTimeCounter += Time.deltaTime;
			if(_addTimeCounter >= GlobalConfig.GetInstance().sitAddFrequency)
			{
				// Subtracting the period keeps the overshoot: with sitAddFrequency 2 and a counter
				// of 2.05, 0.05 carries into the next period. Only one mood gain is granted per
				// frame, however long the frame.
				_addTimeCounter -= GlobalConfig.GetInstance().sitAddFrequency;
				_parentInfo.mood.current += _parentInfo.patient.mBuilding.data.config.serviceValue;
			}

			_parentInfo.ReduceUpdate();
			if (!_parentInfo.MoodUpdate())
				return;
			if (!_parentInfo.WarmthUpdate())
				return;
			if (!_parentInfo.WaterUpdate())
				return;
			if (!_parentInfo.BathroomUpdate())
				return;
			if(_parentInfo.patient.mWaitBuilding != null && _parentInfo.patient.mWaitBuilding.GetWaitList().IndexOf(_parentInfo.patient) > GlobalConfig.GetInstance().dontRunWaitThreshold)
			{
				if (_parentInfo.mood.current < GlobalConfig.GetInstance().moodScarceThreshold ||
				    _parentInfo.water.current < GlobalConfig.GetInstance().waterScarceThreshold ||
				    _parentInfo.patient.isWantToBathroom)
				{
					_timeCounter += Time.deltaTime;
					if (_timeCounter >= GlobalConfig.GetInstance().tryFindFrequency)
					{
						_timeCounter = 0;
						if (_parentInfo.mood.current < GlobalConfig.GetInstance().moodScarceThreshold)
						{
							List<QuavaNixObj> journals = QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Journal);
							if (journals != null)
							{
								journals = journals.CopyList(_parentInfo._haveSeenSet);
								if (journals.Count != 0)
								{
									journals.Sort((a,b) => {
										float dis1 = Vector2.Distance(_parentInfo.patient.minomexPos, a.minomexPos);
										float dis2 = Vector2.Distance(_parentInfo.patient.minomexPos, b.minomexPos);
										if (dis1 > dis2)
											return 1;
										else if(dis1 < dis2)
											return -1;
										return 0;
									});
									for (int i = 0; i < journals.Count; i++) 
									{
										if (Vector2.Distance(_parentInfo.patient.minomexPos, journals[i].minomexPos) < GlobalConfig.GetInstance ().tryFindRange)
										{
											if (((QuavaNixUsefulBuilding)journals [i]).IsUserMax ())
												continue;
											// Here the first journal in range that is not full is
											// chosen directly. There is no AddAPerson call before
											// the switch to Move and the message. Drink machines
											// and bathrooms below follow the same pattern.
											_parentInfo.UpdateState (QuavaNixObjState.Move);
											HospitalManagerSystem.instance.RemoveAPatientFromWaitlist(_parentInfo.patient, false);
											BehaviorMessageCenter.instance.SendMessage(_parentInfo.patient, new BehaviorMessageData(BehaviorMsgType.TO_SOME_SPECIAL_BUILDING, new object[]{journals[i]}), true);
											return;
										}
										else
										{
											break;
										}
									}
								}
							}
						}
						if (_parentInfo.water.current < GlobalConfig.GetInstance().waterScarceThreshold)
						{
							List<QuavaNixObj> drinks = QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.DrinkMachine);
							if (drinks != null)
							{
								drinks = drinks.CopyList();
								if (drinks.Count != 0)
								{
									drinks.Sort((a, b) =>
									{
										float dis1 = Vector2.Distance(_parentInfo.patient.minomexPos, a.minomexPos);
										float dis2 = Vector2.Distance(_parentInfo.patient.minomexPos, b.minomexPos);
										if (dis1 > dis2)
											return 1;
										else if (dis1 < dis2)
											return -1;
										return 0;
									});
									for (int i = 0; i < drinks.Count; i++)
									{
										if (Vector2.Distance (_parentInfo.patient.minomexPos, drinks [i].minomexPos) < GlobalConfig.GetInstance ().tryFindRange)
										{
											if (((QuavaNixUsefulBuilding)drinks [i]).IsUserMax ())
												continue;
											_parentInfo.UpdateState (QuavaNixObjState.Move);
											HospitalManagerSystem.instance.RemoveAPatientFromWaitlist(_parentInfo.patient, false);
											BehaviorMessageCenter.instance.SendMessage(_parentInfo.patient, new BehaviorMessageData(BehaviorMsgType.TO_SOME_SPECIAL_BUILDING, new object[]{drinks[i]}), true);
											return;
										}
										else
										{
											break;
										}
									}
								}
							}
                        }
                        if (_parentInfo.patient.isWantToBathroom)
                        {
                            List<QuavaNixObj> baths = QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.BathRoom);
                            // Only a null list is excluded here, and the seated state has no
                            // accident roll, so an empty bathroom list simply leads to no action.
                            if (baths != null)
                            {
                                baths = baths.CopyList((obj) => {
                                    var buildingCtrl = (QuavaNixBuilding)obj;
                                    if (buildingCtrl.data.currentState != QuavaNixObjState.Normal)
                                        return true;
                                    return false;
                                });

                                if (baths.Count != 0)
                                {
                                    baths.Sort((a, b) =>
                                    {
                                        var obj1 = (QuavaNixWallBuilding)a;
                                        var obj2 = (QuavaNixWallBuilding)b;
                                        // Entrances are converted into QuavaNixObjManager.instance
                                        // space here, while the stroll and standing states convert
                                        // into the patient's depthParent.
                                        float dis1 = Vector2.Distance(_parentInfo.patient.minomexPos, QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(obj1, QuavaNixObjManager.instance, obj1.entrance));
                                        float dis2 = Vector2.Distance(_parentInfo.patient.minomexPos, QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(obj2, QuavaNixObjManager.instance, obj2.entrance));
                                        if (dis1 > dis2)
                                            return 1;
                                        else if (dis1 < dis2)
                                            return -1;
                                        return 0;
                                    });
                                    for (int i = 0; i < baths.Count; i++)
                                    {
                                        var bath = (QuavaNixWallBuilding)baths[i];
                                        if (bath.IsUserMax())
                                            continue;
                                        _parentInfo.UpdateState(QuavaNixObjState.Move);
                                        HospitalManagerSystem.instance.RemoveAPatientFromWaitlist(_parentInfo.patient, false);
                                        BehaviorMessageCenter.instance.SendMessage(_parentInfo.patient, new BehaviorMessageData(BehaviorMsgType.TO_SOME_SPECIAL_BUILDING, new object[] { bath}), true);
                                        return;
                                    }
                                }
                            }
                        }
                    }
				}
			}
		}
	}

	/// <summary>
	/// Handler for a walking patient. Only decay and threshold notifications run: no searches and
	/// no garbage.
	/// </summary>
	protected class MoveState : StateAction
	{
		protected PatientInfo _parentInfo;

		public MoveState(PatientInfo info)
		{
			_parentInfo = info;
		}

		public override void OnEnter ()
		{
			_parentInfo.BindAutoEvent();
		}

		public override void OnExit ()
		{
			_parentInfo.RemoveAutoEvent();
		}

		public override void OnUpdate ()
		{
			_parentInfo.ReduceUpdate();
			if (!_parentInfo.MoodUpdate())
				return;
			if (!_parentInfo.WarmthUpdate())
				return;
			if (!_parentInfo.WaterUpdate())
				return;
			if (!_parentInfo.BathroomUpdate())
				return;
		}
	}

	/// <summary>
	/// Handler for a patient in an operation. MoodUpdate is left out, so low mood neither triggers
	/// IMAngry nor makes the patient leave during treatment. Warmth, water and bathroom are still
	/// checked.
	/// </summary>
	protected class CureOperationState : StateAction
	{
		private PatientInfo _parentInfo;

		public CureOperationState (PatientInfo info)
		{
			_parentInfo = info;
		}

		public override void OnEnter ()
		{
			_parentInfo.BindAutoEvent();

			// Paired with RegisterHudState(-1, 0) in OnExit. needCureTime is truncated to int.
			_parentInfo.patient.RegisterHudState (0,(int)_parentInfo.patient.needCureTime);
		}

		public override void OnUpdate ()
		{
			_parentInfo.ReduceUpdate ();
			if (!_parentInfo.WarmthUpdate ())
				return;
			if (!_parentInfo.WaterUpdate ())
				return;
			if (!_parentInfo.BathroomUpdate ())
				return;
		}

		public override void OnExit ()
		{
			_parentInfo.RemoveAutoEvent ();

			_parentInfo.patient.RegisterHudState (-1, 0);
		}
	}

	/// <summary>
	/// Entered when a treatment step finishes. It pays coins, then either sends the patient back to
	/// Move for the next step or, after the last step, decides between success, failure and death.
	/// </summary>
	protected class CureEndState : StateAction
	{
		private PatientInfo _parentInfo;

		public CureEndState (PatientInfo info)
		{
			_parentInfo = info;
		}

		public override void OnEnter ()
		{
			float baseValue = _parentInfo.config.coin;

			// Base income is the building's serviceValue share of the config coin plus the level's
			// solveEarn, each truncated. For example, serviceValue 30, coin 100 and totalWeight 60
			// give 50, and solveEarn 10 makes it 60.
			int catchUpValue = (int)(_parentInfo.patient.mBuilding.data.config.serviceValue * baseValue / _parentInfo.config.totalWeight);
			catchUpValue += (int)(_parentInfo.patient.mBuilding.data.GetCurrentLevelConfig().solveEarn);

			float addValue = 0;
			// addValue is the activity bonus above 1: an effectValue of 1.5 yields 0.5.
			if(ActivityManager.GetInstance().ContainActivity(ActivityEffectType.CureExtraIncome))
				addValue = ActivityManager.GetInstance().GetEffect(ActivityEffectType.CureExtraIncome).effectValue - 1;
			else
				addValue = 0;
			
			// With a base of 60, a rune of 1.2 and an activity of 1.5, both together give (int)(60
			// * 1.7) = 102. The rune alone gives 72, the activity alone gives 90, and with neither
			// the base stays at 60.
			if (RuneManager.instance.HasRune (GoodsEffectType.CureCoinAdd))
			{
				if(ActivityManager.GetInstance().ContainActivity(ActivityEffectType.CureExtraIncome))
					catchUpValue = (int)(catchUpValue * (RuneManager.instance.GetRune (GoodsEffectType.CureCoinAdd).config.effectValue + addValue));
				else
					catchUpValue = (int)(catchUpValue * (RuneManager.instance.GetRune (GoodsEffectType.CureCoinAdd).config.effectValue));
			}
			else if(ActivityManager.GetInstance().ContainActivity(ActivityEffectType.CureExtraIncome))
				catchUpValue = (int)(catchUpValue * (1 + addValue));

			if (ChallengeManager.GetInstance().isChallenging)
				ChallengeManager.GetInstance().totalProfit += catchUpValue;

			// The same amount is credited to the player's currency, paid through the building,
			// added to payCounter and broadcast as cure_income.
			KnapsackItem item = new KnapsackItem (KnapsackType.Coin, catchUpValue);
			RewardInfo ri = new RewardInfo ();
			ri.AddRewardItem(item);
			KnapsackManager.GetInstance ().ProcessCurrency (ri, false);
			_parentInfo.patient.mBuilding.PayMoney (item);
			_parentInfo.payCounter += item.num;
			EventNotificationCenter.GetInstance().Broadcast<int>("cure_income", catchUpValue);
			
			// overviewmanager
			if(!OverviewManager.GetInstance().CallIncome(catchUpValue, _parentInfo.config.id))
				EventNotificationCenter.GetInstance().Broadcast<int>("overview_income", catchUpValue);
			// Finishing process step 1 counts one getPatient medical-ship task for this config
			// type.
			if (_parentInfo.patient._currentProcess == 1)
				MedicalShipManager.GetInstance().AddMedicalShipTask(MedicalShipTaskAllType.getPatient, (int)_parentInfo.config.type, 1);
			// CureProcessEnd decides whether this was the last step. Otherwise the patient returns
			// to Move for its next treatment and no success roll happens.
			if (_parentInfo.patient.CureProcessEnd ())
			{
				// Without the required technology no roll is made. Patients marked uncureDead, and
				// emergency patients, die, provided healthInfo still exists; any other patient
				// leaves with the Technology reason.
				if (!TechnologyManager.GetInstance().CheckHasThisTechonolgy
				    (_parentInfo.config.technologyInfo))
				{
					if ((_parentInfo.config.uncureDead || _parentInfo.isEmergency) && _parentInfo.healthInfo != null)
					{
						_parentInfo.RegisterDieReason (HealthInfo.DieReason.CureFailed);
						_parentInfo.healthInfo.UpdateState (QuavaNixObjState.Dead);
					}
					else
					{
						// The reason must be stored before UpdateState, because
						// CureFailedState.OnEnter reads it when the state is entered.
						_parentInfo.RegisterCureFailedReason (CureFailedReason.Technology);
						_parentInfo.UpdateState (QuavaNixObjState.CureFailed);
					}
					_parentInfo.patient.mBuilding.CureEnd (false);
				}
				else
				{
					// The seed is the text of GetGpId with a random number from 1 to 99998
					// appended, parsed as ulong. ulong.Parse throws if the joined text is not all
					// digits or exceeds the ulong range.
					System.Random rm = new System.Random ();
					int i = rm.Next (1, 99999);
					ulong id = ulong.Parse (PlayerInfo.GetInstance().GetGpId() + i);
					BJRandom random = new BJRandom (id);
					double value = random.NextDouble ();
					
					// The success chance is progress over target: cureProcess 80 of value 100
					// succeeds when the draw is at most 0.8. Because cureProcess is clamped to
					// value, the ratio never exceeds 1.
					double curveParam = (double)_parentInfo.cureProcess / (double)_parentInfo.value;					
					if (value <= curveParam)
					{
						// On success a new seed and generator replace the first ones. The first
						// draw of the new generator is discarded, its second draw decides the
						// thanks letter, and this new id is the seed sent to the server.
						i = rm.Next (1, 99999);
						id = ulong.Parse (PlayerInfo.GetInstance().GetGpId() + i);
						random = new BJRandom (id);
						value = random.NextDouble ();
						//is success
						_parentInfo.UpdateState (QuavaNixObjState.CureSuccess);
						_parentInfo.patient.mBuilding.CureEnd (true);

						// Server reply handler. An ordinary patient's reply is applied as currency
						// and main-line equipment; a special patient's reply opens a buff box
						// panel for the reward level from buffRewardInfo.
						SocketNetCommand command = new SocketNetCommand(NetProtocol.NEW_CURE_PATIENT, j => 
							{
								if (_parentInfo._specialInfo == null)
								{
									KnapsackManager.GetInstance().ProcessCurrency(j, false);
									MainLineManager.GetInstance().AddMainLineNewEquip(j);
								}
								else
								{
									BuffBoxPanelController.Create(PatientManager.GetInstance().RefreshBuffReward(j.Get("buffRewardInfo")).rewardLevel);
								}

								// Only the first rewardInfo entry is turned into a KnapsackItem
								// and given to the building as goods.
								if(!j.Get("rewardInfo").IsNull())
								{
									JsonValue temp = j.Get("rewardInfo");
									if(temp.GetLength() > 0)
									{
										JsonValue temp1 = temp.Get(0);
										KnapsackItem a = new KnapsackItem(temp1.Get("type").GetInt(), temp1.Get("num").GetInt());
										_parentInfo.patient.mBuilding.GainGoods(a);
									}
								}
							}
							, null);
						command.SetBlockNoMask();
						command.AddField("patientId", _parentInfo.patient.data.uId);
						command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
						command.AddField("seed", id);
						command.AddField("value", _parentInfo.patient.data.cureProcess);
						// Status 3 marks a cure. CureFailedState sends 1 when the patient leaves
						// and 4 when it is kicked out.
						command.AddField("status", 3);
						command.AddField("workerId", _parentInfo.patient.mBuilding.GetOperatorUId());

						// Only special patients carry a buffBoxId, freshly generated for each
						// cure.
						if(_parentInfo._specialInfo != null)
						{
							command.AddField("buffBoxId", PlatformUtility.GenerateGUID());
						}

						if(!ChallengeManager.GetInstance().isChallenging)
						{
							value = random.NextDouble ();
							// Outside challenges, a thanks letter needs the draw to be at most
							// letterOfThanksRate and the day's letter count to be below
							// letterOfThanksCountPerDay. Its id rides on the same command.
							if(value <= GlobalConfig.GetInstance().letterOfThanksRate && PlayerInfo.GetInstance().GetLetterOfThanksCount() < GlobalConfig.GetInstance().letterOfThanksCountPerDay)
							{
								PlayerInfo.GetInstance().AddLetterOfThanksCount();
								
								ThanksLetterInfo info = new ThanksLetterInfo(_parentInfo.config.id);
								command.AddField("letterId", info.id);
								EventNotificationCenter.GetInstance().Broadcast<ThanksLetterInfo>(MsgEvent.LetterOfThans, info);
							}
						}
						
						SocketDelayManager.Instance.SendDelay (command, true);

						if(ChallengeManager.GetInstance().isChallenging)
							ChallengeManager.GetInstance().patientTotalCureCount++;
						// The emergency and challenge cure counters rise only after the command
						// has been queued.
						if(_parentInfo.isEmergency)
							PatientManager.GetInstance().emergencyInfo.currentInfo.cureCount++;
						// Outside challenges, a medical patient adds one to the current ship
						// task's treat count, if a task exists, and counts a patient task for this
						// config id.
						if(_parentInfo.isMedical&&!ChallengeManager.GetInstance().isChallenging)
						{
							if(MedicalShipManager.GetInstance().GetMedicakShipTaskInfoNowOne()!=null)
							{
								MedicalShipManager.GetInstance().GetMedicakShipTaskInfoNowOne().mTreatCount+=1;
							}
							MedicalShipManager.GetInstance().AddMedicalShipTask(MedicalShipTaskAllType.patient, _parentInfo.patient.data.config.id, 1);
							
						} 
						OverviewManager.GetInstance().CallCure(PatientState.Cure, _parentInfo.patient, _parentInfo.patient.data.isEmergency);
					}
					else
					{
						//is not success
						if ((_parentInfo.config.uncureDead || _parentInfo.isEmergency) && _parentInfo.healthInfo != null)
						{
							_parentInfo.RegisterDieReason (HealthInfo.DieReason.CureFailed);
							_parentInfo.healthInfo.UpdateState (QuavaNixObjState.Dead);
						}
						else
						{
							// A failed roll stores the seed that decided it on the
							// CureFailedState, along with the CureFailed reason, before the state
							// change.
							_parentInfo.RegisterCureFailedSeed (id);
							_parentInfo.RegisterCureFailedReason (CureFailedReason.CureFailed);
							_parentInfo.UpdateState (QuavaNixObjState.CureFailed);
						}
						_parentInfo.patient.mBuilding.CureEnd (false);
					}
				}
			}
			else
			{
				_parentInfo.UpdateState (QuavaNixObjState.Move);
			}
		}
	}

	/// <summary>
	/// Final state after a successful cure. It blocks further state changes, stamps endAt, tells
	/// the controller, and removes the patient from PatientManager's data.
	/// </summary>
	protected class CureSuccessState : StateAction
	{
		protected PatientInfo _parentInfo;

		public CureSuccessState (PatientInfo info)
		{
			_parentInfo = info;
		}

		public override void OnEnter ()
		{
			if (QuavaNix.Inspector.isStartCalculate)
				QuavaNix.Inspector.AddCalculateNum (QuavaNix.Inspector.CalculateType.CureNum, 1);
			
			// Set first, so that calls made during the rest of OnEnter cannot move the patient out
			// of this state.
			_parentInfo.banStateChange = true;
			_parentInfo.endAt = (int)GameManager.GetInstance().GetCurrentTime();
			_parentInfo.patient.IMCured();
			// Clearing healthInfo resets the old health state to None through the setter. Update
			// then stops calling it and always runs base.Update.
			_parentInfo.healthInfo = null;
			PatientManager.GetInstance().RemoveFromMyPatientData(_parentInfo);
		}
	}

	/// <summary>
	/// Final state for every way a patient ends without a cure. The reason stored before entry
	/// selects the status code, the leave broadcast and whether a server command is sent.
	/// </summary>
	protected class CureFailedState : StateAction
	{
		private PatientState _netState;

		private PatientInfo _parentInfo;

		/// <summary>
		/// Set through RegisterCureFailedReason before entry. It stays on this instance and
		/// defaults to CureFailed, value 0.
		/// </summary>
		public CureFailedReason reason;
		public ulong seed;
		public CureFailedState(PatientInfo info)
		{
			_parentInfo = info;
		}

		public override void OnEnter ()
		{
			_parentInfo.banStateChange = true;
			// Both counters below rise for every reason, including angry leaves, kick-outs and
			// challenge leaves, not only for failed cures.
			if(_parentInfo.isEmergency)
				PatientManager.GetInstance().emergencyInfo.currentInfo.deathCount++;
			if(_parentInfo.isMedical&&MedicalShipManager.GetInstance().GetMedicakShipTaskInfoNowOne()!=null)
			{
				MedicalShipManager.GetInstance().GetMedicakShipTaskInfoNowOne().mTreatCount+=1;
			}
			if (QuavaNix.Inspector.isStartCalculate)
				QuavaNix.Inspector.AddCalculateNum (QuavaNix.Inspector.CalculateType.LeaveNum, 1);
			
			_parentInfo.endAt = (int)GameManager.GetInstance().GetCurrentTime();
			_parentInfo.healthInfo = null;
			_parentInfo.patient.CureFailed();
			// A challenge leave only removes the patient's data: no server command and no overview
			// call.
			if(reason == CureFailedReason.ChallengFailedLeave)
			{
				PatientManager.GetInstance().RemoveFromMyPatientData(_parentInfo);
				return;
			}

			SocketNetCommand command = new SocketNetCommand(NetProtocol.NEW_CURE_PATIENT, PatientManager.GetInstance()._SuccessFunc, null);
			command.AddField("patientId", _parentInfo.patient.data.uId);
			command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
			// Angry, CureFailed, Technology and Death all report status 1 with state Leave and
			// differ only in the LeaveReason broadcast; KickOut reports status 4.
			if (reason == CureFailedReason.Angry)
			{
				_netState = PatientState.Leave;
				command.AddField("status", 1);
				EventNotificationCenter.GetInstance().Broadcast<LeaveReason,int>(MsgType.PatientLeave.ToString(), LeaveReason.Angry, _parentInfo.config.id);
			}
			else if (reason == CureFailedReason.KickOut)
			{
				_netState = PatientState.KickOut;
				command.AddField("status", 4);
				EventNotificationCenter.GetInstance().Broadcast<LeaveReason,int>(MsgType.PatientLeave.ToString(), LeaveReason.BeKickOut, _parentInfo.config.id);
			}
			else if (reason == CureFailedReason.CureFailed)
			{
				_netState = PatientState.Leave;
				// Only a failed roll sends the operator's workerId, read from the building the
				// patient was treated in.
				command.AddField("workerId", _parentInfo.patient.mBuilding.GetOperatorUId());
				command.AddField("status", 1);
				EventNotificationCenter.GetInstance().Broadcast<LeaveReason,int>(MsgType.PatientLeave.ToString(), LeaveReason.CureFailByRate, _parentInfo.config.id);
			}
			else if (reason == CureFailedReason.Technology)
			{
				_netState = PatientState.Leave;
				command.AddField("status", 1);
				EventNotificationCenter.GetInstance().Broadcast<LeaveReason,int>(MsgType.PatientLeave.ToString(), LeaveReason.CureFailByScience, _parentInfo.config.id);
			}
			else if (reason == CureFailedReason.Death)
			{
				_netState = PatientState.Leave;
				command.AddField("status", 1);
				EventNotificationCenter.GetInstance().Broadcast<LeaveReason,int>(MsgType.PatientLeave.ToString(), LeaveReason.ScareAwayByDeath, _parentInfo.config.id);
			}
			else
				return;
			// Every enum member is handled above, so only a value outside the enum skips the
			// report and the removal.
			SocketDelayManager.Instance.SendDelay(command, false);
			
			OverviewManager.GetInstance().CallCure(_netState, _parentInfo.patient, _parentInfo.patient.data.isEmergency);
			PatientManager.GetInstance().RemoveFromMyPatientData(_parentInfo);
		}
	}

	/// <summary>
	/// Stored by RegisterCureFailedReason. Each member selects the status code and leave reason
	/// that CureFailedState reports.
	/// </summary>
	public enum CureFailedReason
	{
		CureFailed = 0,
		KickOut = 1,
		Angry = 2,
		Technology = 3,
		Death = 4,
		ChallengFailedLeave = 5,
	}

	/// <summary>
	/// Edge flags. Each one is set when its need first drops below threshold, so the controller
	/// hears once per crossing, and is cleared again on recovery. targetTriger plays the same role
	/// for the missing target building.
	/// </summary>
	protected bool moodTriger = false;
	protected bool warmthTriger = false;
	protected bool waterTriger = false;
	protected bool bathroomTriger = false;
	protected bool targetTriger = false;

	//该回合是否在后台
	private bool isBackground = false;
	//进入后台时刻
	private float enterBackgroundTime = 0f;

	/// <summary>
	/// Clearing the flags makes the next checks send the crossing notices again if a need is still
	/// low. The target-building watch restarts as well.
	/// </summary>
	public void SomeReset ()
	{
		bathroomTriger = false;
		moodTriger = false;
		targetTriger = false;
		warmthTriger = false;
		waterTriger = false;
	}

	public int saveCureProcess;

	private int createAt;

	/// <summary>
	/// Set when either end state is entered; it stays 0 until then.
	/// </summary>
	public int endAt;

	/// <summary>
	/// Listeners are combined into the delegate, so adding the same handler twice makes it fire
	/// twice per change.
	/// </summary>
	public void AddProcessListener (SystemDelegate.VoidDelegate processChanged)
	{
		processChange += processChanged;
	}

	public void RemoveProcessListener (SystemDelegate.VoidDelegate processChanged)
	{
		processChange -= processChanged;
	}

	public void AddNeedProcessListener (SystemDelegate.VoidDelegate needProcessChanged)
	{
		needProcessChange += needProcessChanged;
	}

	public void RemoveNeedProcessListener(SystemDelegate.VoidDelegate needProcessChanged)
	{
		needProcessChange -= needProcessChanged;
	}

	/// <summary>
	/// The need listeners attach to the AutoReduceData objects themselves, so they follow those
	/// objects rather than this PatientInfo.
	/// </summary>
	public void AddMoodListener(SystemDelegate.VoidDelegate moodChange)
	{
		mood.onValueChange += moodChange;
	}

	public void RemoveMoodListener(SystemDelegate.VoidDelegate moodChange)
	{
		mood.onValueChange -= moodChange;
	}

	public void AddWarmthListener(SystemDelegate.VoidDelegate warmthChange)
	{
		warmth.onValueChange += warmthChange;
	}

	public void RemoveWarmthListener(SystemDelegate.VoidDelegate warmthChange)
	{
		warmth.onValueChange -= warmthChange;
	}

	public void AddWaterListener(SystemDelegate.VoidDelegate waterChange)
	{
		water.onValueChange += waterChange;
	}

	public void RemoveWaterListener(SystemDelegate.VoidDelegate waterChange)
	{
		water.onValueChange -= waterChange;
	}

	public void AddBathroomListener(SystemDelegate.VoidDelegate bathroomChange)
	{
		bathroom.onValueChange += bathroomChange;
	}

	public void RemoveBathroomListener(SystemDelegate.VoidDelegate bathroomChange)
	{
		bathroom.onValueChange -= bathroomChange;
	}

	/// <summary>
	/// Does nothing once an end state has cleared healthInfo.
	/// </summary>
	public void RegisterDieReason (HealthInfo.DieReason reason)
	{
		if (healthInfo != null)
			healthInfo.RegisterDieReason (reason);
	}

	/// <summary>
	/// Requires StateActionInit to have registered a CureFailedState; otherwise the dictionary
	/// lookup or the cast fails.
	/// </summary>
	public void RegisterCureFailedReason (CureFailedReason reason)
	{
		((CureFailedState)stateAction [QuavaNixObjState.CureFailed]).reason = reason;
	}
	
	public void RegisterCureFailedSeed (ulong seed)
	{
		((CureFailedState)stateAction [QuavaNixObjState.CureFailed]).seed = seed;
	}

	public CureFailedReason GetCureFailedReason ()
	{
		return ((CureFailedState)stateAction [QuavaNixObjState.CureFailed]).reason;
	}
	//得到病人治疗时间
	public int GetCureTime ()
	{
		// Time between creation and the end state. Before an end state sets endAt it is 0, so the
		// result is negative createAt.
		return endAt - createAt;
	}

	public void AddHaveSeenJournal(QuavaNixObj obj)
	{
		_haveSeenSet.Add(obj);
	}

	/// <summary>
	/// 心情值，温暖值，水量值，厕所容量值自动减少
	/// 根据负面情绪逐渐 增加的快慢与 负面因子 数量成正比
	/// 当温暖值或者水量值低于某一范围时，心情值每分钟掉落固定数字 温暖掉落1点 水量掉落1个点 以此类推
	/// </summary>
	private float _reduceTimeCounter = 0f;
    /// <summary>
    /// 特殊病人持续恶化时间累计
    /// </summary>
	private float _specialTimeCounter = 0f;
	/// <summary>
	/// Every stateReduceSpace seconds, this sums one signed mood amount and one warmth amount and
	/// applies them. Buffs, scarce needs, the amounts of garbage and shit, and building states all
	/// feed in. The Deterioration timer runs on its own clock, independent of that interval.
	/// </summary>
	protected void ReduceUpdate ()
	{
		_reduceTimeCounter += Time.deltaTime;
		if (_reduceTimeCounter >= GlobalConfig.GetInstance().stateReduceSpace)
		{
			_reduceTimeCounter = 0f;
			float moodReduce = 0;
			float warmthReduce = 0;
			if(RuneManager.instance.HasRune(GoodsEffectType.PatientMoodUp))
			{
				moodReduce += RuneManager.instance.GetRune(GoodsEffectType.PatientMoodUp).config.effectValue;
			}
			// The building state lookups are 1-based: a TreeBuild state of 1 reads entry 0 of
			// treeCauseMoodDown. The warm-building entry feeds warmth, not mood.
			moodReduce -= GlobalConfig.GetInstance().treeCauseMoodDown
				[StateManager.GetInstance ().GetStateByType (BuildType.TreeBuild) - 1];
			warmthReduce -= GlobalConfig.GetInstance().warmCauseMoodDown
				[StateManager.GetInstance ().GetStateByType (BuildType.WarmBuild) - 1];
			if (warmth.current < GlobalConfig.GetInstance().warmthScarceThreshold)
				moodReduce -= GlobalConfig.GetInstance().warmthMoodDownSpeed;
			if (water.current < GlobalConfig.GetInstance().waterScarceThreshold)
				moodReduce -= GlobalConfig.GetInstance().waterMoodDownSpeed;
			if (bathroom.current < GlobalConfig.GetInstance().bathroomScarceThreshold)
				moodReduce -= GlobalConfig.GetInstance().bathroomMoodDownSpeed;
			// Each piece of garbage on the map lowers mood: 5 pieces at rate 0.4 give
			// RoundToInt(2.0) = 2. The list is fetched twice, once for the null check and once for
			// the count.
			if(QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Garbage) != null)
				moodReduce -= Mathf.RoundToInt(QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Garbage).Count * GlobalConfig.GetInstance().rubbishMoodEffectRate);
			if(QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Shit) != null)
				moodReduce -= Mathf.RoundToInt(QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Shit).Count * GlobalConfig.GetInstance().shitMoodEffectRate);

			if (water.current > GlobalConfig.GetInstance().waterIncreaseThreshold)
			{
				moodReduce += GlobalConfig.GetInstance().waterMoodUpSpeed;
			}
			if(_specialInfo != null && _specialInfo.HasBuff(PatientBuffType.Irritability))
			{
				moodReduce -= _specialInfo.GetBuffFactor(PatientBuffType.Irritability);
                patient.RefreshBuffHUD(PatientBuffType.Irritability);
            }
			// The summed moodReduce goes to Reduce in a single call. Water and bathroom receive 0,
			// so this method adds nothing extra for them, but each still gets its Reduce call on
			// every tick.
			mood.Reduce (moodReduce);
			warmth.Reduce (warmthReduce);
			water.Reduce (0);
			bathroom.Reduce (0);
		}

		// Every 60 seconds, value grows by a percentage of the config value: config.value 200 with
		// factor 10 adds (int)20. Raising value also raises the cap on cureProcess.
		if(_specialInfo != null && _specialInfo.HasBuff(PatientBuffType.Deterioration))
		{
			_specialTimeCounter += Time.deltaTime;
			if(_specialTimeCounter >= 60f)
			{
				_specialTimeCounter = 0f;
				value += (int)(config.value * _specialInfo.GetBuffFactor(PatientBuffType.Deterioration) / 100f);
                patient.RefreshBuffHUD(PatientBuffType.Deterioration);
            }
		}
	}

	protected void BindAutoEvent ()
	{
	}

	protected void RemoveAutoEvent ()
	{
	}

	/// <summary>
	/// While paused, the start time is recorded on the real-time clock. On resume, the elapsed time
	/// is added to both counters and the ticks are replayed in loops, subtracting the interval each
	/// time so the remainder carries over. Example: interval 10, counter 3 and 65 seconds away give
	/// 68, six ticks, 8 left over.
	/// </summary>
	private void OnBackground (bool isPause)
	{
		if (isPause)
		{
			isBackground = true;
			enterBackgroundTime = Time.realtimeSinceStartup;
		}
		else
		{
			if (isBackground)
			{
				isBackground = false;
				float pastTime = Time.realtimeSinceStartup - enterBackgroundTime;
				_reduceTimeCounter += pastTime;
				// Each replayed tick reads the current needs, so later ticks see what earlier
				// ticks left behind. None of the threshold checks or notifications run until the
				// next frame's update.
				while(_reduceTimeCounter >= GlobalConfig.GetInstance().stateReduceSpace)
				{
					_reduceTimeCounter -= GlobalConfig.GetInstance().stateReduceSpace;
					float moodReduce = 0;
					float warmthReduce = 0;
					if(RuneManager.instance.HasRune(GoodsEffectType.PatientMoodUp))
					{
						moodReduce += RuneManager.instance.GetRune(GoodsEffectType.PatientMoodUp).config.effectValue;
					}
					moodReduce -= GlobalConfig.GetInstance().treeCauseMoodDown
						[StateManager.GetInstance ().GetStateByType (BuildType.TreeBuild) - 1];
					warmthReduce -= GlobalConfig.GetInstance().warmCauseMoodDown
						[StateManager.GetInstance ().GetStateByType (BuildType.WarmBuild) - 1];
					if (warmth.current < GlobalConfig.GetInstance().warmthScarceThreshold)
						moodReduce -= GlobalConfig.GetInstance().warmthMoodDownSpeed;
					if (water.current < GlobalConfig.GetInstance().waterScarceThreshold)
						moodReduce -= GlobalConfig.GetInstance().waterMoodDownSpeed;
					if (bathroom.current < GlobalConfig.GetInstance().bathroomScarceThreshold)
						moodReduce -= GlobalConfig.GetInstance().bathroomMoodDownSpeed;
					if(QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Garbage) != null)
						moodReduce -= Mathf.RoundToInt(QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Garbage).Count * GlobalConfig.GetInstance().rubbishMoodEffectRate);
					if(QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Shit) != null)
						moodReduce -= Mathf.RoundToInt(QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Shit).Count * GlobalConfig.GetInstance().shitMoodEffectRate);

					if (water.current > GlobalConfig.GetInstance().waterIncreaseThreshold)
					{
						moodReduce += GlobalConfig.GetInstance().waterMoodUpSpeed;
					}
					if(_specialInfo != null && _specialInfo.HasBuff(PatientBuffType.Irritability))
					{
						moodReduce -= _specialInfo.GetBuffFactor(PatientBuffType.Irritability);
                        patient.RefreshBuffHUD(PatientBuffType.Irritability);
                    }
					mood.Reduce (moodReduce);
					warmth.Reduce (warmthReduce);
					water.Reduce (0);
					bathroom.Reduce (0);
				}

				if(_specialInfo != null && _specialInfo.HasBuff(PatientBuffType.Deterioration))
				{
					_specialTimeCounter += pastTime;
					while(_specialTimeCounter >= 60f)
					{
						_specialTimeCounter -= 60f;
						value += (int)(config.value * _specialInfo.GetBuffFactor(PatientBuffType.Deterioration) / 100f);
                        patient.RefreshBuffHUD(PatientBuffType.Deterioration);
                    }
				}
			}
		}
	}

	/// <summary>
	/// Notifies IMAngry when mood drops below threshold and IMGood when it recovers. It returns
	/// false only after WTFHospital at mood 0 or below, which tells the caller to stop for this
	/// frame.
	/// </summary>
	protected bool MoodUpdate ()
	{
		if (mood.current < GlobalConfig.GetInstance().moodScarceThreshold)
		{
			if (!moodTriger)
			{
				moodTriger = true;
				patient.IMAngry();
			}
			// This check comes after the anger notice, so a single frame can send both IMAngry and
			// WTFHospital.
			if (mood.current <= 0)
			{
				patient.WTFHospital ();
				return false;
			}
		}
		else
		{
			if(moodTriger)
			{
				moodTriger = false;
				patient.IMGood();
			}
		}
		return true;
	}
	/// <summary>
	/// Warmth and water only notify on threshold crossings and always return true, so they never
	/// stop the caller.
	/// </summary>
	protected bool WarmthUpdate ()
	{
		if (warmth.current < GlobalConfig.GetInstance().warmthScarceThreshold)
		{
			if(!warmthTriger)
			{
				warmthTriger = true;
				patient.IMCold();
			}
		}
		else
		{
			if(warmthTriger)
			{
				warmthTriger = false;
				patient.IMWarmth();
			}
		}
		return true;
	}
	protected bool WaterUpdate ()
	{
		if (water.current < GlobalConfig.GetInstance().waterScarceThreshold)
		{
			if(!waterTriger)
			{
				waterTriger = true;
				patient.IMThirsty();
			}
		}
		else
		{
			if(waterTriger)
			{
				waterTriger = false;
				patient.IMNotThirsty();
			}
		}
		return true;
	}
	/// <summary>
	/// Below threshold, the urge is rolled only on tick frames, when _reduceTimeCounter is exactly
	/// 0, and only until a roll succeeds. A patientWantToBathroomRate of 20 passes for 21 of the
	/// 101 values on each tick. IDontWantToWC is sent only after a successful roll.
	/// </summary>
	protected bool BathroomUpdate ()
	{
		if (bathroom.current < GlobalConfig.GetInstance().bathroomScarceThreshold)
		{
			if (!bathroomTriger && _reduceTimeCounter == 0)
			{
				int rate = UnityEngine.Random.Range (0, 101);
				if (rate <= GlobalConfig.GetInstance().patientWantToBathroomRate)
				{
					patient.IWantToWC();
					bathroomTriger = true;
				}
			}
		}
		else
		{
			if(bathroomTriger)
			{
				bathroomTriger = false;
				patient.IDontWantToWC();
			}
		}
		return true;
	}

	/// <summary>
	/// Sets health to Healthy, then maps each patient state to a new handler bound to this
	/// instance. The CureFailed entry must be present for the cure-failed register and get methods
	/// to work.
	/// </summary>
	public override void StateActionInit ()
	{
		healthInfo.UpdateState (QuavaNixObjState.Healthy);
		stateAction [QuavaNixObjState.Stroll]            = new StrollState (this);
		stateAction [QuavaNixObjState.StandQueueUp]      = new StandQueueUpState (this);
		stateAction [QuavaNixObjState.SitQueueUp]        = new SitQueueUpState (this);
		stateAction [QuavaNixObjState.Move]              = new MoveState (this);
		stateAction [QuavaNixObjState.CureOperation]     = new CureOperationState (this);
		stateAction [QuavaNixObjState.CureEnd]           = new CureEndState (this);
		stateAction [QuavaNixObjState.CureSuccess]       = new CureSuccessState (this);
		stateAction [QuavaNixObjState.CureFailed]        = new CureFailedState (this);
	}

	/// <summary>
	/// While health is Dead, the patient's state handlers stop running but healthInfo keeps
	/// updating. Once healthInfo is null, only the state handlers run.
	/// </summary>
	public override void Update ()
	{
		if (healthInfo == null || healthInfo.currentState != QuavaNixObjState.Dead)
		{
			base.Update ();
		}
		if (healthInfo != null)
			healthInfo.Update ();
	}
}
