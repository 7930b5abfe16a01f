/// <summary>
/// 状态
/// </summary>
public static class MessageStatus
{
    /// <summary>
    /// 类型
    /// </summary>
    public const string TYPE = "type";
}
