/// <summary>
/// One row of the equipment attribute table (GameConfigEquipAttrRandom): the range an attribute
/// rolls in on equipment of one quality.
/// </summary>
public class EquipAttConfig
{
    public AttType attrType { get; private set; }

    public int quality { get; private set; }

    public int attrMinValue { get; private set; }

    public int attrMaxValue { get; private set; }

    public EquipAttConfig(JsonValue json)
    {
        attrType = (AttType)json.Get("attrType").GetInt();
        quality = json.Get("quality").GetInt();
        attrMinValue = json.Get("attrMinValue").GetInt();
        attrMaxValue = json.Get("attrMaxValue").GetInt();
    }
}
