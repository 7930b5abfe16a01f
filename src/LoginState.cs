/// <summary>
/// 登陆状态
/// </summary>
public enum LoginState
{
    /// <summary>
    /// None is 0, and the other states follow in declaration order up to PlayerLogin at 11.
    /// </summary>
    None,
    Init,
    VersionCheck,
    ServerMaintain,
    LoadServer,
    AccountLogin,
    AccountLoginFinish,
    DorberioLogin,
    DorberioLoginFinish,
    Idle,
    SyncConfig,
    PlayerLogin,
}
