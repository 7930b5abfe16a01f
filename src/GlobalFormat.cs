using System.Globalization;

/// <summary>
/// Shared display text: names and descriptions looked up in the language table by id, sprite
/// names by item type, and small separators (colon, slash, brackets, ranges, rates).
/// Language keys: building_name_{id}, disease_name_{id}, clerk_name_{key}, knapsack_item_name_{type},
/// knapsack_item_desc_{type}, science_type_{id}, science_desc_{id}, shop_item_name_{id},
/// shop_item_desc_{id}, state_name_{state}, worker_sale_off_{goodType}, click_again_tips,
/// and the SocietyDuty names.
/// </summary>
public class GlobalFormat
{
    /// <summary>NGUI colour code for names shown inside a sentence.</summary>
    private const string HIGHLIGHT_COLOR = "[3A71BB]";

    private static string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }

    private static string Highlight(string text, bool highlight)
    {
        return highlight ? HIGHLIGHT_COLOR + text + "[-]" : text;
    }

    public static string GetColon(string title)
    {
        return title + ":";
    }

    public static string GetColon(string title, string value)
    {
        return title + ": " + value;
    }

    public static string GetDot(string title, string value)
    {
        return title + "." + value;
    }

    /// <summary>"current/total", e.g. 3/10.</summary>
    public static string GetComparison(object current, object total)
    {
        return current + "/" + total;
    }

    public static string GetSplash(string first, string second)
    {
        return first + "/" + second;
    }

    public static string GetBrackets(string text)
    {
        return "(" + text + ")";
    }

    /// <summary>"min~max"; kind 2 is a percentage range ("min%~max%").</summary>
    public static string GetRange(int min, int max, int kind)
    {
        string unit = kind == 2 ? "%" : string.Empty;
        return min + unit + "~" + max + unit;
    }

    /// <summary>A ratio as a whole percentage: 0.756 gives "75%".</summary>
    public static string GetRate(float rate)
    {
        return ((int)(rate * 100)).ToString(CultureInfo.InvariantCulture) + "%";
    }

    public static string GetBuildingName(int id, bool highlight = true)
    {
        return Highlight(GetText("building_name_" + id), highlight);
    }

    public static string GetPatientName(int id, bool highlight = true)
    {
        return Highlight(GetText("disease_name_" + id), highlight);
    }

    public static string GetClerkName(int nameKey)
    {
        return GetText("clerk_name_" + nameKey);
    }

    public static string GetScienceName(int id)
    {
        return GetText("science_type_" + id);
    }

    public static string GetScienceDesc(int id)
    {
        return GetText("science_desc_" + id);
    }

    public static string GetShopItemName(int id)
    {
        return GetText("shop_item_name_" + id);
    }

    public static string GetShopItemDesc(int id)
    {
        return GetText("shop_item_desc_" + id);
    }

    public static string GetStateName(int state)
    {
        return GetText("state_name_" + state);
    }

    public static string GetSuperClerkOff(int goodType)
    {
        return GetText("worker_sale_off_" + goodType);
    }

    public static string GetSocietyDuty(SocietyDuty duty)
    {
        return GetText(duty.ToString());
    }

    /// <summary>The "tap again to ..." tip, naming the action by its language key.</summary>
    public static string GetAgainClickTips(string actionKey)
    {
        return string.Format(GetText("click_again_tips"), GetText(actionKey));
    }

    /// <summary>Item name as KnapsackItem names it (equipment by its last digit).</summary>
    public static string GetKnapName(int type)
    {
        return GetText("knapsack_item_name_" + (KnapsackTools.isEquip((KnapsackType)type) ? type % 10 : type));
    }

    public static string GetKnapDesc(int type)
    {
        return GetText("knapsack_item_desc_" + type);
    }

    /// <summary>Item icons are named after the item type.</summary>
    public static string GetKnapSprName(int type)
    {
        return type.ToString(CultureInfo.InvariantCulture);
    }

    public static string GetKnapSmallSprName(int type)
    {
        return type.ToString(CultureInfo.InvariantCulture) + "_s";
    }

    /// <summary>Item background "Floor-N": equipment by its quality, diamonds 2, other items by
    /// the last digit of the type. Reward tips use the same backgrounds.</summary>
    public static string GetKnapBGName(int type, bool isRewardTip)
    {
        if (type == (int)KnapsackType.Diamond)
        {
            return "Floor-2";
        }
        EquipManager.GetInstance();
        EquipConfig equip = EquipManager.GetEquipConfig(type);
        if (equip != null)
        {
            return "Floor-" + (int)equip.Quiality;
        }
        return "Floor-" + type % 10;
    }
}
