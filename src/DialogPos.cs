/// <summary>
/// 图标位置
/// </summary>
public enum DialogPos
{
    /// <summary>
    /// IconLeft is 0 and is also the default for an unset field.
    /// </summary>
    IconLeft,
    IconRight
}
