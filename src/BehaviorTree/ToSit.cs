/*
 * Parks a waiting patient on a stool while it waits for another building. Activate marks the
 * patient SitQueueUp and sitting, then queues a walk to the stool's usable position followed by
 * the stool's own AI. A cure or special-building message moves the patient into that building and,
 * if it is accepted, ends the sit. A YOU_BUILDING_UP naming this stool sends the patient back to
 * queue at the building it was waiting for. End clears the sit state, leaves the stool and resends
 * any stored message.
 */
using QuavaNix;
using UnityEngine;

namespace BehaviorTree
{
    /***
     * 寻找vip座位并开始坐下并玩手机状态的一系列逻辑
     */
    public class ToSit : BehaviorComposite, ISoluble
    {
        private QuavaNixPatient _operator;
        private QuavaNixUsefulBuilding _targetBuilding;
        private Stool _stool;
        /// <summary>
        /// Set only when End must forward _sendType with _sendParm to the operator.
        /// </summary>
        private bool _isEndSend;
        BehaviorMsgType _sendType;
        object[] _sendParm;
        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.ToSit; }
        }

        public override void ResetData()
        {
            base.ResetData();
            _isEndSend = false;
        }

        public override void ClearData()
        {

        }

        public override void Activate()
        {
            _operator = (QuavaNixPatient)Parm["operator"];
            // waitTargetBuilding is the building being waited for, while targetBuilding holds the
            // stool itself.
            _targetBuilding = (QuavaNixUsefulBuilding)Parm["waitTargetBuilding"];
            _stool = (Stool)Parm["targetBuilding"];
            _operator.data.UpdateState(QuavaNixObjState.SitQueueUp);
            _operator.sitState = QuavaNixCreature.WaitState.Sit;
            AddChild(PoolManager.instance.GetOrCreateInstance<ToBuildingActivatePos>());
            AddChild(_stool.GetBuildingAI());
        }

        protected override void End()
        {
            _operator.sitState = QuavaNixCreature.WaitState.None;
            TerminateNowAndRemoveAll();
            _stool.RemoveAPerson(_operator);
            if (_isEndSend)
            {
                BehaviorMessageCenter.instance.SendMessage(_operator, new BehaviorMessageData(_sendType, _sendParm), true);
            }
        }

        protected override bool CompositeHandleMessage(BehaviorMessageData data)
        {
            switch (data.type)
            {
                case BehaviorMsgType.TO_SOME_SPECIAL_BUILDING:
                case BehaviorMsgType.TO_BUILDING_CURE:
                    _sendType = data.type;
                    _sendParm = data.parm;
                    _stool.RemoveAPerson(_operator);
                    // _isEndSend follows AddAPerson's result. When it is false, nothing is
                    // forwarded and the children keep running.
                    _isEndSend = ((QuavaNixUsefulBuilding)data.parm[0]).AddAPerson(_operator);
                    if (_isEndSend)
                        TerminateNowAndRemoveAll();
                    return true;
                case BehaviorMsgType.YOU_BUILDING_UP:
                    // Only a message whose first parameter is this stool counts; any other falls
                    // through and returns false.
                    if (data.parm.Length > 0 && data.parm[0] == _stool)
                    {
                        _isEndSend = true;
                        _sendType = BehaviorMsgType.TO_BUILDING_QUEUE_UP;
                        _sendParm = new object[] { _targetBuilding };

                        TerminateNowAndRemoveAll();
                        _stool.RemoveAPerson(_operator);
                        return true;
                    }
                    break;
            }
            return false;
        }


    }
}
