/*
 * Composite that runs the witchcraft room through its geralt clerk on behalf of the clerk who
 * arrived. Activate binds the arriving clerk (_before) to geralt and from then on works as geralt:
 * it arms the waiter listener and, unless banNetWhenDown is set, registers with ClerkManager.
 * Patient messages start, finish or reset a cure much as in the reception room. Leave, fire and
 * stop messages are cached, the avatar walks back through ToBuildingActivatePos, and the cached
 * message is then forwarded to geralt. An EXCHANGE_OPERATOR message swaps _before for a new clerk
 * once that walk ends, and End releases the avatar and settles any pending exchanger.
 */
namespace BehaviorTree
{
    using UnityEngine;
    using QuavaNix;
    using VirtualHospitalManagerSystem;

    /**
    *@brief 巫师操作
    */
    public class WitcherOperator : BehaviorComposite, ISoluble
    {
        /// <summary>
        /// Room taken from the arriving clerk's mBuilding; its geralt does the actual work.
        /// </summary>
        private WitchcraftRoom _witchcraft;
        private QuavaNixClerk _operator;                 //操作者
        /// <summary>
        /// The clerk who activated the node; when an exchange completes, it is removed from the
        /// room and told to leave.
        /// </summary>
        private QuavaNixClerk _before;

        private bool _waiterListener;

        /// <summary>
        /// Type of the leave or stop message held until the walk back ends; _LeaveEnd forwards it
        /// with _sendParm.
        /// </summary>
        private BehaviorMsgType _messageCache;          //消息缓存
        private bool _isSendCache;                      //是否发送缓存消息

        private object[] _sendParm;                     //发送参数

        /// <summary>
        /// Set when a leave or exchange starts; patient messages are then reported as handled
        /// without any action, so no new cure begins.
        /// </summary>
        private bool dontListentOtherCommand;           //不要接受其他消息

        /// <summary>
        /// Clerk taking over the room; when non-null, End settles the handover. ClearData clears
        /// it, but ResetData does not.
        /// </summary>
        private QuavaNixClerk exchanger;


        /// <summary>
        /// True once EXCHANGE_OPERATOR has arrived; together with exchanger, it selects End's
        /// branch.
        /// </summary>
        private bool isExchange;

        public WitcherOperator()
        {
        }
        /**
         * @brif 对应的行为
         */
        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.WitcherOperator; }
        }
        /**
         * @brief 重置数据
         */
        public override void ResetData()
        {
            base.ResetData();

            _waiterListener = false;
            _isSendCache = false;

            dontListentOtherCommand = false;

            isExchange = false;
        }
        /**
         * @brief 清除数据
         */
        public override void ClearData()
        {
            exchanger = null;
        }
        /**
         * @brief 激活
         */
        public override void Activate()
        {
            _before = (QuavaNixClerk)Parm["operator"];

            _witchcraft = (WitchcraftRoom)_before.mBuilding;
            _witchcraft.geralt.BindAvatarWithMe(_before); //将该员工附属到巫师身体的系统上来，这代表着巫师可以使用这个员工
            // From here on _operator is geralt, so the state, building id and ClerkManager calls
            // all apply to geralt rather than to _before.
            _operator = _witchcraft.geralt;
            _StartWaiterListener();

            _operator.data.UpdateState(QuavaNixObjState.Work);
            _operator.data.myBuildId = _operator.mBuilding.data.uid;

            if (_operator.data.banNetWhenDown)                       //诊室关了之后，如果标志不对，就不要进驻了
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
            TerminateNowAndRemoveAll();

            _operator.data.banNetWhenDown = false;
            ClerkManager.GetInstance().StopWork(_operator);
            // The avatar is released after StopWork, which still targets geralt.
            _witchcraft.geralt.ReleaseAvatar();

            //当行为树结束之时，如果还有人等在这里等着交班，就发消息通知它说小房间已经倒闭了
            if (exchanger != null && isExchange == false)
            {
                BehaviorMessageCenter.instance.SendMessage(exchanger, new BehaviorMessageData(BehaviorMsgType.YOU_BUILDING_UP), true);
            }
            else if (exchanger != null && state != BehaviorState.Success)
            {
                // An exchange that started but has not yet reached Success is completed here, so
                // the swap still happens when the node is ended before the walk finishes.
                _ExchangeEnd();
            }
        }
        /**
        * @brief 组合节点处理消息
        */
        protected override bool CompositeHandleMessage(BehaviorMessageData data)
        {
            switch (data.type)
            {
                case BehaviorMsgType.PATIENT_COME_IN:

                    // While a leave or exchange is under way, patient messages are reported as
                    // handled but ignored.
                    if (dontListentOtherCommand)
                        return true;

                    TerminateNowAndRemoveAll();
                    _ToStartCureOperation(data.parm);

                    return true;

                case BehaviorMsgType.CURE_END:

                    if (dontListentOtherCommand)
                        return true;

                    TerminateNowAndRemoveAll();
                    // Passes false as the second argument, whereas ReceptionRoomOperation passes
                    // true.
                    _operator.CureEndOperation((QuavaNixPatient)data.parm[0],false);

                    return true;

                case BehaviorMsgType.PATIENT_LEAVE:
                case BehaviorMsgType.PATIENT_DIE:

                    if (dontListentOtherCommand)
                        return true;

                    TerminateNowAndRemoveAll();
                    _StartWaiterListener();

                    return true;

                case BehaviorMsgType.YOU_BUILDING_UP:
                case BehaviorMsgType.YOU_DIE:
                case BehaviorMsgType.YOU_FUCK_OFF:
                case BehaviorMsgType.YOU_OPERATOR_IS_GONE:
                case BehaviorMsgType.STOP_WORK:
                case BehaviorMsgType.OOPS_YOU_BE_FIRED:

                    // All six message types are cached with their params, and the same walk back
                    // is started; _LeaveEnd later sends the cached message to geralt and succeeds.
                    _isSendCache = true;
                    _messageCache = data.type;
                    _sendParm = data.parm;

                    dontListentOtherCommand = true;
                    

                    TerminateNowAndRemoveAll();
                    // The listener is disarmed so no new patient is called in during the walk.
                    _waiterListener = false;

                    _ExchangeAndGoInteraction(_LeaveEnd);

                    return true;
                case BehaviorMsgType.EXCHANGE_OPERATOR:
                    isExchange = true;
                    TerminateNowAndRemoveAll();

                    // The new clerk comes from the first message parameter and is sent
                    // ActuallyDown on this room with true before the walk begins.
                    exchanger = (QuavaNixClerk)data.parm[0];
                    exchanger.ActuallyDown(_witchcraft, true);
                    _waiterListener = false;
                    dontListentOtherCommand = true;

                    _ExchangeAndGoInteraction(_ExchangeEnd);

                    return true;
            }

            return false;
        }

        /**
        * @brief 获得默认行为
        */
        protected override BaseBehavior GetDefualtBehavior()
        {
            // The default is a pooled Stroll that shares this node's Parm, whose operator entry is
            // the arriving clerk, not geralt.
            Stroll defaultBehavior = PoolManager.instance.GetOrCreateInstance<Stroll>();
            defaultBehavior.Parm = Parm;
            return defaultBehavior;
        }

        /**
         * @brief 开启监听
         */
        private void _StartWaiterListener()
        {
            _waiterListener = true;
        }
        protected override void OnUpdate()                  //更新检测
        {
            // Same three-part check as the reception room, applied to geralt's building.
            if (_waiterListener && _operator.mBuilding.GetWaiterCount() > 0 && _operator.mBuilding.TestCanCallPatientIn())
            {
                HospitalManagerSystem.instance._CallAWaiterIn(_operator.mBuilding);
                _waiterListener = false;
            }
        }
        /**
         * @brief 开始治疗
         */
        private void _ToStartCureOperation(object[] parms)
        {
            _operator.workTarget = (QuavaNixPatient)parms[0];

            ToBuildingActivatePos tOpos = PoolManager.instance.GetOrCreateInstance<ToBuildingActivatePos>();
            // When geralt reaches the position, its PlayFlashAnim runs; CurePatient is queued
            // after the walk.
            tOpos.onBehaviorEnd = _witchcraft.geralt.PlayFlashAnim;

            AddChild(tOpos);

            AddChild(PoolManager.instance.GetOrCreateInstance<CurePatient>());
        }

        private void _ExchangeAndGoInteraction(OnBehaviorEnd endFunc = null)
        {
            // geralt's interaction switches to cloth before the walk back; endFunc runs when the
            // walk ends.
            _witchcraft.geralt.ChangeInteractionToCloth();

            ToBuildingActivatePos tOPos = PoolManager.instance.GetOrCreateInstance<ToBuildingActivatePos>();
            tOPos.onBehaviorEnd = endFunc;

            AddChild(tOPos);
        }

        private void _LeaveEnd()
        {
            // Success is set first; the cached message then goes to geralt with its original
            // params, and only if a message was cached.
            state = BehaviorState.Success;
            
            if (_isSendCache)
            {
                BehaviorMessageCenter.instance.SendMessage(_operator, new BehaviorMessageData(_messageCache, _sendParm), true);
            }
        }

        private void _ExchangeEnd()
        {
            // Order: room membership swaps from _before to exchanger, then exchanger receives
            // DOWN_TO_BUILDING with the room, and then _before is sent LEAVE_THE_BUILD_IMMEDIATLY.
            state = BehaviorState.Success;

            _witchcraft.RemoveAPerson(_before);
            _witchcraft.AddAPerson(exchanger);

            BehaviorMessageCenter.instance.SendMessage(exchanger, new BehaviorMessageData(BehaviorMsgType.DOWN_TO_BUILDING, new object[] { _witchcraft }), true);
            BehaviorMessageCenter.instance.SendMessage(_before, new BehaviorMessageData(BehaviorMsgType.LEAVE_THE_BUILD_IMMEDIATLY), true);
        }
    }
}
