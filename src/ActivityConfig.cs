/// <summary>
/// Reads one row of the activity table; effectType is the row's id cast to the enum, while the
/// "effectType" key is kept only as the int effectTypeId.
/// </summary>
public class ActivityConfig
{
    public ActivityConfig(JsonValue json)
    {
        id = json.Get("id").GetInt();
        effectValue = json.Get("effectValue").GetFloat();
        effectTypeId = json.Get("effectType").GetInt();
        effectType = (ActivityEffectType)id;
    }

    //活动作用
    public ActivityEffectType effectType { get; private set; }

    //活动作用的数值
    public float effectValue { get; private set; }

    //活动作用类型(暂时没用到，当作备用字段)
    public int effectTypeId { get; private set; }

    //活动id
    public int id { get; private set; }
}
