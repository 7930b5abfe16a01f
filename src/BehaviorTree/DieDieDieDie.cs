/*
 * Leaf node that plays out the Death's strike on its target. Activate rolls 1–100 against
 * deathExecutionRate to choose between a death animation and a focus animation, and sets how long
 * that animation should run. Once that time is up, Process applies the outcome to the patient once
 * and switches to a dizzy animation. The node then succeeds after a further delay.
 */
namespace BehaviorTree
{
    using QuavaNix;
    using UnityEngine;

    /**
     * @brief 去死吧
     */
    public class DieDieDieDie : BaseBehavior,ISoluble
    {
        private Death _death;       //死神

        private float _timeCounter; //计时器
        private float _activateTime;  //激活时间

        /// <summary>
        /// Extra seconds between the outcome and Success. ResetData restores this value and
        /// _isFirst, so a pooled instance starts fresh.
        /// </summary>
        private float _disappearDelayTime = 1;  //消失延时
        private bool _isFirst = true;           //是不是第一次
        /// <summary>
        /// True when the roll chose the killing branch; it decides which outcome Process applies.
        /// </summary>
        private bool _isDie;
        public DieDieDieDie()
        {
        }
        public override BehaviorType behavior
        {
            get { return BehaviorType.DieDieDieDie; }
        }
        public override void ResetData()
        {
            base.ResetData();

            _disappearDelayTime = 1;
            _isFirst = true;
        }
        public override void ClearData()
        {
        }
        public override void Activate()
        {
            _death = (Death)Parm["operator"];
            _timeCounter = 0.0f;

            // Integer Random.Range excludes its upper bound, so the roll is 1 to 100. With
            // deathExecutionRate 30, the kill happens only on rolls 1–29, and only if the target
            // has healthInfo.
            int temp = UnityEngine.Random.Range(1, 101);
            if (_death.target.data.healthInfo != null && temp < GlobalConfig.GetInstance().deathExecutionRate)
            {
                // Adds the last decimal digit of the current state's value to the base, so that
                // digit carries over; a current state ending in 2 gives SadWithDie + 2.
                Anim2DState targetAnim = Anim2DState.SadWithDie + (int)_death.animCtrl.currentState % 10;

                _isDie = true;

                _activateTime = 12 * _death.animCtrl.GetAnimData(targetAnim).frameTime;            //获得消失时间 = 12帧（因为两个缓慢动画我都是取了后十二帧）

                _death.animCtrl.ChangeState(targetAnim, false);                                       //播放死亡动画    
            }
            else
            {
                Anim2DState targetAnim = Anim2DState.MakeFocus + (int)_death.animCtrl.currentState % 10;
                _isDie = false;

                // This branch waits for the whole focus animation rather than a fixed 12 frames.
                _activateTime = _death.animCtrl.GetAnimData(targetAnim).frameImage.Count * _death.animCtrl.GetAnimData(targetAnim).frameTime;     //获得消失时间 

                _death.animCtrl.ChangeState(targetAnim, false);                                       //播放专注动画   
            }
        }
        protected override void Process()
        {
            _timeCounter += UnityEngine.Time.deltaTime;

            if(_timeCounter >= _activateTime)
            {
                // _isFirst makes the outcome and the dizzy switch happen once, while later frames
                // only wait out the delay.
                if (_isFirst)
                {
                    if (_isDie)
                    {
                        _death.target.data.healthInfo.RegisterDieReason(HealthInfo.DieReason.Death);
                        _death.target.data.healthInfo.UpdateState(QuavaNixObjState.Dead);             //立刻修改病人状态

                    }
                    else
                    {
                        _death.target.data.RegisterCureFailedReason(PatientInfo.CureFailedReason.Death);
                        _death.target.data.UpdateState(QuavaNixObjState.CureFailed);             //立刻修改病人状态
                        // Only the branch that does not kill calls SurpriseBaby, after the patient
                        // has been marked CureFailed.
                        VirtualHospitalManagerSystem.HospitalManagerSystem.instance.SurpriseBaby(_death.target);
                    }

                    // The current state here is the one chosen in Activate, so the dizzy animation
                    // keeps the same last digit.
                    _death.animCtrl.ChangeState(Anim2DState.Dizzy + (int)_death.animCtrl.currentState % 10, false);                   //播放晕倒动画
                    
                    _isFirst = false;
                    
                }

                // With _activateTime 1.2 and the default delay of 1, Success comes once the
                // counter reaches 2.2.
                if(_timeCounter >= _activateTime + _disappearDelayTime)
                {
                    state = BehaviorState.Success;
                }
                
            }
        }
        protected override void End()
        {
        }
    }
}
