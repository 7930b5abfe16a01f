using UnityEngine;

public class ErrorStatus
	{
		//服务器超时
		public const string ON_TIMEOUT = "server_timeout";

		//服务器维护
		public const string ON_SERVER_MAINTAIN = "server_maintain";
	}

public class NetStatus{
	//返回的状态码
	public const string ON_STATUS_CODE = "sc"; 

	/// <summary>
	/// 返回的服务器错误提示
	/// </summary>
	public const string ON_ERROR_MSG = "errorMsg";

    ///<summary>
    ///加密标识[暂无]
    ///</summary>
	public const string ON_SIGN = "sign";

    ///<summary>
    ///语言css/en/msg[暂无]
    ///</summary>
    public const string LANGUAGE = "lang"; 

    ///<summary>
    ///消息体模块rsp/728[暂无]
    ///</summary>
	public const string MSG = "msg"; 

    ///<summary>
    ///消息体的根ROOT["暂无"]
    ///</summary>
	public const string ROOT = "root"; 

	/// <summary>
	/// 玩家游戏唯一ID
	/// </summary>
	public const string GAME_PROFILE_ID = "gpId";

	/// <summary>
	/// 登陆ID 服务器登陆使用
	/// </summary>
	public const string LOGIN_ID = "loginId";

	/// <summary>
	/// 玩家游戏名字 服务器登陆判断ID和名字是否匹配
	/// </summary>
	public const string NAME = "name";

	/// <summary>
	/// The four keys gpId, loginId, name and areaId match those GetHttpSign adds before signing, so
	/// renaming one breaks the signature agreement with the server.
	/// </summary>
	public const string AREA_ID = "areaId";

    ///<summary>
    ///玩家ID[暂无]
    ///</summary>
	public const string FRIEND_GAME_PROFILE_ID = "fGpId"; 

    ///<summary>
    ///设备唯一ID["暂无"]
    ///</summary>
	public const string MAC_ADDRESS = "mac"; 

    ///<summary>
    ///验证FBID十六进制防伪验证
    ///</summary>
	public const string TOKEN = "token"; 

    ///<summary>
    ///发送接收数据的类型
    ///</summary>
	public const string OPID = "opId"; 
	/// <summary>
	/// Response module key, used alongside OPID to name the kind of data sent or received.
	/// </summary>
	public const string RSP = "rsp";

    ///<summary>
    ///游戏平台ID
    ///</summary>
	public const string PLATFORM_ID = "p";


	/// <summary>
	/// 增加或减少的属性
	/// </summary>
	public const string COIN = "coin";
	public const string MONEY = "money";
	public const string REPUTE = "repute";
	public const string EXP = "exp";
	public const string PP = "pp";
	public const string SOCIETY_FAME = "societyFame";
	public const string SOCIETY_DEVOTE = "societyDevote";

	/// <summary>
	/// 增加的属性
	/// </summary>
	public const string ADD_COIN = "addCoin";
	public const string ADD_MONEY = "addMoney";
	public const string ADD_REPUTE = "addRepute";
	public const string ADD_PP = "addPp";

	/// <summary>
	/// 扣除的属性
	/// </summary>
	public const string COST_COIN = "costCoin";
	public const string COST_MONEY = "costMoney";
	public const string COST_REPUTE = "costRepute";
	public const string COST_PP = "costPp";

	public const string ADD_FAME = "addFame";
	public const string ADD_DEVOTE = "addDevote";

	/// <summary>
	/// 战斗后只是exp的增减
	/// </summary>
	public const string ADD_EXP = "addExp";

	/// <summary>
	/// 战斗奖励
	/// </summary>
	public const string REWARD_INFO = "rewardInfo";

	/// <summary>
	/// 转职或潜能培养扣除
	/// </summary>
	public const string COST_INFO = "costInfo";

	/// <summary>
	/// 转职后或者潜能培养后的属性
	/// </summary>
	public const string TRANSFORMAT_INFO = "transformatInfo";

    ///<summary>
    ///当前属性
    ///</summary>
	public const string NOW_INFO = "nowInfo";

    ///<summary>
    ///建筑升级奖励
    ///</summary>
    public const string BUILD_REWARD_INFO = "updateInfo";

    ///<summary>
    ///操作时间
    ///</summary>
    public const string OPERATE_TIME = "operateTime";
}
