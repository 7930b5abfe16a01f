/*
 * Holds one subtask's progress, target, claim flag and reward, parsed from server JSON or reset to
 * zero for a type. Refresh subscribes the matching OnValueUp overload for its type: cure_income
 * for money, overview_visit for visitor, overview_cure_success for cure. Events raise mCurValue
 * only once the player reaches the building's unlock level, and the first crossing of the target
 * broadcasts overview_complete if the reward is unclaimed.
 */
using QuavaNix;
using UnityEngine;

// 每项任务数据
public class TaskInfo {
    /// <summary>
    /// Seeded from mCompelete in Refresh, so a task already complete on load never broadcasts.
    /// </summary>
    private bool mCompeleteSend;

    public TaskInfo(DailyType type) {
        // With target 0 this reset entry counts as complete at once, since 0 >= 0, and it
        // subscribes to no event.
        mId = type;
        mCurValue = 0;
        mHasRecv = false;
        mTargetValue = 0;
    }

    public TaskInfo(JsonValue json) {
        Refresh(json);
    }

    public DailyType mId { get; private set; }
    public int mCurValue{ get; private set; }
    public bool mHasRecv{ get; private set; }
    public int mTargetValue{ get; private set; }
    public RewardInfo mReward{ get; private set; }

    public bool mCompelete {
        get {
            // Example: curValue 3 and targetValue 3 is complete.
            return mCurValue >= mTargetValue;
        }
    }

    public void Refresh(JsonValue json) {
        mId = (DailyType)json.Get("id").GetInt();
        mCurValue = json.Get("curValue").GetInt();
        mHasRecv = json.Get("hasRecv").GetInt() == 1;
        mTargetValue = json.Get("targetValue").GetInt();
        if (mReward == null) {
            mReward = new RewardInfo();
        }
        mReward.InitRewardInfo(json.Get("rewardInfo"));
        switch (mId) {
            case DailyType.money:
                EventNotificationCenter.GetInstance().RemoveListener<int>("cure_income", OnValueUp);
                EventNotificationCenter.GetInstance().AddListener<int>("cure_income", OnValueUp);
                break;
            case DailyType.visitor:
                EventNotificationCenter.GetInstance().RemoveListener<QuavaNix.QuavaNixPatient>("overview_visit", OnValueUp);
                EventNotificationCenter.GetInstance().AddListener<QuavaNix.QuavaNixPatient>("overview_visit", OnValueUp);
                break;
            case DailyType.cure:
                EventNotificationCenter.GetInstance().RemoveListener<QuavaNix.QuavaNixPatient>("overview_cure_success", OnValueUp);
                EventNotificationCenter.GetInstance().AddListener<QuavaNix.QuavaNixPatient>("overview_cure_success", OnValueUp);
                break;
            default:
                break;
        }
        mCompeleteSend = mCompelete;
    }

    private void OnValueUp(int num) {
        int openLevel = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.DayLine).openLevel_;
        if (PlayerInfo.GetInstance().GetLevel() < openLevel) {
            return;
        }
        // Adds the event's amount, e.g. income 50 on progress 120 of 200 gives 170.
        mCurValue += num;
        if (mCompelete) {
            // Only the first crossing of the target broadcasts; later increments return here.
            if (mCompeleteSend) return;
            mCompeleteSend = true;

            if (!mHasRecv) {
                EventNotificationCenter.GetInstance().Broadcast("overview_complete");
            }
        }
    }

    private void OnValueUp(QuavaNix.QuavaNixPatient info) {
        int openLevel = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.DayLine).openLevel_;
        if (PlayerInfo.GetInstance().GetLevel() < openLevel) {
            return;
        }
        // While a challenge runs, a visitor event counts only when the patient failed its cure
        // with reason KickOut, and a cure event never counts.
        if (mId == DailyType.visitor) {
            // 直接检查是否是被寻宝取消掉的访客，那么该访客不算在日常任务中
            if (ChallengeManager.GetInstance().isChallenging) {
                if (info.data.currentState != QuavaNixObjState.CureFailed || info.data.GetCureFailedReason() != PatientInfo.CureFailedReason.KickOut) {
                    return;
                }
            }
        } else if (mId == DailyType.cure) {
            if (ChallengeManager.GetInstance().isChallenging) {
                return;
            }
        }
        // Each qualifying event adds exactly one.
        mCurValue++;
        if (mCompelete) {
            if (mCompeleteSend) return;
            mCompeleteSend = true;
            if (!mHasRecv) {
                EventNotificationCenter.GetInstance().Broadcast("overview_complete");
            }
        }
    }

    // 已领取
    public void CallRecv()
    {
        // Sets only the flag; progress and mCompeleteSend are left as they are.
        mHasRecv = true;
    }
}
