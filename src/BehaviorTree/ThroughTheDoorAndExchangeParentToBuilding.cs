/*
 * Walks a creature through a wall building's door and switches its depth parent. Activate
 * registers the creature as a passenger and builds a two-point path from its position to the
 * building's exit. Process opens a closed door and moves only while the door stands open. On
 * arrival it sets the depth parent to the building, or to the object manager when a reversal was
 * requested. HandleMessage performs that reversal by aiming the path at the entrance and storing a
 * message that End forwards after releasing the door.
 */
using System.Collections.Generic;
using QuavaNix;
using UnityEngine;

namespace BehaviorTree
{
    /***
     * 穿过门，从depthparent是建筑物到depthparent 是quavanixobjmanager的切换
     */
    public class ThroughTheDoorAndExchangeParentToBuilding : BaseBehavior, ISoluble
    {
        private QuavaNixCreature _operator;
        private QuavaNixWallBuilding _targetBuilding;

        /// <summary>
        /// Replaced by HandleMessage, so a reversal discards the walk in progress.
        /// </summary>
        private UpdateMove _mover;

        /// <summary>
        /// Together with _sendParm, holds the message End resends when _isSendCache is set.
        /// </summary>
        private BehaviorMsgType _messageCache;
        private bool _isSendCache;
        private object[] _sendParm;

        public override BehaviorType behavior
        {
            get { return BehaviorType.ThroughTheDoorAndExchangeParentToBuilding; }
        }

        public override void ResetData()
        {
            base.ResetData();
            // HandleMessage tests for null here to learn whether Activate has already run.
            _operator = null;
            _targetBuilding = null;
        }

        public override void ClearData()
        {

        }

        public override void Activate()
        {
            _isSendCache = false;
            _operator = (QuavaNixCreature)Parm["operator"];
            _targetBuilding = (QuavaNixWallBuilding)Parm["targetBuilding"];
            _targetBuilding.AddAPassanger(_operator);
            List<Vector2> tmpPath = new List<Vector2>();
            tmpPath.Add(_operator.gridPos);
            // The exit point is converted from the building's coordinates into those of the
            // operator's current depth parent.
            tmpPath.Add(QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(_targetBuilding, _operator.depthParent, _targetBuilding.exit));
            _mover = new UpdateMove(_operator, tmpPath);
        }

        protected override void Process()
        {
            // While the door is in neither standby state, the tick does nothing.
            if (_targetBuilding.doorAnimator.currentState == Anim2DState.StandByOpen)
            {
                _mover.Update();
                if (_mover.isMoveComplete)
                {
                    if (!_isSendCache)
                    {
                        _operator.depthParent = _targetBuilding;
                    }
                    else
                    {
                        _operator.depthParent = QuavaNixObjManager.instance;
                    }
                    state = BehaviorState.Success;
                }
            }
            else if (_targetBuilding.doorAnimator.currentState == Anim2DState.StandByClose)
            {
                _targetBuilding.doorAnimator.ChangeState(Anim2DState.Open, true);
            }
        }

        protected override void End()
        {
            _targetBuilding.RemoveAPassanger(_operator);
            // The building decides whether the door may close now that this passenger is gone.
            if (_targetBuilding.IsCanCloseDoor())
            {
                _targetBuilding.doorAnimator.ChangeState(Anim2DState.Close, true);
            }
            // The stored message reaches the operator only after the passenger is removed and the
            // door is handled.
            if (_isSendCache)
            {
                BehaviorMessageCenter.instance.SendMessage(_operator, new BehaviorMessageData(_messageCache, _sendParm), true);
            }
        }

        public override bool HandleMessage(BehaviorMessageData data)
        {
            switch (data.type)
            {
                case BehaviorMsgType.EXCHANGE_OPERATOR:
                    // When the message arrives before Activate, this repeats Activate's setup and
                    // sets isActivate.
                    if (_operator == null)
                    {
                        _operator = (QuavaNixCreature)Parm["operator"];
                        _targetBuilding = (QuavaNixWallBuilding)Parm["targetBuilding"];
                        _targetBuilding.AddAPassanger(_operator);
                        isActivate = true;
                    }

                    // The clerk in the first parameter takes this operator's place in the
                    // building's person list.
                    QuavaNixClerk clerk = (QuavaNixClerk)data.parm[0];
                    ((QuavaNixUsefulBuilding)Parm["targetBuilding"]).RemoveAPerson(_operator);
                    ((QuavaNixUsefulBuilding)Parm["targetBuilding"]).AddAPerson(clerk);
                    clerk.ActuallyDown(false);
                    state = BehaviorState.Running;
                    List<Vector2> tmpPath = new List<Vector2>();
                    // Reversal paths start from minomexPos, not gridPos as in Activate.
                    tmpPath.Add(_operator.minomexPos);
                    tmpPath.Add(QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(_targetBuilding, _operator.depthParent, _targetBuilding.entrance));
                    _mover = new UpdateMove(_operator, tmpPath);
                    // The reply is fixed to YOU_BUILDING_UP with no parameters. The cases below
                    // instead forward the message they received.
                    _isSendCache = true;
                    _messageCache = BehaviorMsgType.YOU_BUILDING_UP;
                    _sendParm = null;
                    return true;
                case BehaviorMsgType.YOU_BUILDING_UP:
                case BehaviorMsgType.YOU_DIE:
                case BehaviorMsgType.YOU_FUCK_OFF:
                case BehaviorMsgType.YOU_OPERATOR_IS_GONE:
                case BehaviorMsgType.STOP_WORK:
                case BehaviorMsgType.OOPS_YOU_BE_FIRED:
                    if (_operator == null)
                    {
                        _operator = (QuavaNixCreature)Parm["operator"];
                        _targetBuilding = (QuavaNixWallBuilding)Parm["targetBuilding"];
                        _targetBuilding.AddAPassanger(_operator);
                        isActivate = true;
                    }

                    // The received message is stored and resent by End once the operator has
                    // walked back to the entrance.
                    _isSendCache = true;
                    _messageCache = data.type;
                    _sendParm = data.parm;
                    // Running again lets Process drive the new path even after an earlier Success.
                    state = BehaviorState.Running;
                    List<Vector2> tmpPath2 = new List<Vector2>();
                    tmpPath2.Add(_operator.minomexPos);
                    tmpPath2.Add(QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(_targetBuilding, _operator.depthParent, _targetBuilding.entrance));
                    _mover = new UpdateMove(_operator, tmpPath2);
                    return true;
            }
            return false;
        }
    }
}
