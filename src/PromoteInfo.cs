/// <summary>
/// Holds a promoted cash good with an end time. Init reads the type and end time from JSON, looks
/// the product up through ShopManager and takes its rewardInfo_, which GetReward and IsEnd then
/// read.
/// </summary>
public class PromoteInfo
{
    public int goodType;

    public long endTime;

    public CashShopType shopType;

    public CashGoodsInfo goodInfo;

    public RewardInfo rewardInfo { get; private set; }

    // 更新数据
    public void Init(JsonValue data)
    {
        goodType = data.Get("type").GetInt();
        endTime = data.Get("endTime").GetLong();
        goodInfo = ShopManager.GetInstance().GetCashGoodByType(goodType);
        rewardInfo = new RewardInfo();
        rewardInfo = goodInfo.rewardInfo_;
    }

    // 获得奖励
    public RewardInfo GetReward()
    {
        RewardInfo ri = new RewardInfo();
        if (rewardInfo.GetItems().Count == 0) { return ri; }
        // Only the first item counts. A type above 400000 becomes one item of that type minus
        // 400000, so 400007 gives type 7 with count 1; otherwise the result is empty.
        if ((int)rewardInfo.GetItems()[0].type > 400000)
        {
            ri.AddRewardItem(new KnapsackItem((int)rewardInfo.GetItems()[0].type - 400000, 1));
        }
        return ri;
    }

    public bool IsEnd()
    {
        // The promotion ends only once the current time has passed endTime; equal times still
        // count as running.
        return endTime < GameManager.GetInstance().GetCurrentTime();
    }

    public void SetEndTime(long time)
    {
        endTime = time;
    }
}
