/// <summary>
/// 消息协议
/// </summary>
public static class MessageProtocol
{
    /// <summary>
    /// Codes run from 2 to 21 with 4 missing, and because they are const they can serve as switch
    /// case labels.
    /// </summary>
    public const short WORLD_CHAT_MESSAGE = 2;
    public const short PRIVATE_CHAT_MESSAGE = 3;
    public const short ANIMAL_MESSAGE = 5;
    public const short EXCHANGE_SOLD = 6;
    public const short RECEIVE_FLOWER = 7;
    public const short EXCHANGE_ORDER_SOLD = 8;
    public const short NEWEST_BUY_MSG = 9;
    public const short TREE_RESCUR = 10;
    public const short BUY_INFO = 11;
    public const short AIRSHIP_HELP = 12;
    public const short RECORD_MESSAGE = 13;
    /// <summary>
    /// NEW_GIFT and FESTIVAL share 14 and 15 with ChatType NewGift and Festival, as the world and
    /// private chat codes share 2 and 3.
    /// </summary>
    public const short NEW_GIFT = 14;
    public const short FESTIVAL = 15;
    public const short GUILD_MESSAGE = 16;
    public const short SALE_INFO = 17;
    public const short FIRSTPAY = 18;
    public const short GUILD_CHAT_MESSAGE = 19;
    public const short FRIEND_MESSAGE = 20;
    public const short RECIVE_GIFT = 21;
}
