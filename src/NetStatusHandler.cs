/*
 * Maps server status codes to client reactions. NetStatusCode names the integer codes a reply
 * carries in its sc field. NetStatusHandler keeps one NetStatusItemHandler per code. Its Response
 * method takes the sc of the last rsp entry of a batched reply, or of the reply itself, checks the
 * earlier entries, advances a running guide step on success and runs the matching handler. An item
 * handler either shows a localized info dialog and calls its callback when the dialog closes, or
 * calls the callback at once. SocketManager fills one NetStatusHandler with its global handlers
 * and forces those for codes -5 to -1, ACCOUNT_IS_BAN and BASIC_DATA_NOT_SYNC.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Socket通信状态码
/// </summary>
public static class NetStatusCode
{
    //----------------------其它状态码------------------
    /// <summary>
    /// 网络错误
    /// </summary>
    public const int NET_ERROR              = -2000;
    
    //----------------------全局状态码------------------
    /// <summary>
    /// 成功
    /// </summary>
    public const int SUCCESS                = 0;
    
    /// <summary>
    /// 服务器未知错误
    /// </summary>
    public const int UNKNOW_ERROR           = -1;
    
    /// <summary>
    /// 协议参数有误
    /// </summary>
    public const int PARAM_ERROR            = -2;
    
    /// <summary>
    /// 登录在其它地方
    /// </summary>
    public const int LOGIN_IN_OTHER_PLACE   = -3;
    
    /// <summary>
    /// 需要强制重启APP
    /// </summary>
    public const int FORCE_RELOGIN          = -4;
    
    /// <summary>
    /// 服务器正在维护中
    /// </summary>
    public const int SERVER_MAINTAIN        = -5;
    
    /// <summary>
    /// json解析的时候出问题，应该是没文件可读了
    /// </summary>
    public const int jSON_PARSE_ERR         = -6;

    /// <summary>
    /// 协议验签失败
    /// </summary>
    public const int COMMAND_SIGN_ERROR     = -8;
    
    /// <summary>
    /// 账号已被封停
    /// </summary>
    public const int ACCOUNT_IS_BAN         = -9;
    
    /// <summary>
    /// 服务器配置错误
    /// </summary>
    public const int CONFIG_ERROR           = -10;
    
    /// <summary>
    /// 数据库错误
    /// </summary>
    public const int DATABASE_ERROR         = -11;
    
    /// <summary>
    /// 获取服务器时间失败
    /// </summary>
    public const int TIME_SYNC_ERROR        = -12;
    
    /// <summary>
    /// 解压错误
    /// </summary>
    public const int COMPRESS_ERROR         = -13;
    
    /// <summary>
    /// 账号被锁定
    /// </summary>
    public const int ACCOUNT_LOCK           = -19;

    //--------------------以下全局共用------------------
    /// <summary>
    /// 钻石不足
    /// </summary>
    public const int NOT_ENOUGH_MONEY       = 1000;
    
    /// <summary>
    /// 金币不足
    /// </summary>
    public const int NOT_ENOUGH_COIN        = 1001;
    
    /// <summary>
    /// 经验值不足
    /// </summary>
    public const int NOT_ENOUGH_EXP         = 1002;
    
    /// <summary>
    /// 数据已更新
    /// </summary>
    public const int DATA_IS_NEW            = 1003;
    
    /// <summary>
    /// 背包空间不足
    /// </summary>
    public const int NOT_ENOUGH_BAG_NUM     = 1004;
    
    /// <summary>
    /// Status codes are matched only by their int value, since handlers are stored and looked up by
    /// the number. Renaming a constant changes nothing at run time, while changing a value moves it
    /// to whatever handler is registered for the new number.
    /// </summary>
    public const int RESOURCE_OPEN_LEVEL_NO_ENOUGH = 1005;

    /// <summary>
    /// 基础数据不同步
    /// </summary>
    public const int BASIC_DATA_NOT_SYNC = 1047;


    //------------------Account相关----------------------
    /// <summary>
    /// 账号已存在（主要用于账号绑定时）
    /// </summary>
    public const int LOGIN_ID_HAD_EXISTED   = 1050;
    
    /// <summary>
    /// 账号已被绑定（主要用于账号绑定时）
    /// </summary>
    public const int LOGIN_ID_HAD_BIND      = 1051;
    
    //---------------ROLE相关-----------------------------
    /// <summary>
    /// 角色名已存在
    /// </summary>
    public const int PLAYER_NAME_HAD_EXIST  = 1101;

    /// <summary>
    /// 当前玩家已经创建人物了，不用再创建
    /// </summary>
    public const int CREATE_PLAYER_EXISTS = 1104;
    
    //--------------------------建造预支相关----------------
    public const int Building_Node_Is_Occupied = 1201;
    /// <summary>
    /// Building codes run from 1201 to 1205 with no gaps. As declared, no two codes in this class
    /// share a value; a repeat would send both meanings to the same registered handler.
    /// </summary>
    public const int Building_Num_Limit = 1202;
    public const int Build_Id_Invalid   = 1203;
    public const int Warehouse_Max_Level   = 1204;
    public const int Create_Build_Error   = 1205;
    
    //-------------------通用资源不足或者生产队列不足-----------------------
    public const int QUEUE_NOT_ENOUGH = 1211;

    //-------------------背包定义-------------------------------------------
    public const int USER_BAG_IS_FULL = 1213;
    
    //-------------------生产桩的时间是否超过了存储容量--------------------
    public const int PRODUCR_TIME_LIMIT = 1220;
    
    //-------------------兑换市场相关---------------------------------------
    /// <summary>
    /// 兑换列位已解锁
    /// </summary>
    public const int EXCHANGE_COLUMN_UNLOCK       = 1401;
    
    /// <summary>
    /// 兑换列位未解锁
    /// </summary>
    public const int EXCHANGE_COLUMN_UN_UNLOCK    = 1402;
    
    /// <summary>
    /// 兑换列位未上架
    /// </summary>
    public const int EXCHANGE_COLUMN_EMPTY        = 1403;
    
    /// <summary>
    /// 兑换列位已上架
    /// </summary>
    public const int EXCHANGE_COLUMN_NOT_EMPTY    = 1404;
    
    /// <summary>
    /// 兑换列位已出售
    /// </summary>
    public const int EXCHANGE_COLUMN_SELL         = 1405;
    
    /// <summary>
    /// 兑换列位未出售
    /// </summary>
    public const int EXCHANGE_COLUMN_NOT_SELL     = 1406;
    
    /// <summary>
    /// 兑换的数量超限
    /// </summary>
    public const int EXCHANGE_RESOURCE_NUM        = 1407;
    
    /// <summary>
    /// 兑换的资源单价超限
    /// </summary>
    public const int EXCHANGE_RESOURCE_PRICE      = 1408;
    
    /// <summary>
    /// 该列位的商品已经出售了
    /// </summary>
    public const int EXCHANGE_ORDER_SELL      = 1409;
    
    
    //-------------------自检查状态码----------------------------------------
    /// <summary>
    /// 弹珠误差
    /// </summary>
    public const int BALL_ERROR             = 1516;
    
    
    //--------------------聊天------------------------------------------------
    public const int CHAT_SEND_COOL = 1701;
    /// <summary>
    /// Each chat code is its own key, so a handler registered for CHAT_SEND_COOL is not run for
    /// CHAT_SEND_COOL_COMPLETED.
    /// </summary>
    public const int CHAT_ORDER_FIND_ERROR = 1702;
    public const int CHAT_ORDER_MAX = 1703;
    public const int CHAT_ORDER_NOT_EXIST = 1704;
    public const int CHAT_SEND_COOL_COMPLETED = 1705;
    public const int CHAT_ORDER_CHANGED = 1706;
    
    //------------------------社交相关----------------------------------------
    /// <summary>
    /// 关注重复
    /// </summary>
    public const int ATTENTISFULL                   = 1601;
    /// <summary>
    /// 添加的玩家不存在
    /// </summary>
    public const int PLAYERNOTEXIST                 = 1602;
    /// <summary>
    /// 添加的玩家已经是你的好友
    /// </summary>
    public const int ADDPLAYEREXIST                 = 1603;
    /// <summary>
    /// /添加的玩家已经是你的好关注
    /// </summary>
    public const int ADDPLAYEREXISTATTENT           = 1604;
    /// <summary>
    /// 我的好友已經達到上限
    /// </summary>
    public const int FRIENDISFULL                   = 1605;
    /// <summary>
    /// 目標好友已經達到上限
    /// </summary>
    public const int TARGETFRIENDISFULL             = 1606;
    /// <summary>
    /// 添加好友失敗
    /// </summary>
    public const int FRIENDADDERROR                 = 1607;
    /// <summary>
    /// 刪除失敗
    /// </summary>
    public const int DELETEFRIENDERROR              = 1608;
    /// <summary>
    /// 目標粉絲達到最大限制
    /// </summary>
    public const int TARGETFANSISFULL               = 1609;
    /// <summary>
    /// 添加的玩家已經是你的關注列表
    /// </summary>
    public const int ADDOWNERERROR                  = 1610;


    /// <summary>
    /// GIFT_HAS_SEND is grouped with the social codes but numbered 1911, outside their 1601–1610
    /// block; only the number is matched against a reply.
    /// </summary>
    public const int GIFT_HAS_SEND                  = 1911;

    //------------------------任务相关----------------------------------------
    public const int TASK_NOT_COMPLETED                 = 1801;
    public const int DAILY_TASK_NOT_COMPLETED           = 1802; // 日常任务未达到要求（未完成）
    public const int DAILY_TASK_IS_GOT                  = 1803; // 日常任务倍领取过
    public const int DAILY_NOT_ENOUGH                   = 1804; // 日常活跃值不足
    public const int DAILY_BOX_IS_GOT                   = 1805; // 宝箱日常活跃值不足
    public const int ACH_NOT_ENOUGH                     = 1806; // 成就未完成
    public const int ACH_BOX_IS_GOT                     = 1807; // 成就点数不足

    //------------------------探险宝箱相关-------------------------------------
    public const int TASK_ALREADY_COMPLETE              = 2101; // 当前探险野怪已通关
    public const int TASK_INDEX_ERROR                   = 2102; // 传入探险野怪index错误
    public const int BOX_ALREADY_COMPLETE               = 2103; // 宝箱已开过
    public const int BOX_NOT_FIND                       = 2104; // 没有可开的宝箱
    public const int RESTART_TIMES_NOT_ENOUGH           = 2105; // 探险初始化的时候重开次数不足
    public const int BOX_NOT_HELP                       = 2107; // 宝箱不属于你
    
    /// <summary>
    /// The explore codes 2209–2212 are split: EXPLORE_BOX_NOT_EXIST (2209) is declared further down
    /// beside 2501. Line order here does not follow numeric order, so search the whole class before
    /// choosing a new value.
    /// </summary>
    public const int EXPLORE_PIRATE_NOT_EXIST           = 2210; // 探险副本不存在
    public const int EXPLORE_PIRATE_IS_CRUSADING        = 2211; // 探险副本已经打过
    public const int EXPLORE_PIRATE_NOT_FINISH          = 2212; // 探险副本尚未打完
    
    public const int ERR_CAN_NOT_FIND_ANIMAL            = 2501;
    public const int EXPLORE_BOX_NOT_EXIST              = 2209;     // 宝箱不存在
    public const int ERR_HAS_NOT_ROLE_BUILD             = 2553;     // 配置错误 不存在对应UI
    public const int ERR_CAN_NOT_FIND_TASK_ID           = 2551;     // 任务列表中无此任务ID
    public const int ERR_TASK_REFREH_TIME_NOT_REACH     = 2552;     // 刷新任务的冷却时间未到

    public const int ERR_TASK_HAS_COMPLETE              = 2651;    // 任务已经完成
    public const int ERR_TASK_NOT_EXIST                 = 2652;    // 任务不存在
    public const int ERR_TASK_NOT_REACH                 = 2653;    // 任务未完成
    public const int ERR_TRIGGER_NOT_REACH              = 2654;    // 触发器未达成
    public const int ERR_TREE_ALREADY_HELP              = 2701;    // 不可援助相同任务
    public const int ERR_TREE_ALREADY_UPRROT            = 2702;    // 不可援助已经提升过的任务
    
    // 客户端判断状态码
    public const int  sign_up_fail_1                    = 1060; //密码有误
    public const int  sign_up_fail_2                    = 1061; //账号已有存档
    public const int  sign_up_fail_3                    = 1062; //账号有误
    public const int  sign_up_fail_4                    = 1063; //账号长度有误
    public const int  sign_up_fail_5                    = 1064; //密码长度有误
    public const int  sign_up_fail_6                    = 1065; //请输入账号
    public const int  sign_up_fail_7                    = 1066; //请输入密码

    //---	先以人名为准
    public const int PLAYER_NAME_EXIST         = 1020;   //	当前角色名已经存在
    public const int PLAYER_NAME_EXIST_RISK    = 1021;   //	当前角色名包含非法敏感字段
    public const int PLAYER_NAME_TOO_LONG      = 1022;   //  当前角色名过长
    
    
    public const int ONLINEGIFT_ID_ERR         = 1048;   //	礼包ID不合法

    public const int CD_KEY_INVALID          = 8501;   // CD_KEY无效
    public const int  CD_KEY_USED            = 8502;   // CD_KEY已使用
    public const int  CD_KEY_LIMIT           = 8503;   // CD_KEY超出时间限制
    //--------公会
    public static int GUILD_ALREADY_HAS_SOCIETY         = 3003; //仅限未加入过公会的玩家
    /// <summary>
    /// The guild codes are static int fields, not const. Their values are read at run time, they
    /// can be reassigned, and they cannot be used as switch case labels or attribute arguments.
    /// </summary>
    public static int GUILD_NAME_RISK_WORD              = 3001; //你所填写的文本中有不符合游戏规范的文字，请检查后重试
    public static int GUILD_NAME_EXISTED                = 3007; //存在相同名字的公会，请重新设定
    public static int GUILD_NAME_TOO_LONG               = 3008;  //名称超出范围
    public static int GUILD_DES_RISK_WORD               = 3002; //你所填写的文本中有不符合游戏规范的文字，请检查后重试
    public static int GUILD_DES_TOO_LONG                = 3009;  //简介超出范围
    public static int GUILD_COOL_DOWN                   = 3004; //还未到解散日期
    public static int GUILD_NAME_NOT_EMPTY              = 3005; //公会名称不能为空
    public static int GUILD_APPLY_MAX                   = 3006; //当前公会申请列表已达上限值
    public static int GUILD_MEMBER_MAX                  = 3010; //公会成员达到上限
    public static int GUILD_APPLY_ALREADY               = 3011; //你已经申请加入该公会了
    public static int GUILD_NOT_EXIST                   = 3012; //公会不存在
    public static int GUILD_JOIN_LEVEL_NOT_ENOUGTH      = 3013; //需要角色等级达到**级
    public static int GUILD_APPLY_NOT_EXIST             = 3014; //申请不存在
    public static int GUILD_PLZ_JOIN                    = 3015; //请加入公会
    public static int GUILD_THRONES_LESS_APPLY          = 3016; //权限不足
    public static int GUILD_LORD_EXIST                  = 3017; //当前已经有会长了
    public static int GUILD_NOT_LORD                    = 3018; //对不起，你不是会长
    public static int GUILD_NO_MEMBER                   = 3019; //成员不存在
    public static int GUILD_VICE_LORD_MAX               = 3020; //副会长已满（3个）
    public static int GUILD_THRONES_LESS_EXIST_MEMBER   = 3021; //权限不足
    public static int GUILD_THRONES_LESS_EDIT           = 3022; //权限不足
    public static int GUILD_DONATE_TYPE_WRONG           = 3023; //捐赠类型错误
    public static int GUILD_DONATE_NUM_WRONG            = 3024; //捐赠数量错误
    public static int GUILD_DONATE_COUNT_NONE           = 3025; //捐赠数量不足
    public static int GUILD_DONATE_MAX                  = 3026; //捐赠数量已达上限
    public static int GUILD_NO_DONATE                   = 3027; //活动尚未开始
}

/// <summary>
/// 服务器下行协议处理总类
/// </summary>
public class NetStatusHandler
{
    /// <summary>
    /// One handler per status code, keyed by the value GetStatusCode returned when the handler was
    /// added.
    /// </summary>
    private Dictionary<int, NetStatusItemHandler> handlers_ = new Dictionary<int, NetStatusItemHandler>();

    public NetStatusHandler()
    {
    }
    
    /// <summary>
    /// 添加单个协议处理逻辑 
    /// </summary>
    /// <param name="itemHandler"></param>
    public void AddItemHandler(NetStatusItemHandler itemHandler)
    {
        // The indexer replaces any handler already stored for the same code, so the last
        // registration wins. A repeated InitGlobalStatusHandler call therefore replaces its
        // earlier handlers instead of throwing.
        handlers_[itemHandler.GetStatusCode()] = itemHandler;
    }

    /// <summary>
    /// 反映服务器的返回数据 
    /// </summary>
    /// <param name="jsonData"></param>
    /// <returns></returns>
    public bool Response(JsonValue jsonData)
    {
        // rspIndex is the number of entries in the reply's rsp array; when it is 0 the status is
        // read from the top level of the reply.
        int rspIndex = jsonData.Get("rsp").GetLength();
        JsonValue rootRsp = jsonData;
        
        // Every entry except the last is checked first (ignoreLast true). The first non-zero sc
        // among them shows the exit dialog and makes this return false, so no guide step or
        // handler runs for that reply.
        if (!SocketDelayManager.DelayJsonCheck(jsonData, true)) return false;
        
        if (rspIndex != 0)
        {
            if (rspIndex >= 1)
            {
                // The last entry decides the status: with three entries, entries 0 and 1 were
                // checked above and Get(2) becomes rootRsp.
                rootRsp = jsonData.Get("rsp").Get(rspIndex - 1);
            }
            else
            {
                rootRsp = jsonData.Get("rsp");
            }
        }

        int statusResult = rootRsp.Get("sc").GetInt();
        int command      = rootRsp.Get("command").GetInt();
        
        // 通知BackgroundMessage任务
        if(MessageManager.Instance != null)
        {
            // Background messages are forwarded for every reply that passed the batch check,
            // whatever its sc.
            MessageManager.Instance.OnMessage(jsonData.Get("msg"));
        }
        
        // 新手流程
        if(rootRsp.Get("sc").GetInt() == 0)
        {
            if(GuideManager.GetInstance().IsGuiding())
            {
                GuideTask currentTask = GuideManager.GetInstance().GetCureentTask();
                GuideStep currentStep = GuideManager.GetInstance().GetCureentStep();
                
                // Both task and step must exist. The step's action_ is then compared with the
                // reply's command, so only a successful reply to the command the step waits for
                // moves the guide on.
                if(currentTask != null && currentStep != null)
                {
                    //网络引导特殊处理 
                    if(currentStep.action_ == command)
                    {
                        // The clear broadcast is sent before _NextStep is called.
                        EventNotificationCenter.GetInstance().Broadcast("guide_next_clear");
                        GuideManager.GetInstance()._NextStep();
                    }
                }
            }
        }
        
        // Only codes with a registered handler are handled here; any other sc, including 0 when no
        // handler exists for it, makes Response return false.
        if(handlers_.ContainsKey(statusResult))
        {
            NetStatusItemHandler item = handlers_[statusResult];
            
            // A batched reply for a command that ServerManager has no entry for passes only its
            // last rsp entry. Otherwise, or when ServerManager is absent, the whole reply is
            // passed.
            if(rspIndex != 0
               && ServerManager.Instance != null 
               && !ServerManager.Instance.handlerDict.ContainsKey((short)command))
            {
                // Example: an rsp of length 2 for a command outside handlerDict passes Get(1), the
                // same entry that was used as rootRsp.
                item.Execute(jsonData.Get("rsp").Get(rspIndex - 1));
            }
            else
            {
                item.Execute(jsonData);
            }
            
            // true means a handler ran; the caller gets false both when the batch check fails and
            // when no handler matches.
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// 根据statusCode得到对应的Item处理方式 
    /// </summary>
    /// <param name="statusCode"></param>
    /// <returns></returns>
    public NetStatusItemHandler GetItemHandler(int statusCode)
    {
        NetStatusItemHandler result= null;
        // TryGetValue leaves result null for an unknown code, so callers such as GlobalHandle must
        // check for null.
        if (handlers_.TryGetValue(statusCode, out result))
        {
            return result;
        }

        return null;
    }
}

/// <summary>
/// 服务器协议返回数据状态处理类 
/// </summary>
public class NetStatusItemHandler
{
    private int    statusCode_;
    /// <summary>
    /// info_ is a language key, not display text; Execute resolves it through LanguageManager when
    /// the dialog is shown.
    /// </summary>
    public string info_;
    /// <summary>
    /// isInfo_ chooses between showing a dialog before the callback and calling the callback
    /// directly.
    /// </summary>
    private bool isInfo_;
    /// <summary>
    /// fun_ runs after the dialog closes, or at once without a dialog, and may be null.
    /// </summary>
    private SystemDelegate.NetDelegate fun_;
    /// <summary>
    /// preFun runs before the dialog is created, and only on the dialog path.
    /// </summary>
    private SystemDelegate.NetDelegate preFun;
    /// <summary>
    /// json_ holds the reply between Execute and the dialog closing. There is one slot per handler,
    /// so a second Execute before the first dialog closes replaces it.
    /// </summary>
    private JsonValue           json_;
    private bool isError_;

    /// <summary>
    /// Shorthand for the dialog form: isInfo is always true here.
    /// </summary>
    public NetStatusItemHandler(int    statusCode, string info, SystemDelegate.NetDelegate fun, SystemDelegate.NetDelegate prefun = null)
        : this(statusCode, true, info, fun, prefun)
    {
    }

    public NetStatusItemHandler(int    statusCode, bool isInfo, string info, SystemDelegate.NetDelegate fun, SystemDelegate.NetDelegate prefun = null)
    {
        statusCode_ = statusCode;
        info_       = info;
        fun_        = fun;
        preFun      = prefun;
        isInfo_     = isInfo;
    }

    /// <summary>
    /// 返回状态码 
    /// </summary>
    /// <returns></returns>
    public int GetStatusCode()
    {
        return statusCode_;
    }
    
    public void Execute(JsonValue json)
    {
        // Stored first so that defaultFinish can hand the same reply to fun_ from the later dialog
        // callback.
        json_ = json;
        if (isInfo_)
        {
            if (preFun != null)
            {
                // preFun sees the reply before the dialog appears; SocketManager uses this slot to
                // stop the heartbeat before its logout dialog.
                preFun(json);
            }
            BJDebug.LogWarning("info_" + info_);
            // OnInfoFinish is passed as the dialog callback, so fun_ waits until the dialog
            // reports it has finished.
            BasicWidgetFactory.GetInstance().CreateInfoDlg(OnInfoFinish, LanguageManager.GetInstance().GetText(info_));
        }
        else
        {
            // Without a dialog, preFun is skipped and fun_ runs at once.
            defaultFinish();
        }
    }

    /// <summary>
    /// The GameObject argument is not used; only the stored reply is passed on.
    /// </summary>
    private void OnInfoFinish(GameObject obj)
    {
        defaultFinish();
    }

    private void defaultFinish()
    {
        if (fun_ != null)
        {
            fun_(json_);
        }

        // Cleared after the callback so the handler does not keep the last reply.
        json_ = null;
    }
}
