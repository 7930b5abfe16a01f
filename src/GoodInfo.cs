/*
 * Builds one gift entry from JSON, reading each field only when its key is present and not null,
 * so absent fields keep their defaults of null strings and zero numbers. rewardInfo_ is created in
 * every case and filled only when "rewardInfo" is given. The daily flag todayFinish_ is read
 * through GetIsTodayFinish and can be overwritten with SetIsTodayFinish.
 */
using UnityEngine;
using System.Timers;
using System.Text;

public class GoodInfo
{
    public GoodInfo(JsonValue json)
    {
        if (!json.Get("id").IsNull())
        {
            giftId_ = json.Get("id").GetString();
        }
        if (!json.Get("title").IsNull())
        {
            title_ = json.Get("title").GetString();
        }
        if (!json.Get("desc").IsNull())
        {
            desc_ = json.Get("desc").GetString();
        }
        if (!json.Get("begin").IsNull())
        {
            begin_ = json.Get("begin").GetLong();
        }
        if (!json.Get("end").IsNull())
        {
            end_ = json.Get("end").GetLong();
        }
        if (!json.Get("type").IsNull())
        {
            type_ = json.Get("type").GetInt();
        }
        //创建一个骨干
        rewardInfo_ = new RewardInfo();
        if (!json.Get("rewardInfo").IsNull())
        {
            rewardInfo_.InitRewardInfo(json.Get("rewardInfo"));
        }
        if (!json.Get("sourse").IsNull())
        {
            sourse_ = json.Get("sourse").GetString();
        }
        if (!json.Get("created").IsNull())
        {
            created_ = json.Get("created").GetLong();
        }
        if (!json.Get("todayFinish").IsNull())
        {
            todayFinish_ = json.Get("todayFinish").GetInt();
        }
    }

    public string giftId_ { get; private set; }

    public string title_ { get; private set; }

    public string desc_ { get; private set; }

    public long begin_ { get; private set; }

    public long end_ { get; private set; }

    public int type_ { get; private set; }

    public RewardInfo rewardInfo_ { get; private set; }

    public string sourse_ { get; private set; }

    public long created_ { get; private set; }

    public int todayFinish_ { get; private set; }

    /// <summary>
    /// Returns true only when todayFinish_ is 0; 1 and any other value return false.
    /// </summary>
    public bool GetIsTodayFinish()
    {
        if (todayFinish_ == 1)
        {
            return false;
        }
        else if (todayFinish_ == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stores the raw number with no range check, so passing 0 makes GetIsTodayFinish return true.
    /// </summary>
    public void SetIsTodayFinish(int finishNum)
    {
        todayFinish_ = finishNum;
    }
}
