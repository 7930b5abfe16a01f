/*
 * One running event from the server; expiry checks compare its endTime with the current time.
 */
using System.Timers;

public class ActivityItemInfo
{
    public int eventId;
    public long beginTime;
    public long endTime;

    public ActivityItemInfo(JsonValue json)
    {
        eventId = json.Get("eventId").GetInt();
        beginTime = json.Get("beginTime").GetLong();
        endTime = json.Get("endTime").GetLong();
    }
}
