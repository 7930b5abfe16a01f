/*
 * Moves a creature along an A* path toward an end cell but stops one cell short of it. Activate
 * starts the search. Process polls _CheckFindPathEnd until the finished path is wrapped in an
 * UpdateMove set as the operator's curMove, then drives it to completion. An
 * ON_PATH_BLOCKER_CHANGE message repaths from the current cell, and End clears curMove and sets an
 * animation from the last direction.
 */
using System.Collections.Generic;

using UnityEngine;

namespace BehaviorTree {
    public class MoveToSide : BaseBehavior, ISoluble {
        private List<Vector2> _pathList;
        private QuavaNix.QuavaNixCreature _operator;

        private Vector2i _endPos;

        private QuavaNix.Anim2DController _animCtrl;

        private UpdateMove _mover;

        private AStarPath.AStarSync _as;

        public override BehaviorType        behavior {
            get { return BehaviorType.MoveToSide; }
        }

        public override void ResetData() {
            base.ResetData();
            _pathList = null;
            _mover    = null;
            _operator = null;
            _as       = null;
        }

        public override void ClearData() { }

        public override void Activate() {
            _operator       = (QuavaNix.QuavaNixCreature) Parm["operator"];
            _endPos         = (Vector2i) Parm["endPos"];
            _animCtrl       = _operator.animCtrl;

            _as = new AStarPath.AStarSync(_operator.gridPos, _endPos) {
    checkPosCanThrough = _operator.depthParent.IsCanThrough
};


            // If the operator already stands on the end cell, that counts as success and no search
            // is started.
            if (_operator.gridPos == _endPos) {
                state = BehaviorState.Success;
                return;
            }

            _as.StartFindPath();
        }

        protected override void Process() {
            if (!_CheckFindPathEnd()||_mover == null)
                return;
            _mover.Update();
            if (_mover.isMoveComplete)
                state = BehaviorState.Success;
        }

        protected override void End() {
            _operator.curMove= null;
            // The final animation is the last move direction plus 1000. It is skipped when no
            // mover was ever built.
            if (_mover != null&& _animCtrl!= null)
                _animCtrl.ChangeState((QuavaNix.Anim2DState) ((int) _mover.moveDir + 1000), false);
        }




        public   override bool HandleMessage(BehaviorMessageData data) {
            switch (data.type) {
                case BehaviorMsgType.ON_PATH_BLOCKER_CHANGE:
                    // A blocker change can arrive before Activate or after ResetData has cleared
                    // the operator. The parameters are loaded and isActivate is set here.
                    if (!_operator) {
                        _operator       = (QuavaNix.QuavaNixCreature) Parm["operator"];
                        _endPos         = (Vector2i) Parm["endPos"];
                        _animCtrl       = _operator.animCtrl;
                        isActivate      = true;
                    }
                    // Repaths only in the world manager's space. Otherwise the message is
                    // consumed, and with no search at all the behavior is marked inactive.
                    if (_operator.depthParent == null || _operator.depthParent != QuavaNix.QuavaNixObjManager.instance) {
                        if (_as == null)
                            isActivate = false;
                        return true;
                    }
                    // A blocked end cell fails the behavior and tells the operator with
                    // CHANGE_PATH_FAILED instead of searching.
                    if (!_operator.depthParent.IsCanThrough(_endPos)) {
                        state = BehaviorState.Failed;
                        BehaviorMessageCenter.instance.SendMessage(_operator, new BehaviorMessageData(BehaviorMsgType.CHANGE_PATH_FAILED), true);
                        return true;
                    }
                    if (_as != null) {
                        _as.StopFindPath();
                    }
                    _as = new AStarPath.AStarSync(_operator.gridPos, _endPos) {
    checkPosCanThrough = _operator.depthParent.IsCanThrough
};


                    if (_operator.gridPos == _endPos) {
                        state = BehaviorState.Success;
                        return true;
                    }

                    _mover = null;
                    _as.StartFindPath();
                    return true;
                default:
                    return false;
            }
        }
        private bool _CheckFindPathEnd() {
            if (_mover == null && _as.isEndFind) {
                _pathList = _as.resultPath;
                if (_pathList == null) {
                    state = BehaviorState.Failed;
                    return _as.isEndFind;
                }
                // Dropping the last node leaves the creature beside endPos rather than on it. A
                // one-cell result becomes an empty path.
                _pathList.RemoveAt(_pathList.Count - 1);

                _mover = new UpdateMove(_operator, _pathList, -1);
                _operator.curMove = _mover;
            }
            return _as.isEndFind;
        }
    }
}
