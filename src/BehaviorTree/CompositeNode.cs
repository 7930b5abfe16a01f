/*
 * Runs a list of child tree nodes as a sequence or a selector, optionally in shuffled order.
 * PrepareRun sets the step index to -1 and shuffles the random types. Each RunStep then reads the
 * state of the child last started: it sets this node's final state, waits while the child runs, or
 * starts the next child. A sequence fails on the first failure and succeeds after the last
 * success. A selector succeeds on the first success and fails after the last failure. StopStep
 * stops only the current child.
 */
using System.Collections.Generic;

namespace BehaviorTree
{
    /// <summary>
    /// 组合节点的抽象类
    /// </summary>
    public abstract class CompositeNode : TreeNode
    {
        private CompositeType _compositeType;
        /// <summary>
        /// Index of the child most recently started; -1 means none yet.
        /// </summary>
        private int _stepIndex;
        private List<TreeNode> children = new List<TreeNode>();

        /// <summary>
        /// Stops the current run, clears the interrupt flags through the subtree, and then starts
        /// again with the restart flag set.
        /// </summary>
        public override void ReStart()
        {

            StopRun();
            _ResetInterrupt();
            StartRun(true);
        }

        /// <summary>
        /// Recurses only into composite children. Any other node, a condition node included, only
        /// has its own flag cleared.
        /// </summary>
        void _ResetInterrupt()
        {
            isInterrupt = false;
            foreach (TreeNode child in children)
            {
                if (child is CompositeNode)
                {
                    CompositeNode t = (CompositeNode)child;
                    t._ResetInterrupt();
                }
                else {
                    child.isInterrupt = false;
                }
            }
        }

        /// <summary>
        /// Takes the other node's _parm only when the node names match; otherwise its own is kept.
        /// </summary>
        public void ExchangeParm(CompositeNode newNode) {
            if (newNode.nodeName == nodeName)
            {
                _parm = newNode._parm;
            }
        }

        /// <summary>
        /// 初始化组合节点
        /// </summary>
        /// <param name="type">组合节点的类型</param>
        /// <param name="childList">要添加的子节点</param>
        protected void Init(CompositeType type, List<TreeNode> childList) {
            // Children are appended, so a second Init call keeps the earlier children as well.
            _compositeType = type;


            foreach (TreeNode child in childList)
            {
                children.Add(child);
                child.parent = this;
            }
        }

        /// <summary>
        /// 执行下一个子节点的方法
        /// </summary>
        protected sealed override void RunStep()
        {
            // False means the current child is still running or this node has just set its final
            // state.
            if (!_CheckRunNextStepAndChangeState())
            {
                return;
            }
            _stepIndex++;

            children[_stepIndex].StartRun(false);
        }

        /// <summary>
        /// 中断当前子节点
        /// </summary>
        protected sealed override void StopStep()
        {
            // CustomStop runs before the current child is stopped.
            CustomStop();
            children[_stepIndex].StopRun();
        }
        protected virtual void CustomStop() {
        }

        /// <summary>
        /// 本节点被运行时做一些初始化操作
        /// </summary>
        protected override void PrepareRun(bool isRestart)
        {
            // -1 makes the first RunStep start child 0.
            _stepIndex = -1;

            if (_compositeType == CompositeType.RandomSelector || _compositeType == CompositeType.RandomSequences)
            {
                _Shuffle();
            }
        }

        //打乱子节点顺序
        private void _Shuffle()
        {
            // Inserts each child at a random slot from 0 to the current count. For [A, B, C], B
            // lands before or after A, and C lands in any of three places. The new list replaces
            // children for this run.
            System.Random r = new System.Random();
            List<TreeNode> aft = new List<TreeNode>();
            foreach (TreeNode bef in children)
            {
                aft.Insert(r.Next(aft.Count + 1), bef);
            }
            children = aft;
        }

        /// <summary>
        /// 检查子节点状态并执行下一个子节点
        /// </summary>
        private bool _CheckRunNextStepAndChangeState()
        {
            //第一次运行
            if (_stepIndex == -1)
            {
                return true;
            }

            //走完最后一个节点
            if (_stepIndex > children.Count - 1)
            {
                // Reached only when the index has gone past the last child.
                state = NodeState.Failed;
                return false;
            }

            //分别根据不同类型的组合节点做判断
            //选择节点，上一子节点成功则结束并返回成果，上一子节点失败则执行下一子节点，到最后未成功则失败
            //序列节点，上一子节点失败则结束并返回失败，上一子节点成功则执行下一子节点，到最后成功则返回成功
            if (_compositeType == CompositeType.Sequences || _compositeType == CompositeType.RandomSequences)
            {
                switch (children[_stepIndex].state)
                {
                    case NodeState.Failed:
                        state = NodeState.Failed;
                        return false;

                    case NodeState.Running:
                        return false;

                    // A success before the last child breaks out of the switch to the final return
                    // true, so the next child starts. With 3 children, a success at index 1 starts
                    // index 2, and a success at index 2 makes the sequence succeed.
                    case NodeState.Success:
                        if (_stepIndex == children.Count - 1)
                        {
                            state = NodeState.Success;
                            return false;
                        }
                        break;
                    default:
                        // Any other child state lets the sequence move on.
                        return true;
                }
            }

            else if (_compositeType == CompositeType.Selector || _compositeType == CompositeType.RandomSelector)
            {
                switch (children[_stepIndex].state)
                {
                    case NodeState.Failed:
                        // With 2 children, a failure at index 0 starts index 1, and a failure at
                        // index 1 fails the selector.
                        if (_stepIndex == children.Count - 1)
                        {
                            state = NodeState.Failed;
                            return false;
                        }
                        return true;
                    case NodeState.Running:
                        return false;
                    case NodeState.Success:
                        state = NodeState.Success;
                        return false;
                    default:
                        return true;
                }
            }

            //如果不是以上我们定义好的情况，那就默认返回true，继续执行下一节点
            return true;
        }
    }
}
