/// <summary>
/// Shared constants.
/// </summary>
public static class Const
{
    public const long SECONDE_ONE_DAY = 24 * 60 * 60; //一天的秒数
}
