/// <summary>
/// 好友操作类型
/// </summary>
public enum FriendType
{
	/// <summary>
	/// 接受请求
	/// </summary>
	request = 1,
	/// <summary>
	/// 删除
	/// </summary>
	delete = 2,
	/// <summary>
	/// 等待同意
	/// </summary>
	wait = 3,
    /// <summary>
    /// 已经是朋友
    /// </summary>
    friend = 4,
    /// <summary>
    /// 发送好友请求
    /// </summary>
    sendrequest = 5
}
