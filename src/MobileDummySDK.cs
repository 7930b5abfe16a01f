/*
 * Fallback MobileSDKInterface that MobileSDK.Init picks when the build is neither Android nor iOS.
 * Nearly every call does nothing: IsLogined returns false, GetPushToken returns an empty string
 * and GetThirdChannel returns null.
 */
using UnityEngine;

public class MobileDummySDK : MobileSDKInterface
{
    public void PreInit()
    {
    }


    public void Init(int sdkType)
    {
    }

    /// <summary>
    /// This method and several below are not declared in MobileSDKInterface, so MobileSDK cannot
    /// reach them through its interface-typed field.
    /// </summary>
    public void SetLanguage(string language)
    {
    }

    public void InvokeSDKMethod(int sdkType, string content)
    {
    }

    public void Login()
    {
    }

    public void SetLoginState(bool isLogin)
    {
    }

    public void Logout()
    {
    }

    public bool IsLogined()
    {
        return false;
    }

    public void SetDebugMode()
    {
    }


    public void GoToStore(string extra)
    {
    }
    /// <summary>
    /// 平台方服务器支付，需要发送msg
    /// </summary>
    /// <param name="content"></param>
    public void UniPay(string content)
    {

    }
    public void Pay(string orderId, string itemId)
    {
    }

    public void PayConfirm(string orderId, string itemId, double price, string extra)
    {
    }

    public void SetScreenOrientation(int orientation)
    {
    }

    public void EnterPlatform(string extra)
    {
    }

    public void BugReport(string extra)
    {
    }

    public void EnterAppBBS(string extra)
    {
    }

    public void SwitchAccount()
    {
    }

    /// <summary>
    /// This has an effect here: it opens the URL with Unity's Application.OpenURL.
    /// </summary>
    public void GoURL(string url)
    {
        Application.OpenURL(url);
    }

    public void RateApp()
    {
    }

    public void ConfirmExit(int isExit)
    {
    }

    public void Exit()
    {
    }

    public void Stat(int sdkType, string content)
    {
    }

    public void Share(string content, string imagePath)
    {
    }

    public void LoadAppShop(string itemIds)
    {
    }

    public string GetPushToken()
    {
        return string.Empty;
    }

    public bool IsOpenWebPay(string level)
    {
        return false;
    }

    public string GetThirdChannel()
    {
        return null;
    }
    /// <summary>
    /// Reads the address through PlatformUtility instead of a native bridge.
    /// </summary>
    public string GetMacAddress() {
        return PlatformUtility.GetMacAddress();
    }
}
