/*
 * Holds a hospital's running totals: score, departments, workers, income, patient outcomes and a
 * formatted cure rate. Init loads them from JSON, and the Call* methods update them in place as
 * game events arrive. CallCure, CallFire, CallRecruit, CallIncome and ExtraScore always end in
 * RefreshScore; the building calls do so only for room group types. RefreshScore rebuilds score_
 * from the counters and configured factors, pushes it to GateManager and broadcasts it under
 * "user_info_flower". Most outcome counters change only while no challenge is running.
 */
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using Hospital;

public class OverviewInfo
{
    /// <summary>
    /// This value is derived: RefreshScore overwrites it, clamped to 0 or above, and Init may first
    /// set it from JSON.
    /// </summary>
    public int score_ { get; private set; }

    public int departmentCount_ { get; private set; }

    public int workerCount_ { get; private set; }

    public int income_ { get; private set; }

    public int patientVisitCount_ { get; private set; }

    public int deadCount_ { get; private set; }

    public int totalCureCount_ { get; private set; }

    public int leaveCount_ { get; private set; }

    public int kickOutCount_ { get; private set; }

    /// <summary>
    /// This bonus is added as-is to the computed score. Init does not read it; only ExtraScore sets
    /// it.
    /// </summary>
    public int extraScore_ { get; private set; }

    /// <summary>
    /// Holds already formatted text from the server or from GlobalFormat.GetRate, not a number. It
    /// stays null until one of those sets it.
    /// </summary>
    public string totalCureRate_ { get; private set; }

    /// <summary>
    /// Each counter is overwritten only when its key holds a non-null value, so a partial JSON
    /// keeps earlier values. The loaded score is reported to GateManager at once.
    /// </summary>
    public void Init(JsonValue Json)
    {
        if (!Json.Get("score").IsNull())
        {
            score_ = Json.Get("score").GetInt();
            GateManager.GetInstance().AddGateValue((int)GateType.BuildingScore, score_);
        }
        if (!Json.Get("departmentCount").IsNull())
        {
            departmentCount_ = Json.Get("departmentCount").GetInt();
        }

        if (!Json.Get("workerCount").IsNull())
        {
            workerCount_ = Json.Get("workerCount").GetInt();
        }
        if (!Json.Get("income").IsNull())
        {
            income_ = Json.Get("income").GetInt();
        }
        if (!Json.Get("patientVisitCount").IsNull())
        {
            patientVisitCount_ = Json.Get("patientVisitCount").GetInt();
        }
        if (!Json.Get("deadCount").IsNull())
        {
            deadCount_ = Json.Get("deadCount").GetInt();
        }
        if (!Json.Get("totalCureCount").IsNull())
        {
            totalCureCount_ = Json.Get("totalCureCount").GetInt();
        }
        if (!Json.Get("leaveCount").IsNull())
        {
            leaveCount_ = Json.Get("leaveCount").GetInt();
        }
        if (!Json.Get("kickOutCount").IsNull())
        {
            kickOutCount_ = Json.Get("kickOutCount").GetInt();
        }
        if (!Json.Get("totalCureRate").IsNull())
        {
            totalCureRate_ = Json.Get("totalCureRate").GetString();
        }
    }

    /// <summary>
    /// The parameter named dead carries the visit outcome. configId is not read here.
    /// </summary>
    public void CallCure(PatientState dead,int configId)
    {
        // The visit gate counter rises for every state, including ones with no case below, but
        // only outside a challenge.
        if(!ChallengeManager.GetInstance().isChallenging)
            GateManager.GetInstance().AddGateValue((int)GateType.VisitCount);

        switch (dead)
        {
            case PatientState.Leave:
                if(!ChallengeManager.GetInstance().isChallenging)
                {
                    patientVisitCount_++;
                    leaveCount_++;
                }
                break;
            case PatientState.Dead:
                if(!ChallengeManager.GetInstance().isChallenging)
                {
                    patientVisitCount_++;
                    deadCount_++;
                }
                break;
            case PatientState.Cure:
                if(!ChallengeManager.GetInstance().isChallenging)
                {
                    patientVisitCount_++;
                    totalCureCount_++;
                    MainLineManager.GetInstance().AddMainLineValue((int)MainLineType.CureCount);
                    GateManager.GetInstance().AddGateValue((int)GateType.CureCount);
                }
                // The medical ship cure task advances on every cure, whether or not a challenge is
                // running.
                MedicalShipManager.GetInstance().AddMedicalShipTask(MedicalShipTaskAllType.curePatient);
                break;
            // Kick-outs are counted even during a challenge, unlike the other outcomes.
            case PatientState.KickOut:
                kickOutCount_++;
                patientVisitCount_++;
                break;
            default:
                break;
        }

        // The zero check avoids a division by zero and leaves the stored rate unchanged. Example:
        // 3 cures in 4 visits gives a rate of 0.75, so 75 goes to both MainLineManager and
        // GateManager. The low-cure broadcast fires if 0.75 is below cure_rate_warning.
        if (patientVisitCount_ != 0)
        {
            float rate = 1.0f * totalCureCount_ / patientVisitCount_;
            totalCureRate_ = GlobalFormat.GetRate(rate);
            MainLineManager.GetInstance().AddMainLineValue((int)MainLineType.CureRate, (int)(rate * 100));
            GateManager.GetInstance().AddGateValue((int)GateType.CureRate, (int)(100 * rate));
            if(rate < GlobalConfig.GetInstance().cure_rate_warning)
            {
                EventNotificationCenter.GetInstance().Broadcast(MsgType.CureLow.ToString());
            }
        }
        RefreshScore();
    }

    /// <summary>
    /// There is no lower bound on the count. MainLineManager and GateManager receive the new
    /// absolute worker count, not a change of one.
    /// </summary>
    public void CallFire()
    {
        workerCount_--;
        MainLineManager.GetInstance().AddMainLineValue((int)MainLineType.HumanCount,workerCount_);
        GateManager.GetInstance().AddGateValue((int)GateType.Human, workerCount_);
        RefreshScore();
    }

	public void CallRecruit()
    {
        workerCount_++;
        MainLineManager.GetInstance().AddMainLineValue((int)MainLineType.HumanCount,workerCount_);
        GateManager.GetInstance().AddGateValue((int)GateType.Human, workerCount_);
	    RefreshScore();
	}

    /// <summary>
    /// Only diagnosis, treatment and ancillary rooms count as departments. Every building type
    /// still advances the main line value keyed by config.type.
    /// </summary>
    public void CallCreateBuild(BuildingConfig config)
    {
        if (config.groupType == BuildGroupType.DiagnosisRoom || config.groupType == BuildGroupType.TreatmentRoom ||
            config.groupType == BuildGroupType.AncillaryFacilities)
        {
            departmentCount_++;
            GateManager.GetInstance().AddGateValue((int)GateType.Room, departmentCount_);
            RefreshScore();
        }
        MainLineManager.GetInstance().AddMainLineValue((int)config.type);
    }

    /// <summary>
    /// Mirrors the department part of CallCreateBuild. No main line value is touched on removal.
    /// </summary>
    public void CallRemoveBuild(BuildingConfig config)
    {
        if (config.groupType == BuildGroupType.DiagnosisRoom || config.groupType == BuildGroupType.TreatmentRoom ||
            config.groupType == BuildGroupType.AncillaryFacilities)
        {
            departmentCount_--;
            GateManager.GetInstance().AddGateValue((int)GateType.Room, departmentCount_);
            RefreshScore();
        }
    }

    public void CallIncome(int num)
    {
        income_ += num;
        RefreshScore();
    }

    /// <summary>
    /// The bonus is replaced, not accumulated: calling twice with 5 leaves 5.
    /// </summary>
    public void ExtraScore(int num)
    {
        extraScore_ = num;
        RefreshScore();
    }

    /// <summary>
    /// The score is rebuilt from scratch. Hospital level, departments and workers give linear
    /// terms. Visits and cures add power terms, while deaths, leaves and kick-outs subtract power
    /// terms. Each term is floored on its own. Example: with a visit factor of 0.5, 100 visits add
    /// Pow(100, 0.5) = 10.
    /// </summary>
    public void RefreshScore()
    {
        float departmentScoreFactor = GlobalConfig.GetInstance().departmentScoreFactor;
        float goAwayScoreFactor = GlobalConfig.GetInstance().goAwayScoreFactor;
        float hospitalLevelScoreFactor = GlobalConfig.GetInstance().hospitalLevelScoreFactor;
        float kickOutScoreFactor = GlobalConfig.GetInstance().kickOutScoreFactor;
        float patientCureScoreFactor = GlobalConfig.GetInstance().patientCureScoreFactor;
        float patientDeadScoreFactor = GlobalConfig.GetInstance().patientDeadScoreFactor;
        float patientVisitScoreFactor = GlobalConfig.GetInstance().patientVisitScoreFactor;
        float workerCountScoreFactor = GlobalConfig.GetInstance().workerCountScoreFactor;

        int newScore = 0;
        newScore += Mathf.FloorToInt(hospitalLevelScoreFactor * PlayerInfo.GetInstance().GetLevel());
        newScore += Mathf.FloorToInt(departmentScoreFactor * departmentCount_);
        newScore += Mathf.FloorToInt(workerCountScoreFactor * workerCount_);
        newScore += Mathf.FloorToInt(Mathf.Pow(patientVisitCount_, patientVisitScoreFactor));
        newScore += Mathf.FloorToInt(Mathf.Pow(totalCureCount_, patientCureScoreFactor));
        newScore -= Mathf.FloorToInt(Mathf.Pow(deadCount_, patientDeadScoreFactor));
        newScore -= Mathf.FloorToInt(Mathf.Pow(leaveCount_, goAwayScoreFactor));
        newScore -= Mathf.FloorToInt(Mathf.Pow(kickOutCount_, kickOutScoreFactor));
        newScore += extraScore_;
        // A negative total, such as one driven by many deaths, is clamped to 0.
        score_ = newScore < 0 ? 0 : newScore;

        // The score is pushed and broadcast on every refresh, even when it has not changed.
        GateManager.GetInstance().AddGateValue((int)GateType.BuildingScore, score_);

        EventNotificationCenter.GetInstance().Broadcast("user_info_flower",score_);
    }
}
