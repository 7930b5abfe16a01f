/*
 * Holds two lists of knapsack items, one for rewards and one for costs, filled from JSON arrays,
 * by direct adds or by merging another reward. Lookups scan a list in order and use the first
 * entry of a matching type, so when a type appears twice only the first counts. The lists are
 * handed out by reference, so callers that change them change this object. The serializers write
 * each entry as a type code and a count, and ToJson nests both arrays under the rewardInfo and
 * costInfo keys that InitTotalInfo reads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RewardInfo
{
    /// <summary>
    /// Reward entries; these are the only counts MultiplyAllRewardItem scales.
    /// </summary>
    protected List<KnapsackItem> item_ = new List<KnapsackItem>();
    /// <summary>
    /// Cost entries; hasCost is true as soon as this list holds any entry, even one with a count of
    /// zero.
    /// </summary>
    protected List<KnapsackItem> costItem_ = new List<KnapsackItem>();

    public bool hasCost
    {
        get
        {
            return costItem_.Count > 0;
        }
    }

    public RewardInfo()
    {
    }

    /// <summary>
    /// 获取奖励数量
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public int GetRewardItemNum(KnapsackType type)
    {
        // Returns the count of the first entry of this type, or 0 when none matches.
        for (int i = 0; i < item_.Count; ++i)
        {
            if (type == item_[i].type)
                return item_[i].num;
        }
        return 0;
    }

    public int GetCostItemNum(KnapsackType type)
    {
        for (int i = 0; i < costItem_.Count; ++i)
        {
            if (type == costItem_[i].type)
                return costItem_[i].num;
        }
        return 0;
    }

    /// <summary>
    /// 初始化价格
    /// </summary>
    /// <param name="costJson"></param>
    public void InitCostInfo(JsonValue costJson)
    {
        // Entries are appended, not replaced, so calling this twice lists each cost twice; zero
        // counts are kept here, unlike in InitTotalInfo.
        if (costJson != null && !costJson.IsNull())
        {
            for (int i = 0; i < costJson.GetLength(); ++i)
            {
                KnapsackItem item = new KnapsackItem();
                item.Init(costJson.Get(i));
                costItem_.Add(item);
            }
        }
    }

    /// <summary>
    /// 初始化奖励
    /// </summary>
    /// <param name="rewardJson"></param>
    public void InitRewardInfo(JsonValue rewardJson)
    {
        // Appends like InitCostInfo and keeps entries whose count is zero.
        if (rewardJson != null && !rewardJson.IsNull())
        {
            for (int i = 0; i < rewardJson.GetLength(); ++i)
            {
                KnapsackItem item = new KnapsackItem();
                item.Init(rewardJson.Get(i));
                item_.Add(item);
            }
        }
    }

    public void InitTotalInfo(JsonValue jsonData)
    {
        JsonValue itemDataList;
        // Each section may arrive as a JSON array or as a string holding the encoded array; the
        // string form is parsed with JsonUtility.ToObjectFromJS before the loop.
        if (jsonData.Get("rewardInfo").IsArray())
        {
            itemDataList = jsonData.Get("rewardInfo");
        }
        else
        {
            itemDataList = JsonUtility.ToObjectFromJS(jsonData.Get("rewardInfo").GetString());
        }
        if (itemDataList != null && !itemDataList.IsNull())
        {
            for (int i = 0; i < itemDataList.GetLength(); i++)
            {
                KnapsackItem _itemData = new KnapsackItem();
                _itemData.Init(itemDataList.Get(i));
                // 兼容patch2，数量为0的物品不显示
                if (_itemData.num == 0)
                {
                    continue;
                }
                item_.Add(_itemData);
            }
        }
        JsonValue costDataList;
        // Cost entries go through the same array-or-string handling and zero-count filter as the
        // rewards above.
        if (jsonData.Get("costInfo").IsArray())
        {
            costDataList = jsonData.Get("costInfo");
        }
        else
        {
            costDataList = JsonUtility.ToObjectFromJS(jsonData.Get("costInfo").GetString());
        }
        if (costDataList != null && !costDataList.IsNull())
        {
            for (int i = 0; i < costDataList.GetLength(); i++)
            {
                KnapsackItem _itemData = new KnapsackItem();
                _itemData.Init(costDataList.Get(i));
                // 兼容patch2，数量为0的物品不显示
                if (_itemData.num == 0)
                {
                    continue;
                }
                costItem_.Add(_itemData);
            }
        }
    }

    /// <summary>
    /// 获取奖励物品列表
    /// </summary>
    /// <returns>The items.</returns>
    public List<KnapsackItem> GetItems()
    {
        return item_;
    }

    /// <summary>
    /// 是否包含某种物品
    /// </summary>
    public bool HasItem(KnapsackType type)
    {
        for (int i = 0; i < item_.Count; i++)
        {
            if (item_[i].type == type)
                return true;
        }
        return false;
    }

    /// <summary>
    /// 是否有条目对应消耗类型
    /// </summary>
    /// <param name="type">Type.</param>
    public bool HasCost(KnapsackType type)
    {
        // Relies on GetCost returning null when no cost entry has this type.
        return GetCost(type) != null;
    }

    /// <summary>
    /// 获取某物品奖励，如果找不到，返回数量为0的道具
    /// </summary>
    public KnapsackItem GetItem(KnapsackType type)
    {
        KnapsackItem item = null;
        // Scans until the first match and stops there.
        for (int i = 0; i < GetItems().Count; i++)
        {
            if (GetItems()[i].type == type)
            {
                item = GetItems()[i];
                break;
            }
        }

        // The zero-count placeholder built for a missing type is not added to the reward list, so
        // changing it leaves this reward as it is.
        if (item == null)
        {
            item = new KnapsackItem();
            item.Init(type, 0);
        }
        return item;
    }

    /// <summary>
    /// Unlike GetItem, this returns null when no cost of that type exists.
    /// </summary>
    public KnapsackItem GetCost(KnapsackType type)
    {
        KnapsackItem item = null;
        for (int i = 0; i < GetCostItems().Count; i++)
        {
            if (GetCostItems()[i].type == type)
            {
                item = GetCostItems()[i];
                break;
            }
        }
        return item;
    }

    /// <summary>
    /// 获取购买某项物品费用列表
    /// </summary>
    /// <returns>The cost items.</returns>
    public List<KnapsackItem> GetCostItems()
    {
        return costItem_;
    }

    /// <summary>
    /// 添加某项消耗
    /// </summary>
    /// <param name="costItem">Item.</param>
    public void AddCostItem(KnapsackItem costItem)
    {
        costItem_.Add(costItem);
    }

    /// <summary>
    /// 添加某项奖励
    /// </summary>
    /// <param name="rewardItem">Item.</param>
    public void AddRewardItem(KnapsackItem rewardItem)
    {
        item_.Add(rewardItem);
    }

    /// <summary>
    /// 翻倍
    /// </summary>
    /// <param name="times">Times.</param>
    public void MultiplyAllRewardItem(float times)
    {
        // A factor of exactly one returns at once without calling MultiplyNum on any item.
        if (times == 1)
        {
            return;
        }
        // Only reward counts are scaled; cost items keep their counts.
        for (int i = 0; i < item_.Count; i++)
        {
            item_[i].MultiplyNum(times);
        }
    }

    public JsonValue ToJsonRewardInfo()
    {
        // Same layout as the rewardInfo array inside ToJson, so either can be read back by
        // InitRewardInfo.
        JsonValue json_rewardInfo = JsonValue.Array();
        for (int i = 0; i < item_.Count; i++)
        {
            JsonValue rewardInfo = new JsonValue();
            rewardInfo.Add("type", (int)item_[i].type);
            rewardInfo.Add("num", item_[i].num);

            json_rewardInfo.Add(rewardInfo);
        }
        return json_rewardInfo;
    }
    public JsonValue ToJsonCostInfo()
    {
        JsonValue json_costInfo = JsonValue.Array();
        for (int i = 0; i < costItem_.Count; i++)
        {
            JsonValue costInfo = new JsonValue();
            costInfo.Add("type", (int)costItem_[i].type);
            costInfo.Add("num", costItem_[i].num);

            json_costInfo.Add(costInfo);
        }
        return json_costInfo;
    }

    /// <summary>
    /// Produces an object with rewardInfo and costInfo arrays, the shape InitTotalInfo accepts in
    /// its array form.
    /// </summary>
    public JsonValue ToJson()
    {
        JsonValue json = new JsonValue();
        JsonValue json_rewardInfo = JsonValue.Array();
        for (int i = 0; i < item_.Count; i++)
        {
            JsonValue rewardInfo = new JsonValue();
            rewardInfo.Add("type", (int)item_[i].type);
            rewardInfo.Add("num", item_[i].num);

            json_rewardInfo.Add(rewardInfo);
        }

        json.Add("rewardInfo", json_rewardInfo);

        // A fresh array is assigned to the reused local so the cost entries go into their own
        // array under costInfo.
        json_rewardInfo = JsonValue.Array();
        for (int i = 0; i < costItem_.Count; i++)
        {
            JsonValue costInfo = new JsonValue();
            costInfo.Add("type", (int)costItem_[i].type);
            costInfo.Add("num", costItem_[i].num);

            json_rewardInfo.Add(costInfo);
        }
        json.Add("costInfo", json_rewardInfo);

        return json;
    }

    #region editor
    /// <summary>
    /// 合并另一个RewardInfo
    /// </summary>
    /// <param name="info"></param>
	public void CombineOtherReward(RewardInfo info)
    {
        // A null argument leaves this reward unchanged.
        if (info == null)
            return;

        List<KnapsackItem> elements = info.GetItems();
        for (int i = 0; i < elements.Count; ++i)
        {
            int j = 0;
            for (; j < item_.Count; ++j)
            {
                if (elements[i].type == item_[j].type)
                {
                    item_[j].AddNum(elements[i].num);
                    break;
                }
            }

            // j reaching the end means no entry of that type exists, so a new one is appended;
            // otherwise the count was added to the first match. Example: this holds type A with 5,
            // the other holds A with 3 and B with 2, giving A with 8 and B with 2.
            if (j == item_.Count)
            {
                // A new KnapsackItem is built from type and count instead of storing the other
                // reward's instance, so later changes to that reward's items do not reach this
                // one.
                item_.Add(new KnapsackItem(elements[i].type, elements[i].num));
            }
        }

        elements = info.GetCostItems();
        for (int i = 0; i < elements.Count; ++i)
        {
            int j = 0;
            for (; j < costItem_.Count; ++j)
            {
                if (elements[i].type == costItem_[j].type)
                {
                    costItem_[j].AddNum(elements[i].num);
                    break;
                }
            }

            // Costs merge the same way as rewards, by type into the first matching entry.
            if (j == costItem_.Count)
            {
                costItem_.Add(new KnapsackItem(elements[i].type, elements[i].num));
            }
        }
    }

    /// <summary>
    /// 清除消耗
    /// </summary>
    public void RemoveCost()
    {
        costItem_.Clear();
    }

    /// <summary>
    /// 清除奖励
    /// </summary>
    public void RemoveReward()
    {
        item_.Clear();
    }
#endregion
}
