/*
 * Holds the combined daily reward and the per-type TaskInfo entries parsed from the server.
 * mCurValue counts subtasks that are both complete and claimed, and mTargetValue is the number of
 * entries, so the combined task is complete only when every subtask is claimed. Refresh reparses
 * in place and subscribes OnComplete to overview_complete, so the count is redone whenever a
 * subtask finishes or is claimed.
 */
using System.Collections.Generic;
using UnityEngine;

// 日常任务组合数据
public class DailyTaskInfo {
    public int mCurValue;

    public DailyTaskInfo(JsonValue json) {
        Refresh(json); // 初始化
    }

    public RewardInfo mReward { get; private set; }

    public Dictionary<DailyType, TaskInfo> mTaskInfos { get; private set; }

    public bool mHasRecv { get; private set; }

    public int mTargetValue {
        // With three subtask entries the target is 3.
        get {
            return mTaskInfos.Count;
        }
    }

    public bool mCompelete {
        // Indexes cure, money and visitor directly, so all three must be present in mTaskInfos.
        get {
            return mCurValue >= mTargetValue && mTaskInfos[DailyType.cure].mHasRecv && mTaskInfos[DailyType.money].mHasRecv
                && mTaskInfos[DailyType.visitor].mHasRecv;
        }
    }

    public void Refresh(JsonValue json) {
        mCurValue = 0;
        if (mReward == null) {
            mReward = new RewardInfo();
        }
        mReward.InitRewardInfo(json.Get("rewardInfo"));
        if (mTaskInfos == null) {
            // Reused across refreshes and written by id, so an entry missing from a later payload
            // keeps its earlier data.
            mTaskInfos = new Dictionary<DailyType, TaskInfo>(default(FastEnumIntEqualityComparer<DailyType>));
        }
        JsonValue taskInfoJson = json.Get("taskInfo");
        for (int i = 0; i < taskInfoJson.GetLength(); i++) {
            TaskInfo taskInfo = new TaskInfo(taskInfoJson.Get(i));
            mTaskInfos[taskInfo.mId] = taskInfo;
            // Example: money done and claimed, visitor done but unclaimed, cure unfinished gives
            // mCurValue 1.
            if (taskInfo.mCompelete && taskInfo.mHasRecv ) {
                mCurValue++;
            }
        }
        // Only the value 1 counts as claimed.
        mHasRecv = json.Get("hasRecv").GetInt() == 1;

        EventNotificationCenter.GetInstance().RemoveListener("overview_complete", OnComplete);
        EventNotificationCenter.GetInstance().AddListener("overview_complete", OnComplete);
    }

    // 重新计算当前已完成并已领取的任务数
    void OnComplete() {
        mCurValue = 0;
        foreach (TaskInfo subInfo in mTaskInfos.Values) {
            if (subInfo.mCompelete && subInfo.mHasRecv) {
                mCurValue++;
            }
        }
    }

    // 新的一天到来，刷新数据
    void OnNewDay() {
        mCurValue = 0;
        foreach (DailyType key in mTaskInfos.Keys) {
            DailyType enumStr = mTaskInfos[key].mId;
            mTaskInfos[key] = new TaskInfo(enumStr);
        }
    }

    //每日任务领奖已经调用，刷新数据
    public void CallRecv()
    {
        mHasRecv = true;
    }

}
