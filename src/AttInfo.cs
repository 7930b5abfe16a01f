/// <summary>
/// One attribute line of an equipment item: which attribute and how much it adds.
/// </summary>
public class AttInfo
{
    public AttType attType { get; private set; }
    public int attValue { get; private set; }

    public AttInfo(JsonValue json)
    {
        attType = (AttType)json.Get("attrType").GetInt();
        attValue = json.Get("attrValue").GetInt();
    }
}
