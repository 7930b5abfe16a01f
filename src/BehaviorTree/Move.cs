/*
 * Default A* walk toward Parm "endPos". Activate creates an AStarSync from the operator's gridPos
 * and starts it unless the creature is already there. Process waits for the search, fails on a
 * null path, or builds an UpdateMove, publishes it as the creature's curMove and steps it until
 * complete. ON_PATH_BLOCKER_CHANGE restarts the search from the current cell, or fails with
 * CHANGE_PATH_FAILED when the destination itself is blocked. End clears curMove and faces the last
 * direction.
 */
using System.Collections.Generic;
using QuavaNix;
using UnityEngine;

namespace BehaviorTree
{
    public class Move : BaseBehavior, ISoluble
    {
        private List<Vector2> _pathList;
        private QuavaNixCreature _operator;
        private Vector2i _endPos;
        private Anim2DController _animCtrl;
        private UpdateMove _mover;
        private bool _pathChangeFailed;
        public float speed = 1.4f;
        AStarPath.AStarSync _as;
        public Move()
        {
        }
        public override BehaviorType behavior
        {
            get
            {
                return BehaviorType.Move;
            }
        }
        /// <summary>
        /// Clears the search and the operator so a pooled instance starts fresh; HandleMessage uses
        /// the null operator to detect that Activate has not run.
        /// </summary>
        public override void ResetData()
        {
            base.ResetData();
            _pathList = null;
            _mover = null;
            _operator = null;
            _as = null;
        }
        public override void ClearData()
        {
        }
        public override void Activate()
        {
            _operator = (QuavaNixCreature)Parm["operator"];
            _endPos = (Vector2i)Parm["endPos"];
            _animCtrl = _operator.animCtrl;
            _pathChangeFailed = false;
            _as = new AStarPath.AStarSync(_operator.gridPos, _endPos);
            // Walkability comes from the parent the creature is in when the search is created.
            _as.checkPosCanThrough = _operator.depthParent.IsCanThrough;
            if (_operator.gridPos == _endPos)
            {
                state = BehaviorState.Success;
                return;
            }
            _as.StartFindPath();
        }
        protected override void Process()
        {
            if (!_CheckFindPathEnd() || _mover == null)
            {
                return;
            }
            _mover.Update();
            if (_mover.isMoveComplete)
            {
                state = BehaviorState.Success;
            }
        }
        protected override void End()
        {
            // Cleared whether or not a mover ever existed, so the creature keeps no reference to
            // this walk.
            _operator.curMove = null;
            if (_mover != null && _animCtrl != null)
            {
                // The last move direction, offset by 1000, selects the animation state to end in.
                _animCtrl.ChangeState((Anim2DState)_mover.moveDir + 1000);
            }
        }
        public override bool HandleMessage(BehaviorMessageData data)
        {
            BehaviorMsgType msgType = data.type;
            switch (msgType)
            {
                case BehaviorMsgType.ON_PATH_BLOCKER_CHANGE:
                    // Lazy setup for a message that arrives before activation; the behavior is
                    // then flagged active.
                    if (_operator == null)
                    {
                        _operator = (QuavaNixCreature)Parm["operator"];
                        _endPos = (Vector2i)Parm["endPos"];
                        _animCtrl = _operator.animCtrl;
                        isActivate = true;
                    }
                    // Outside QuavaNixObjManager.instance nothing is replanned; if no search was
                    // ever created, the active flag set above is undone.
                    if (_operator.depthParent == null || _operator.depthParent != QuavaNixObjManager.instance)
                    {
                        if (_as == null)
                            isActivate = false;
                        return true;
                    }
                    //目的地障碍
                    if (!_operator.depthParent.IsCanThrough(_endPos))
                    {
                        state = BehaviorState.Failed;
                        BehaviorMessageCenter.instance.SendMessage(_operator, new BehaviorMessageData(BehaviorMsgType.CHANGE_PATH_FAILED));
                        return true;
                    }
                    // The old search is stopped before it is replaced.
                    if (_as != null)
                    {
                        _as.StopFindPath();
                    }
                    _as = new AStarPath.AStarSync(_operator.gridPos, _endPos);
                    _as.checkPosCanThrough = _operator.depthParent.IsCanThrough;
                    if (_operator.gridPos == _endPos)
                    {
                        state = BehaviorState.Success;
                        return true;
                    }
                    // Dropping the mover makes _CheckFindPathEnd build a new one from the new
                    // result path on a later Process.
                    _mover = null;
                    _as.StartFindPath();
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Creates the mover only while it is null and the search has ended, registering it as
        /// curMove. It returns whether the search has ended, so Process keeps waiting until it has.
        /// </summary>
        private bool _CheckFindPathEnd()
        {
            if (_mover == null && _as.isEndFind)
            {
                _pathList = _as.resultPath;
                if (_pathList == null)
                {
                    state = BehaviorState.Failed;
                    return _as.isEndFind;
                }
                _mover = new UpdateMove(_operator, _pathList, -1f);
                _operator.curMove = _mover;
            }

            return _as.isEndFind;
        }
    }
}
