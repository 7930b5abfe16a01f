/*
 * Moves a patient from a building's pre-waiter list into its waiter list, marks it as queueing,
 * and finishes within the same call.
 */
using System.Collections;
using System.Collections.Generic;
using QuavaNix;
using UnityEngine;

namespace BehaviorTree
{
    /***
     * 去某个具体目标排队
     */
    public class ToBuildingQueueUp : BaseBehavior, ISoluble
    {
        private QuavaNixPatient _operator;
        private QuavaNixUsefulBuilding _targetBuilding;

        public override BehaviorType behavior
        {
            get { return BehaviorType.ToBuildingQueueUp; }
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
            _operator = (QuavaNixPatient)Parm["operator"];
            _targetBuilding = (QuavaNixUsefulBuilding)Parm["targetBuilding"];
            // Removing before adding keeps the patient from being in both of the building's lists.
            _targetBuilding.RemoveAPreWaiter(_operator);
            _targetBuilding.AddAWaiter(_operator);
            _operator.sitState = QuavaNixCreature.WaitState.Queue;
            state = BehaviorState.Success;
        }

        protected override void Process()
        {
            // Confirms Success on any tick that follows Activate.
            state = BehaviorState.Success;
        }

        protected override void End()
        {

        }
    }
}
