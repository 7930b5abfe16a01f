/// <summary>
/// 卡类型 月卡 / final卡
/// </summary>
public enum CardType
{
    /// <summary>
    /// Values are implicit, so stored or serialised values depend on this order.
    /// </summary>
    monthCard,
    finalCard
}
