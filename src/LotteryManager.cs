/*
 * Holds the player's lottery state: the prize slots keyed by id, the number of draws made, and the
 * number of resets still allowed. The "fetch_player_info" event fills this state through
 * `NetLoadInfo`. The static accessors all read the single instance, which `GetInstance` creates.
 * `GetDiamondCost` prices the next draw from the draw count and global config. After a slot is
 * won, `CallStart` swaps that slot's item for a configured replacement.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LotteryManager : BaseManager, IBaseManager {

    /// <summary>
    /// Number of draws counted so far; it drives `GetDiamondCost`.
    /// </summary>
    private int LotteryCount = 0;
    /// <summary>
    /// Reset allowance, read by `CanReset` and by the panel to grey out or enable its reset button.
    /// </summary>
    public int remainLotteryResetCount = 0;

    protected static LotteryManager instance;

	/// <summary>
	/// Prize slots keyed by the "id" field of each "lotteryInfo" entry.
	/// </summary>
	private Dictionary<string, KnapsackItem> lotteryList = new Dictionary<string, KnapsackItem>();

	public LotteryManager()
	{

	}

	public override void Clear()
	{

	}

	public override void ClearData()
	{
		lotteryList.Clear();
	}

	public static LotteryManager GetInstance()
	{
		if(instance == null)
		{
			instance = new LotteryManager();
		}

		return instance;
	}

	public override IEnumerator Init()
	{
		// Removing first means a repeated `Init` call leaves only one handler attached.
		EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", NetLoadInfo);

		EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", NetLoadInfo);

		yield return 0;
	}

	/// <summary>
	/// Rebuilds the slots, then copies the draw count and reset count from the same player JSON.
	/// </summary>
	public virtual void NetLoadInfo(JsonValue userJson)
	{
		InitInfo(userJson);
        SetLotteryCount(userJson);
        SetLotteryResetCount(userJson);
    }

    /// <summary>
    /// 设置可重置个数
    /// </summary>
    /// <param name="userJson"></param>
    private void SetLotteryResetCount(JsonValue userJson)
    {
        remainLotteryResetCount = userJson.Get("remainLotteryResetCount").GetInt();
    }
    public void SetLotteryCount(JsonValue userJson)
    {
        LotteryCount = userJson.Get("lotteryCount").GetInt();
    }

    public void InitInfo(JsonValue userJson)
    {
        // Clears the old slots so ids absent from the new list do not remain.
        lotteryList.Clear();

		JsonValue list = userJson.Get("lotteryInfo");
        for(int index = 0; index < list.GetLength(); ++index)
		{
			string key = list.Get(index).Get("id").GetString();
			KnapsackItem temp = new KnapsackItem();
			temp.Init(list.Get(index));
			// When two entries share an id, the later entry overwrites the earlier one.
			lotteryList[key] = temp;
		}
    }

	public static Dictionary<string, KnapsackItem> GetLotteryItems()
	{
		return instance.lotteryList;
	}

    public static int GetLotteryCount()
    {
        return instance.LotteryCount;
    }

    /// <summary>
    /// A draw raises both counters, so each draw adds one available reset. It then refreshes the
    /// free-draw indicator, because the next draw may no longer be free.
    /// </summary>
    public static void AddLotteryCount()
    {
        instance.LotteryCount++;

        instance.remainLotteryResetCount ++; // 计次数+1

        if (LotteryEffectController.Instance != null)
        {
            LotteryEffectController.Instance.Refresh();
        }

    }

    public static void ResetLotteryCount()
    {
        instance.remainLotteryResetCount = 0;
    }

	private void ResetByDay()
	{
        instance.LotteryCount = 0;
        instance.remainLotteryResetCount = 0;
	}

	/// <summary>
	/// Replaces the item in the given slot with a fresh copy of the configured replacement reward.
	/// </summary>
	public static void CallStart(string id)
	{
		instance.lotteryList[id] = GetLotteryItem();
	}

	public static bool CanReset()
	{
		return instance.remainLotteryResetCount > 0;
	}

	/// <summary>
	/// Draws below `lotteryFreeCount` are free. After that, each draw adds `lotteryEveryCostMoney`
	/// on top of the base cost. For example, with a free count of 3, base 10 and step 5, a count of
	/// 5 costs 10 + 5 * (5 - 3) = 20.
	/// </summary>
	public static int GetDiamondCost
	{
		get
		{
            if (GetLotteryCount() < GlobalConfig.GetInstance().lotteryFreeCount)
            {
                return 0;
            }
            else
            {
                return GlobalConfig.GetInstance().lotteryBaseCostMoney + 
                    GlobalConfig.GetInstance().lotteryEveryCostMoney * (GetLotteryCount() - GlobalConfig.GetInstance().lotteryFreeCount);
            }
		}
	}

    // 获取抽奖道具 及数量
    public static KnapsackItem GetLotteryItem()
	{
		// Parses the config string on every call, so each caller receives its own new item.
		JsonValue json = JsonUtility.ToObjectFromJS(GlobalConfig.GetInstance().lotteryReplaceRewardInfo);

		KnapsackItem temp = new KnapsackItem();

		temp.Init(json);

		return temp;
	}
}
