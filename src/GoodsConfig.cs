using System.Collections.Generic;

/// <summary>
/// One row of the item table (GameConfigResource): a bag item's price, use cost and effect. The
/// id is the item's KnapsackType, so its name and text are the bag item's.
/// </summary>
public class GoodsConfig
{
    public int id { get; private set; }

    //商店里的id
    public int shopId { get; private set; }

    //每个值多少钻石
    public int buyMoney { get; private set; }

    //使用要花的钻石
    public int costNum { get; private set; }

    public GoodsEffectType effectType { get; private set; }

    public float effectValue { get; private set; }

    //效果持续时间（秒）
    public int effectTime { get; private set; }

    //出售价格
    public RewardInfo price_ { get; private set; }

    public List<int> patientWay_ { get; private set; }

    public List<int> buildWay_ { get; private set; }

    public string name
    {
        get { return new KnapsackItem(id, 0).GetName(); }
    }

    public string desc
    {
        get { return new KnapsackItem(id, 0).GetDesc(); }
    }

    public GoodsConfig(JsonValue json)
    {
        id = json.Get("id").GetInt();
        shopId = json.Get("shopId").GetInt();
        buyMoney = json.Get("buyMoney").GetInt();
        costNum = json.Get("costNum").GetInt();
        effectType = (GoodsEffectType)json.Get("effectType").GetInt();
        effectValue = json.Get("effectValue").GetFloat();
        effectTime = json.Get("effectTime").GetInt();

        price_ = new RewardInfo();
        price_.InitRewardInfo(JsonUtility.ToObjectFromJS(json.Get("price").GetString()));
        patientWay_ = EquipConfig.ReadIntList(json.Get("patientWay"));
        buildWay_ = EquipConfig.ReadIntList(json.Get("buildWay"));
    }
}
