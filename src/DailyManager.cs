/*
 * Lazily created singleton that owns the combined daily-task data. Init subscribes to
 * fetch_player_info; each payload's dailyTaskInfo node builds the DailyTaskInfo on first arrival
 * and refreshes the same object in place afterwards, so references held by panels and cards stay
 * current.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// 日常任务控制器
public class DailyManager : BaseManager, IBaseManager {
    private const string DAILY_CONFIG = "GameConfigDailyTask";
    protected static DailyManager instance = null;

    // 组合数据
    public DailyTaskInfo mDailyTaskInfo { get; private set; }

    public override void Clear() {
    }

    public override void ClearData() {
    }

    public static DailyManager GetInstance() {
        if (instance == null) {
            instance = new DailyManager();
        }
        return instance;
    }

    public override IEnumerator Init() {
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", NetLoadInfo);
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", NetLoadInfo);
        yield return 1;
    }

    // 从网络请求拿到数据后的处理(Init中响应)
    public void NetLoadInfo(JsonValue userJson) {
        InitData(userJson);
    }

    public void InitData(JsonValue userJson) {
        // 组合数据
        if (mDailyTaskInfo == null) {
            mDailyTaskInfo = new DailyTaskInfo(userJson.Get("dailyTaskInfo"));
        } else {
            mDailyTaskInfo.Refresh(userJson.Get("dailyTaskInfo"));
        }
    }

    public static DailyTaskInfo GetDailyTaskInfo() {
        // Reads the static field directly, so GetInstance must have run before this is called.
        return instance.mDailyTaskInfo;
    }
}
