/*
 * Base patient: it owns the PatientInfo record and tracks the current treatment step as an index
 * into data.config.buildIds. It also turns behaviour-tree callbacks into HUD states, failure
 * reasons and registrations with the hospital manager system. Setting _currentProcess notifies
 * listeners added through AddProcessChanger. CheckNext uses that index to either send the patient
 * home or register it again for its next building. Subclasses override InitMyInfo and InitMainAI
 * to supply their own info type and behaviour tree.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuavaNix
{
    public class QuavaNixPatient : QuavaNixCreature
    {
        private static bool _posRecorderState;
        /// <summary>
        /// Turning recording on clears the recorder first, so it starts empty and then follows only
        /// moves made while on; turning it off leaves earlier entries in place.
        /// </summary>
        public static bool posRecorderState
        {
            get
            {
                return _posRecorderState;
            }

            set
            {
                _posRecorderState = value;
                if (value)
                { QuavaNixDataManager.instance.ClearPosRecorder(); }
            }
        }

        public float needCureTime;
        public float remainCureTime;
        private SystemDelegate.VoidDelegate onProcessChange;
        private int __currentProcess;
        /// <summary>
        /// Moving to a higher step resets isStepAced, so the flag applies per step; setting the
        /// same or a lower value keeps it. Listeners run on every assignment, even one that leaves
        /// the value unchanged.
        /// </summary>
        public int _currentProcess
        {
            get
            {
                return __currentProcess;
            }
            set
            {
                if (value > __currentProcess)
                {
                    isStepAced = false;
                }

                __currentProcess = value;
                if (onProcessChange != null)
                {
                    onProcessChange();
                }
            }
        }
        /// <summary>
        /// Maps the index to that step's building type; once the index reaches the list length it
        /// yields None, so with three steps index 3 gives None.
        /// </summary>
        public QuavaNixObjType currentProcess
        {
            get
            {
                if (_currentProcess >= data.config.buildIds.Count)
                { return QuavaNixObjType.None; }
                return data.config.buildIds[_currentProcess];
            }
        }
        public PatientInfo data;
        public Image beforeCured;
        public Image afterCured;
        public GameObject effect;
        public GameObject secondTypeIcon;
        public bool isVip;
        public QuavaNixCreature myFollower;
        public bool isStepAced;

        [HideInInspector]
        public MsgItemControl scienceItem;
        private QuavaNixBuffObj buffObj;

        public int costMoney;
        public bool isWantToBathroom;

        public virtual PatientInfo InitMyInfo(IsOtherPatient isOther, SpecialPatientInfo specialInfo)
        {
            PatientInfo info = new PatientInfo(this, isOther, specialInfo);
            data = info;
            return data;
        }

        public virtual void BindMyInfo(PatientInfo info)
        {
            data = info;
            info.BindPatient(this);
            // Restores the saved step through the setter, so process listeners fire.
            _currentProcess = info.saveCureProcess;
        }

        public override void OnGridPosUpdate()
        {
            //着火事件 -- 死亡事件
            if (QuavaNixDataManager.instance.HasFire(gridPos))
            {
                // Random.Range with int bounds excludes the upper bound, so a is 0 to 100; the
                // patient dies only if it still has health info and a is at most the configured
                // value.
                int a = Random.Range(0, 101);
                if (a <= GlobalConfig.GetInstance().patientBeFireDead)
                {
                    if (data.healthInfo != null)
                    {
                        data.healthInfo.RegisterDieReason(HealthInfo.DieReason.Fire);
                        data.healthInfo.UpdateState(QuavaNixObjState.Dead);
                    }
                }
            }
        }

        public bool IsLastStep()
        {
            // True on the final step or past it: with three steps, index 2 and index 3 both count,
            // and an empty list makes it always true.
            return _currentProcess >= data.config.buildIds.Count - 1;
        }
        public void AddProcessChanger(SystemDelegate.VoidDelegate changer)
        {
            onProcessChange += changer;
        }

        public void RemoveProcessChanger(SystemDelegate.VoidDelegate changer)
        {
            onProcessChange -= changer;
        }

        protected virtual void InitMainAI()
        {
            mainAI = PoolManager.instance.GetOrCreateInstance<BehaviorTree.NomalPatient, QuavaNixPatient>(this);
        }
        #region Override function

        /// <summary>
        /// The step is reset to 0, subclasses choose their tree in InitMainAI, and only after that
        /// is the patient registered with the manager.
        /// </summary>
        protected override void OnBehaviorAwake()
        {
            base.OnBehaviorAwake();
            _currentProcess = 0;
            InitMainAI();
            VirtualHospitalManagerSystem.HospitalManagerSystem.instance.Registering(this);
        }

        protected override void OnBehaviorStart()
        {
            base.OnBehaviorStart();
            depthParent = QuavaNixObjManager.instance;
            // Special patients pulse between their current tint and purple over 1.5 seconds,
            // ping-ponging forever (-1 loops). The update callback forces alpha to 0 while the
            // animation state is Hide, so the image stays transparent while hidden.
            if (data._specialInfo != null)
            {
                LeanTween.color(beforeCured.rectTransform, new Color32(189, 114, 255, 255), 1.5f).setOnUpdateColor(
                    (Color noUse) =>
                    {
                        if (animCtrl.currentState == Anim2DState.Hide)
                        {
                            beforeCured.color = new Color(beforeCured.color.r, beforeCured.color.g, beforeCured.color.b, 0f);
                        }
                    }
                    ).setLoopPingPong(-1);
            }
            // The second-type icon shows only for level-2 configs.
            secondTypeIcon.SetActive(data.config.level == 2);
        }

        protected override void OnObjDestroy()
        {
            base.OnObjDestroy();
            // Removal from the recorder happens whether or not recording is currently on.
            QuavaNixDataManager.instance.RemoveObjFromPosRecorder(gridPos, this);
        }
        #endregion

        public void SetCureTime(float cureTime)
        {
            needCureTime = cureTime;
            remainCureTime = cureTime;
        }
        public override void CheckNext()
        {
            // Once all steps are done the patient is sent home. Otherwise, if cure progress has
            // already reached the target value, the remaining steps are skipped by jumping to the
            // last one; for example four steps, index 1, cureProcess 100 and value 100 set the
            // index to 3. In that branch the patient is then registered again with the manager.
            if (_currentProcess >= data.config.buildIds.Count)
            {
                BehaviorTree.BehaviorMessageCenter.instance.SendMessage(this,
                    new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.GO_HOME), true);
            }
            else
            {
                if (data.cureProcess >= data.value)
                {
                    _currentProcess = data.config.buildIds.Count - 1;
                }
                VirtualHospitalManagerSystem.HospitalManagerSystem.instance.Registering(this);
            }
        }

        public bool CureProcessEnd()
        {
            return _currentProcess >= data.config.buildIds.Count;
        }

        #region Click

        public override void OnEventClick(GameObject obj)
        {
            base.OnEventClick(obj);
            // Finished patients open the finish panel; a patient under operation also gets the
            // speed-up HUD before its info panel; a dead patient ignores the click.
            if (data.currentState == QuavaNixObjState.CureFailed)
            {
                PatientFinishInfoController.Create(data);
            }
            else if (data.currentState == QuavaNixObjState.CureSuccess)
            {
                PatientFinishInfoController.Create(data);
            }
            else if (data.currentState == QuavaNixObjState.CureOperation)
            {
                RegisterSpeedUpHud();
                PatientInfoPanelController.Create(data);
            }
            else
            {
                if (data.healthInfo != null && data.healthInfo.currentState == QuavaNixObjState.Dead)
                { return; }
                PatientInfoPanelController.Create(data);
            }
        }

        public override bool PathClickCheck()
        {
            // Patients that have finished, successfully or not, cannot be path-clicked.
            return data.currentState != QuavaNixObjState.CureFailed &&
                data.currentState != QuavaNixObjState.CureSuccess;
        }

        #endregion

        #region Move


        protected override void OnPosChanged(Vector2i lastPos, Vector2i newPos)
        {
            base.OnPosChanged(lastPos, newPos);
            if (posRecorderState)
            {
                QuavaNixDataManager.instance.RemoveObjFromPosRecorder(lastPos, this);
                QuavaNixDataManager.instance.AddObjToPosRecorder(newPos, this);
            }
        }
        #endregion

        protected override void UpdateOperate()
        {
            base.UpdateOperate();
            // Patient data is not advanced while visiting a friend's hospital.
            if (data != null && !FriendManager.instance.IsVisiting())
            {
                data.Update();
            }
        }

        //---------------------Condition-----------------------
        public void ChangedCuredState(bool isCured)
        {
            beforeCured.gameObject.SetActive(!isCured);
            afterCured.gameObject.SetActive(isCured);
            // Swaps the visible image and points animCtrl at its controller, so later animation
            // changes act on the image being shown.
            animCtrl = isCured ? afterCured.GetComponent<Anim2DController>() : beforeCured.GetComponent<Anim2DController>();
        }

        /// <summary>
        /// Same result as WTFHospital except for the KickOut reason and the kick_out_patient
        /// broadcast sent first.
        /// </summary>
        public virtual void BeKickOut()
        {
            ClearHudState();
            RegisterHudState(PersonHudController.PersonState.Abuse);
            EventNotificationCenter.GetInstance().Broadcast("kick_out_patient", this);
            data.RegisterCureFailedReason(PatientInfo.CureFailedReason.KickOut);
            data.UpdateState(QuavaNixObjState.CureFailed);
            VirtualHospitalManagerSystem.HospitalManagerSystem.instance.KickOutAPatient(this);
        }

        /// <summary>
        /// Unlike the other failure paths, the HUD is cleared last and no Abuse state is shown.
        /// </summary>
        public void ChallengeFailLeave()
        {
            data.RegisterCureFailedReason(PatientInfo.CureFailedReason.ChallengFailedLeave);
            data.UpdateState(QuavaNixObjState.CureFailed);
            VirtualHospitalManagerSystem.HospitalManagerSystem.instance.KickOutAPatient(this);
            ClearHudState();
        }

        public void CureSpeedUp(int value)
        {
            // Records the price and sends CURE_SPEED_UP; StartCure sets costMoney back to 0
            // whenever an operation begins.
            costMoney = value;
            BehaviorTree.BehaviorMessageCenter.instance.SendMessage(
                this, new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.CURE_SPEED_UP), false);
        }

        public virtual void IMHealthy()
        {

        }

        public virtual void IMDying()
        {
            RegisterHudState(PersonHudController.PersonState.Dying);
        }

        public virtual void IMDead()
        {
            if (gameObject != null)
            {
                Ghost.Create(gameObject);
                RegisterHudState(PersonHudController.PersonState.Die);
                VirtualHospitalManagerSystem.HospitalManagerSystem.instance.YouAreAlreadyDie(this);
            }
        }
        public virtual void IMGoingToHeaven()
        {
            DestroyThisObj(true);
        }

        public virtual void WhereShouldIGo()
        {
            RegisterHudState(PersonHudController.PersonState.Confusion);
        }
        public virtual void IHaveFoundMyTargetBuild()
        {
            ReleaseHudState(PersonHudController.PersonState.Confusion);
        }

        public virtual void IMAngry()
        {
            RegisterHudState(PersonHudController.PersonState.Angry);
        }

        public virtual void IMGood()
        {
            ReleaseHudState(PersonHudController.PersonState.Angry);
        }
        public virtual void WTFHospital()
        {
            ClearHudState();
            RegisterHudState(PersonHudController.PersonState.Abuse);
            data.RegisterCureFailedReason(PatientInfo.CureFailedReason.Angry);
            data.UpdateState(QuavaNixObjState.CureFailed);
            VirtualHospitalManagerSystem.HospitalManagerSystem.instance.KickOutAPatient(this);
        }

        public virtual void CureFailed()
        {
            ClearHudState();
            // A Death failure shows fear; every other reason shows abuse.
            if (data.GetCureFailedReason() == PatientInfo.CureFailedReason.Death)
            {
                RegisterHudState(PersonHudController.PersonState.Fear);
            }
            else
            {
                RegisterHudState(PersonHudController.PersonState.Abuse);
            }
        }

        public virtual void IMCold()
        {
            RegisterHudState(PersonHudController.PersonState.Cold);
        }
        public virtual void IMWarmth()
        {
            ReleaseHudState(PersonHudController.PersonState.Cold);
        }
        public virtual void IMThirsty()
        {
            RegisterHudState(PersonHudController.PersonState.Thirst);
            // The prompt is broadcast only when the manager returns no drink-machine list at all;
            // IWantToWC also requires player level 3 or higher.
            if (QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.DrinkMachine) == null)
            {
                EventNotificationCenter.GetInstance().Broadcast(MsgType.Need_Water.ToString());
            }
        }
        public virtual void IMNotThirsty()
        {
            ReleaseHudState(PersonHudController.PersonState.Thirst);
        }
        public virtual void IWantToWC()
        {
            isWantToBathroom = true;
            RegisterHudState(PersonHudController.PersonState.Defecate);
            if (QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.BathRoom) == null
                && PlayerInfo.GetInstance().GetLevel() >= 3)
            {
                EventNotificationCenter.GetInstance().Broadcast(MsgType.Need_WC.ToString());
            }
        }
        public virtual void IDontWantToWC()
        {
            isWantToBathroom = false;
            ReleaseHudState(PersonHudController.PersonState.Defecate);
        }
        public virtual void StartCure()
        {
            costMoney = 0;
            data.UpdateState(QuavaNixObjState.CureOperation);
        }
        public virtual void CureEnd()
        {
            data.UpdateState(QuavaNixObjState.CureEnd);
        }
        public virtual void IMCured()
        {
            ClearHudState();
            RegisterHudState(PersonHudController.PersonState.Happy);
            _PlayeCuredEffect();
            ChangedCuredState(true);
        }

        public virtual void ThrownGarbage()
        {
            // The new object is placed first among its siblings so later siblings draw over it,
            // and its GarbageInfo is linked both ways before being set to Down; HolyShit does the
            // same with a different prefab and name.
            QuavaNixObj obj = QuavaNixUtility.CreateObj("Building/" + 16000, QuavaNixObjManager.instance.underParent, gridPos);
            obj.rectTransform.SetAsFirstSibling();
            obj.name = QuavaNixObjType.Garbage.ToString();
            GarbageInfo garbageInfo = new GarbageInfo();
            Garbage garbage = (Garbage)obj;
            garbage.data = garbageInfo;
            garbageInfo.garbage = garbage;
            garbageInfo.UpdateState(QuavaNixObjState.Down);
        }

        public virtual void HolyShit()
        {
            QuavaNixObj obj = QuavaNixUtility.CreateObj("Others/Shit", QuavaNixObjManager.instance.underParent, gridPos);
            obj.rectTransform.SetAsFirstSibling();
            obj.name = "Shit";
            GarbageInfo garbageInfo = new GarbageInfo();
            Garbage garbage = (Garbage)obj;
            garbage.data = garbageInfo;
            garbageInfo.garbage = garbage;
            garbageInfo.UpdateState(QuavaNixObjState.Down);
        }

        private void _PlayeCuredEffect()
        {
            effect.SetActive(true);
            StartCoroutine(_DelayStop());
        }

        private IEnumerator _DelayStop()
        {
            // Hides the cure effect 0.7 seconds after IMCured shows it.
            yield return new WaitForSeconds(0.7f);
            effect.SetActive(false);
        }

        public void RefreshBuffHUD(PatientBuffType type)
        {
            // Only one buff icon exists at a time: the previous one is destroyed before the icon
            // for the new type is created.
            if (buffObj != null)
            { DestroyImmediate(buffObj.gameObject); }
            buffObj = QuavaNixBuffObj.Create(type, gameObject);
        }
    }
}
