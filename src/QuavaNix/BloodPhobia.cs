/*
 * A patient that takes over a bitten patient. BiteAPatient removes the victim from the hospital
 * system and the patient data, destroys it, and spawns a vampire at its position. It then plays a
 * one-shot exchange effect on the vampire and queues a server report of the swap. UpdateOperate
 * times that effect and hides it once its measured length has passed.
 */
using System;
using UnityEngine;
using BehaviorTree;

namespace QuavaNix
{
	public class BloodPhobia:QuavaNixPatient
	{
		public Anim2DController exchangeEffect;
		bool isEffect;
		float effectTimeCount;
		float effectTime;

		public BloodPhobia ()
		{		
		}



		public override PatientInfo InitMyInfo (IsOtherPatient isOther, SpecialPatientInfo specialInfo)
		{
			BloodPhobiaInfo data = new BloodPhobiaInfo (this, isOther, specialInfo);
			this.data = data;
			return this.data;
		}
		public static BloodPhobia BiteAPatient (QuavaNixPatient patient)
		{
			// The position is read before the victim object is destroyed.
			Vector2 createPos = patient.minomexPos;
			VirtualHospitalManagerSystem.HospitalManagerSystem.instance.DeletePatientOnUpdate (patient.data);
			PatientManager.GetInstance ().RemoveFromMyPatientData (patient.data);
			patient.DestroyThisObj ();
			BloodPhobia vampire = PatientManager.GetInstance ().CreateVampireByBite (createPos);
			Anim2DController[] anicCtrll = vampire.GetComponentsInChildren<Anim2DController> ();
			// The last Anim2DController among the vampire's children becomes its main animator.
			vampire.animCtrl = anicCtrll[anicCtrll.Length-1];
			vampire._PlayExchangeEffect ();

			// The report carries the old and new patient ids, the config type, the current time
			// and the unlocked level. It goes through SocketDelayManager instead of being sent at
			// once.
			SocketNetCommand command = new SocketNetCommand (22314, PatientManager.GetInstance ()._SuccessFunc);
			command.AddField ("prePatientId", patient.data.uId);
			command.AddField ("patientId", vampire.data.uId);
			command.AddField ("configId", (int)vampire.objType);
			command.AddField ("operaTime", GameManager.GetInstance ().GetCurrentTime ());
			command.AddField ("level", PatientManager.GetInstance ().GetUnlockPatientInfo (QuavaNixObjType.BloodPhobia).current);
			SocketDelayManager.Instance.SendDelay (command, false);

			return vampire;
		}

		void _PlayExchangeEffect ()
		{
			exchangeEffect.ChangeState (Anim2DState.Action);
			// The effect length is frame count times frame time. For example, 12 frames at 0.05 s
			// gives 0.6 s.
			effectTime = exchangeEffect.GetAnimData (Anim2DState.Action).frameImage.Count * exchangeEffect.GetAnimData (Anim2DState.Action).frameTime;
			isEffect = true;
			effectTimeCount = 0;
		}

		protected override void UpdateOperate ()
		{
			base.UpdateOperate ();
			if (isEffect) {
				effectTimeCount += Time.deltaTime;
				// Once the effect has run its full length, the effect is hidden and the flag stops
				// further counting.
				if (effectTimeCount >= effectTime) {
					isEffect = false;
					exchangeEffect.ChangeState (Anim2DState.Hide);
                }
			}
		}
	}
}
