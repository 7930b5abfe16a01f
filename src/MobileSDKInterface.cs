/// <summary>
/// Each platform implements this once; MobileSDK holds exactly one implementation and sends all of
/// its static calls to it.
/// Each operation lines up with a MobileUMPOpCommand value; PreInit and the query methods have no
/// matching code.
/// </summary>
public interface MobileSDKInterface
{


    /// <summary>
    /// PreInit has no matching command.
    /// </summary>
    void PreInit();

    /// <summary>
    /// sdkType is passed on as an int, with no enum given for it.
    /// </summary>
    void Init(int sdkType);

    //直接转发SDKInterface的接口
    void InvokeSDKMethod(int sdkType, string content);

    //登录退出
    void Login();
    void Logout();
    //设置账号登录状态
    void SetLoginState(bool isLogin);

    //判断账号是否登录
    bool IsLogined();
    //设置用户为开发模式
    void SetDebugMode();

    //调用统一支付接口
    /// <summary>
    /// 平台方服务器支付，需要发送msg
    /// </summary>
    /// <param name="content"></param>
    void UniPay(string content);

    //跨平台充值
    void Pay(string orderId, string itemId);

    /// <summary>
    /// price is a double, so exact decimal amounts can be lost.
    /// </summary>
    void PayConfirm(string orderId, string itemId, double price, string extra);

    void GoURL(string url);

    //进入评分界面
    void RateApp();

    //弹出退出确认窗口
    void ConfirmExit(int isExit);

    //退出
    void Exit();

    //统计
    void Stat(int sdkType, string content);

    //LoadAppShop
    void LoadAppShop(string itemIds);

    //获取推送的Token
    string GetPushToken();

    //获取wifi的MAC地址
    string GetMacAddress();

    /// <summary>
    /// GetThirdChannel returns a string and corresponds to command 16.
    /// </summary>
    string GetThirdChannel();
}
