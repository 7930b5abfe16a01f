/*
 * Keeps today's report counters: income, patient visits, cures, the cure rate and patients added
 * today. The constructor subscribes to cure-income, visit and cure-success events, which bump the
 * counters. Init loads the counters from server JSON. After each change, InitPercent recomputes
 * the rate and broadcasts "daily_report", which the daily report panel listens for.
 */
using QuavaNix;
using UnityEngine;

public class DailyReportInfo
{
    public int income_
	{
		get;
		private set;
	}

    public int patientVisitCount_
	{
		get;
		private set;
	}

    public int totalCureCount_
	{
		get;
		private set;
	}

	/// <summary>
	/// Cures divided by visits as a fraction; for example, 3 cures over 4 visits gives 0.75. Only
	/// InitPercent sets it.
	/// </summary>
	public float totalCurePercent_
	{
		get;
		private set;
	}

    public int todayAddedPatientCount
    {
        get;
        private set;
    }

	public DailyReportInfo()
	{
		income_ = 0;
		patientVisitCount_ = 0;
		totalCureCount_ = 0;
		totalCurePercent_ = 0;

        EventNotificationCenter.GetInstance().RemoveListener<int>("cure_income", EventIncome);
        EventNotificationCenter.GetInstance().RemoveListener<QuavaNixPatient>("overview_visit", EventVisit);
        EventNotificationCenter.GetInstance().RemoveListener<QuavaNixPatient>("overview_cure_success", EventSuccess);
        EventNotificationCenter.GetInstance().AddListener<int>("cure_income", EventIncome);
        EventNotificationCenter.GetInstance().AddListener<QuavaNixPatient>("overview_visit", EventVisit);
        EventNotificationCenter.GetInstance().AddListener<QuavaNixPatient>("overview_cure_success", EventSuccess);
	}

    void EventSuccess(QuavaNixPatient info)
    {
        //  挑战模式， 不计算
        if(!ChallengeManager.GetInstance().isChallenging)
        {
            totalCureCount_ += 1;
            InitPercent();
        }
    }

    void EventVisit(QuavaNixPatient info)
    {
        // During a challenge, a visit counts only if the patient ended in CureFailed with reason
        // KickOut; outside a challenge every visit counts.
        if (ChallengeManager.GetInstance().isChallenging)
        {
            if (info.data.currentState != QuavaNixObjState.CureFailed
                || info.data.GetCureFailedReason() != PatientInfo.CureFailedReason.KickOut)
            {
                return;
            }
        }
        patientVisitCount_ += 1;
        InitPercent();
    }
    void EventIncome(int num)
    {
        income_ += num;
        InitPercent();
    }

    public void Init(JsonValue Json)
    {
        // Each field is replaced only when its key is present, so a missing key keeps the earlier
        // value.
        if (!Json.Get("income").IsNull())
        {
            income_ = Json.Get("income").GetInt();
        }
        if (!Json.Get("visitCount").IsNull())
        {
            patientVisitCount_ = Json.Get("visitCount").GetInt();
        }
        if (!Json.Get("cureCount").IsNull())
        {
            totalCureCount_ = Json.Get("cureCount").GetInt();
        }
        if (!Json.Get("nextRefreshTime").IsNull())
        {
            // The next refresh time goes to GameManager, which the report panel reads for its
            // countdown.
            GameManager.GetInstance().SetNextDayTime(Json.Get("nextRefreshTime").GetLong());
        }        
        if (!Json.Get("addedPatientCount").IsNull())
        {
            todayAddedPatientCount = Json.Get("addedPatientCount").GetInt();
        }
        InitPercent();
    }

	void InitPercent()
	{
        // With no visits the rate is set to 0 instead of dividing by zero.
        if (patientVisitCount_ != 0)
        {
            totalCurePercent_ = ((float)totalCureCount_)/patientVisitCount_;
        }
        else
        {
            totalCurePercent_ = 0;
        }        
		EventNotificationCenter.GetInstance().Broadcast("daily_report");
	}

	public string GetCurePercent()
	{
        // GlobalFormat.GetRate turns the fraction into the text shown.
        return GlobalFormat.GetRate(totalCurePercent_);
	}

#region Add patient

    public void AddedTodayPatient(int num)
    {
        todayAddedPatientCount += num;
        EventNotificationCenter.GetInstance().Broadcast("daily_report");
    }

    public void CreateNewPatient()
    {
        EventNotificationCenter.GetInstance().Broadcast("daily_report");
    }
#endregion

    void Clear()
    {
        income_ = 0;
        patientVisitCount_ = 0;
        totalCureCount_ = 0;
        InitPercent();
        // Today's added count is taken off the overview total before it is zeroed; swapping these
        // two lines would subtract 0.
        OverviewManager.GetInstance().CutTodayAdd(todayAddedPatientCount);
        todayAddedPatientCount = 0;
    }
}
