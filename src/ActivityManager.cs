/*
 * Keeps two activity stores in a singleton: mEffect, the effect table loaded in Init and keyed by
 * effect type, and configDic, the running events keyed by event id, rebuilt whenever
 * "fetch_player_info" is raised. ContainActivity and GetEffect first call Update, which drops an
 * event whose end time has been reached, so expiry is checked lazily at query time. Clear empties
 * the table and unsubscribes; ClearData only empties the running events.
 */
#region

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#endregion

public class ActivityManager : BaseManager, IBaseManager
{
    //活动字段数据表
    private const string ACTIVITY_CONFIG = "GameConfigActivity";
    private static ActivityManager instance;
    public Dictionary<int, ActivityItemInfo> configDic = new Dictionary<int, ActivityItemInfo>();
    //活动字典
    public Dictionary<ActivityEffectType, ActivityConfig> mEffect = new Dictionary<ActivityEffectType, ActivityConfig>(new FastEnumIntEqualityComparer<ActivityEffectType>());

    //活动列表
    public List<ActivityConfig> mEffectList = new List<ActivityConfig>();

    public static ActivityManager GetInstance()
    {
        if (instance == null)
        {
            instance = new ActivityManager();
        }
        return instance;
    }

    public override IEnumerator Init()
    {
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", AcitvityInfo);

        var jsonForConfig = BJUtility.LoadJsonConfig(ACTIVITY_CONFIG);
        //获取json消息体
        jsonForConfig = jsonForConfig.Get("root");
        mEffect.Clear();

        //获取活动列表
        for (int i = 0, max = jsonForConfig.GetLength(); i < max; i++)
        {
            var data = new ActivityConfig(jsonForConfig.Get(i));
            // Rows are keyed by the effect type cast from each row's id, so a later row with the
            // same id overwrites an earlier one.
            mEffect[data.effectType] = data;
        }
        yield return 0;
    }

    //活动列表
    public void AcitvityInfo(JsonValue json)
    {
        //防止在游戏里，charGusetIcon重新加载后没有活动情况
        configDic.Clear();
        json = json.Get("eventInfo");
        for (int i = 0; i < json.GetLength(); i++)
        {
            var info = new ActivityItemInfo(json.Get(i));
            // New ids are added and passed straight to Update, which removes them again if they
            // have already ended; a repeated id within the same message replaces the earlier entry
            // without that check.
            if (!configDic.ContainsKey(info.eventId))
            {
                configDic.Add(info.eventId, info);
                Update(info.eventId);
            }
            else
            {
                configDic[info.eventId] = info;
            }
        }
    }

    public override void Clear()
    {
        mEffect.Clear();
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", AcitvityInfo);
    }

    public override void ClearData()
    {
        configDic.Clear();
    }

    public Dictionary<int, ActivityItemInfo> GetConfigDic()
    {
        return configDic;
    }

    public bool ContainActivity(ActivityEffectType type)
    {
        //先更新数据，刷新活动状态
        Update((int)type);
        // Presence is reported only after Update, so an event whose end time is now or earlier
        // reads as absent.
        return GetConfigDic().ContainsKey((int)type);
    }

    public ActivityConfig GetEffect(ActivityEffectType type)
    {
        if (ContainActivity(type))
        {
            // The effect table must hold a row for every running event id asked for here, since
            // the dictionary indexer throws KeyNotFoundException on a missing key.
            return mEffect[type];
        }
        else
        {
            return null;
        }
    }

    //单文件更新(刷新活动状态，当作活动结束操作)
    private void Update(int id)
    {
        if (!GetConfigDic().ContainsKey(id))
        {
            return;
        }
        // An event ending exactly at the current time counts as ended. Only the period goes: the
        // table row stays for the event's next period.
        if (GetConfigDic()[id].endTime <= GameManager.GetInstance().GetCurrentTime())
        {
            //防止在游戏里，charGusetIcon重新加载后没有活动情况
            configDic.Remove(id);
        }
    }

    //活动倒计时，除去已经结束的活动(调用于：更新活动时，连接服务器的时候)
    public IEnumerator ActivityConutDown()
    {
        // Scans ids upward from 1000 for at most Count steps and stops at the first id found,
        // removing it only if its end time is strictly before now (Update also removes at
        // equality). Example: Count 2 with ids 1001 and 1005 checks 1000, finds 1001, tests it and
        // breaks, leaving 1005 unchecked.
        int activityIndex = 1000;
        for (int i = 0; i < GetInstance().GetConfigDic().Count; i++)
        {
            if (GetInstance().GetConfigDic().ContainsKey(activityIndex))
            {
                if (GetInstance().GetConfigDic()[activityIndex].endTime < GameManager.GetInstance().GetCurrentTime())
                {
                    GetInstance().GetConfigDic().Remove(activityIndex);
                }
                break;
            }
            activityIndex++;
        }
        activityIndex = 1000;
        yield return 2;
    }
}
