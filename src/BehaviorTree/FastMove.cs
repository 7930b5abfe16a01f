/*
 * Grid walk toward Parm "endPos". Activate builds a synchronous A* search from the creature's
 * gridPos, checking cells with its depthParent's IsCanThrough, and starts it unless the creature
 * is already at the target. Each Process polls the search; once it ends, a null path fails the
 * behavior, otherwise an UpdateMove walks the path and success follows its completion. End turns
 * the animation toward the last move direction.
 */
using System.Collections.Generic;
using QuavaNix;
using UnityEngine;

namespace BehaviorTree
{
    public class FastMove : BaseBehavior, ISoluble
    {
        private List<Vector2> _pathList;
        private QuavaNixCreature _operator;
        private Vector2i _endPos;
        private Anim2DController _animCtrl;
        private UpdateMove _mover;
        AStarPath.AStarSync _as;
        public float speed = 1.4f;
        public FastMove()
        {

        }
        public override BehaviorType behavior
        {
            get
            {
                return BehaviorType.Move;
            }
        }
        public override void ResetData()
        {
            base.ResetData();
            _pathList = null;
            _mover = null;
        }
        public override void ClearData()
        {
        }
        public override void Activate()
        {
            _operator = (QuavaNixCreature)Parm["operator"];
            _endPos = (Vector2i)Parm["endPos"];
            _animCtrl = _operator.animCtrl;
            _as = new AStarPath.AStarSync(_operator.gridPos, _endPos);
            _as.checkPosCanThrough = _operator.depthParent.IsCanThrough;
            // The search object is created before this check, so an immediate success leaves _as
            // set but never started.
            if (_operator.gridPos == _endPos)
            {
                state = BehaviorState.Success;
                return;
            }
            _as.StartFindPath();
        }
        protected override void Process()
        {
            // Nothing moves until the search has ended and produced a mover.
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
            if (_mover != null)
            {
                _animCtrl.ChangeState((Anim2DState)_mover.moveDir + 1000);
            }
        }
        /// <summary>
        /// Builds the mover at most once, the first time the search reports it has ended, and
        /// returns whether the search has ended so Process keeps waiting until it does.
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
                _mover = new UpdateMove(_operator, _pathList, 15);
            }

            return _as.isEndFind;
        }
    }
}
