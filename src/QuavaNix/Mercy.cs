/*
 * Computes the cure points a clerk gives when a patient's treatment step ends, and sends them to
 * the patient as a CURE_END behaviour message. Outside reception, the base points are scaled by
 * any active medicine-increase activity and cure rune. They are then adjusted by the patient's
 * complication or drug-resistance buff, depending on the room type. Energy is deducted in every
 * case, with extra for rare patients.
 */
using BehaviorTree;
using UnityEngine;

namespace QuavaNix
{
    public class Mercy : QuavaNixClerk
    {
        protected override void InitMainAI()
        {
            // Uses the pooled EliteClerk behaviour tree, obtained with this clerk as its owner.
            mainAI = PoolManager.instance.GetOrCreateInstance<EliteClerk, QuavaNixClerk>(this);
        }

        #region Init

        public override ClerkInfo InitMyInfo(JsonValue json)
        {
            // The info is bound back to this clerk before it is returned, so the caller gets a
            // record already linked to its clerk.
            data = new MercyInfo(json);
            data.BindClerk(this);
            return data;
        }
        #endregion

        #region Cure End

        public override void CureEndOperation(QuavaNixPatient patient, bool isReception = false)
        {
            skillEffect.ChangeState(Anim2DState.Hide, false);
            // Reception ends leave these at zero, so the message carries no cure points and a zero
            // seed.
            int addValue = 0;
            float extraEffectValue = 0f;
            ulong randomSeed = 0;
            if (!isReception)
            {
                addValue = mBuilding.data.GetCureProcessEndExtra() + data.ability + (int)data.extraAbility;
                if (ActivityManager.GetInstance().ContainActivity(ActivityEffectType.MedicineIncrease))
                {
                    // An activity effectValue of 1.2 gives extraEffectValue 0.2, the bonus part
                    // only; the branches below add it to the rune multiplier, or put the 1 back
                    // when there is no rune.
                    extraEffectValue = ActivityManager.GetInstance().GetEffect(ActivityEffectType.MedicineIncrease).effectValue - 1;
                }
                else
                {
                    extraEffectValue = 0;
                }
                // Worked example with base 10, rune 1.5 and activity 1.2: rune plus activity gives
                // 10 × 1.7 = 17, rune only gives 15, activity only gives 12; each product is
                // truncated by the int cast.
                if (RuneManager.instance.HasRune(GoodsEffectType.CureProcessAdd))
                {
                    if (ActivityManager.GetInstance().ContainActivity(ActivityEffectType.MedicineIncrease))
                    {
                        addValue = (int)(addValue * (RuneManager.instance.GetRune(GoodsEffectType.CureProcessAdd).config.effectValue + extraEffectValue));
                    }
                    else
                    {
                        addValue = (int)(addValue * RuneManager.instance.GetRune(GoodsEffectType.CureProcessAdd).config.effectValue);
                    }
                }
                else if (ActivityManager.GetInstance().ContainActivity(ActivityEffectType.MedicineIncrease))
                {
                    addValue = (int)(addValue * (extraEffectValue + 1));
                }

                //并发症
                if (mBuilding.data.config.groupType == BuildGroupType.DiagnosisRoom)
                {
                    if (patient.data._specialInfo != null)
                    {
                        if (patient.data._specialInfo.HasBuff(PatientBuffType.Complication))
                        {
                            PatientBuffConfig config = patient.data._specialInfo.GetBuffConfig(PatientBuffType.Complication);
                            System.Random r1 = new System.Random();
                            int r2 = r1.Next(1, 99999);
                            // The seed is the player id text with r2's digits appended, then
                            // parsed; for instance id "12" and r2 345 give 12345. The same seed
                            // travels in the CURE_END message.
                            randomSeed = ulong.Parse(PlayerInfo.GetInstance().GetGpId() + r2);
                            BJRandom r3 = new BJRandom(randomSeed);
                            double r4 = r3.NextDouble();
                            // factor is a percentage: factor 30 triggers on about 30% of rolls,
                            // raising data.value by 10% of the configured value, so a configured
                            // 200 adds 20.
                            if (r4 <= config.factor / 100f)
                            {
                                patient.data.value = (int)(patient.data.value + (patient.data.config.value * 0.1f));
                                patient.RefreshBuffHUD(PatientBuffType.Complication);
                            }
                        }
                    }
                }

                //耐药
                if (mBuilding.data.config.groupType == BuildGroupType.TreatmentRoom
                    && patient.data._specialInfo != null
                    && patient.data._specialInfo.HasBuff(PatientBuffType.DrugResistance))
                {
                    PatientBuffConfig config = patient.data._specialInfo.GetBuffConfig(PatientBuffType.DrugResistance);
                    // factor is again a percentage of the points kept: 17 points with factor 80
                    // give 13.6, truncated to 13.
                    addValue = (int)((float)addValue * config.factor / 100f);
                    patient.RefreshBuffHUD(PatientBuffType.DrugResistance);
                }

                if (!patient.data.isEmergency)
                {
                    // Non-emergency patients drop their health info here, so checks that need it,
                    // such as the fire check in QuavaNixPatient.OnGridPosUpdate, no longer apply
                    // to them.
                    patient.data.healthInfo = null;
                }
            }
            // Energy is deducted for reception ends too; a Rare buff then subtracts its factor on
            // top.
            data.energy -= GlobalConfig.GetInstance().energyDownPerPatientCure;
            //罕见病在治疗时需要额外多扣除能量值
            if (patient.data._specialInfo != null
                && patient.data._specialInfo.HasBuff(PatientBuffType.Rare))
            {
                PatientBuffConfig config = patient.data._specialInfo.GetBuffConfig(PatientBuffType.Rare);
                data.energy -= (int)config.factor;
                patient.RefreshBuffHUD(PatientBuffType.Rare);
            }
            // Payload order is a constant 1, the cure points, total charm including the extra
            // part, the seed, and the clerk's remaining energy.
            BehaviorMessageCenter.instance.SendMessage(patient,
                new BehaviorMessageData(BehaviorMsgType.CURE_END, 1, addValue, data.charm + (int)data.extraCharm, randomSeed, data.energy), true);
        }



        #endregion
    }

}
