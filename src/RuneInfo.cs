/*
 * An active effect rune: its goods config and the game time when it expires, read from server JSON
 * or started now to last config.effectTime.
 */
using UnityEngine;


public class RuneInfo
{
    public RuneInfo(JsonValue json)
    {
        config = GoodsManager.GetInstance().GetGoodsConfigOfId(json.Get("id").GetInt());
        endTime = json.Get("expireAt").GetInt();
    }

    public RuneInfo(GoodsConfig config)
    {
        this.config = config;
        endTime = (int)GameManager.GetInstance().GetCurrentTime() + config.effectTime;
    }

    public GoodsConfig config { get; private set; }

    public int endTime { get; private set; }
}
