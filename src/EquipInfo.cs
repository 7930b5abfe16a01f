using System.Collections.Generic;

/// <summary>
/// One owned equipment item from server JSON: its id, config id and attribute lines.
/// </summary>
public class EquipInfo
{
    public string equipId { get; private set; }
    public int configId { get; private set; }
    public List<AttInfo> attrInfos { get; private set; }

    public EquipInfo(JsonValue json)
    {
        equipId = json.Get("equipId").GetString();
        configId = json.Get("configId").GetInt();
        attrInfos = new List<AttInfo>();
        addAttr(json.Get("attrInfo"));
    }

    /// <summary>
    /// Replaces the attribute lines with the server's list, as after a reroll.
    /// </summary>
    public void addAttr(JsonValue json)
    {
        attrInfos.Clear();
        for (int i = 0; i < json.GetLength(); i++)
        {
            attrInfos.Add(new AttInfo(json.Get(i)));
        }
    }

    /// <summary>
    /// One line per attribute, e.g. "ability +5", named by the attr_type_ text keys.
    /// </summary>
    public string GetAttr()
    {
        List<string> lines = new List<string>();
        for (int i = 0; i < attrInfos.Count; i++)
        {
            lines.Add(LanguageManager.GetInstance().GetText("attr_type_" + (int)attrInfos[i].attType) + " +" + attrInfos[i].attValue);
        }
        return string.Join("\n", lines.ToArray());
    }
}
