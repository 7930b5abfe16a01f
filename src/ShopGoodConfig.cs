/*
 * Holds one shop good read from JSON. Only Init sets its properties, reading shopType, type, id,
 * num and costMoney and casting the two integer codes to ShopType and KnapsackType.
 */
using UnityEngine;

public class ShopGoodConfig
{
    public int id_
    {
        get;
        private set;
    }
    public KnapsackType type_
    {
        get;
        private set;
    }
    public int num_
    {
        get;
        private set;
    }
    public int costMoney_
    {
        get;
        private set;
    }
    public ShopType shopType_
    {
        get;
        private set;
    }

    public void Init(JsonValue data)
    {
        this.shopType_ = (ShopType)data.Get("shopType").GetInt();
        this.type_ = (KnapsackType)data.Get("type").GetInt();
        this.id_ = data.Get("id").GetInt();
        this.num_ = data.Get("num").GetInt();
        this.costMoney_ = data.Get("costMoney").GetInt();
    }
}
