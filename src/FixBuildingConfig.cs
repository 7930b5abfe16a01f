/// <summary>
/// One row of the fixed building table (GameConfigBuildingInit): the map's function buildings
/// (lottery, science, shop …), the player level that opens each and the level that shows its tip.
/// </summary>
public class FixBuildingConfig
{
    public FixBuildingType id_ { get; private set; }

    public int openLevel_ { get; private set; }

    public int tipLevel_ { get; private set; }

    public FixBuildingConfig(JsonValue json)
    {
        id_ = (FixBuildingType)json.Get("id").GetInt();
        openLevel_ = json.Get("openLevel").GetInt();
        tipLevel_ = json.Get("tipLevel").GetInt();
    }
}
