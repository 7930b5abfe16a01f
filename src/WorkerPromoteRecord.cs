/*
 * Tracks when a worker was last promoted. A record is either created fresh with the current time
 * or restored from saved JSON, and ToJson writes it back under the same keys so it round-trips.
 */
using UnityEngine;

public class WorkerPromoteRecord
{
    public WorkerPromoteRecord(int type)
    {
        workerId = type;

        lastPromoteTime = GameManager.GetInstance().GetCurrentTime();
    }

    public WorkerPromoteRecord(JsonValue json)
    {
        workerId = json.Get("WorkerId").GetInt();

        lastPromoteTime = json.Get("LastPromoteTime").GetLong();
    }

    public int workerId { get; private set; }
    public long lastPromoteTime { get; private set; }

    public void ResetLastPromoteTime()
    {
        lastPromoteTime = GameManager.GetInstance().GetCurrentTime();
    }

    public bool CanShowWokerPromotion()
    {
        // Becomes true once Const.SECONDE_ONE_DAY has passed since the last promotion, with the
        // boundary included; ResetLastPromoteTime starts the wait again.
        return GameManager.GetInstance().GetCurrentTime() >= (lastPromoteTime + Const.SECONDE_ONE_DAY);
    }

    public JsonValue ToJson()
    {
        JsonValue ret = new JsonValue();
        ret.Add("WorkerId", workerId);

        ret.Add("LastPromoteTime", lastPromoteTime);

        return ret;
    }
}
