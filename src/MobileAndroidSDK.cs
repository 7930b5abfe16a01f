/*
 * Android implementation of MobileSDKInterface. Each operation becomes a call to a named
 * U3d-prefixed method on the current Unity activity, found through the static currentActivity of
 * com.unity3d.player.UnityPlayer. The Call helpers send commands that return nothing, while
 * GetCallString and GetCallBool read a string or bool back. Arguments are passed in order, so the
 * Java side must accept matching counts and types. PreInit and SetLoginState do nothing on this
 * platform.
 */
using UnityEngine;

public class MobileAndroidSDK : MobileSDKInterface
{
    #region unity3d call android
    /// <summary>
    /// In this params overload, values such as sdkType, isExit or price are boxed and passed in
    /// order. Calls with exactly one string argument bind to the string overload instead.
    /// </summary>
    public static void Call(string method, params object[] args)
    {
        AndroidJavaClass pluginClass =
            new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject obj_Activity =
            pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
        obj_Activity.Call(method, args);
    }

    public static void Call(string method)
    {
        AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject obj_Activity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
        obj_Activity.Call(method);
    }

    public static void Call(string method, string val)
    {
        AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject obj_Activity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
        obj_Activity.Call(method, val);
    }

    /// <summary>
    /// Looks up the activity afresh on every call, with no caching, and returns whatever the Java
    /// method returns.
    /// </summary>
    public static string GetCallString(string method)
    {
        string str = string.Empty;
        AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject obj_Activity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
        var retVal = obj_Activity.Call<string>(method);
        str = retVal;
        return str;
    }

    public static bool GetCallBool(string method)
    {
        bool b = false;
        AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject obj_Activity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
        var retVal = obj_Activity.Call<bool>(method);
        b = retVal;
        return b;
    }

    public static bool GetCallBool(string method, string val)
    {
        bool b = false;
        AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject obj_Activity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
        var retVal = obj_Activity.Call<bool>(method, val);
        b = retVal;
        return b;
    }
    #endregion unity3d call android

    #region init

    public void PreInit()
    {
    }

    public void Init(int sdkType)
    {
        // Reached from MobileSDK.InitSDK, which GamePlatform.Init calls only for third-party SDK
        // builds.
        Call("U3dInitSDK", sdkType);
    }

    #endregion init

    public void InvokeSDKMethod(int sdkType, string content)
    {
        Call("U3dInvokeSDKMethod", sdkType, content);
    }

    public void Login()
    {
        Call("U3dLogin");
    }

    public void SetLoginState(bool isLogin)
    {
    }

    public void Logout()
    {
        Call("U3dLogout");
    }

    public bool IsLogined()
    {
        // Reads the login state synchronously from the activity each time it is asked.
        return GetCallBool("U3dIsLogined");
    }

    public void SetDebugMode()
    {
        Call("U3dSetDebugMode");
    }

    public void UniPay(string content)
    {
        Call("U3dUniPay", content);

    }

    public void Pay(string orderId, string itemId)
    {
        Call("U3dPay", orderId, itemId);
    }

    public void PayConfirm(string orderId, string itemId, double price, string extra)
    {
        // Sends four arguments in this order, with price passed as a double.
        Call("U3dPayConfirm", orderId, itemId, price, extra);
    }

    public void GoURL(string url)
    {
        Call("U3dGoURL", url);
    }

    public void RateApp()
    {
        Call("U3dRateApp");
    }


    public void ConfirmExit(int isExit)
    {
        Call("U3dConfirmExit", isExit);
    }

    public void Exit()
    {
        Call("U3dExit");
    }

    public void Stat(int sdkType, string content)
    {
        Call("U3dStat", sdkType, content);
    }

    public void LoadAppShop(string itemIds)
    {
        Call("U3dLoadAppShop", itemIds);
    }

    public string GetPushToken()
    {
        return GetCallString("U3dGetPushToken");
    }

    public string GetThirdChannel()
    {
        return GetCallString("U3dGetThirdChannel");
    }
    public string GetMacAddress() {
        return GetCallString("U3dGetMacAddress");
    }
}
