/*
 * Teleport-style move for a FlashMan. Activate records the start cell and the target from Parm
 * "endPos" and resets a timer. Process adds frame time and, once it exceeds the global
 * flashDelayTime, plays the flash, sets the creature's minomexPos to the target and succeeds. End
 * turns the animation toward the direction from start to target. A path-blocker message fails the
 * move if the target cell has become blocked.
 */
using QuavaNix;
using UnityEngine;

namespace BehaviorTree
{
    public class Flash : BaseBehavior, ISoluble
    {
        private FlashMan _operator;
        private Vector2i _originPos;
        private Vector2i _endPos;
        private bool _pathChangeFailed;
        private float _timeCounter;
        public Flash()
        {
        }
        public override BehaviorType behavior
        {
            get
            {
                return BehaviorType.Flash;
            }
        }
        public override void ResetData()
        {
            base.ResetData();
        }
        public override void ClearData()
        {
        }
        public override void Activate()
        {
            _operator = (FlashMan)Parm["operator"];
            _endPos = (Vector2i)Parm["endPos"];
            _pathChangeFailed = false;
            _originPos = _operator.gridPos;
            _timeCounter = 0;
        }
        protected override void Process()
        {
            _timeCounter += Time.deltaTime;
            // The comparison is strictly greater, so with a delay of 0.5 the jump happens on the
            // first frame after more than 0.5 seconds have built up.
            if (_timeCounter > GlobalConfig.GetInstance().flashDelayTime)
            {
                _operator.PlayFlash();

                _operator.minomexPos = _endPos;

                state = BehaviorState.Success;
            }
        }
        protected override void End()
        {
            _operator.animCtrl.ChangeState((Anim2DState)QuavaNixUtility.GetDirectionByVector(_endPos - _originPos) + 1000);
        }
        /// <summary>
        /// Handles only ON_PATH_BLOCKER_CHANGE; every other type returns false so the caller can
        /// deal with it.
        /// </summary>
        public override bool HandleMessage(BehaviorMessageData data)
        {
            BehaviorMsgType msgType = data.type;
            switch (msgType)
            {
                case BehaviorMsgType.ON_PATH_BLOCKER_CHANGE:
                    // A message can arrive before Activate, so this repeats the same setup and
                    // flags the behavior as active.
                    if (_operator == null)
                    {
                        _operator = (FlashMan)Parm["operator"];
                        _endPos = (Vector2i)Parm["endPos"];
                        _originPos = _operator.gridPos;
                        _timeCounter = 0;
                        isActivate = true;
                    }
                    // Blocker checks apply only while the creature sits directly in
                    // QuavaNixObjManager.instance; otherwise the message is consumed with no
                    // effect.
                    if (_operator.depthParent == null || _operator.depthParent != QuavaNixObjManager.instance)
                    {
                        return true;
                    }
                    //目的地障碍
                    if (!_operator.depthParent.IsCanThrough(_endPos))
                    {
                        // RunAway reacts to CHANGE_PATH_FAILED by rebuilding its children.
                        state = BehaviorState.Failed;
                        BehaviorMessageCenter.instance.SendMessage(_operator, new BehaviorMessageData(BehaviorMsgType.CHANGE_PATH_FAILED));
                        return true;
                    }
                    return true;
            }
            return false;
        }
    }
}
