/// <summary>
/// One row of the shop centre table (GameConfigShopCenter). tab 1 and 3 sell goods and special
/// guests, tab 2 scene skins; a row without a cost is sold for real money as a cash good.
/// </summary>
public class ShopCenterConfig
{
    public int id { get; private set; }

    public int tab { get; private set; }

    //商品类型，现金商品按它找CashGoodsInfo
    public int shopType { get; private set; }

    //特殊访客（SpecialGuest）
    public int guestId { get; private set; }

    public string iconName { get; private set; }

    public RewardInfo costInfo { get; private set; }

    public bool IsCashGood
    {
        get { return !costInfo.hasCost; }
    }

    public ShopCenterConfig(JsonValue json)
    {
        id = json.Get("id").GetInt();
        tab = json.Get("tab").GetInt();
        shopType = json.Get("shopType").GetInt();
        guestId = json.Get("guestId").GetInt();
        iconName = json.Get("iconName").GetString();

        costInfo = new RewardInfo();
        costInfo.InitCostInfo(JsonUtility.ToObjectFromJS(json.Get("costInfo").GetString()));
    }
}
