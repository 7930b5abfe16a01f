/// <summary>
/// None is 0, so an unset group matches no real knapsack.
/// </summary>
public enum KnapGroup
{
    None,
    //基础背包
    Equip,
    //卡片背包
    Card,
    //符号背包
    Rune
}
