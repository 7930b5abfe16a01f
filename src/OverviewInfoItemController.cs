/*
 * Shows an OverviewInfo snapshot in a set of optional UI labels, skipping any label left
 * unassigned. Init writes bare values. InitHasHead writes each value behind a localized title
 * joined by GlobalFormat.GetColon. In both, the worker label compares the current count with
 * maxWorkerNum from the level config of the level passed in. The cure rate is shown as the
 * formatted string OverviewInfo already holds.
 */
using UnityEngine;

public class OverviewInfoItemController : MonoBehaviour {

    public UILabel mScore;
    public UILabel mDepartmemtCount;
    public UILabel mWorkerCount;
    public UILabel mIncome;
    public UILabel mPatientVisitCount;
    public UILabel mDeadCount;
    public UILabel mTotalCureCount; 
    public UILabel mLeaveCount;
    public UILabel mKickOutCout;
    public UILabel mTotalCureRate;

    /// <summary>
    /// Numbers are turned into text by concatenating them with string.Empty.
    /// </summary>
    public void Init(OverviewInfo info, int level)
    {
        if (mScore != null)
        {
            mScore.text = info.score_ + string.Empty;
        }
        if (mDepartmemtCount != null)
        {
            mDepartmemtCount.text = info.departmentCount_ + string.Empty;
        }
        if (mWorkerCount != null)
        {
            // The worker cap comes from the config of the level argument, not necessarily the
            // local player's current level. Example: a count of 8 and a cap of 10 are passed to
            // GetComparison as "8" and "10".
            mWorkerCount.text = GlobalFormat.GetComparison(info.workerCount_ + string.Empty, PlayerInfo.GetInstance().GetLevelConfigByLevel(level).maxWorkerNum + string.Empty);
        }

        if (mIncome != null)
        {
            mIncome.text = info.income_ + string.Empty;
        }
        if (mPatientVisitCount != null)
        {
            mPatientVisitCount.text = info.patientVisitCount_ + string.Empty;
        }
        if (mDeadCount != null)
        {
            mDeadCount.text = info.deadCount_ + string.Empty;
        }
        if (mTotalCureCount != null)
        {
            mTotalCureCount.text = info.totalCureCount_ + string.Empty;
        }
        if (mLeaveCount != null)
        {
            mLeaveCount.text = info.leaveCount_ + string.Empty;
        }
        if (mKickOutCout != null)
        {
            mKickOutCout.text = info.kickOutCount_ + string.Empty;
        }
        if (mTotalCureRate != null)
        {
            mTotalCureRate.text = info.totalCureRate_;
        }
    }

    /// <summary>
    /// Fills the same labels as Init, but each gets a fixed localization key as its title.
    /// </summary>
    public void InitHasHead(OverviewInfo info, int level)
    {
        if (mScore != null)
        {
            mScore.text = GlobalFormat.GetColon(GetText("info_title_rank"), info.score_ + string.Empty);
        }        
        if (mDepartmemtCount != null)
        {
            mDepartmemtCount.text = GlobalFormat.GetColon(GetText("info_title_room"), info.departmentCount_ + string.Empty);
        }        
        if (mWorkerCount != null)
        {
            // The title wraps the whole count-versus-cap comparison, so the cap lookup by level
            // matches Init.
            mWorkerCount.text = GlobalFormat.GetColon(GetText("info_title_worker"), GlobalFormat.GetComparison(info.workerCount_ + string.Empty, PlayerInfo.GetInstance().GetLevelConfigByLevel(level).maxWorkerNum + string.Empty));
        }       
        if (mIncome != null)
        {
            mIncome.text = GlobalFormat.GetColon(GetText("info_title_cash"), info.income_ + string.Empty);
        }        
        if (mPatientVisitCount != null)
        {
            mPatientVisitCount.text = GlobalFormat.GetColon(GetText("info_title_visitor"), info.patientVisitCount_ + string.Empty);
        }        
        if (mDeadCount != null)
        {
            mDeadCount.text = GlobalFormat.GetColon(GetText("info_title_dead"), info.deadCount_ + string.Empty);
        }        
        if (mTotalCureCount != null)
        {
            mTotalCureCount.text = GlobalFormat.GetColon(GetText("info_title_cure_num"), info.totalCureCount_ + string.Empty);
        }        
        if (mLeaveCount != null)
        {
            mLeaveCount.text = GlobalFormat.GetColon(GetText("info_title_leave_away"), info.leaveCount_ + string.Empty);
        }        
        if (mKickOutCout != null)
        {
            mKickOutCout.text = GlobalFormat.GetColon(GetText("info_title_get_away"), info.kickOutCount_ + string.Empty);
        }        
        if (mTotalCureRate != null)
        {
            mTotalCureRate.text = GlobalFormat.GetColon(GetText("info_title_cure"), info.totalCureRate_);
        }
    }

    /// <summary>
    /// Resolves a localization key through the LanguageManager singleton.
    /// </summary>
    private string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}
