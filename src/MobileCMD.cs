/// <summary>
/// Two command sets for a native mobile SDK bridge: outgoing operations numbered 1 to 16 and
/// response notifications numbered 1 to 13.
/// </summary>
public enum MobileUMPOpCommand
{
    Init = 1,
    InvokeSDKMethod = 2,
    Login = 3,
    Logout = 4,

    /// <summary>
    /// After Logout at 4, the codes continue without gaps from 5 up to GetThirdChannel at 16.
    /// </summary>
    SetDebugMode = 5,
    UniPay = 6,
    Pay = 7,
    PayConfirm = 8,
    GoURL = 9,
    RateApp = 10,
    ConfirmExit = 11,
    Exit = 12,
    Stat = 13,
    LoadAppShop = 14,
    GetPushToken = 15,
    GetThirdChannel = 16,
}

/// <summary>
/// Response codes start over at 1, so an operation and a response can share a number and must be
/// read with their enum type.
/// </summary>
public enum MobileUMPRespCommand
{
    kResultNotification = 1,
    kResult = 2,
    kNdExitBox = 3,
    kNdGameCenterExit = 4,

    kSDKInitFinishNotification = 5,//SDK初始化回调
    kLoginNotification = 6,//登录结果回调
    kSwitchWaitLayerNotification = 7,//WaitLayerSwitch消息
    kGalrotraPaySuccessNotification = 8,//奔街支付成功回调
    kThirdPaySuccessNotification = 9,//第三方支付成功回调
    kLeavePlatformNotification = 10,//渠道的离开平台通知，(注：百度ng,vivo)
    kSessionInvalidNotification = 11,//渠道session失效通知(注:华为, mi)
    kSendStatNotification = 12,//sdk发送统计的回调
    kLoadAppShopNotification = 13,//sdk拉去商店列表的回调
}
