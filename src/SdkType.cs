/// <summary>
/// Integer codes that link game code with the SDK layer: account types compared against accountType
/// in login messages, command ids found in result notifications, and ids passed to
/// GamePlatform.Stat and MobileSDK.InvokeSDKMethod.
/// </summary>
public class SdkType
{
	public const int None = 0;
	public const int Facebook = 102;
	public const int QuickGame = 105;
	public const int GameCenter = 106;
	public const int Weixin = 108;
	public const int Uc = 110;
	public const int YYB = 111;
	public const int Yijie = 112;
	public const int Oppo = 113;
	public const int Vivo = 114;
	public const int Huawei = 115;
	public const int Xiaomi = 116;
	public const int DomesticIos = 117;
	public const int Meizu = 118;
	public const int Anzhi = 119;
	public const int Qihoo = 120;
	public const int Jinli = 121;
	public const int Baidu = 122;
	public const int Dangle = 123;
	public const int Lenovo = 124;
	public const int YYB_QQ = 214;
	public const int YYB_WX = 215;
	public const int QQ_WEB = 220;
	public const int GalroTra = 1000;
	
	/// <summary>
	/// Compared against cmd in kResultNotification alongside that handler's own private command
	/// constants.
	/// </summary>
	public const int CMD_SHARE_SUCCESS = 10002;
	public const int CMD_SHARE_FAIL = 10003;
	
	/// <summary>
	/// The codes from here on are static fields rather than const, so they cannot serve as switch
	/// case labels and can be reassigned at runtime.
	/// </summary>
	public static int SdkInvokeLoginFail = 9999;
	
	public static int StatLoginServer		= 20001; //登录服务器
	public static int StatCreateRole		= 20002;  //角色创建
	public static int StatRoleLevelup		= 20003; //角色升级
	public static int StatRegister			= 20004;  //用户注册
	public static int StatGameReady			= 20005;   //角色准备结束
	public static int StatTutorialCompletion= 20006; //新手引导完成
	
	public static int GameCenterAchievementUnlock = 22001; //成就完成
	public static int GameCenterLeaderboardSubmitScore = 22002; //提交积分
	public static int GameCenterAchievements = 23001; //成就界面
	public static int GameCenterLeaderboards = 23002;//排行榜界面
	
	public static int FacebookShare = 240001;
	public static int GetFBFriends = 240002;
	public static int InviteFBFriends = 240003;
	
	public static int SystemRestartGame = 30001;
    public static int weixinSHare = 45001;
	
	public static int BuyYellowVIP = 46001;
	public static int GameCloseSplash = 55555;
}
