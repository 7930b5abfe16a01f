/*
 * Leaf node that plays the Death's Spawn animation once and succeeds when the animation's length
 * has passed. Activate starts the animation and works out its duration. Process then adds frame
 * time until that duration is exceeded, and clears the animation to None.
 */
namespace BehaviorTree
{
    using QuavaNix;

    /**
     * @brief 死神登场
     */
    public class DeathComing : BaseBehavior, ISoluble
    {
        private Death _death;               //死神
        private float _completeTime;        //完成时间
        private float _timeCounter;         //时间计数器

        public DeathComing()
        {
        }
        public override BehaviorType behavior
        {
            get { return BehaviorType.DeathComing; }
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

            _death.animCtrl.ChangeState(Anim2DState.Spawn, false);               //播放登场动画

            _timeCounter = 0.0f;

            // Duration is frame count times per-frame time, so 12 frames at 0.1 s gives 1.2 s.
            _completeTime = _death.animCtrl.GetAnimData(Anim2DState.Spawn).frameImage.Count * _death.animCtrl.GetAnimData(Anim2DState.Spawn).frameTime;     //获得该动画的播放结束时间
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
            // If the node is ended while Spawn is still playing, the animation is cleared here;
            // after a normal finish, Process has already set None.
            if(_death.animCtrl.currentState == Anim2DState.Spawn)
                _death.animCtrl.ChangeState(Anim2DState.None, false);
        }
    }
}
