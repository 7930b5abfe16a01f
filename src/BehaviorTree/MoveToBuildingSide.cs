/*
 * Walks a creature along an A* path to an end cell near a building, trimming the path so it stops
 * at the first cell of the building's surrounding ring it reaches. Activate starts the search.
 * Process polls _CheckFindPathEnd, which wraps the result in an UpdateMove set as the operator's
 * curMove, then drives that mover to completion. An ON_PATH_BLOCKER_CHANGE message restarts the
 * search from the current cell, and End clears curMove.
 */
using System.Collections.Generic;

using UnityEngine;

namespace BehaviorTree {
    public class MoveToBuildingSide : BaseBehavior, ISoluble {
        private List<Vector2> _pathList;
        private QuavaNix.QuavaNixCreature _operator;

        private QuavaNix.QuavaNixUsefulBuilding _targetBuilding;

        private Vector2i _endPos;

        private QuavaNix.Anim2DController _animCtrl;

        private UpdateMove _mover;

        /// <summary>
        /// Holds the cells one step outside the target building's footprint. The set is built
        /// lazily on the first filter and nulled on each activation, so every building gets its own
        /// ring.
        /// </summary>
        private HashSet<Vector2> buildingRound;

        private bool _pathChangeFailed;

        private AStarPath.AStarSync _as;

        public float speed = 1.4f;

        public override BehaviorType        behavior {
            get { return BehaviorType.Move; }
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
            _targetBuilding = (QuavaNix.QuavaNixUsefulBuilding) Parm["targetBuilding"];
            _endPos         = (Vector2i) Parm["endPos"];
            _animCtrl       = _operator.animCtrl;

            buildingRound    = null;
            _pathChangeFailed = false;

            _as = new AStarPath.AStarSync(_operator.gridPos, _endPos) {
    checkPosCanThrough = _operator.depthParent.IsCanThrough
};


            // If the operator is already on the end cell, the behavior succeeds without starting
            // the search, so Process never polls it.
            if (_operator.gridPos == _endPos) {
                state = BehaviorState.Success;
                return;
            }

            _as.StartFindPath();
        }

        protected override void Process() {
            // Stays idle while the search runs. It also stays idle if the search ended without a
            // path, in which case _CheckFindPathEnd has already set Failed.
            if (!_CheckFindPathEnd()||_mover == null)
                return;
            _mover.Update();
            if (_mover.isMoveComplete)
                state = BehaviorState.Success;
        }

        protected override void End() {
            _operator.curMove= null;
            if (_mover != null)
                _animCtrl.ChangeState((QuavaNix.Anim2DState) ((int) _mover.moveDir + 1000), false);
        }




        public   override bool HandleMessage(BehaviorMessageData data) {
            switch (data.type) {
                case BehaviorMsgType.ON_PATH_BLOCKER_CHANGE:
                    // The message can arrive before Activate or after ResetData. The parameters
                    // are loaded here and isActivate is set so the behavior counts as running.
                    if (!_operator) {
                        _operator       = (QuavaNix.QuavaNixCreature) Parm["operator"];
                        _targetBuilding = (QuavaNix.QuavaNixUsefulBuilding) Parm["targetBuilding"];
                        _endPos         = (Vector2i) Parm["endPos"];
                        _animCtrl       = _operator.animCtrl;
                        buildingRound   = null;
                        isActivate      = true;
                    }
                    // Repaths only while the operator's parent is the world manager. Otherwise the
                    // message is consumed unchanged, and with no search at all the behavior is
                    // marked inactive.
                    if (_operator.depthParent == null || _operator.depthParent != QuavaNix.QuavaNixObjManager.instance) {
                        if (_as == null)
                            isActivate = false;
                        return true;
                    }
                    if (!_operator.depthParent.IsCanThrough(_endPos)) {
                        state = BehaviorState.Failed;
                        BehaviorMessageCenter.instance.SendMessage(_operator, new BehaviorMessageData(BehaviorMsgType.CHANGE_PATH_FAILED), true);
                        return true;
                    }
                    // The old search is stopped before it is replaced. _mover is dropped below so
                    // that _CheckFindPathEnd builds a fresh mover from the new result.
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



        /// <summary>
        /// Ring example: a 2x3 building at (5,5) gives start (4,4) and len (4,5). Rows y=4 and y=8
        /// cover x=4..7, and columns x=4 and x=7 cover y=5..7, which is fourteen cells.
        /// </summary>
        private void _FilterPathList(List<Vector2> list) {
            if (buildingRound == null) {
                buildingRound = new HashSet<Vector2>();
                var len       = new Vector2(_targetBuilding.objSize.x + 2, _targetBuilding.objSize.y + 2);
                var start     = (Vector2) _targetBuilding.gridPos - QuavaNix.QuavaNixUtility.Vector2One;
                for (int i = 0; i < len.x; i++) {
                    buildingRound.Add(new Vector2(start.x + i, start.y));
                    buildingRound.Add(new Vector2(start.x + i, start.y + len.y - 1));
                }

                for (int i = 1; i < len.y - 1; i++) {
                    buildingRound.Add(new Vector2(start.x, start.y + i));
                    buildingRound.Add(new Vector2(start.x + len.x - 1, start.y + i));
                }
            }

            // Walks back from the path end while cells lie on the ring, cutting the cell after
            // each one, so the path ends at the first ring cell of its trailing run. For example,
            // [A, B, R1, R2, R3] becomes [A, B, R1]. Index 0 is never examined.
            for (int i = list.Count - 1; i > 0; i--) {
                if (buildingRound.Contains(list[i])) {
                    if (i != list.Count - 1)
                        list.RemoveAt(i + 1);
                } else {
                    break;
                }
            }
        }

        private bool _CheckFindPathEnd() {
            // Runs once per search. After a mover exists, this block is skipped until a repath
            // clears it.
            if (_mover == null && _as.isEndFind) {
                _pathList = _as.resultPath;
                if (_pathList == null) {
                    state = BehaviorState.Failed;
                    return _as.isEndFind;
                }
                _FilterPathList(_pathList);

                _mover = new UpdateMove(_operator, _pathList,-1);
                _operator.curMove = _mover;
            }
            return _as.isEndFind;
        }
    }
}
