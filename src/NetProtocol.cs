/// <summary>
/// Message ids shared with the server. Several values appear twice under different names (200, 201,
/// 20013, 21304), so a switch on these codes cannot hold both names of a pair as case labels.
/// </summary>
public static class NetProtocol
{
    /// <summary>
    /// Zero and minus one sit outside the positive ranges used by every feature group.
    /// </summary>
    public const short ON_SENDDELAY = 0;
    public const short ON_MAINTAIN = -1;
    public const short ON_CHEAT = 250;
    public const short ON_CHECKOUT = 41;

    /// <summary>
    /// Same value as ON_SYNC_BUNDLE, and ON_QQ_LOGIN equals ON_SYNC_BUNDLE_FILE, so which meaning
    /// applies has to come from context rather than the code alone.
    /// </summary>
    public const short ON_GET_SLB_SERVERS = 200;
    public const short ON_QQ_LOGIN = 201;
    public const short ON_QQ_GETICON = 202;
    public const short ON_QQ_GETVIP = 203;//获取QQ会员等级
    public const short ON_QQ_BUYVIP = 204;//购买vip


    //首次创角，名字传过来
    public const short ON_REGISTER = 102;
    public const short ON_LOAD_DATA = 110;

    //同步下载
    public const short ON_SYNC_BUNDLE = 200;		//发送客户端bundle版本号
    public const short ON_SYNC_BUNDLE_FILE = 201;	//获取文件

    //商店与支付
    public const short ON_GET_GOODS = 301;			// 客户端获取商品列表
    public const short ON_GET_ORDER_NO = 302;		// 客户端获取订单号
    public const short ON_PAY_APPSTORE = 303;		// 客户端本地购买成功后发送验证AppStore成功
    public const short ON_GET_VERSION = 304;		// 获取APP版本
    public const short ON_PAY_GOOGLE_PLAY = 305;	// 客户端本地购买成功后发送验证GooglePlay成功
    public const short ON_LOG = 306;				// 发送通讯日志
    public const short ON_STAT_PLAYER = 307;		// statPlayer统计
    public const short ON_UPDATE_PUSH_TOKEN = 308;	// 更新推送Token
    public const short ON_ADS_SORT_WEIGHT = 310;	// Ads 计算优先级

    //转发	
    // 渠道服Toker获取账号
    public const short ON_THIRD_LOGIN = 450;
    public const short ON_THIRD_ACCOUNT_BINDING = 451;
    public const short ON_THIRD_SAVE_THIRD_UIN_ID = 452;
    public const short ON_THIRD_CREATE_ROLE = 453; //发送渠道服创建role的统计数据
    public const short ON_THIRD_LOAD_ROLES = 454; //返回渠道服load roles的列表数据
    public const short ON_GET_UID_BY_ACCOUNTTYPE = 455; //用账户类型来获取角色数


    /// <summary>
    /// Same value as ON_OFFLINE_MODE, so both names put the same id on the wire.
    /// </summary>
    public const short ON_BIND_FACKBOOK = 20013; //绑定facebook 请求服务器，将账户与facebook绑定

    //账号注册登录绑定
    public const short ON_GALROTRA_EMAIL_SIGN_UP = 460;//账户email注册
    public const short ON_GALROTRA_EMAIL_LOGIN = 461; //邮箱登录
    public const short ON_GALROTRA_EMAIL_BINDING = 462; //绑定邮箱
    //通知
    public const short ON_PLACARD = 470;	// QIHU_QZ通知
    public const short ON_TENCENT_PAY_SUCCESS = 471;	// 腾讯支付成功通知

    /// <summary>
    /// Codes in the 20000s are the in-game session messages; they are not in numeric order in this
    /// file (20018 is declared before 20010).
    /// </summary>
    public const short ON_SYNC_CONFIG = 20006;		//同步配置文件

    public const short ON_LOGIN = 20002;			//登录进入游戏

    public const short ON_PROFILE_CREATED = 20003;	//选男女角色

    public const short ON_UPDATE_BUILDING_INFO = 20004;	//建筑信息

    public const short ON_FINISH_BY_DIAMOND = 20005;	//钻石加速

    public const short ON_HEARTBEAT = 20007;		// 心跳

    public const short ON_REQUEST_BAG = 20008;		// 打开背包

    public const short RESTORE_FROM_BACKGROUND = 20018;	// 从后台恢复

    public const short ON_UPDATE_USER_ICON = 20010;	// 更新玩家头像

    public const short ON_CHANGE_NAME = 20012;		// 改名

    public const short GET_LOGIN_FB_REWARD = 20017;	// Facebook登录成功


    public const short GUIDE_END = 20011;			//新手引导结束

    //建筑
    public const short CREATE_BUILDING = 22001;	//创建建筑
    public const short MOVE_BUILDING = 22002;		//移动建筑
    public const short RECYCLE_BUILDING = 22003;	//拆除建筑
    public const short UPGRADE_BUILDING = 22004;	//升级建筑
    /// <summary>
    /// The comment repeats the one for UPGRADE_BUILDING, but the value differs, so go by the name
    /// and value.
    /// </summary>
    public const short RECOVER_BUILDING = 22005;	//升级建筑
    public const short SPEED_UP_CREATE_BUILDING = 22006;	//建造建筑加速
    public const short SPEED_UP_UPGRADE_BUILDING = 22007;	//升级建筑加速
    public const short PLUS_BUILDING_WAREHOUSE = 22008;	//增加仓库上限
    public const short CANCEL_CREATE_BUILDING = 22009;		//取消建造
    public const short CANCEL_UPGRADE_BUILDING = 22010;		//取消升级
    public const short DISCARD_BUILDING = 22011;		//摧毁建筑
    public const short REPAIR_BUILDING = 22014;		//修复建筑
    public const short ONE_KEY_REPAIR = 22015;		//一键修复
    public const short UNLOCK_MAP = 22016;		//解锁地图
    public const short CREATE_BUILDING_COMPELETE = 22017;		//建造建筑完成
    public const short UPGRADE_BUILDING_COMPLETE = 22020; //升级完成
    public const short BUY_WALLPAPER = 22012;		//购买壁纸和场景皮肤
    public const short REPLACE_WALLPAPER = 22018;		//替换壁纸
    public const short REPLACE_SCENE_SKIN = 22019;		//替换场景皮肤
    public const short RECOVER_FROM_TEMP = 22021;		//从下水道回收建筑
    //货币商店
    public const short DIAMOND_BUY_ITEM = 23000;		//购买商店道具
    public const short USE_RUNE = 23001; //使用符文				
    public const short SALE_ITEM = 23002; //出售道具
    public const short BUY_SHOP_ITEM = 23003;//购买商店砖块|| 宠物

    //挂号 
    public const short CREATE_PATIENT = 22300;		//创建病人
    public const short TREAT_PATIENT = 22301;		//挂号病人
    public const short CURE_PATIENT = 22302;		//治疗病人
    public const short NEW_TREAT_PATIENT = 22319;	//新挂号
    public const short NEW_CURE_PATIENT = 22320;	//新治疗
    public const short HIRE_SCALPER = 22321;//雇佣票贩子
    public const short STOP_SCALPER = 22322;//钻石关闭票贩子
    public const short BUY_PATIENT = 22303;	//购买病人	
    public const short CREATE_EMERGENCY_PATIENT = 22306;//接取急救病人	
    public const short GET_EMERGENCY_REWARD = 22307;	//急救	

    //人员相关
    public const short LOAD_RECURIT_INFO = 22100;	//加载招聘信息
    public const short REFRESH_RECURIT_INFO = 22101;	//刷新招聘信息
    public const short RECURIT_CLERK = 22102;	//雇佣勤杂工
    public const short RECURIT_ELITE_CLERK = 22103;	//雇佣贵族
    public const short CLERK_ENTER_BUILDING = 22104;	//上班
    public const short CLERK_EXIT_BUILDING = 22105;	//下班
    public const short FIRE_CLERK = 22106;	//开除
    public const short PRIZE_CLERK = 22107;	//奖励员工
    public const short LOCK_CLERK = 22108;	//锁定员工
    public const short UNLOCK_CLERK = 22109;	//解锁员工	
    public const short CLERK_STRIKE = 22110;	//停工
    public const short CLEAN_GARBAGE = 22111;	//清理垃圾
    public const short ADD_BUILDER = 22013;	//增加建造工
    public const short PATIENT_DRINK = 22308; //发送病人去喝水
    public const short REMOVE_MASTERY = 22112;	//移除M
    public const short BIND_CLERK_AND_BUILD = 22114;//绑定只能建筑和员工
    public const short EXCHANGE_PATIENT = 22314; //交换病人
    public const short CLERK_ACE_SKILL = 22318;//超级员工技能

    /// <summary>
    /// Inspector arrival and departure sit in the 25300 range, apart from the other staff codes.
    /// </summary>
    public const short INSPECTOR_COME = 25303; //检查人员来的时候skull 服务端记录来得时间 和 玩正在干什么 这时候再把人放进去
    public const short INSPECTOR_LEAVE = 25304;//检查人员离开的先来集合

    //抽奖
    public const short ON_LOTTERY_PICK = 22500;	//获取奖励
    public const short ON_LOTTERY_RESET = 22501;	//白金重置

    //奖章
    public const short ON_DAILY_RECV = 21302;	//领取每日任务
    public const short ON_MAINLINE_RECV = 21303;	//领取成就任务
    public const short ON_MAINLINE_SKIP = 21304;	//跳过成就任务

    //装备相关
    public const short ON_EQUIP_WEAR = 22200;	//穿装备				
    public const short ON_EQUIP_REFRESH = 22201;	//刷新装备				
    public const short ON_EQUIP_UNLOCK = 22202;	//解锁装备				
    public const short ON_EQUIP_DEBUS = 22203;	//脱装备	
    public const short ON_SALE_EQUIP = 22204;	//出售装备	
    public const short ON_BATCH_SALE_EQUIP = 22205;	//批量出售装备	

    //聊天相关
    public const short ON_CHAT_WORLD = 21250;	//发送推送
    public const short ON_SEND_WORLD_CHAT = 21242;    //发送世界聊天             client[client:IMsg] server[Msg:void]    
    public const short ON_SEND_PRIVATE_CHAT = 21243;    //发送私聊信息             client[client:IMsg] server[Msg:void]    
    public const short ON_SEND_SOCIETY_CHAT = 21244;   //发送社团聊天             client[client:IMsg] server[Msg:void]    
    public const short ON_REPORT_MEMBER = 21245;      //举报成员                 client[uid:User]    server[:void]
    public const short ON_SHIELD_MEMBER = 21246;      //屏蔽成员                 client[uid:User]    server[:void]

    //社团捐献
    public const short DONATE_GET = 22600;	//领取物品
    public const short DONATE_STEAL = 22601;	//偷取物品
    public const short DONATE_UPGRADE = 22602;	//捐赠升级
    public const short DONATE_RECORD = 22605;	//捐赠记录
    public const short EXPBOX_UPGRADE = 22603;	//经验箱升级
    public const short EXPBOX_ALLOT = 22604;	//经验分配

    //建材市场
    public const short BUY_MATERIAL = 22700;	

    //社团
    public const short SOCIETY_FOUND = 22800;		//创建社团 client[S2C_Found] server[N_Found]	
    public const short SOCIETY_RECOMMEND = 22801;	//社团推荐 client[S2C_Recommend] server[N_Recommend]
    public const short SOCIETY_SEEK = 22802;		//社团查找 client[S2C_Seek] server[N_Seek]
    public const short SOCIETY_APPLY_JOIN = 22803;	//申请入团 client[S2C_ApplyJoin] server[N_ApplyJoin]	
    public const short CANCEL_APPLY = 22804;		//取消申请 client[S2C_CancelApply] server[N_CancelApply]
    public const short LOOK_APPLY = 22805;			//查看申请 client[S2C_LookApply] server[N_LookApply]
    public const short LOAD_APPLY = 22806;			//加载申请 client[S2C_LoadApply] server[N_LoadApply]		
    public const short SOCIETY_EDIT_INFO = 22807;	//更改信息 client[S2C_EditInfo] server[N_EditInfo] 
    public const short AUDIT_MEMBER = 22808;		//审核成员 client[S2C_AuditMember] server[N_AuditMember]
    public const short SOCIETY_EXPEL = 22809;		//驱逐会员 client[S2C_Expel] server[N_Expel] 
    public const short SOCIETY_OUT = 22810;			//主动退团 client[S2C_SocietyOut] server[N_SocietyOut]
    public const short APPOINT_VICE_CDR = 22811;	//任命副会长 client[S2C_AppointViceCdr] server[N_AppointViceCdr]	
    public const short APPOINT_MEMBER = 22812;		//调整职级 client[S2C_AppointMember] server[N_AppointMember]
    public const short MAKE_OVER_CDR = 22813;		//移交会长 client[S2C_MakeOverCdr] server[N_MakeOverCdr]		
    public const short LOAD_MEMBER_SCOCIETY = 22814;	//加载情况 client[S2C_LoadMemberSociety] server[N_LoadMemberSociety]
    public const short IMPEACH_LORD = 22815;			//弹劾团长 client[S2C_ImpeachLord] server[N_ImpeachLord]


    //新排行榜
    public const short ON_RANKING_PALYER = 22900;	//获取自己排行榜信息
    public const short ON_CHECK_PLAYER = 22901;	//检查对方信息
    public const short ON_LIKE_HOSPITAL = 22902;	//点赞

    //科技
    public const short UNLOCK_SCIENCE = 22400;	//解锁科技
    public const short UP_SCIENCE = 22401;	//0升级科技
    public const short SPEED_SCIENCE = 22402;	//	加速科技
    //离线收益点击其他 物品
    public const short ON_OFFLINE_MODE = 20013;	//离线模式开启和关闭	
    public const short ON_OFFLINE_RECV = 22309;	//领取奖励
    public const short ON_OFFLINE_DOUBLE = 22310;	//额外领取
    public const short ON_MSG_THANKS = 22311;	//答谢消息

    public const short RESET_GAME = 20014;			//重置游戏
    public const short RESET_GAME_DATA = 20015;	//重置游戏后请求数据

    public const short START_EMERGENCY_TASK = 22304;

    public const short REFRESH_EMERGENCY_INFO = 22305;
    //广告
    public const short SHOW_AD = 24000;			//看广告
    public const short SHOW_AD_REWARD = 24001;	//获取看广告奖励
    public const short GET_DIAMOND_BY_AD = 24002;	//领取订阅邮件奖励
    //紧急救助
    public const short SAVE_DEAD_PATIENT = 22312;
    public const short SPEED_SAVE_PATIENT = 22313;

    //活动==================		
    public const short GET_UPDATE_GIFT = 21800;		// 领取大版本更新礼包

    public const short ON_GET_WEEK_MONTH_REV = 21801; //领取周月好礼

    public const short ON_GET_PROMOTE_GIFT = 23150; //领取促销礼包

    public const short ON_OPEN_WORKER_PROMOTE = 22113;//购买城市雇工

    public const short ON_GET_GATE_REV = 25100;//获取开服红包

    public const short ON_START_CHALLENGE = 25000;//开始挑战

    public const short ON_COMPLETE_CHALLENGE = 25001;//结束挑战

    public const short CREATE_CHALLENGE_PATIENT = 25002;//创建病人

    public const short KILL_CHALLENGE_PATIENT = 25003;//消灭病人

    public const short GET_CHALLENGE_LEVEL_INFO = 25004;//获取关卡排名

    public const short START_CHALLENGE_TIME = 25005; //开始计时

    public const short ON_NEW_COMPLETE_CHALLENGE = 25006;//结束挑战
    //外科手术
    public const short ON_GET_MEDICAL_TASK = 25200;//外科手术-》获取列表
    public const short ON_START_MEDICAL_TASK = 25201;//开始自动手术
    public const short ON_COMPELETE_MEDICAL_TASK = 25202;//结束一次自动手术
    public const short ON_GET_MEDICAL_COUNT = 25203;//判断是否解锁以及时间
    public const short ON_GET_MEDICAL_SCHEDULE_RANKING = 25204;//获取日程表名次
    public const short ON_GET_MEDICAL_RANKING = 25205;//获取世界排名
    public const short ON_GET_MEDICAL_SCHEDULE_REV = 25206;//获取日程表奖励
    public const short ON_GET_MEDICAL_SCHEDULE_DELETE = 25207;//删除一次日程表记录
    public const short ON_GET_MEDICAL_SCHEDULE_REFRESH = 25208;//刷新日程表
    public const short ON_ADD_MEDICAL_TASK_PATIENT = 25209;//添加到手术列表
    public const short ON_SET_MIN_MEDICAL_TASK_SCORE = 25210;//设置最低得分
    public const short ON_AUTO_DEL_MEDICAL_TASK = 25211;//优化外科货籍手记条件

    //紧急病人优化相关
    public const short ON_GET_SPECIAL_PATIENT_REWARD = 22315;//获紧急急救病人boss领取奖励
    public const short ON_CREATE_SPECIAL_PATIENT_MSG = 22316;//创建病人收到消息提示
    public const short ON_REFUSE_SPECIAL_PATIENT = 22317;//拒绝特殊病人赔付差价
    public const short UNLOCK_PATIENT_TYPE = 22323;//解锁病人类型

    public const short CHANGE_PATIENT_TYPE = 22324;//转变病人类型

    //人脉系统
    public const short ON_SET_FACEBOOK_ID = 25400;//绑定
    public const short ON_EXCHANGE_FRIENDIDS = 25401;//交换
    public const short ON_GET_SHARE_REWARD = 25402;//分享
    //===============
    public const short ON_ADD_FRIEND = 25404;//添加好友
    public const short ON_DELETE_FRIEND = 25405;//删除好友
    public const short ON_GET_RECOMMEND = 25403;//推荐好友
    //送礼
    public const short ON_SEND_FRIEND_GIFT = 25407;//送礼
    public const short ON_GET_FRIEND_GIFT = 25408;//收礼
    public const short ON_GET_EQUEST_LIST = 25409;//请求好友列表

    //点赞领取印花
    public const short ON_TAP_PRAISE_MARK = 22023;//点赞领取印华

    //签到
    public const short ON_DAILY_SIGN = 21304;	//签到

    //小偷系统
    public const short ON_SEND_THIEF = 25500;//派小偷					
    public const short ON_BACK_THIEF = 25501;//召回小偷 无用
    public const short ON_OPERATE_LOST = 25502;//操作遗失物资
    public const short ON_AWAKEN_POLICE = 25503;//唤醒警察
    public const short LOAD_TRICKY_LOG = 25504;//拉取日志
    public const short LOAD_TRICKY_LIST = 25505;//加载小偷名单
    public const short LOAD_TRICKY_RANK = 25506;//拉取排行榜
    public const short ON_SPEED_THIEF_COOLING = 25507;//加速小偷上阵戒断


    //通过道具升级和加速 道具使用
    public const short ON_USE_BUILD_SPEED_UP_ITEM = 22024;	//建造加速
    public const short ON_USE_UPGRADE_SPEED_UP_ITEM = 22025;	//升级加速

    //QQ的黄钻开通成功推送
    public const short ON_PUSH_QQ_YELLOW_VIP = 30003; //先前消息号30003的推送协议是R->C“...”这里补充修正为R->C“N_MsgData2CMD”

    //兑奖码
    public const short ON_REDEEM_CODE = 21803; 	//兑奖码
}
