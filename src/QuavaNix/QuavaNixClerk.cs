/*
 * Drives a staff member that the player can pick up, drag and drop onto the map, a building or a
 * study room. Each frame, UpdateOperate times out the skill and energy effects, ticks the
 * ClerkInfo data, and counts down an automatic drop while the clerk is lifted and not held. OnUp
 * lifts the clerk, OnDraggingFunc shows whether the current cell can take it, and Down or
 * OnEndDragFunc chooses where it lands. The _DownTo* helpers hand off to HospitalManagerSystem,
 * which later calls ActuallyDown or ActuallyDownToStudy. CureEndOperation and AddCureExp apply
 * rune, activity and patient-buff multipliers to cure progress and experience.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using BehaviorTree;
using VirtualHospitalManagerSystem;

namespace QuavaNix
{
    public class QuavaNixClerk : QuavaNixCreature
    {
        /// <summary>
        /// Green tip shown while the dragged clerk is over a cell that can take it; dragPointRedTip
        /// is the red counterpart. _SetDragTipPanelState shows at most one of them.
        /// </summary>
        public UnityEngine.UI.Image dragPointTip;
        public UnityEngine.UI.Image dragPointRedTip;
        public GameObject bottomLight;

        public Anim2DController skillEffect;
        public Anim2DController energyEffect;

        public GameObject arrowGo;

        /// <summary>
        /// Set by PlaySkillEffect and PlayEnergyEffect. UpdateOperate then counts _timeCount and
        /// _energyTimeCount up to hide each effect.
        /// </summary>
        bool _isNeedHideSkillEffect;
        bool _isNeedHideEnergyEffect;
        float _timeCount;
        float _energyTimeCount;
        /// <summary>
        /// Seconds the clerk has sat in the Up state without being pressed. It is reset by
        /// OnEventUp and OnUp, and drives the automatic drop.
        /// </summary>
        float _downTimeCount;
        bool _isPointerDown = false;
        /// <summary>
        /// The effect timers run before the base update, which ticks mainAI. The auto-drop block
        /// runs only when no guide is active, or when the guide lists this object's name in
        /// LimitDragName.
        /// </summary>
        protected override void UpdateOperate()
        {
            if (_isNeedHideSkillEffect)
            {
                _timeCount += Time.deltaTime;
                // The skill effect is hidden 2.6 seconds after PlaySkillEffect; the energy effect
                // below is hidden after 0.64 seconds.
                if (_timeCount >= 2.6f)
                {
                    _timeCount = 0;
                    _isNeedHideSkillEffect = false;
                    skillEffect.ChangeState(Anim2DState.Hide);
                }
            }
            if (_isNeedHideEnergyEffect)
            {
                _energyTimeCount += Time.deltaTime;
                if (_energyTimeCount >= 0.64f)
                {
                    _energyTimeCount = 0;
                    _isNeedHideEnergyEffect = false;
                    energyEffect.ChangeState(Anim2DState.Hide);
                }
            }
            base.UpdateOperate();
            // Clerk data is not advanced while visiting a friend's hospital.
            if (data != null && !FriendManager.instance.IsVisiting())
            {
                data.Update();
            }
            if (!GuideManager.GetInstance().IsGuiding()
                || GuideManager.GetInstance().IsGuiding()
                && GuideManager.GetInstance().LimitDragName.Contains(gameObject.name))
            {
                if (data != null && data.currentState == QuavaNixObjState.Up)
                {
                    // The countdown pauses while the pointer is held. OnEventDown also removes any
                    // countdown overlay that is already showing.
                    if (!_isPointerDown)
                    {
                        _downTimeCount += Time.deltaTime;
                        // The overlay appears once autoOperateDisplayTime has passed, and the drop
                        // happens at autoOperateTime.
                        if (_downTimeCount >= GlobalConfig.GetInstance().autoOperateDisplayTime)
                        {
                            if (_autoOperateObj == null)
                            {
                                _autoOperateObj = AutoOperateObj.Create(this, Vector3.zero);
                            }
                            if (_downTimeCount >= GlobalConfig.GetInstance().autoOperateTime)
                            {
                                // If the clerk is over a cell that cannot be walked through, it is
                                // first moved to the nearest walkable cell so the forced drop
                                // lands somewhere valid.
                                if (!_CanMove())
                                {
                                    _ToCanMovePos();
                                }
                                data.UpdateState(QuavaNixObjState.Down);
                                // During a guide step that limits dragging to this clerk, the
                                // forced drop also advances the guide, just as a manual drop
                                // would.
                                if (GuideManager.GetInstance().IsGuiding())
                                {
                                    var guideLst = GuideManager.GetInstance().LimitDragName;
                                    if (guideLst.Contains(gameObject.name))
                                    {
                                        GuidePanelController.GetInstance().NextGuide();
                                    }
                                }
                                _autoOperateObj.Done();
                                _autoOperateObj = null;
                            }
                            else
                            {
                                // Shows whole seconds left and a fraction that falls from 1 to 0.
                                // With display time 3, operate time 8 and a count of 5.5, the
                                // label is 8-5 = "3" and the fraction is 1-(2.5/5) = 0.5.
                                _autoOperateObj.Refresh((GlobalConfig.GetInstance().autoOperateTime - ((int)_downTimeCount)).ToString(),
                                                        1 - (_downTimeCount - GlobalConfig.GetInstance().autoOperateDisplayTime) / (GlobalConfig.GetInstance().autoOperateTime - GlobalConfig.GetInstance().autoOperateDisplayTime));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Owned state of this clerk. InitMyInfo creates it and binds it back to this object, and
        /// most methods here assume it is non-null.
        /// </summary>
        public ClerkInfo data;
        AutoOperateObj _autoOperateObj;

        public override QuavaNixCreature.Identity identity
        {
            get
            {
                return Identity.Clerk;
            }
        }

        /// <summary>
        /// Patient currently assigned to this clerk; it is only stored here.
        /// </summary>
        public QuavaNixPatient workTarget { get; set; }

        enum DragTipState
        {
            Hide = 0,
            CanDown = 1,
            CantDown = 2,
        }
#region Initialize
        protected override void OnBehaviorStart()
        {
        }

        /// <summary>
        /// Builds the data from JSON and binds it to this clerk before returning it. Call this
        /// before anything that reads data.
        /// </summary>
        public virtual ClerkInfo InitMyInfo(JsonValue json)
        {
            data = new ClerkInfo(json);
            data.BindClerk(this);

            return data;
        }
#endregion

        /// <summary>
        /// Rolls a one-time bonus to the patient's cure progress. It does nothing if the patient
        /// was already boosted at this step, the clerk has no building, or the building is a
        /// reception room. Only the first mastery entry matching the building type whose roll
        /// succeeds applies, and the loop stops there.
        /// </summary>
        public virtual void AceSkill(QuavaNixPatient patient)
        {
            if (patient.isStepAced || mBuilding == null || mBuilding.data.config.type == QuavaNixObjType.ReceptionRoom)
            {
                return;
            }
            var result = 0;
            var masteryLst = data.skillInfo.GetMasteryInfoIsArr();
            for (int i = 0; i < masteryLst.Count; i++)
            {
                if (masteryLst[i].buildId == mBuilding.data.config.type)
                {
                    var level = ClerkManager.GetInstance().GetSkillLevelConfig(masteryLst[i].level);
                    // A fresh System.Random picks a key that is combined with the player's id to
                    // seed BJRandom, so each call draws from a new seed.
                    System.Random random = new System.Random();
                    int randKey = random.Next(1, 99999);
                    ulong seed = ulong.Parse(PlayerInfo.GetInstance().GetGpId() + randKey);
                    BJRandom bjRandom = new BJRandom(seed);
                    var nextValue = bjRandom.NextDouble();
                    // level.rate is a percentage: a rate of 25 succeeds when the draw is at most
                    // 0.25.
                    if (nextValue <= level.rate / 100f)
                    {
                        // The bonus is the floor of total ability times addAbilityRate percent.
                        // For example, ability 40 + extra 10 + building extra 10 = 60 at rate 20
                        // gives 12. The effect plays even if the floored result is 0, but the
                        // patient is only marked and boosted when the result is non-zero.
                        var percent = level.addAbilityRate * 0.01f;
                        var abiltiyValue = data.ability + data.extraAbility + mBuilding.data.GetCureProcessEndExtra();
                        PlaySkillEffect();
                        result = Mathf.FloorToInt(abiltiyValue * percent);
                        if (result != 0)
                        {
                            patient.isStepAced = true;
                            patient.data.cureProcess += result;
                            QuavaNixCureObj.Create(result, patient.gameObject);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 治疗结束后产生实际影响
        /// </summary>
        public virtual void CureEndOperation(QuavaNixPatient patient, bool isReception = false)
        {
            // Computes the cure progress this clerk adds, spends energy, and sends a CURE_END
            // message to the patient carrying the progress, total charm, the complication seed and
            // the remaining energy. For reception, the progress stays 0 and only the energy cost
            // applies.
            skillEffect.ChangeState(Anim2DState.Hide, false);
            var cureProcess = 0;
            ulong nextValue = 0;
            if (!isReception)
            {
                // The base progress is the building's end extra plus ability plus extra ability.
                cureProcess = mBuilding.data.GetCureProcessEndExtra() + data.ability + data.extraAbility;
                float activityValue = 0f;
                if (ActivityManager.GetInstance().ContainActivity(ActivityEffectType.MedicineIncrease))
                {
                    // activityValue is the activity multiplier minus 1, so it can be added to the
                    // rune multiplier. A rune of 1.2 with an activity of 1.5 gives ×1.7. The
                    // activity alone gives ×1.5, and the rune alone gives ×1.2.
                    activityValue = ActivityManager.GetInstance().GetEffect(ActivityEffectType.MedicineIncrease).effectValue - 1;
                }
                else
                {
                    activityValue = 0;
                }
                if (RuneManager.instance.HasRune(GoodsEffectType.CureProcessAdd))
                {
                    if (ActivityManager.GetInstance().ContainActivity(ActivityEffectType.MedicineIncrease))
                    {
                        cureProcess = (int)(cureProcess * (RuneManager.instance.GetRune(GoodsEffectType.CureProcessAdd).config.effectValue + activityValue));
                    }
                    else
                    {
                        cureProcess = (int)(cureProcess * RuneManager.instance.GetRune(GoodsEffectType.CureProcessAdd).config.effectValue);
                    }
                }
                else
                {
                    if (ActivityManager.GetInstance().ContainActivity(ActivityEffectType.MedicineIncrease))
                    {
                        cureProcess = (int)(cureProcess * (activityValue + 1));
                    }
                }
                // The Complication buff on a patient in a diagnosis room is rolled with a seeded
                // draw against factor percent. On success, the patient's value rises by 10% of its
                // configured value. The seed is kept in nextValue and sent with CURE_END; it stays
                // 0 when no roll happens.
                if (mBuilding.data.config.groupType == BuildGroupType.DiagnosisRoom
                    && patient.data._specialInfo != null
                    && patient.data._specialInfo.HasBuff(PatientBuffType.Complication))
                {
                    PatientBuffConfig tempConfig = patient.data._specialInfo.GetBuffConfig(PatientBuffType.Complication);
                    System.Random random = new System.Random();
                    int randKey = random.Next(1, 99999);
                    nextValue = ulong.Parse(PlayerInfo.GetInstance().GetGpId() + randKey);
                    BJRandom bjRandom = new BJRandom(nextValue);
                    double nextampValue = bjRandom.NextDouble();
                    if (nextampValue <= tempConfig.factor / 100f)
                    {
                        patient.data.value = (int)(patient.data.value + patient.data.config.value * 0.1f);
                        patient.RefreshBuffHUD(PatientBuffType.Complication);
                    }
                }

                if (mBuilding.data.config.groupType == BuildGroupType.TreatmentRoom
                    && patient.data._specialInfo != null
                    && patient.data._specialInfo.HasBuff(PatientBuffType.DrugResistance))
                {
                    PatientBuffConfig tempConfig = patient.data._specialInfo.GetBuffConfig(PatientBuffType.DrugResistance);
                    // The DrugResistance factor scales progress as a percentage after the bonuses:
                    // a factor of 80 turns 100 into 80.
                    cureProcess = (int)(cureProcess * tempConfig.factor / 100f);
                    patient.RefreshBuffHUD(PatientBuffType.DrugResistance);
                }
            }

            // Each cure costs a fixed amount of energy. A Rare patient costs its buff factor on
            // top, and this applies for reception too.
            data.energy -= GlobalConfig.GetInstance().energyDownPerPatientCure;
            if (patient.data._specialInfo != null
                && patient.data._specialInfo.HasBuff(PatientBuffType.Rare))
            {
                PatientBuffConfig tempConfig = patient.data._specialInfo.GetBuffConfig(PatientBuffType.Rare);
                data.energy -= tempConfig.factor;
                patient.RefreshBuffHUD(PatientBuffType.Rare);
            }
            BehaviorMessageCenter.instance.SendMessage(patient, new BehaviorMessageData(BehaviorMsgType.CURE_END, 1, cureProcess, data.charm + data.extraCharm, nextValue, data.energy), true);
        }

        /// <summary>
        /// Adds the building level's solve experience, scaled the same way as cure progress: the
        /// rune multiplier plus the activity excess, or the activity multiplier alone. The result
        /// is then added to the clerk's exp and the knapsack exp item. The main-line progress is
        /// reported with the clerk's level.
        /// </summary>
        public void AddCureExp()
        {
            float activityValue = 0f;
            int value = mBuilding.data.GetCurrentLevelConfig().solveExp;

            if (ActivityManager.GetInstance().ContainActivity(ActivityEffectType.ExpIncrease))
            {
                activityValue = ActivityManager.GetInstance().GetEffect(ActivityEffectType.ExpIncrease).effectValue - 1;
            }
            else
            {
                activityValue = 0;
            }
            if (RuneManager.instance.HasRune(GoodsEffectType.ExpUp))
            {
                if (ActivityManager.GetInstance().ContainActivity(ActivityEffectType.ExpIncrease))
                {
                    value = (int)(value * (RuneManager.instance.GetRune(GoodsEffectType.ExpUp).config.effectValue + activityValue));
                }
                else
                {
                    value = (int)(value * RuneManager.instance.GetRune(GoodsEffectType.ExpUp).config.effectValue);
                }
            }
            else
            {
                if (ActivityManager.GetInstance().ContainActivity(ActivityEffectType.ExpIncrease))
                {
                    value = (int)(value * (activityValue + 1));
                }
            }
            data.exp += value;
            MainLineManager.GetInstance().AddMainLineValue(7, data.level);
            KnapsackManager.GetInstance().AddItem(KnapsackType.Exp, value);
        }

        #region Droppable
        /// <summary>
        /// The main behaviour tree is created when the object wakes, so mainAI exists before
        /// UpdateOperate ticks it.
        /// </summary>
        protected override void OnBehaviorAwake()
        {
            base.OnBehaviorAwake();
            InitMainAI();
        }

        protected virtual void InitMainAI()
        {
            // Takes a pooled NomalClerk tree bound to this clerk.
            // QuavaNixCreature.OnBehaviorDestroy returns it to the pool.
            mainAI = PoolManager.instance.GetOrCreateInstance<NomalClerk, QuavaNixClerk>(this);
        }
        
        #endregion

        #region 办公室操作
        public void RegisterStudy(int buildingId, float timeRemain)
        {
            // Reading personHud creates the HUD if needed. ReleaseStudy checks _personHud first so
            // it never creates one.
            personHud.RegisterStudy(buildingId, timeRemain);
        }

        public void ReleaseStudy()
        {
            if (_personHud)
            {
                personHud.ReleaseStudy();
            }
        }
        #endregion

        #region 交互行为

        /// <summary>
        /// 显示新上任标识
        /// </summary>
        public void ShowArrow()
        {
            // The hide coroutine runs on GameManager rather than this component. The null check
            // after the two-second wait covers arrowGo being gone by then.
            if (arrowGo != null)
            {
                arrowGo.SetActive(true);
                GameManager.GetInstance().StartCoroutine(RunArrowAnimal());
            }

            ClerkInfoPanelController.Create(data, true);
        }

        IEnumerator RunArrowAnimal()
        {
            yield return new WaitForSeconds(2f);
            if (arrowGo != null)
            {
                arrowGo.SetActive(false);
            }
        }

        /// <summary>
        /// Clerks that are lifted or fired ignore clicks. A studying clerk opens the
        /// study-in-progress or study-finished panel, except while visiting, when it falls through
        /// to the info panel like any other state.
        /// </summary>
        public override void OnEventClick(GameObject obj)
        {
            base.OnEventClick(obj);
            if (data == null) return;
            if (data.currentState == QuavaNixObjState.Up || data.currentState == QuavaNixObjState.Fired) return;
            if (data.currentState == QuavaNixObjState.Study && !FriendManager.instance.IsVisiting())
            {
                if (!data.GetIsStudyOver())
                {
                    StudyDoing.Create(this, data);
                }
                else
                {
                    StudyEnd.Create(data, this);
                }
            }
            else
            {
                ClerkInfoPanelController.Create(data);
            }
        }

        /// <summary>
        /// Pressing cancels a visible auto-drop countdown overlay. The timer itself resets only on
        /// release.
        /// </summary>
        public override void OnEventDown(PointerEventData eventData)
        {
            base.OnEventDown(eventData);
            if (_autoOperateObj != null)
            {
                _autoOperateObj.Done();
                _autoOperateObj = null;
            }
            _isPointerDown = true;
        }

        public override void OnEventUp(PointerEventData eventData)
        {
            base.OnEventUp(eventData);
            _downTimeCount = 0;
            _isPointerDown = false;
        }

        public override bool PathClickCheck()
        {
            // Fired clerks do not show their path when clicked.
            return data.currentState != QuavaNixObjState.Fired;
        }

        public override void CheckNext()
        {
            HospitalManagerSystem.instance.AddAClerkToLeisure(this);
        }

        #endregion

#region 拖拽一个职员
        /// <summary>
        /// While dragging, the tip only reflects whether the current cell can take the clerk. The
        /// actual drop decision is made on end-drag.
        /// </summary>
        protected override void OnDraggingFunc(PointerEventData eventData)
        {
            if (_CanDown())
            {
                _SetDragTipPanelState(DragTipState.CanDown);
            }
            else
            {
                _SetDragTipPanelState(DragTipState.CantDown);
            }
        }

        protected override void OnEndDragFunc(PointerEventData eventData)
        {
            // A drop on a cell that cannot take the clerk leaves it in the Up state.
            if (_CanDown())
            {
                data.UpdateState(QuavaNixObjState.Down);
            }
        }
 
        /// <summary>
        /// Lifts the clerk off the map: it stops and disables the AI, hides the HUD and converts
        /// its position into the object manager's space before clearing depthParent. The rest runs
        /// in the callback that HospitalManagerSystem.UpAClerk is given.
        /// </summary>
        public virtual void OnUp()
        {
            _downTimeCount = 0;
            HideHud();
            mainAI.Terminate();
            ChangedAIState(false);
            if (depthParent != null)
            {
                minomexPos = QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(depthParent, QuavaNixObjManager.instance, minomexPos);
                
            }
            depthParent = null;
            
            // This self-assignment goes through the minomexPos setter, which runs again now that
            // depthParent is null.
            minomexPos = minomexPos;
            HospitalManagerSystem.instance.UpAClerk(this, delegate 
            {
                // Once lifted, the clerk is taken out of depth sorting, drawn on top, shows the
                // drop tip for its current cell and becomes draggable.
                isFixPos = true;
                QuavaNixDataManager.instance.RemoveFromSortedDic(this);
                QuavaNixObjManager.instance.TopOrNot(this, true);
                if (_CanDown())
                {
                    _SetDragTipPanelState(DragTipState.CanDown);
                }
                else
                {
                    _SetDragTipPanelState(DragTipState.CantDown);
                }
                isCanDrag = true;
            });
        }

        /// <summary>
        /// Chooses the drop target in order. First a walkable path cell. Then a rest room in Normal
        /// state. Then a study room in Normal state that is not full, for any clerk that is not a
        /// cleaner. Then a matching working building. If none of these apply, the clerk goes to the
        /// nearest walkable cell around the building.
        /// </summary>
        public void Down()
        {
            if (QuavaNixDataManager.instance.IsCanPathThrough(gridPos))
            {
                _DownToPath();
            }
            else
            {
                QuavaNixBuilding building = QuavaNixDataManager.instance.GetBuildingByPos(gridPos);
                if (building is RestRoom && (building as RestRoom).data.currentState == QuavaNixObjState.Normal)
                {
                    QuavaNixUsefulBuilding trainingPlace = (QuavaNixUsefulBuilding)building;
                    _DownToBuilding(trainingPlace);
                }
                else if (building is StudyRoom
                    && (building as StudyRoom).data.currentState == QuavaNixObjState.Normal
                        && !(building as StudyRoom).IsOperatorMax()
                    && data.config.type != ClerkType.Cleaner)
                {
                    QuavaNixUsefulBuilding trainingPlace = (QuavaNixUsefulBuilding)building;
                    _DownToStudyBuilding(trainingPlace);
                }
                else
                {
                    if (building is QuavaNixUsefulBuilding
                        && (building as QuavaNixUsefulBuilding).GetOperatorActionCount() != 0
                        && (building as QuavaNixUsefulBuilding).needOperatorTyp == QuavaNixUtility.ExchangeClerkTypeToCommonClerkType(objType)
                        && (building as QuavaNixUsefulBuilding).data.currentState == QuavaNixObjState.Normal)
                    {
                        // Because && binds tighter than ||, a clerk that is striking or needs rest
                        // is still placed when banNetWhenDown is set.
                        if (!data.isStrike && !data.IsNeedRest() || data.banNetWhenDown)
                        {
                            QuavaNixUsefulBuilding trainingPlace = (QuavaNixUsefulBuilding)building;
                            _DownToBuilding(trainingPlace);
                            _SetDragTipPanelState(DragTipState.Hide);
                            return;
                        }
                    }
                    // On a type mismatch, a text tip names the needed operator type, but only for
                    // doctor and nurse buildings. The clerk still falls through to the ring
                    // placement below.
                    if (building is QuavaNixUsefulBuilding
                        && (building as QuavaNixUsefulBuilding).needOperatorTyp != QuavaNixUtility.ExchangeClerkTypeToCommonClerkType(objType))
                    {
                        if ((building as QuavaNixUsefulBuilding).needOperatorTyp == QuavaNixObjType.Doctor)
                        {
                            WeakTip.CreateTip(LanguageManager.GetInstance().GetText("building_need_doctor"));
                        }
                        else if ((building as QuavaNixUsefulBuilding).needOperatorTyp == QuavaNixObjType.Nurse)
                        {
                            WeakTip.CreateTip(LanguageManager.GetInstance().GetText("building_need_nurse"));
                        }
                    }
                    // Collects the one-cell ring around the building. A 2×3 building gives a 4×5
                    // box from gridPos-(1,1): the loops add 8 top and bottom cells and 6 side
                    // cells, 14 in total.
                    List<Vector2i> nearPoses = new List<Vector2i>();
                    Vector2i buildingSize = new Vector2i(building.objSize.x + 2, building.objSize.y + 2);
                    Vector2i basePos = building.gridPos - Vector2i.one;
                    for (int i = 0; i < buildingSize.x; i++)
                    {
                        nearPoses.Add(new Vector2i(basePos.x + i, basePos.y));
                        nearPoses.Add(new Vector2i(basePos.x + i, basePos.y + buildingSize.y - 1));
                    }
                    for (int i = 1; i < buildingSize.y - 1; i++)
                    {
                        nearPoses.Add(new Vector2i(basePos.x, basePos.y + i));
                        nearPoses.Add(new Vector2i(basePos.x + buildingSize.x - 1, basePos.y + i));
                    }
                    // Sorts the ring by distance from the clerk, nearest first. List.Sort is not
                    // stable, so the order among equally distant cells is not fixed.
                    nearPoses.Sort(delegate(Vector2i x, Vector2i y)
                    {
                        float xDis = Vector2.Distance(x, gridPos);
                        float yDis = Vector2.Distance(y, gridPos);
                        if (xDis > yDis)
                        {
                            return 1;
                        }
                        else if (xDis < yDis)
                        {
                            return -1;
                        }
                        return 0;
                    });

                    for (int i = 0; i < nearPoses.Count; i++)
                    {
                        if (QuavaNixDataManager.instance.IsCanPathThrough(nearPoses[i]))
                        {
                            minomexPos = nearPoses[i];
                            break;
                        }
                    }
                    // If no ring cell can be walked through, minomexPos stays unchanged and the staff
                    // member is still dropped onto the path there.
                    _DownToPath();
                }
            }

            // The tip is hidden on every path except the early return above, which hides it
            // itself.
            _SetDragTipPanelState(DragTipState.Hide);
        }

        /// <summary>
        /// Starts the effect without looping. UpdateOperate hides it after its timeout.
        /// </summary>
        public void PlaySkillEffect()
        {
            skillEffect.ChangeState(Anim2DState.Action, false);
            _isNeedHideSkillEffect = true;
        }

        public void PlayEnergyEffect()
        {
            energyEffect.ChangeState(Anim2DState.Action, false);
            _isNeedHideEnergyEffect = true;
        }

        public void OnFired()
        {
            RegisterHudState(PersonHudController.PersonState.Fired);
            HospitalManagerSystem.instance.AskClerkStopWork(this);
        }

        public void OnStrike()
        {
            RegisterHudState(PersonHudController.PersonState.Strike);
            HospitalManagerSystem.instance.AskClerkStopWork(this);
        }

        /// <summary>
        /// Shows the overwork icon unless suppressed and asks the system to stop this clerk's work,
        /// passing onComplete through. When no rest room list exists and the player is level 2 or
        /// higher, a Need_Relax notification is broadcast.
        /// </summary>
        public void INeedRest(BaseOperationCache.OnOperationComplete onComplete, bool dontPlayTiedIcon = false)
        {
            if (!dontPlayTiedIcon)
            {
                RegisterHudState(PersonHudController.PersonState.Overwork);
            }
            HospitalManagerSystem.instance.AskClerkStopWork(this, onComplete);
            if (QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.RestRoom) == null && PlayerInfo.GetInstance().GetLevel() >= 2)
            {
                EventNotificationCenter.GetInstance().Broadcast(MsgType.Need_Relax.ToString());
            }
        }

        public void StudyMakeMeHappy()
        {

        }

        public void StudyOver()
        {

        }

        public void YouBeFired()
        {
            HospitalManagerSystem.instance.FireAWorker(this);
        }

        /// <summary>
        /// Puts the clerk on the map as a free walker: it shows the HUD, parents depth to the
        /// object manager, adds the clerk to sorting, re-enables the AI, sets the Normal state,
        /// marks it idle and notifies behaviours that path blockers changed. It also clears
        /// banNetWhenDown.
        /// </summary>
        void _DownToPath()
        {
            DisplayHud();
            isFixPos = false;
            data.banNetWhenDown = false;
            depthParent = QuavaNixObjManager.instance;
            QuavaNixDataManager.instance.AddToSortedDic(this);
            ChangedAIState(true);
            data.UpdateState(QuavaNixObjState.Normal);
            isCanDrag = false;
            HospitalManagerSystem.instance.AddAClerkToLeisure(this);
            BehaviorMessageCenter.instance.SendMessage(this, new BehaviorMessageData(BehaviorMsgType.ON_PATH_BLOCKER_CHANGE), false);
        }

        /// <summary>
        /// Drag is disabled and the state set to Move before the system routes the clerk into the
        /// building.
        /// </summary>
        void _DownToBuilding(QuavaNixUsefulBuilding building)
        {
            isFixPos = false;
            isCanDrag = false;
            data.UpdateState(QuavaNixObjState.Move);

            HospitalManagerSystem.instance.ClerkDownToBuilding(this, building);
        }


        /// <summary>
        /// With banNetWhenDown set, the study panel is skipped and the clerk goes straight to the
        /// room. Otherwise StudyRoomController is opened for the player to choose.
        /// </summary>
        void _DownToStudyBuilding(QuavaNixUsefulBuilding building)
        {
            if (data.banNetWhenDown)
            {
                _DownToStudy(building);
            }
            else
            {
                StudyRoomController.Create(data, building, this);
            }
        }

        /// <summary>
        /// Resets the studied time to 0 before storing the chosen index and duration, then sends
        /// the clerk to the room.
        /// </summary>
        public void StartStudy(QuavaNixUsefulBuilding building, int index, int studyTime)
        {
            data.SetAlreadyStudyTime(0);
            data.SetStudyIndex(index);
            data.SetStudyTime(studyTime);
            _DownToStudy(building);
        }

        /// <summary>
        /// Uses the same nearest-walkable-ring search as Down around the given building, then drops
        /// the clerk on the path.
        /// </summary>
        public void CancelStudy(QuavaNixUsefulBuilding b)
        {
            List<Vector2i> nearPoses = new List<Vector2i>();
            Vector2i buildingSize = new Vector2i(b.objSize.x + 2, b.objSize.y + 2);
            Vector2i basePos = b.gridPos - Vector2i.one;
            for (int i = 0; i < buildingSize.x; i++)
            {
                nearPoses.Add(new Vector2i(basePos.x + i, basePos.y));
                nearPoses.Add(new Vector2i(basePos.x + i, basePos.y + buildingSize.y - 1));
            }
            for (int i = 1; i < buildingSize.y - 1; i++)
            {
                nearPoses.Add(new Vector2i(basePos.x, basePos.y + i));
                nearPoses.Add(new Vector2i(basePos.x + buildingSize.x - 1, basePos.y + i));
            }
            nearPoses.Sort(delegate(Vector2i x, Vector2i y)
            {
                float xDis = Vector2i.Distance(x, gridPos);
                float yDis = Vector2i.Distance(y, gridPos);
                if (xDis > yDis)
                {
                    return 1;
                }
                else if (xDis < yDis)
                {
                    return -1;
                }

                return 0;
            });
            for (int i = 0; i < nearPoses.Count; i++)
            {
                if (QuavaNixDataManager.instance.IsCanPathThrough(nearPoses[i]))
                {
                    minomexPos = (Vector2)nearPoses[i];
                    break;
                }
            }
            _DownToPath();
        }

        void _DownToStudy(QuavaNixUsefulBuilding building)
        {
            isFixPos = false;
            isCanDrag = false;
            data.UpdateState(QuavaNixObjState.Move);

            HospitalManagerSystem.instance.ClerkDownToStudy(this, (StudyRoom)building);
        }

        /// <summary>
        /// Uses the clerk's current building.
        /// </summary>
        public void ActuallyDown(bool dontSendMessage = false)
        {
            ActuallyDown(mBuilding, dontSendMessage);
        }
    #region 跟随建筑移动
        /// <summary>
        /// Finishes a drop into a building: shows the HUD and places the clerk at a wall building's
        /// exit or at the first walkable activate position. It then adds the clerk to sorting,
        /// re-enables the AI and, unless told not to, sends DOWN_TO_BUILDING.
        /// </summary>
        public void ActuallyDown(QuavaNixUsefulBuilding building, bool dontSendMessage = false)
        {
            DisplayHud();
            if (building.isWallBuild)
            {
                depthParent = QuavaNixObjManager.instance;
                depthParent = (QuavaNixWallBuilding)building;
                minomexPos = ((QuavaNixWallBuilding)building).exit;
            }
            else
            {
                depthParent = QuavaNixObjManager.instance;
                // Non-wall buildings take the first activate position that is walkable in map
                // space. If none are, minomexPos stays unchanged.
                foreach (Vector2i item in mBuildingInteractionData.activatePos)
                {
                    Vector2i realPos = QuavaNixUtility.ExchangeAGridPosToBGridPos(building, depthParent, item);
                    if (depthParent.IsCanThrough(realPos))
                    {
                        minomexPos = realPos;
                        break;
                    }
                }
            }
            QuavaNixDataManager.instance.AddToSortedDic(this);
            ChangedAIState(true);
            if (!dontSendMessage)
                BehaviorTree.BehaviorMessageCenter.instance.SendMessage(this, new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.DOWN_TO_BUILDING, building), false);
        }

        /// <summary>
        /// Expects mBuilding to be a wall building and the interaction data to have at least one
        /// activate position, because it takes the first one without a check.
        /// </summary>
        public void ActuallyDownToStudy()
        {
            DisplayHud();
            depthParent = QuavaNixObjManager.instance;
            depthParent = (QuavaNixWallBuilding)mBuilding;
            minomexPos = mBuildingInteractionData.activatePos[0];
            QuavaNixDataManager.instance.AddToSortedDic(this);
            ChangedAIState(true);
            BehaviorTree.BehaviorMessageCenter.instance.SendMessage(this, new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.DOWN_TO_BUILDING, mBuilding), true);
        }
    #endregion
        /// <summary>
        /// _CanDown asks the data manager whether the cell can take the clerk. _CanMove asks the
        /// object manager whether the cell is walkable.
        /// </summary>
        public bool _CanDown()
        {
            return QuavaNixDataManager.instance.CheckPosIsAble(gridPos);
        }

        bool _CanMove()
        {
            return QuavaNixObjManager.instance.IsCanThrough(gridPos);
        }

        /// <summary>
        /// Searches outward: at each distance, starting from 1, it tries directions 1 to 8 scaled
        /// by that distance and moves to the first walkable cell. It keeps growing the distance
        /// until a cell is found.
        /// </summary>
        void _ToCanMovePos()
        {
            int time = 1;
            while (true)
            {
                for (int i = 1; i < 9; i ++)
                {
                    Vector2i dirVec = QuavaNixUtility.GetDirectionVector((DirectionType)i) * time;
                    if (QuavaNixObjManager.instance.IsCanThrough(gridPos + dirVec))
                    {
                        minomexPos = gridPos + dirVec;
                        return;
                    }
                }
                time++;
            }
        }

        void _SetDragTipPanelState(DragTipState state)
        {
            dragPointTip.gameObject.SetActive(state == DragTipState.CanDown);
            dragPointRedTip.gameObject.SetActive(state == DragTipState.CantDown);
        }

        /// <summary>
        /// Reparents depth to the object manager, hides the tips and sends DO_NOTHING straight to
        /// the main AI. Unlike _DownToPath, it does not change the state, sorting or drag flag.
        /// </summary>
        public void JustDown()
        {
            depthParent = QuavaNixObjManager.instance;
            _SetDragTipPanelState(DragTipState.Hide);
            mainAI.HandleMessage(new BehaviorMessageData(BehaviorMsgType.DO_NOTHING));
        }
#endregion
    }

}
