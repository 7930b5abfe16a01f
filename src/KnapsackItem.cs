/*
 * Represents a stack of one backpack item type together with its count. It can be initialised from
 * the enum, a raw int or JSON, and its name, icon and description are looked up by the numeric
 * type. The count methods do not clamp, so DecNum can take num below zero.
 */
using UnityEngine;

public class KnapsackItem
{
    public KnapsackType type { get; private set; }

    public string name
    {
        get
        {
            // Equipment types use only the last decimal digit for the name key, so type 23 reads
            // "knapsack_item_name_3". Other types use the full value.
            if (KnapsackTools.isEquip(type))
            {
                return LanguageManager.GetInstance().GetText("knapsack_item_name_" + ((int)type % 10));
            }
            else
            {
                return LanguageManager.GetInstance().GetText("knapsack_item_name_" + ((int)type));
            }

        }
    }
    public int num { get; private set; }
    /// <summary>
    /// Chosen by GetIconName to pick the small sprite over the normal one.
    /// </summary>
    public bool isSmall = false;
    public KnapsackItem()
    {

    }

    public KnapsackItem(KnapsackType type, int num)
    {
        Init(type, num);
    }

    public KnapsackItem(int type, int num)
    {
        Init((KnapsackType)type, num);
    }

    /// <summary>
    /// Expects both a "num" key and a "type" key in the JSON.
    /// </summary>
    public void Init(JsonValue jsonData)
    {
        num = jsonData.Get("num").GetInt();
        type = (KnapsackType)jsonData.Get("type").GetInt();
    }

    public void Init(KnapsackType type, int num)
    {
        this.type = type;
        this.num = num;
    }

    public void AddNum(int value)
    {
        num += value;
    }

    public void DecNum(int value)
    {
        num -= value;
    }

    public void SetNum(int newValue)
    {
        num = newValue;
    }

    public void MultiplyNum(float times)
    {
        // The product is truncated: num 7 times 1.5 gives 10.5, which is stored as 10.
        num = (int)(num * times);
    }

    public string GetIconName()
    {
        if (isSmall)
        {
            return GlobalFormat.GetKnapSmallSprName((int)type);
        }
        else
        {
            return GlobalFormat.GetKnapSprName((int)type);
        }
    }
    public string GetName()
    {
        return name;
    }
    public string GetDesc()
    {
        return GlobalFormat.GetKnapDesc((int)type);
    }
    public string GetAttr()
    {
        // Always returns an empty string.
        return string.Empty;
    }
}
