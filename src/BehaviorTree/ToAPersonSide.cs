/*
 * Moves an operator next to a followed creature and plans again when the target keeps moving.
 * _ChildAdd records the target's cell and queues a position update plus a MoveToSide whose end
 * callback queues the pair again. Each update adds up the time the target spends away from the
 * recorded cell, and past deathChaseFrequency a RE_FOLLOW rebuilds the children. Being within one
 * cell on both axes drops all children.
 */
using QuavaNix;
using UnityEngine;

namespace BehaviorTree
{
    /***
	 * 经过移动处理到目标人物身边
	 */
    public class ToAPersonSide : BehaviorComposite, ISoluble
    {
        private QuavaNixCreature _operator;
        private QuavaNixCreature _target;
        /// <summary>
        /// ResetData sets this to Vector2.one, and _ChildAdd overwrites it with the target's cell.
        /// </summary>
        private Vector2 _lastTargetPos = Vector2.zero;
        private float _timeCount;

        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.ToAPersonSide; }
        }
        public override void ResetData()
        {
            base.ResetData();
            _lastTargetPos = Vector2.one;
            _timeCount = 0;
        }

        public override void ClearData()
        {

        }

        public override void Activate()
        {
            _operator = (QuavaNixCreature)Parm["operator"];
            _target = (QuavaNixCreature)Parm["followTarget"];
            _ChildAdd();
        }

        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }

        protected override bool CompositeHandleMessage(BehaviorMessageData data)
        {

            switch (data.type)
            {
                case BehaviorMsgType.CHANGE_PATH_FAILED:
                case BehaviorMsgType.RE_FOLLOW:
                    TerminateNowAndRemoveAll();
                    _ChildAdd();
                    return true;
            }
            return false;
        }

        protected override void OnUpdate()
        {
            if (_lastTargetPos != _target.gridPos)
            {
                _timeCount += Time.deltaTime;
                if (_timeCount > GlobalConfig.GetInstance().deathChaseFrequency)
                {
                    // Once handled, RE_FOLLOW re-runs _ChildAdd, and its newly recorded cell lets
                    // the next update zero the timer.
                    HandleMessage(new BehaviorMessageData(BehaviorMsgType.RE_FOLLOW));
                }
            }
            else
            {
                _timeCount = 0;
            }

            Vector2 tmpOffset = _target.gridPos - _operator.gridPos;
            // Counts diagonals as beside the target: an offset of (1,-1) stops the chase, while
            // (2,0) does not.
            if (Mathf.Abs(tmpOffset.x) <= 1 && Mathf.Abs(tmpOffset.y) <= 1)
            {
                TerminateNowAndRemoveAll();
            }
        }

        void _ChildAdd()
        {
            _lastTargetPos = _target.gridPos;
            AddChild(PoolManager.instance.GetOrCreateInstance<UpdateFollowTargetPos>());
            MoveToSide moveToSide = PoolManager.instance.GetOrCreateInstance<MoveToSide>();
            moveToSide.onBehaviorEnd = _ChildAdd;
            AddChild(moveToSide);
        }
    }
}
