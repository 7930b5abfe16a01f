/// <summary>
/// Holds one cash-shop product parsed from a JSON object by Init, and every property has a private
/// setter, so Init is the only way to fill it. Init reads each field by key, casts the numeric type
/// to CashShopType, and builds new reward and gift lists from the rewardInfo and giftInfo arrays.
/// </summary>
public class CashGoodsInfo
{
    // 商品Id
    public int id_ { get; private set; }

    // 商品名字
    public string name_ { get; private set; }

    // 商品描述
    public string desc_ { get; private set; }

    // 商品价格
    public float price_ { get; private set; }

    // 马来西亚价格
    public float myPrice_ { get; private set; }

    // 印度尼西亚价格
    public float idPrice_ { get; private set; }

    // 数量
    public int money_ { get; private set; }

    // 商品类型
    public CashShopType type_ { get; private set; }

    // 图标
    public string icon_ { get; private set; }

    // 次序
    public int order_ { get; private set; }

    public string iapId_ { get; private set; }

    public RewardInfo rewardInfo_ { get; private set; }

    public RewardInfo giftInfo_ { get; private set; }

    public int firstPayDouble_ { get; private set; }

    // 持续天数
    public int continueDays_ { get; private set; }

    public void Init(JsonValue data)
    {
        id_ = data.Get("id").GetInt();
        name_ = data.Get("name").GetString();
        desc_ = data.Get("desc").GetString();
        price_ = data.Get("price").GetFloat();
        // myPrice and idPrice are optional: when the key is null the field keeps its current
        // value, which is 0 for a new instance.
        if (!JsonValue.IsNull(data.Get("myPrice")))
        {
            myPrice_ = (data.Get("myPrice")).GetFloat();
        }

        if (!JsonValue.IsNull(data.Get("idPrice")))
        {
            idPrice_ = (data.Get("idPrice")).GetFloat();
        }
        money_ = data.Get("money").GetInt();
        type_ = (CashShopType)data.Get("type").GetInt();
        icon_ = data.Get("icon").GetString();
        order_ = data.Get("order").GetInt();
        iapId_ = data.Get("iapId").GetString();

        // New RewardInfo objects are made on each call, so calling Init again replaces the items
        // rather than appending to them.
        rewardInfo_ = new RewardInfo();
        JsonValue reward = data.Get("rewardInfo");
        for (int i = 0; i < reward.GetLength(); ++i)
        {
            KnapsackItem item = new KnapsackItem();
            item.Init(reward.Get(i));
            rewardInfo_.AddRewardItem(item);
        }

        giftInfo_ = new RewardInfo();
        JsonValue gift = data.Get("giftInfo");
        for (int i = 0; i < gift.GetLength(); ++i)
        {
            KnapsackItem item = new KnapsackItem();
            item.Init(gift.Get(i));
            // Gift entries are stored as cost items, unlike the rewardInfo entries above, which
            // are added as reward items.
            giftInfo_.AddCostItem(item);
        }

        firstPayDouble_ = data.Get("firstPayDouble").GetInt();
        continueDays_ = data.Get("continueDays").GetInt();
    }
}
