/*
 * Moves a UFO along an A* path to the grid cell in the "endPos" parameter. Activate builds an
 * AStarSync search from the UFO's cell using its map's pass-through check, and succeeds at once if
 * the UFO is already there. Each Process tick polls the search through _CheckFindPathEnd, which
 * builds an UpdateMove once a path exists. The tick then advances that mover, syncs the gas
 * animation to the body animation, and succeeds when the move completes. A path-blocker-change
 * message restarts the search from the current cell, or fails and notifies the UFO if the target
 * has become blocked.
 */
using System.Collections.Generic;
using UnityEngine;
using QuavaNix;
using VirtualHospitalManagerSystem;
using AStarPath;

namespace BehaviorTree
{
    public class UFOMove : BaseBehavior, ISoluble
    {
        /// <summary>
        /// Result of the finished search; a null result means no path was found.
        /// </summary>
        List<Vector2> _pathList;
        UFO _ufo;
        Vector2i _endPos;
        Anim2DController _animCtrl;
        /// <summary>
        /// Null while a search is still running or after a re-plan; it is built only from a
        /// finished path, and Process does nothing while it is null.
        /// </summary>
        UpdateMove _mover;
        bool _pathChangeFailed = false;

        /// <summary>
        /// Shared by Activate and HandleMessage; each re-plan stops this search and replaces it.
        /// </summary>
        AStarSync _as;

        public override BehaviorType behavior { get { return BehaviorType.UFOMove; } }

        public override void ResetData()
        {
            base.ResetData();
            _pathList = null;
            _mover = null;
        }

        /// <summary>
        /// 清除当前操作目标数据（最终状态，下个轮回时重置）
        /// </summary>
        public override void ClearData()
        {
        }

        /// <summary>
        /// 开始行为（Root状态下开始一次完整的逻辑流程）
        /// </summary>
        public override void Activate()
        {
            _ufo = (UFO)Parm["operator"];
            _endPos = (Vector2i)Parm["endPos"];
            _animCtrl = _ufo.animCtrl;
            _pathChangeFailed = false;

            _as = new AStarSync(_ufo.gridPos, _endPos);     //寻路实体
            _as.checkPosCanThrough = _ufo.depthParent.IsCanThrough;     //传入碰撞检测函数（ 目前地图格子计算只能放这了 ）
            // Checked before StartFindPath, so no search runs for a zero-length move.
            if (_ufo.gridPos == _endPos)
            {
                state = BehaviorState.Success;
                return;
            }
            _as.StartFindPath();    //开始寻路（线程碎片化执行）
        }

        /// <summary>
        ///操作过程 行为处理的主要逻辑过程
        /// </summary>
        protected override void Process()
        {
            // If the search ends with no path, _CheckFindPathEnd sets Failed and returns true, but
            // _mover stays null, so this still returns early.
            if (!_CheckFindPathEnd() || _mover == null) return;
            _mover.Update();

            Anim2DState curState = _ufo.animCtrl.currentState;
            // Keeps only the last decimal digit of the body state's value, so a state value of
            // 1002 becomes gas state 2.
            _ufo.gasAnim.ChangeState((Anim2DState)((int)curState % 10), false);
            if (_mover.isMoveComplete)
            {
                state = BehaviorState.Success;
            }
        }


        /// <summary>
        /// 行为结束（Completed/Paused状态下被调用）
        /// 用于处理状态结束恢复状态时的处理
        /// </summary>
        protected override void End()
        {
            // Skipped when no move ever started; otherwise moveDir is offset by 1000 to pick the
            // state, so a moveDir value of 2 gives state 1002.
            if (_mover != null && _animCtrl != null)
                _animCtrl.ChangeState((QuavaNix.Anim2DState)((int)_mover.moveDir + 1000), false);
        }

        /// <summary>
        /// Returns true when the message was handled here and false for any other message type.
        /// </summary>
        public override bool HandleMessage(BehaviorMessageData data)
        {
            BehaviorMsgType type = data.type;
            switch (type)
            {
                case BehaviorMsgType.ON_PATH_BLOCKER_CHANGE:
                    if (_ufo == null)   //这里有概率会出现还没激活就交换消息的情况
                    {
                        // Loads the same parameters as Activate and marks the behavior active, so
                        // the re-plan below can run before Activate has.
                        _ufo = (UFO)Parm["operator"];
                        _endPos = (Vector2i)Parm["endPos"];
                        _animCtrl = _ufo.animCtrl;
                        isActivate = true;
                    }

                    // Only UFOs on the QuavaNixObjManager map re-plan; others keep their current
                    // path.
                    if (_ufo.depthParent == null || _ufo.depthParent != QuavaNixObjManager.instance)
                    {
                        // If no search exists yet, the activation flag set above is undone.
                        if (_as == null)
                            isActivate = false;
                        return true;
                    }
                    // If the target cell itself is now blocked, searching is pointless, so the
                    // behavior fails and sends CHANGE_PATH_FAILED to the UFO.
                    if (!_ufo.depthParent.IsCanThrough(_endPos))
                    {
                        state = BehaviorState.Failed;
                        BehaviorMessageCenter.instance.SendMessage(_ufo, new BehaviorMessageData(BehaviorMsgType.CHANGE_PATH_FAILED, new object[0]), true);
                        return true;
                    }
                    // Stops the old search so its result cannot be picked up after the
                    // replacement.
                    if (_as != null)
                        _as.StopFindPath();
                    _as = new AStarSync(_ufo.gridPos, _endPos);     //寻路实体
                    _as.checkPosCanThrough = _ufo.depthParent.IsCanThrough;     //传入碰撞检测函数（ 目前地图格子计算只能放这了 ）
                    if (_ufo.gridPos == _endPos)
                    {
                        state = BehaviorState.Success;
                        return true;
                    }
                    // Clearing the mover makes Process wait for the new search, then build a fresh
                    // mover starting from the current cell.
                    _mover = null;
                    _as.StartFindPath();    //开始寻路（线程碎片化执行）
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Returns whether the search has ended. On the first call after it ends, this builds the
        /// mover at the configured UFO speed; on a null path it sets Failed instead. The _mover
        /// null check means the mover is built only once per search.
        /// </summary>
        bool _CheckFindPathEnd()
        {
            if (_mover == null && _as.isEndFind)
            {
                _pathList = _as.resultPath;
                if (_pathList == null)
                {
                    state = BehaviorState.Failed;
                    return _as.isEndFind;
                }
                _mover = new UpdateMove(_ufo, _pathList, GlobalConfig.GetInstance().ufoMoveSpeed);
            }
            return _as.isEndFind;
        }
    }
}
