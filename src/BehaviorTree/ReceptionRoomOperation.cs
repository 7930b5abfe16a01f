/*
 * Composite that runs a clerk's shift in the reception room. Activate starts the interaction,
 * marks the clerk as working in its building and, unless banNetWhenDown was set, registers it with
 * ClerkManager. A listener flag lets OnUpdate call in one waiting patient when the building allows
 * it. PATIENT_COME_IN starts a cure, CURE_END finishes it, and PATIENT_LEAVE or PATIENT_DIE arms
 * the listener again. End stops the interaction, clears the children and unregisters the clerk.
 */
namespace BehaviorTree
{
    using UnityEngine;
    using QuavaNix;

    /** 
     *@brief 水晶球房间操作
     */
    public class ReceptionRoomOperation : BehaviorComposite, ISoluble
    {
        private QuavaNixClerk _operator;                 //操作者
        /// <summary>
        /// When true, OnUpdate may call in the next waiting patient; it is cleared after each call,
        /// so one patient is called per arming.
        /// </summary>
        private bool _waiterListener;  

        public ReceptionRoomOperation()
        {
        }
        /**
         * @brif 对应的行为
         */
        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.ReceptionRoomOperation; }
        }
        /**
         * @brief 重置数据
         */
        public override void ResetData()
        {
            base.ResetData();

            _waiterListener = false;
        }
        /**
         * @brief 清除数据
         */
        public override void ClearData()
        {
        }
        /**
         * @brief 激活
         */
        public override void Activate()
        {
            _operator = (QuavaNixClerk)Parm["operator"];
            _operator.StartInteraction();

            // The listener is armed before the banNetWhenDown check, so patients can still be
            // called in when registration is skipped.
            _StartWaiterListener();

            _operator.data.UpdateState(QuavaNixObjState.Work);
            _operator.data.myBuildId = _operator.mBuilding.data.uid;

            // The flag is consumed here, so it skips StartWork for this activation only.
            if(_operator.data.banNetWhenDown)                       //诊室关了之后，如果标志不对，就不要进驻了
            {
                _operator.data.banNetWhenDown = false;
                return;
            }

            ClerkManager.GetInstance().StartWork(_operator, -100, -100);        //开始工作，登入Manager
        }
        /**
         * @brief 结束时处理
         */
        protected override void End()
        {
            _operator.StopInteraction();
            TerminateNowAndRemoveAll();

            // End clears the flag and calls StopWork even when Activate skipped StartWork.
            _operator.data.banNetWhenDown = false;
            ClerkManager.GetInstance().StopWork(_operator);
        }
        /**
         * @brief 组合节点处理消息
         */
        protected override bool CompositeHandleMessage(BehaviorMessageData data)
        {
            switch (data.type)
            {
                case BehaviorMsgType.PATIENT_COME_IN:

                    // Running children are dropped before the cure setup adds its own child.
                    TerminateNowAndRemoveAll();
                    _ToStartCureOperation(data.parm);

                    
                    return true;
                case BehaviorMsgType.CURE_END:
                    TerminateNowAndRemoveAll();
                    // Passes true as the second argument, whereas WitcherOperator passes false for
                    // the same call.
                    _operator.CureEndOperation((QuavaNixPatient)data.parm[0], true);
                    
                    return true;

                case BehaviorMsgType.PATIENT_LEAVE:
                case BehaviorMsgType.PATIENT_DIE:
                    TerminateNowAndRemoveAll();
                    // Arms the listener again so the next waiting patient can be called in.
                    _StartWaiterListener();

                    return true;
          }

           return false;
        }
        /**
        * @brief 获得默认行为
        */
        protected override BaseBehavior GetDefualtBehavior()
        {
            // The default behavior given to the base composite is a pooled NullBehavior.
            return PoolManager.instance.GetOrCreateInstance<NullBehavior>();
        }

        /**
         * @brief 开启监听
         */
        private void _StartWaiterListener()
        {
            _waiterListener = true;
        }
        protected override void OnUpdate()
        {
            // All three conditions must hold: the listener is armed, there is at least one waiter,
            // and the building accepts a patient. Otherwise the check repeats on the next update.
            if (_waiterListener && _operator.mBuilding.GetWaiterCount() > 0 && _operator.mBuilding.TestCanCallPatientIn())
            {
                VirtualHospitalManagerSystem.HospitalManagerSystem.instance._CallAWaiterIn(_operator.mBuilding);
                _waiterListener = false;
            }
        }
        /**
         * @brief 开始治疗 
         */
        private void _ToStartCureOperation(object[] parms)
        {
            _operator.workTarget = (QuavaNixPatient)parms[0];

            // Same cure-time formula as CurePatient: the base time is scaled down by the
            // effectiveness percentage, raised to the minimum, then increased by the buff factor.
            float time = _operator.mBuilding.data.GetCureNeedTime() * (1 - 1f * _operator.data.GetEffective(_operator.workTarget.data.config) / 100);        //治疗所需时间

            if (time < GlobalConfig.GetInstance().clerkWorkMinTime)
                time = GlobalConfig.GetInstance().clerkWorkMinTime;

            if (_operator.workTarget.data._specialInfo != null && _operator.workTarget.data._specialInfo.HasBuff(PatientBuffType.UnmentionableDisease))     //如果为难言之隐
            {
                PatientBuffConfig buff = _operator.workTarget.data._specialInfo.GetBuffConfig(PatientBuffType.UnmentionableDisease);
                
                time += buff.factor;

                _operator.workTarget.data.patient.RefreshBuffHUD(PatientBuffType.UnmentionableDisease);
            }

            BehaviorMessageCenter.instance.SendMessage(                                               //向病人发送预处理消息
               _operator.workTarget,
               new BehaviorMessageData(
                   BehaviorMsgType.CLERK_IS_PREPARED,
                   new object[] { time }
                   ),
               true
               );

            // The integer direction from the building's middle to the patient, plus 1000, selects
            // the state; a direction value of 2 gives state 1002.
            _operator.animCtrl.ChangeState((Anim2DState)((int)QuavaNixUtility.GetDirectionOfAtoBD(_operator.mBuilding.middlePos, _operator.workTarget.gridPos) + 1000), false);

            // Only a NullBehavior child is queued; the cure ends through the CURE_END message,
            // which removes it.
            AddChild(PoolManager.instance.GetOrCreateInstance<NullBehavior>());
        }
    }
}
