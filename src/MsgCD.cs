/*
 * Reads one cooldown config entry, giving a message type and the minimum interval between its
 * repeated reports.
 */
using UnityEngine;

public class MsgCD
{
    public MsgType type_ { private set; get; }
    public long minTiggerInterval_ { private set; get; }

    public void Init(JsonValue data)
    {
        type_ = (MsgType)data.Get("type").GetInt();
        minTiggerInterval_ = data.Get("minTiggerInterval").GetLong();
    }

}
