/*
 * A wall building whose altar reacts to patients standing on six cells. Patients added to the room
 * have their position updates routed to _PatientPosDetect, and removed patients lose that handler.
 * One flag lets the altar change animation only when those cells go from empty to occupied or
 * back. Payments and goods pop up at the geralt figure instead of at the room.
 */
using System;
using BehaviorTree;
using System.Collections.Generic;
using UnityEngine;


namespace QuavaNix
{
	public class WitchcraftRoom : QuavaNixWallBuilding
	{
		public AnimInteraction altarInteraction;
		public AnimInteraction clothInteraction;
		public Witcher geralt;
		public Anim2DController altarAnimCtrl;
		private HashSet<UnityEngine.Vector2> activePos;
		private bool activeTriger;

		public WitchcraftRoom()
		{
			// These six cells, x 3 to 5 and y 2 to 3, are compared against a patient's grid
			// position to trigger the altar.
			activePos = new HashSet<Vector2>();
			activePos.Add(new Vector2(3,3));
			activePos.Add(new Vector2(4,3));
			activePos.Add(new Vector2(5,3));
			activePos.Add(new Vector2(3,2));
			activePos.Add(new Vector2(4,2));
			activePos.Add(new Vector2(5,2));
		}

		public override void PayMoney (KnapsackItem item)
		{
			// Money pops up over the geralt figure, so payments appear to come from that figure.
			QuavaNixMoneyObj.Create (item.num,geralt.gameObject,true);
		}

		public override void GainGoods (KnapsackItem item)
		{
			QuavaNixGoodsObj.Create(item,geralt.gameObject,true);
		}

		public override BaseBehavior GetBuildingAI ()
		{
			return PoolManager.instance.GetOrCreateInstance<WitchcraftRoomOperator> ();

		}

		public override bool AddAPerson (QuavaNixCreature person)
		{
			bool success = base.AddAPerson (person);
			if (success && person.identity == QuavaNixCreature.Identity.Patient) {
				// Only patients that the base class accepted are subscribed. RemoveAPerson
				// unsubscribes them, so the handler does not stay attached after a patient leaves.
				person.onPosUpdate += _PatientPosDetect;
			} 
			return success;
			
		}

		public override void RemoveAPerson (QuavaNixCreature person)
		{
			base.RemoveAPerson (person);
			if (person.identity == QuavaNixCreature.Identity.Patient) {
				person.onPosUpdate -= _PatientPosDetect;
			} 
		}

		void _PatientPosDetect (QuavaNixObj obj)
		{
			if (activePos.Contains ((Vector2)obj.gridPos)) {
				// The flag stops repeated state changes while a patient keeps moving inside or
				// outside the cells.
				if (!activeTriger) {
					activeTriger = true;
					altarAnimCtrl.ChangeState (Anim2DState.Action,false);
				}
			} else {
				if (activeTriger) {
					activeTriger = false;
					altarAnimCtrl.ChangeState (Anim2DState.Stay,false);
				}
			}
		}
	}
}
