/*
 * A clerk whose cure-end step works out bonus coins and an energy cost, then tells the patient's
 * behaviour tree that the cure has ended. Outside reception, the bonus adds room, ability and a
 * configured percentage of the patient's value, and is then scaled by any rune and activity
 * multipliers. Complication and drug-resistance buffs can then change the outcome. Energy drops in
 * every case, and by more for rare patients.
 */
using System;
using BehaviorTree;
using UnityEngine;

namespace QuavaNix
{
	public class Chopper : QuavaNixClerk
	{
		public Chopper ()
		{

		}

		protected override void InitMainAI ()
		{
			mainAI = PoolManager.instance.GetOrCreateInstance<BehaviorTree.EliteClerk, QuavaNixClerk> (this);

		}
		public override ClerkInfo InitMyInfo (JsonValue json)
		{
			data = new ChopperInfo (json);
			data.BindClerk (this);
			return data;
		}

		// 这里可以进行对特点病人的特性判断
		public override void CureEndOperation (QuavaNixPatient patient, bool isReception = false)
		{
			skillEffect.ChangeState (Anim2DState.Hide);
			// 治愈增加的值
			int extraCoin = 0; 
			// factor holds only the activity's surplus over 1. For example, an effect value of 1.5
			// gives 0.5, so it can be added straight onto the rune multiplier.
			float factor = 0f;
			ulong PID = 0;
			// 接待没有并发症加成效果处理
			if (!isReception) {
				// 如果治疗室里存在黑色勋章增加治疗量
				extraCoin += mBuilding.data.GetCureProcessEndExtra () + data.ability + data.extraAbility;

				// 水银特性 治疗额外再得出策划配置的技能系数
				extraCoin += (int)((float)patient.data.value * GlobalConfig.GetInstance ().chopperSkillValue / 100);

				if (ActivityManager.GetInstance ().ContainActivity (ActivityEffectType.MedicineIncrease)) {
					factor = ActivityManager.GetInstance ().GetEffect(ActivityEffectType.MedicineIncrease).effectValue - 1;
				} else {
					factor = 0;
				}

				// 天赋之刃 效果增加 叠加的效果去原始的临时状态参数的值然后再使用统一的计算方式
				if (RuneManager.instance.HasRune (GoodsEffectType.CureProcessAdd)) {
					// 如果叠加治疗活动
					if (ActivityManager.GetInstance().ContainActivity(ActivityEffectType.MedicineIncrease)) {
						// With both active, a rune value of 1.2 and a factor of 0.5 turn 100 extra
						// coins into (int)(100 * 1.7) = 170.
						extraCoin = (int)(extraCoin * (RuneManager.instance.GetRune (GoodsEffectType.CureProcessAdd).config.effectValue + factor));
					} else {
						extraCoin = (int)(extraCoin * RuneManager.instance.GetRune (GoodsEffectType.CureProcessAdd).config.effectValue);
					}	
				} else {
					if (ActivityManager.GetInstance().ContainActivity(ActivityEffectType.MedicineIncrease)) {
						// Without a rune, factor + 1 restores the full activity multiplier. For
						// example, 0.5 multiplies the bonus by 1.5.
						extraCoin = (int)(extraCoin * (factor + 1));
					}
				}

				// 并发症
				if (mBuilding.data.config.groupType == BuildGroupType.DiagnosisRoom && patient.data._specialInfo != null && patient.data._specialInfo.HasBuff (PatientBuffType.Complication)) {
					PatientBuffConfig BuffConfig = patient.data._specialInfo.GetBuffConfig (PatientBuffType.Complication);

					System.Random seed = new System.Random ();
					int newSeed = seed.Next (1, 99999);
					// The player id and the random number are joined as text and parsed into the
					// seed. The seed is also sent with CURE_END, so it stays 0 when no
					// complication roll happens.
					PID = ulong.Parse(PlayerInfo.GetInstance ().GetGpId()+newSeed);

					BJRandom rand = new BJRandom (PID);
					double randNum = rand.NextDouble ();
					// The buff factor is a percentage. With 30, a roll of at most 0.3 raises the
					// patient's value by a tenth of its configured value.
					if (randNum <= BuffConfig.factor / 100f) {
						patient.data.value = (int)(patient.data.value + patient.data.config.value * 0.1f);
						patient.RefreshBuffHUD (PatientBuffType.Complication);
					}
				}

				if (mBuilding.data.config.groupType == BuildGroupType.TreatmentRoom && patient.data._specialInfo != null && patient.data._specialInfo.HasBuff (PatientBuffType.DrugResistance)) {
					PatientBuffConfig BuffConfig = patient.data._specialInfo.GetBuffConfig (PatientBuffType.DrugResistance);
					// Drug resistance scales the bonus down to factor percent. For example, a
					// factor of 60 leaves 60 of 100 coins.
					extraCoin = (int)((float)extraCoin * (float)BuffConfig.factor / 100f);
					patient.RefreshBuffHUD (PatientBuffType.DrugResistance);
				}
				
			}
			// This charge applies even to reception cures, which skip every bonus above.
			data.energy -= GlobalConfig.GetInstance ().energyDownPerPatientCure;
			if (patient.data._specialInfo != null && patient.data._specialInfo.HasBuff (PatientBuffType.Rare)) {
				PatientBuffConfig BuffConfig = patient.data._specialInfo.GetBuffConfig (PatientBuffType.Rare);
				data.energy -= BuffConfig.factor;
				patient.RefreshBuffHUD (PatientBuffType.Rare);
			}

			// The payload, in order, is: 1, the bonus coins, total charm, the seed, and the
			// remaining energy.
			BehaviorTree.BehaviorMessageCenter.instance.SendMessage (patient, new BehaviorTree.BehaviorMessageData (BehaviorTree.BehaviorMsgType.CURE_END, new object[] { 
				1,
				extraCoin,
				data.charm + data.extraCharm,
				PID,
				data.energy
			}), true);
		}
	}
}
