/*
 * Leaf node that plays the Death's disappear animation, keeping the last digit of the current
 * state. It succeeds once the animation's full length has passed and then clears the animation to
 * None.
 */
namespace BehaviorTree
{
    using QuavaNix;

    /**
    * @brief 消失
    */
    public class Disappear : BaseBehavior, ISoluble
    {
        private Death _death;               //死神
        private float _completeTime;        //完成时间
        private float _timeCounter;         //时间计数器
        /// <summary>
        /// Kept so End can tell whether this node's animation is still the one playing.
        /// </summary>
        private Anim2DState _state;         //刚开始的状态

        public Disappear()
        {
        }
        public override BehaviorType behavior
        {
            get { return BehaviorType.Disappear; }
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
            _death = (Death)Parm["operator"];

            // A current state ending in 4 selects Disappear + 4.
            _state = Anim2DState.Disappear + (int)_death.animCtrl.currentState % 10;

            _death.animCtrl.ChangeState(_state, false);               //播放消失动画

            _timeCounter = 0.0f;


            // Duration is frame count times per-frame time; Process compares the counter against
            // it with a strict greater-than.
            _completeTime = _death.animCtrl.GetAnimData(_state).frameImage.Count * _death.animCtrl.GetAnimData(_state).frameTime;     //获得该动画的播放结束时间
        }
        protected override void Process()
        {
            _timeCounter += UnityEngine.Time.deltaTime;

            if(_timeCounter > _completeTime)
            {
                _death.animCtrl.ChangeState(Anim2DState.None, false);
                state = BehaviorState.Success;
            }
        }
        protected override void End()
        {
            // The animation is reset only if nothing else has replaced it since Activate.
            if (_death.animCtrl.currentState == _state)
                _death.animCtrl.ChangeState(Anim2DState.None, false);
        }
    }
}
