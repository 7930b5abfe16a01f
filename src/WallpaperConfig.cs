/*
 * Wallpaper definition read from JSON: id, a free flag and a price. Any positive isFree counts as
 * free, and costInfo arrives as a string that is parsed before its entries become cost items.
 */
using UnityEngine;

public class WallpaperConfig {

    public int id { get; private set; }
    public bool isFree { get; private set; }
    public RewardInfo rewardInfo { get; private set; }

    public WallpaperConfig (JsonValue json)
    {
        id = json.Get("id").GetInt();
        int isFreeInt = json.Get("isFree").GetInt();
        if (isFreeInt > 0)
        {
            isFree = true;
        }
        else
        {
            isFree = false;
        }
        rewardInfo = new RewardInfo();
        rewardInfo.InitCostInfo(JsonUtility.ToObjectFromJS(json.Get("costInfo").GetString()));
    }
}
