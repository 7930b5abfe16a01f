/// <summary>
/// Each platform implements this once; MobileSDK holds exactly one implementation and sends all of
/// its static calls to it.
/// </summary>
public interface MobileSDKInterface
{
    void PreInit();
    void Init(int sdkType);
    void InvokeSDKMethod(int sdkType, string content);

    void Login();
    void SetLoginState(bool isLogin);
    void Logout();
    bool IsLogined();

    void SetDebugMode();

    /// <summary>
    /// 平台方服务器支付，需要发送msg
    /// </summary>
    /// <param name="content"></param>
    void UniPay(string content);

    void Pay(string orderId, string itemId);

    void PayConfirm(string orderId, string itemId, double price, string extra);

    void GoURL(string url);

    void RateApp();

    void ConfirmExit(int isExit);

    void Exit();

    void Stat(int sdkType, string content);


    void LoadAppShop(string itemIds);

    string GetPushToken();

    string GetThirdChannel();

    string GetMacAddress();   
}
