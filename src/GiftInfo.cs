/*
 * Holds one gift offer read from a server JSON object (id, title, description, validity window and
 * reward) and checks that window against the game clock.
 */
using UnityEngine;

public class GiftInfo
{

    public string giftId;
    public RewardInfo reward;
    public string giftTitle;
    public string giftDesc;
    public long beginTime;
    public long endTime;
    public GiftInfo(JsonValue json)
    {
        giftId = json.Get("id").GetString();
        giftTitle = json.Get("title").GetString();
        giftDesc = json.Get("desc").GetString();
        beginTime = json.Get("begin").GetLong();
        endTime = json.Get("end").GetLong();
        reward = new RewardInfo();
        reward.InitRewardInfo(json.Get("rewardInfo"));
    }

    /// <summary>
    /// Both ends count, so with begin 100 and end 200 the gift is active at 100 and at 200 but not
    /// at 201.
    /// </summary>
    public bool IsActive()
    {
        long tmpTime = GameManager.GetInstance().GetCurrentTime();
        return tmpTime >= beginTime && tmpTime <= endTime;
    }
}
