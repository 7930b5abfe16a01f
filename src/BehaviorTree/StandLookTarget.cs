/*
 * Turns an operator to face another creature, then stays running with no further work, so it ends
 * only when the tree removes it.
 */
using QuavaNix;
using UnityEngine;

namespace BehaviorTree
{
    /***
     * 站定，并看向某个目标
     */
    public class StandLookTarget : BaseBehavior, ISoluble
    {
        private QuavaNixCreature _operator;
        private QuavaNixCreature _lookTarget;

        public override BehaviorType behavior
        {
            get { return BehaviorType.StandLookTarget; }
        }

        public override void ResetData()
        {
            base.ResetData();
        }
        /***
         * 清空数据
         */
        public override void ClearData()
        {

        }

        public override void Activate()
        {
            _operator = (QuavaNixCreature)Parm["operator"];
            _lookTarget = (QuavaNixCreature)Parm["looktarget"];
            // Takes the direction of the grid offset from operator to target and adds its integer
            // value to a fixed base to choose the animation state.
            _operator.animCtrl.ChangeState((Anim2DState)1000 + (int)QuavaNixUtility.GetDirectionByVector(_lookTarget.gridPos - _operator.gridPos), false);
        }

        protected override void Process()
        {
            
        }

        protected override void End()
        {
           
        }
    }
}
