using UnityEngine;

public class MobileSDK
{
    public static readonly int SCREEN_ORIENTATION_PORTRAIT = 0;
    public static readonly int SCREEN_ORIENTATION_LANDSCAPE_LEFT = 1;
    public static readonly int SCREEN_ORIENTATION_PORTRAIT_UPSIDE_DOWN = 2;
    public static readonly int SCREEN_ORIENTATION_LANDSCAPE_RIGHT = 3;

    private static MobileSDKInterface sdk_;

    public static void Init()
    {
        BJDebug.Log("MobileSDK");
#if UNITY_ANDROID
        sdk_ = new MobileAndroidSDK();
#elif UNITY_IOS

        sdk_ = new MobileIosSDK();
#endif
        if (sdk_ == null)
        {
            sdk_ = new MobileDummySDK();
        }
        sdk_.PreInit();
    }

    public static bool IsInit()
    {
        return sdk_ != null;
    }

    public static void InitSDK(int sdkType)
    {
        sdk_.Init(sdkType);
    }

    public static void InvokeSDKMethod(int sdkType, string content)
    {
        sdk_.InvokeSDKMethod(sdkType, content);
    }

    public static void Login()
    {
        sdk_.Login();
    }

    public static void SetLoginState(bool isLogin)
    {
        sdk_.SetLoginState(isLogin);
    }

    public static void Logout()
    {
        sdk_.Logout();
    }

    public static bool IsLogined()
    {
        return sdk_.IsLogined();
    }

    public static void SetDebugMode()
    {
        sdk_.SetDebugMode();
    }


    /// <summary>
    /// 平台方服务器支付，需要发送msg
    /// </summary>
    /// <param name="content"></param>
    public static void UniPay(string content)
    {
        sdk_.UniPay(content);

    }

    public static void Pay(string orderId, string itemId)
    {
        sdk_.Pay(orderId, itemId);
    }

    public static void PayConfirm(string orderId, string itemId, double price, string extra)
    {
        sdk_.PayConfirm(orderId, itemId, price, extra);
    }


    public static void GoURL(string url)
    {
        sdk_.GoURL(url);
    }

    public static void RateApp()
    {
        sdk_.RateApp();
    }

    public static void ConfirmExit(int isExit)
    {
        sdk_.ConfirmExit(isExit);
    }

    public static void Exit()
    {
        sdk_.Exit();
    }

    public static void Stat(int sdkType, string content)
    {
        sdk_.Stat(sdkType, content);
    }


    public static void LoadAppShop(string itemIds)
    {
        sdk_.LoadAppShop(itemIds);
    }

    /// <summary>
    /// 平台特殊需求--UCWEB
    /// </summary>
    /// <returns>The push token.</returns>
    public static string GetPushToken()
    {
        return sdk_.GetPushToken();
    }

    /// <summary>
    /// 获取SDK上报数据问题
    /// </summary>
    /// <returns>The third channel.</returns>
    public static string GetThirdChannel()
    {
        return sdk_.GetThirdChannel();
    }

    public static string GetMacAddress()
    {
        return sdk_.GetMacAddress();
    }
}
