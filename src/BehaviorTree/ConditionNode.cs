/*
 * Runs just one of its children, chosen by the subclass's ActionChecker on the first step, and
 * then takes on that child's final state. PrepareRun sets the index to -998, which RunStep reads
 * as "not chosen yet". An index outside the child list fails the node without starting any child.
 */
using System.Collections.Generic;

namespace BehaviorTree
{
    public abstract class ConditionNode : TreeNode
    {
        private int _currentChildIndex;
        private List<TreeNode> _childList = new List<TreeNode>();

        /// <summary>
        /// 初始化条件节点
        /// </summary>
        /// <param name="childList">要添加的子节点</param>
        public void Init(List<TreeNode> childList) {
            // The caller's list itself becomes the child list; it is not copied.
            _childList = childList;

            foreach (TreeNode child in _childList)
            {
                child.parent = this;
            }
        }
        protected override void PrepareRun(bool isRestart)
        {
            _currentChildIndex = -998;
        }

        /// <summary>
        /// 执行下一步：即调用该条件节点判断方法的结果所对应的节点
        /// </summary>
        protected override void RunStep()
        {
            //第一次执行的时候，条件检查器返回的是一个序列，所以要先对该序列操作。
            if (_currentChildIndex == -998)
            {
                // With 3 children, a result of 2 starts the last child, while -1 or 3 fails the
                // node.
                _currentChildIndex = ActionChecker();
                if (_currentChildIndex < 0 || _currentChildIndex >= _childList.Count)
                {
                    state = NodeState.Failed;
                    return;
                }

                _childList[_currentChildIndex].StartRun(false);
                return;
            }

            //其他情况下直接按照结果index执行节点
            if (_childList[_currentChildIndex].state == NodeState.Running)
            {
                return;
            }

            // Once the child leaves Running, its state becomes this node's state.
            state = _childList[_currentChildIndex].state;
        }

        /// <summary>
        /// 中断当前且唯一的一个目标节点
        /// </summary>
        protected override void StopStep()
        {
            _childList[_currentChildIndex].StopRun();
        }

        /// <summary>
        /// 条件检查器，本节点根据不同检查结果执行不同子节点
        /// </summary>
        protected abstract int ActionChecker();
    }
}
