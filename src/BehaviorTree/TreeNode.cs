/*
 * Provides the base node of the behavior tree: run state, decorators that rewrite or repeat a
 * node's result, a string-keyed parameter dictionary and a progress record kept at the root.
 * StartRun marks a node Running, records its name, calls PrepareRun and then RunStep. When a
 * result is assigned to state, _DecoratorState rewrites it by decorator type, stores it and
 * resumes the parent through _RunStop, or restarts the node itself for repeating decorators.
 * StopRun interrupts a running node, and every result assigned after that becomes Interrupt until
 * ReStart clears the flag.
 */
using System;
using System.Collections.Generic;

namespace BehaviorTree
{
    /// <summary>
    /// Key strings for the Parm dictionaries; readers cast the stored object to the type they
    /// expect, so each key must hold that type.
    /// </summary>
    public sealed class ParmKey
    {
        public const string Operator = "operator";
        public const string EndPos = "endPos";
        public const string MoveCrtl = "moveCtrl";
        public const string MovePathList = "movePathList";
        public const string TargetBuilding = "targetBuilding";
        public const string FindTargetType = "findTargetType";
        public const string DelayTime = "delayTime";
        public const string AnimInteraction = "animInteraction";
        public const string Direction = "direction";
        public const string SuccessSymbol = "successSymbol";
        public const string Exchanger = "exchanger";
        //*******************新ai
        public const string WaitTargetBuilding = "waitTargetBuilding";
        /// <summary>
        /// 工作目标
        /// </summary>
        public const string WorkTarget = "workTarget";
        /// <summary>
        /// 跟随目标
        /// </summary>
        public const string FollowTarget = "followTarget";
        public const string AwayTarget = "awayTarget";

        /// <summary>
        /// AI结果
        /// </summary>
        public const string Boolean = "boolean";
        public const string LookTarget = "looktarget";
    }


    /// <summary>
    /// Progress record for a whole tree: the parent and node names from the latest state change,
    /// plus the failing node's name after a failure. Only the root creates one; other nodes get the
    /// root's reference through the parent setter.
    /// </summary>
    public class NodeProcessInfo
    {
        public string parent = string.Empty;
        public string my = string.Empty;

        /// <summary>
        /// Refresh overwrites this on every update, so it holds a name only until the next recorded
        /// change.
        /// </summary>
        public string lastFailedAction = string.Empty;

        public NodeProcessInfo(string parentNode, string myNode)
        {
            parent = parentNode;
            my = myNode;
        }

        public void Refresh(string parentNode, string myNode, string failedAction = "")
        {
            parent = parentNode;
            my = myNode;
            lastFailedAction = failedAction;
        }
    }

    public abstract class TreeNode : TreeNodeInterface
    {
        //状态测试 
        public bool isFailedError = false;//关键AI失败则报错
        /// <summary>
        /// Copied from the parent when parent is set, so it is null if the root hadn't created its
        /// record at that moment; the root creates it on the first _UpdateState.
        /// </summary>
        public NodeProcessInfo process;

        /// <summary>
        /// ai完成回调
        /// </summary>
        public delegate void OnAISuccess();
        /// <summary>
        /// Invoked by the _state setter each time Success is stored, including a Success produced
        /// by Inverter or Succeeder; repeats that turn Success into another run don't invoke it.
        /// </summary>
        public OnAISuccess onAiSuccess;

        private DecoratorType _decoratorType = DecoratorType.None;

        /// <summary>
        /// Backing value; writes go through _state so the finish hooks, progress record and logging
        /// run.
        /// </summary>
        private NodeState __state = NodeState.None;

        private TreeNode _parent = null;

        /// <summary>
        /// Read through ContainParm and GetAParm and written by AddNewParm; StartRun looks in the
        /// parent's dictionary for a SuccessSymbol entry.
        /// </summary>
        protected Dictionary<string, object> _parm = new Dictionary<string, object>();

        // 用于重复的修饰器 
        private int _definiteDecoratorCount = 0;
        /// <summary>
        /// Repeat budget for the definite repeaters; _definiteDecoratorCount counts the repeats
        /// already made and is reset on the final result and in StopRun.
        /// </summary>
        private int _definiteDecoratorTimes = 0;

        /// <summary>
        /// 停止执行
        /// </summary>
        public bool isInterrupt = false;

        private NodeState _state
        {
            get { return __state; }
            // Every value other than None and Running first calls OnAIFinish, so Interrupt also
            // counts as finished. Success records AIComplete and fires onAiSuccess; Failed records
            // AIFailed with this node's name, calls OnAIFailed and logs. These hooks run before
            // __state is updated, so they still see the previous state.
            set
            {
                if (value != NodeState.None && value != NodeState.Running)
                {
                    OnAIFinish();
                }
                if (value == NodeState.Success)
                {
                    _UpdateState("AIComplete", "AIComplete");
                    if (onAiSuccess != null)
                    {
                        onAiSuccess();
                    }
                }
                if (value == NodeState.Failed)
                {
                    _UpdateState("AIFailed", "AIFailed", nodeName);
                    OnAIFailed();
                    UnityEngine.Debug.Log(nodeName + " AI Failed");
                }
                __state = value;
                // The isFailedError log comes only after the new state is stored.
                if (value == NodeState.Failed)
                {
                    if (isFailedError)
                        UnityEngine.Debug.LogError("关键AI运行失败");
                }
            }
        }

        /// <summary>
        /// 父节点（注意，你不能直接调用父节点的RUn()）
        /// </summary>
        public TreeNode parent
        {
            // Takes the new parent's process reference with it, so value must be non-null.
            set
            {
                this.process = value.process;
                this._parent = value;
            }
            get
            {
                return this._parent;
            }
        }

        /// <summary>
        /// 修饰符
        /// </summary>
        public DecoratorType decoratorType
        {
            set { this._decoratorType = value; }
            get { return this._decoratorType; }
        }

        /// <summary>
        /// Assigning None is ignored; any other value goes through _DecoratorState, so a result is
        /// rewritten by the decorator before it is stored and the parent is resumed. The getter
        /// returns the stored value unchanged.
        /// </summary>
        public NodeState state { get { return _state; } set { if (value == NodeState.None) return; _DecoratorState(value); } }



        public int definiteDecoratorTimes { set { this._definiteDecoratorTimes = value; } get { return this._definiteDecoratorTimes; } }

        public abstract string nodeName { get; }

        /// <summary>
        /// Walks up to the root and restarts it, so the whole tree runs again from the top rather
        /// than just this node.
        /// </summary>
        public void TotalyRestart()
        {
            if (parent != null)
            {
                parent.TotalyRestart();
            }
            else
            {
                ReStart();
            }
        }

        /// <summary>
        /// StopRun only acts on a Running node, but isInterrupt is cleared either way, so the
        /// following StartRun runs normally.
        /// </summary>
        public virtual void ReStart()
        {
            StopRun();
            isInterrupt = false;
            StartRun(true);
        }

        public void StartRun(bool isRestart = false)
        {
            // A parent whose SuccessSymbol entry is true ends its children without running them.
            // For an uninterrupted node with a repeat-forever or repeat-until-fail decorator,
            // Success is written straight to _state and the parent resumed, bypassing
            // _DecoratorState, which would otherwise turn that Success into another run.
            if (parent != null && parent.ContainParm(ParmKey.SuccessSymbol) && parent.GetAParm<bool>(ParmKey.SuccessSymbol))
            {
                if (!isInterrupt && (_decoratorType == DecoratorType.RepeaterInfinite || _decoratorType == DecoratorType.RepeatUnitlFail))
                {
                    _state = NodeState.Success;
                    parent._RunStop();
                }
                else
                {
                    // Other nodes pass Success through their decorator, so an Inverter reports
                    // Failed here and an interrupted node reports Interrupt.
                    state = NodeState.Success;
                }
            }
            else
            {
                // Goes through _DecoratorState, so for most decorators a Running state also calls
                // the parent's _RunStop before PrepareRun. If isInterrupt is still set from an
                // earlier StopRun, the state becomes Interrupt and _RunStop below skips RunStep.
                state = NodeState.Running;
                if (parent != null)
                {
                    _UpdateState(parent.nodeName, nodeName);
                }
                else
                {
                    _UpdateState(string.Empty, nodeName);
                }

                // PrepareRun gets the restart flag before RunStep, so subclasses can set up
                // differently on a ReStart.
                PrepareRun(isRestart);
                _RunStop();
            }
        }

        public void StopRun()
        {
            // Only a Running node is stopped: the repeat count is reset, and isInterrupt is set
            // before state so that _DecoratorState stores Interrupt; AIStop is then recorded and
            // StopStep lets the subclass stop its own work.
            if (state == NodeState.Running)
            {
                _definiteDecoratorCount = 0;
                isInterrupt = true;
                state = NodeState.Interrupt;
                _UpdateState("AIStop", "AIStop");
                StopStep();
            }
        }

        public bool ContainParm(string key)
        {
            return _parm.ContainsKey(key);
        }

        public void AddNewParm(string key, object parm)
        {
            // Overwrites any existing value for the key.
            _parm[key] = parm;
        }

        public T GetAParm<T>(string key)
        {
            // A missing key throws KeyNotFoundException and a stored object of another type fails
            // the cast, so callers check ContainParm first, as StartRun does.
            return (T)_parm[key];
        }

        private void _RunStop()
        {
            // The single entry the parent and decorators use to resume a node; an interrupted node
            // never runs another step.
            if (isInterrupt) return;
            RunStep();
        }

        protected abstract void RunStep();
        protected abstract void StopStep();

        protected virtual void PrepareRun(bool isRestart)
        {

        }

        protected virtual void OnAIFailed()
        {

        }

        protected virtual void OnAIFinish()
        {
            
        }

        /// <summary>
        /// Forwarded up to the root, which creates the record on first use and refreshes it
        /// afterwards. The constructor path doesn't take lastFailedAction, so a failure that is the
        /// very first update leaves it empty.
        /// </summary>
        private void _UpdateState(string parentNode, string myNode , string lastFailedAction = "")
        {
            if (parent != null)
            {
                parent._UpdateState(parentNode, myNode,lastFailedAction);
            }
            else
            {
                if (process == null)
                {
                    process = new NodeProcessInfo(parentNode, myNode);
                }
                else
                {
                    process.Refresh(parentNode, myNode, lastFailedAction);
                }
            }
        }

        private void _DecoratorState(NodeState newState)
        {
            // An explicit Interrupt, or any result arriving after StopRun set isInterrupt, is
            // stored as Interrupt and the parent is not resumed.
            if (newState == NodeState.Interrupt || isInterrupt == true)
            {
                _state = NodeState.Interrupt;
                return;
            }

            switch (_decoratorType)
            {
                // No decorator: the result is stored unchanged and the parent resumed.
                case DecoratorType.None:
                    {
                        _state = newState;

                        if (parent != null)
                        {
                            parent._RunStop();
                        }
                    }
                    break;

                // Swaps Success and Failed; Running and any other value pass through unchanged.
                case DecoratorType.Inverter:
                    {
                        switch (newState)
                        {
                            default:
                                {
                                    _state = newState;

                                    if (parent != null)
                                    {
                                        parent._RunStop();
                                    }
                                }
                                break;

                            case NodeState.Success:
                                {
                                    _state = NodeState.Failed;

                                    if (parent != null)
                                    {
                                        parent._RunStop();
                                    }
                                }
                                break;

                            case NodeState.Failed:
                                {
                                    _state = NodeState.Success;

                                    if (parent != null)
                                    {

                                        parent._RunStop();
                                    }
                                }
                                break;
                        }
                    }
                    break;

                // Every result other than Running becomes Success before the parent resumes.
                case DecoratorType.Succeeder:
                    {
                        if (newState == NodeState.Running)
                        {
                            _state = newState;

                            if (parent != null)
                            {
                                parent._RunStop();
                            }
                        }
                        else
                        {
                            _state = NodeState.Success;

                            if (parent != null)
                            {
                                parent._RunStop();
                            }
                        }
                    }
                    break;
                // Every result other than Running becomes Failed before the parent resumes.
                case DecoratorType.Failure:
                    {
                        if (newState == NodeState.Running)
                        {
                            _state = newState;

                            if (parent != null)
                            {
                                parent._RunStop();
                            }
                        }
                        else
                        {
                            _state = NodeState.Failed;

                            if (parent != null)
                            {
                                parent._RunStop();
                            }
                        }
                    }
                    break;

                // Any finished result restarts the node instead of reaching the parent, so it only
                // ends through the SuccessSymbol check in StartRun or through StopRun.
                case DecoratorType.RepeaterInfinite:
                    {
                        if (newState == NodeState.Running)
                        {
                            _state = newState;

                            if (parent != null)
                            {
                                parent._RunStop();
                            }
                        }
                        else
                        {
                            _state = NodeState.Running;

                            StartRun();
                        }
                    }
                    break;

                // Failed restarts the node; Success and Running are stored and passed to the
                // parent. A value not listed leaves the state unchanged and the parent is not
                // resumed.
                case DecoratorType.RepeatUnitlSuccess:
                    {
                        switch (newState)
                        {
                            case NodeState.Running:
                                {
                                    _state = newState;

                                    if (parent != null)
                                    {
                                        parent._RunStop();
                                    }
                                }
                                break;

                            case NodeState.Success:
                                {
                                    _state = newState;

                                    if (parent != null)
                                    {
                                        parent._RunStop();
                                    }
                                }
                                break;

                            case NodeState.Failed:
                                {
                                    _state = NodeState.Running;

                                    StartRun();
                                }
                                break;
                        }
                    }
                    break;

                // Success restarts the node; Failed and Running are stored and passed to the
                // parent. A value not listed leaves the state unchanged and the parent is not
                // resumed.
                case DecoratorType.RepeatUnitlFail:
                    {
                        switch (newState)
                        {
                            case NodeState.Running:
                                {
                                    _state = newState;

                                    if (parent != null)
                                    {
                                        parent._RunStop();
                                    }
                                }
                                break;

                            case NodeState.Failed:
                                {
                                    _state = newState;

                                    if (parent != null)
                                    {
                                        parent._RunStop();
                                    }
                                }
                                break;

                            case NodeState.Success:
                                {
                                    _state = NodeState.Running;

                                    StartRun();
                                }
                                break;
                        }
                    }
                    break;

                case DecoratorType.RepeaterDefinite:
                    {
                        if (newState == NodeState.Running)
                        {
                            _state = newState;

                            if (parent != null)
                            {
                                parent._RunStop();
                            }
                        }
                        else
                        {
                            // With times = 3 the node runs 4 times in all, the first run plus 3
                            // repeats. The count resets to 0 on the final result, or when the node
                            // is stopped, so the node can be used again.
                            if (_definiteDecoratorCount < _definiteDecoratorTimes)
                            {
                                _definiteDecoratorCount++;
                                _state = NodeState.Running;
                                StartRun();
                            }
                            else
                            {
                                _state = newState;
                                _definiteDecoratorCount = 0;
                                if (parent != null)
                                {
                                    parent._RunStop();
                                }
                            }
                        }
                    }
                    break;

                // Success ends at once; any other finished result retries while the budget lasts.
                // With times = 2, three failures in a row end as Failed after three runs, while a
                // success on the second run ends there.
                case DecoratorType.RepeaterDefiniteUnitlSuccess:
                    {
                        switch (newState)
                        {
                            case NodeState.Running:
                                {
                                    _state = newState;

                                    if (parent != null)
                                    {
                                        parent._RunStop();
                                    }
                                }
                                break;

                            case NodeState.Success:
                                {
                                    _state = newState;

                                    if (parent != null)
                                    {
                                        parent._RunStop();
                                    }
                                }
                                break;

                            default:
                                {
                                    if (_definiteDecoratorCount < _definiteDecoratorTimes)
                                    {
                                        _definiteDecoratorCount++;
                                        _state = NodeState.Running;
                                        StartRun();
                                    }
                                    else
                                    {
                                        _state = newState;

                                        _definiteDecoratorCount = 0;

                                        if (parent != null)
                                        {
                                            parent._RunStop();
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    break;

                // Failed ends at once; any other finished result retries while the budget lasts.
                // With times = 2, three successes in a row end as Success after three runs, while
                // a failure on the first run ends there.
                case DecoratorType.RepeaterDefiniteUnitlFail:
                    {
                        switch (newState)
                        {
                            case NodeState.Running:
                                {
                                    _state = newState;

                                    if (parent != null)
                                    {
                                        parent._RunStop();
                                    }
                                }
                                break;

                            case NodeState.Failed:
                                {
                                    _state = newState;

                                    if (parent != null)
                                    {
                                        parent._RunStop();
                                    }
                                }
                                break;

                            default:
                                {
                                    if (_definiteDecoratorCount < _definiteDecoratorTimes)
                                    {
                                        _definiteDecoratorCount++;

                                        _state = NodeState.Running;

                                        StartRun();
                                    }
                                    else
                                    {
                                        _state = newState;

                                        _definiteDecoratorCount = 0;

                                        if (parent != null)
                                        {
                                            parent._RunStop();
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    break;
            }
        }

        private void _HandInMyNameToParent()
        {

        }
    }
}
