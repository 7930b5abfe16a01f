/*
 * Walks a creature out through a wall building's door into the world manager's space and holds
 * back certain messages until it is out. Activate registers the creature as a passenger and builds
 * a two-point path from its cell to the building entrance. Process moves only while the door is
 * open and opens it when closed. End releases the passenger, closes the door if allowed, and
 * resends the held message. HandleMessage does the same setup when a message arrives before
 * Activate.
 */
using System.Collections.Generic;

using UnityEngine;

namespace BehaviorTree {
    public class OutTheDoorAndExchangeParentToWorld : BaseBehavior, ISoluble {
        private QuavaNix.QuavaNixCreature   _operator;
        private QuavaNix.QuavaNixWallBuilding _targetBuilding;

        private UpdateMove _mover;

        /// <summary>
        /// Only the last held message and its parameters are kept, so YOU_DIE followed by STOP_WORK
        /// resends just STOP_WORK.
        /// </summary>
        private BehaviorMsgType _messageCache;
        private bool _isSendCache;
        object[] _sendParm;

        public override BehaviorType   behavior {
            get { return BehaviorType.OutTheDoorAndExchangeParentToWorld; }
        }

        public override void ResetData() {
            base.ResetData();
            // Clearing the flag keeps a pooled instance from resending a message left over from
            // its previous use.
            _isSendCache = false;
            _operator       = null;
            _targetBuilding = null;
        }

        public override void ClearData() { }

        public override void Activate() {
            _isSendCache    = false;
            _operator       = (QuavaNix.QuavaNixCreature) Parm["operator"];
            _targetBuilding = (QuavaNix.QuavaNixWallBuilding) Parm["targetBuilding"];
            _targetBuilding.AddAPassanger(_operator);

            List<Vector2> path = new List<Vector2>();
            path.Add(_operator.gridPos);
            path.Add(QuavaNix.QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(_targetBuilding, _operator.depthParent,
                                                              _targetBuilding.entrance));
            _mover            = new UpdateMove(_operator,path,-1);
        }

        protected override void Process() {
            if (_targetBuilding.doorAnimator.currentState == QuavaNix.Anim2DState.StandByOpen) {
                _mover.Update();
                if (_mover.isMoveComplete) {
                    // The creature's parent switches to the world manager only after the mover
                    // reports completion, and until then it stays unchanged.
                    _operator.depthParent = QuavaNix.QuavaNixObjManager.instance;
                    state = BehaviorState.Success;
                }
            } else if(_targetBuilding.doorAnimator.currentState == QuavaNix.Anim2DState.StandByClose){
                _targetBuilding.doorAnimator.ChangeState(QuavaNix.Anim2DState.Open,true);
            }
        }

        protected override void End() {
            _targetBuilding.RemoveAPassanger(_operator);

            // The passenger is removed before IsCanCloseDoor is asked, so the check runs without
            // this creature registered.
            if (_targetBuilding.IsCanCloseDoor() == true)
                _targetBuilding.doorAnimator.ChangeState(QuavaNix.Anim2DState.Close,true);
            // Held messages are resent to the operator only here, after it has gone out through
            // the door.
            if (_isSendCache == false)
                return;

            BehaviorMessageCenter.instance.SendMessage(_operator,
                                                       new BehaviorMessageData(_messageCache, _sendParm), true);
        }




        public override bool HandleMessage(BehaviorMessageData data) {
            switch (data.type) {
                case BehaviorMsgType.EXCHANGE_OPERATOR:

                    // A message can reach this behavior before Activate. The same passenger and
                    // path setup is done here, and isActivate is set.
                    if (_operator == null) {
                        _operator       = (QuavaNix.QuavaNixCreature) Parm["operator"];
                        _targetBuilding = (QuavaNix.QuavaNixWallBuilding)Parm["targetBuilding"];
                        _targetBuilding.AddAPassanger(_operator);

                        List<Vector2> path = new List<Vector2>();
                        path.Add(_operator.gridPos);
                        path.Add(QuavaNix.QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(_targetBuilding, _operator.depthParent,
                                                                       _targetBuilding.entrance));
                        _mover            = new UpdateMove(_operator,path,-1);

                        isActivate        = true;
                    }
                    // The building swaps this operator for the clerk in parm[0]. parm[0] must be a
                    // QuavaNixClerk.
                    QuavaNix.QuavaNixClerk person = (QuavaNix.QuavaNixClerk) data.parm[0];
                    ((QuavaNix.QuavaNixUsefulBuilding)Parm["targetBuilding"]).RemoveAPerson(_operator);
                    ((QuavaNix.QuavaNixUsefulBuilding)Parm["targetBuilding"]).AddAPerson(person);
                    person.ActuallyDown(false);
                    return true;
                case BehaviorMsgType.YOU_BUILDING_UP:
                case BehaviorMsgType.YOU_DIE:
                case BehaviorMsgType.YOU_FUCK_OFF:
                case BehaviorMsgType.YOU_OPERATOR_IS_GONE:
                case BehaviorMsgType.STOP_WORK:
                // These messages are not acted on here. They are held and resent from End once the
                // creature is out.
                case BehaviorMsgType.OOPS_YOU_BE_FIRED:
                    if (_operator == null) {
                        _operator       = (QuavaNix.QuavaNixCreature) Parm["operator"];
                        _targetBuilding = (QuavaNix.QuavaNixWallBuilding)Parm["targetBuilding"];
                        _targetBuilding.AddAPassanger(_operator);

                        List<Vector2> path = new List<Vector2>();
                        path.Add(_operator.gridPos);
                        path.Add(QuavaNix.QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(_targetBuilding, _operator.depthParent,
                                                                       _targetBuilding.entrance));
                        _mover            = new UpdateMove(_operator,path,-1);

                        isActivate        = true;
                    }
                    _isSendCache      = true;
                    _messageCache     = data.type;
                    _sendParm         = data.parm;
                    return true;
                default:
                    return false;
            }
        }
    }
}
