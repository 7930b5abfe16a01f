using UnityEngine;

// 场景事件放在这里统一管理
public class SceneEvent
{
    
    /// <summary>
    /// 获得角色信息
    /// </summary>
    public const string FETCH_PLAYER_INFO = "fetch_player_info";

    /// <summary>
    /// 结束战斗时获得消耗
    /// </summary>
    public const string COST_INFO_EVENT = "cost_info_event";
    
    /// <summary>
    /// 结束战斗时获得掉落
    /// </summary>
    public const string DROP_INFO_EVENT = "drop_info_event";
    
    /// <summary>
    /// 刷新领取礼物的view
    /// </summary>
    public const string REFRESH_GIFT_EVENT = "refresh_gift_Event";

    /// <summary>
    /// 获得聊天信息
    /// </summary>
    public const string FETCH_CHAT_INFO = "fetch_chat_info";

    /// <summary>
    /// 获得聊天信息后刷新
    /// </summary>
    public const string REFRESH_CHAT_AFTER_FETCH = "refresh_chat_after_fetch";

    /// <summary>
    /// 商店刷新成功
    /// </summary>
    public const string REFRESH_STORE_SUCCEED = "refresh_store_succeed";

    /// <summary>
    /// 刷新单位头像
    /// </summary>
    public const string REFRESH_PLAYER_ICON = "refresh_player_icon";

    /// <summary>
    /// 购买商城道具
    /// </summary>
    public const string BUY_STORE_ITEM = "buy_store_item";

    /// <summary>
    /// 新的一天
    /// </summary>
    public const string NEW_DAY = "new_day";

    /// <summary>
    ///购买公会商店道具
    /// </summary>
    public const string BUY_GUILD_SHOP_ITEM = "BUY_GUILD_SHOP_ITEM";

    #region UI控件事件
    //////////////////////////
    // UI控件事件
    //////////////////////////

    /// <summary>
    /// 操作按钮的动画
    /// </summary>
    public const string OP_BUTTON_ANIMATION = "op_button_animation";
    /// <summary>
    /// 点击OP面板上的阵容单位
    /// </summary>
    public const string EMBATTLE_CLICK_ITEM = "battle_click_item";

    #endregion

    #region Guide 引导事件
    /********** Guide 引导事件 start **********/
    /// <summary>
    /// 引导初始化
    /// </summary>
    public const string GUIDE_INIT_EVENT = "guide_init_event";
    /// <summary>
    /// 引导网络监听事件
    /// </summary>
    public const string GUIDE_NETWORK_EVENT = "guide_network_event";
    /// <summary>
    /// 引导的发送方法事件
    /// </summary>
    public const string GUIDE_SEND_EVENT = "guide_send_event";
    /// <summary>
    /// 启动引导事件
    /// </summary>
    public const string GUIDE_START_EVENT = "guide_start_event";
    /// <summary>
    /// 解除监听和销毁
    /// </summary>
    public const string GUIDE_ALL_END_EVENT = "guide_all_end_event";

    /********** Guide 引导事件 end **********/
    #endregion

    #region Brush
    //////////////////////////
    // Brush
    //////////////////////////
    /// <summary>
    /// 关闭界面
    /// </summary>
    public const string UI_CLOSE = "ui_close";

    /// <summary>
    /// 界面初始化完成
    /// </summary>
    public const string UI_INIT_COMPLETE = "ui_init_complete";
    /// <summary>
    /// 战斗胜利结束，用于新手指引开启
    /// </summary>
    public const string END_BATTLE_SUNCCESS = "end_battle_sunccess";

    /// <summary>
    /// 关闭售出面板
    /// </summary>
    public const string CLOSE_SELL_PANEL = "close_sell_panel";

    /// <summary>
    /// 转生成功发送事件重新加载界面新UI
    /// </summary>
    public const string ANEW_LOAD = "anew_load";
    /// <summary>
    /// 刷新临时背包物品
    /// </summary>
    public const string REFRESH_TEMP_ITEM = "refresh_temp_item";
    /// <summary>
    /// 关闭临时背包面板
    /// </summary>
    public const string CLOSE_TEMP_PANEL = "close_temp_panel";
    
    /// <summary>
    /// 加载完新的场景
    /// </summary>
	public const string SCENE_LOAD_FINISH = "scene_load_finish";
	//切换新手山谷界面时用于通知开启预加载逻辑
	public const string PRE_START_NEW_SCENE = "pre_start_new_scene";
    /// <summary>
    /// 预加载新的场景
    /// </summary>
    public const string PRELOAD_NEW_SCENE = "preload_new_scene";
    
    /// <summary>
    /// 竞技场打开领取提示面板事件
    /// </summary>
    public const string ARENA_UNIT_TIP="arena_unit_tip";

    /// <summary>
    /// 通知UI红点系统
    /// </summary>
    public const string NOTIF_UI = "notif_ui";

    /// <summary>
    /// 将图片从的编辑器列表里移除并通知红点刷新
    /// </summary>
    public const string DISAPPEAR_AND_ICONNOTIF = "disappear_and_iconNotif";
    
    /// <summary>
    /// 升级
    /// </summary>
    public const string UPGRADE_LEVEL = "upgrade_level";

    /// <summary>
    /// 刷新英雄属性
    /// </summary>
    public const string RESFRESH_HERO_PROP = "refresh_hero_prop";

    #endregion

    #region 任务系统相关

    /// <summary>
    /// 任务系统初始化
    /// </summary>
    public const string TASK_INIT = "TASK_INIT";
    
    /// <summary>
    /// 每日任务系统初始化
    /// </summary>
    public const string DAILY_INIT = "daily_init";
	 #endregion

    #region 神灵相关
    //////////////////////////
    // 神灵相关
    //////////////////////////
    /// <summary>
    /// 神灵天赋通知 - 神灵天赋下载完成之后
    /// </summary>
    public const string EIDOLON_TALENT_NOTICE = "eidolon_talent_notice";

    /// <summary>
    /// 删除神抽室道具面板
    /// </summary>
    public const string CHANGE_EIDOLON_LOT_INIT = "change_eidolon_lot_init";
    #endregion

   

    #region 背包
    //////////////////////////
    // 背包
    //////////////////////////
    /// <summary>
    /// 建造通知系统，当有新物品时需要通知角色信息
    /// </summary>
    public const string SYNC_BUILD_NOTIFY_EVENT = "sync_build_notify_event";
    
    #endregion

    #region 全局事件

    /// <summary>
    /// 增加新神灵
    /// </summary>
    public const string ADD_NEW_EIDOLON = "add_new_eidolon";

    /// <summary>
    /// 刷新界面
    /// </summary>
    public const string BACK_REFRESH_PANEL = "back_refresh_panel";

    /// <summary>
    /// 刷新图鉴界面
    /// </summary>
    public const string BACK_REFRESH_EIDOLONHANDBOOK_PANEL = "back_refresh_eidolonhandbook_panel";

    /// <summary>
    /// 刷新图鉴界面列表
    /// </summary>
    public const string BACK_REFRESH_EIDOLONHANDBOOK_PANEL_LIST = "back_refresh_eidolonhandbook_panel_list";

    /// <summary>
    /// 刷新背包物品
    /// </summary>
    public const string REFRESH_WAREHOUSE_ITEM = "refresh_warehouse_item";

    /// <summary>
    /// 登出
    /// </summary>
    public const string LOGOUT = "logout";

	/// <summary>
	/// 金币改变
	/// </summary>
	public const string COIN_CHANGED = "coin_changed";
	
	/// <summary>
	/// 医疗任务增加金币 (有大量的金币改变,主动通知客户端)
	/// </summary>
	public const string MEDICAL_TASK_COIN_ADD = "medical_task_coin_add";

    /// <summary>
    /// 钻石改变
    /// </summary>
    public const string DIAMOND_CHANGED = "diamond_changed";

    /// <summary>
    /// 等级改变
    /// </summary>
    public const string EXP_CHANGED = "exp_changed";

    /// <summary>
    /// 成就活动进度更新时发送通知
    /// </summary>
    public const string ACTIVITY_UPDATE = "activity_update";

    /// <summary>
    /// 充值成功发送消息
    /// </summary>
    public const string CHARGE_SUCCESS = "charge_success";

    /// <summary>
    /// 请求更新线程
    /// </summary>
    public const string REQUEST_ACTIVITY_UPDATE = "request_activity_update";

    /// <summary>
    /// 活动的领取奖励的状态发生变化
    /// </summary>
    public const string ACTIVITY_RECEIVE_STATE_CHANGE = "activity_receive_state_change";

    /// <summary>
    /// 红点不依赖活动tab的各种其他活动的红点更新
    /// </summary>
    public const string OTHER_ACTIVITY_NOTIF_UPDATE = "other_activity_notif_update";

    /// <summary>
    /// 红点不依赖活动tab的各种其他活动的红点tab更新
    /// </summary>
    public const string OTHER_ACTIVITY_TAB_NOTIF_UPDATE = "other_activity_tab_notif_update";

    /// <summary>
    /// 新玩家活动的红点更新
    /// </summary>
    public const string NP_ACTIVITY_TAB_NOTIF_UPDATE = "np_activity_tab_notif_update";

    /// <summary>
    /// 新玩家活动的动态值更新
    /// </summary>
    public const string NP_ACTIVITY_CUR_VALUE_UPDATE = "np_activity_cur_value_update";

    /// <summary>
    /// 新玩家活动的动态值更新
    /// </summary>
    public const string NP_ACTIVITY_DATA_UPDATE = "np_activity_data_update";

    /// <summary>
    /// 新玩家活动关闭
    /// </summary>
    public const string NP_ACTIVITY_PANEL_CLOSE = "np_activity_panel_close";

    /// <summary>
    /// 打开默认面板
    /// </summary>
    public const string OPEN_DEFAULT_PANEL = "open_default_panel";

    /// <summary>
    /// 从战斗界面返回副本UI重新加载
    /// </summary>
    public const string RECOVERY_UI_IN_BATTLE = "recovery_ui_in_battle";

    /// <summary>
    /// 活动的目标值有更新
    /// </summary>
    public const string ACHIEVE_VALUE_CHANGED = "achieve_value_changed";
    #endregion

    #region 首充

    /// <summary>
    /// 关闭按钮
    /// </summary>
    public const string CLOSE_BUTTON = "close_button";

    /// <summary>
    /// 打开按钮
    /// </summary>
    public const string OPEN_BUTTON = "open_button";

    /// <summary>
    /// 关闭首充
    /// </summary>
    public const string FIRST_PAY_ACTIVITY_CLOSE = "first_pay_act_close";

    #endregion

    #region vip

    /// <summary>
    /// 当前vip信息或者vip等级发生改变
    /// </summary>
    public const string VIP_INFO_UPDATE = "vip_info_update";

    /// <summary>
    /// 玩家信息更新
    /// </summary>
    public const string PLAYER_INFO_UPDATE = "player_info_update";
    #endregion

    #region 公会
    /// <summary>
    /// 离开公会后,回到主界面,需要回收3d ui
    /// </summary>
    public const string LEAVE_GUILD_RECOVERY_3D_UI = "leave_guild_recovery_3d_ui";
	/// <summary>
	/// Subscribers and raisers meet only on the string value, not the constant name, so values must
	/// stay distinct across this class. Because these are const, each value is compiled into every
	/// place that uses it, and changing one means recompiling those callers.
	/// </summary>
	public const string UPDATE_AUDIO_MUTE_STATE = "update_audio_mute_state";
	/// <summary>
	/// This value and the name above are in lower_snake_case like most here. Some entries differ
	/// from their own name (EMBATTLE_CLICK_ITEM is "battle_click_item", DAILY_COMPLETE is
	/// "overview_complete"), so searching by value and by name give different results.
	/// </summary>
	public const string UPDATE_GUILD_MEMBERS = "update_guild_members";
	#endregion

	#region 测试引导
	/// <summary>
	/// 测试引导完成
	/// </summary>
	public const string UNIT_INIT_COMPLETE = "unit_init_complete";
	/// <summary>
	/// This is a separate key from UNIT_INIT_COMPLETE and UI_INIT_COMPLETE, so a listener for one
	/// of them does not fire for this one.
	/// </summary>
	public const string UI_RECORD_FINISH = "ui_record_finish";	
    #endregion

	#region 神灵故事

	/// <summary>
	/// 神灵故事刷新
	/// </summary>
	public const string EIDOLON_STORY_REFRESH = "eidolon_story_refresh";
	#endregion 

	#region SDK回调事件
	/// <summary>
	/// 其他sdk登录登录回调
	/// </summary>
	public const string SDK_LOGIN_CALLBACK = "sdk_login_callback";
    #endregion

    #region 编队

    /// <summary>
    /// 刷新神灵头像，头像框
    /// </summary>
    public const string EIDOLON_INFO_REFRESH = "eidolon_info_refresh";

    /// <summary>
    /// 刷新神灵模型装备
    /// </summary>
    public const string HERO_MODEL_CHANG_EQUIPMENT = "hero_model_chang_equipment";
    /// <summary>
    /// 神灵装备信息修改
    /// </summary>
    public const string CHANG_EQUIPMENT = "chang_equipment";

    /// <summary>
    /// 神灵编队信息修改
    /// </summary>
    public const string EMBATTLE_CHANGE = "embattle_change";

    /// <summary>
    /// 显示提示
    /// </summary>
    public const string EMBATTLE_ADVIACE_SHOW = "embattle_adviace_show";
    /// <summary>
    /// 神灵装备信息修改
    /// </summary>
    public const string EMBATTLE_GUIDE_CHANGE = "embattle_guide_change";


    #endregion

    #region 基地界面

    /// <summary>
    /// 主线红点取消
    /// </summary>
    public const string STORY_STAR_TIP = "story_star_tip";
    
    /// <summary>
    /// 神灵红点
    /// </summary>
    public const string EIDOLON_TIP_CHANGE = "eidolon_tip_change";

    /// <summary>
    /// 装备红点
    /// </summary>
    public const string EQUIP_TIP_CHANGE = "equip_tip_change";
	
    /// <summary>
    /// 屏蔽玩家操作事件
    /// </summary>

	public const string SHIELD_PLAYER_ACTION = "shield_player_action";

	/// <summary>
	/// 刷新神灵地图
	/// </summary>
	public const string EIDOLON_MAP_UPDATE = "eidolon_map_update";
	#endregion

    #region 神灵界面

    /// <summary>
    /// 神灵红点
    /// </summary>
    public const string EIDOLON_TIP_ALL_CHANGE = "eidolon_tip_all_change";
	/// <summary>
	/// This is a separate key from EIDOLON_TIP_CHANGE and EIDOLON_TIP_ALL_CHANGE. Raising one of
	/// those does not reach listeners of this one.
	/// </summary>
	public const string EIDOLON_TIP_RUNE = "eidolon_tip_rune";
	/// <summary>
	/// 神灵图鉴添加攻略成功
	/// </summary>
	public const string ADD_BUILD_SUCCESS = "add_build_success";
	#endregion

    #region 技能

    /// <summary>
    /// 技能点数增加
    /// </summary>
    public const string HERO_TIP_CHANGE = "hero_tip_change";

    #endregion

    #region 战斗
    /// <summary>
    /// 战斗 结束 进入结束动画阶段，执行每次轮次Buff结算
    /// </summary>
    public const string BATTLE_FINISH_ENTER = "battle_finish_enter";

    #endregion
    
    /// <summary>
    /// 觉醒红点发生改变
    /// </summary>
    public const string AWAKE_TIP_CHANGE = "awake_tip_change";
    /// <summary>
    /// 觉醒界面刷新
    /// </summary>
    public const string AWAKE_INFO_REFRESH = "awake_info_refresh";

    /// <summary>
    /// 志愿前线主界面红点发生改变
    /// </summary>
    public const string TASK_TIP = "task_tip";
    
    /// <summary>
    /// 志愿前线所有界面红点
    /// </summary>
    public const string TASK_UI_TIP = "task_ui_tip";

	#region 章节

	/// <summary>
	/// 通过后刷新章节信息
	/// </summary>
	public const string REFRESH_NEW_CHPTER_INFO = "refresh_new_chapter_info";
	#endregion

	/// <summary>
	/// 主城引导状态改变
	/// </summary>
	public const string GUIDING_STATE_CHANGE = "guiding_state_change";

	#region 神灵试炼


	/// <summary>
	/// 更新神灵试炼界面
	/// </summary>
	public const string REFRESH_EIDOLON_TRIALS_UI = "refresh_eidolon_trials_ui";
	#endregion

	#region 换装

	/// <summary>
	/// 更新攻击队伍
	/// </summary>
	public const string REFRESH_ATTACK_TEAM = "refresh_attack_team";

	/// <summary>
	/// 穿装备
	/// </summary>
	public const string PUTON_EQUIP = "puton_equip";

	/// <summary>
	/// 脱装备
	/// </summary>
	public const string TAKEOFF_EQUIP = "takeoff_equip";

	/// <summary>
	/// 战力改变
	/// </summary>
	public const string BATTLEVAL_CHANGE = "battleValChange";

	#endregion



	///////////////////
	/// <summary>
	/// 神灵试炼UI状态改变
	/// </summary>
	public const string TRIALS_TIP = "trials_tip";


	/// <summary>
	/// 刷新活动
	/// </summary>
	public const string REFRESH_ACTIVITY = "refresh_activity";
	/// <summary>
	/// Each loading stage (common res, config, common ab, version check, ab sync, config sync) has
	/// its own key. A listener waiting for several stages has to subscribe to each one separately.
	/// </summary>
	public const string LOAD_COMMON_RES_FINISH = "load_common_res_finish";
	/// <summary>
	/// 加载配置表完成
	/// </summary>
	public const string LOAD_CONFIG_FINISH = "load_config_finish";
	/// <summary>
	/// 加载通用ab完成
	/// </summary>
	public const string LOAD_COMMON_AB_FINISH = "load_common_ab_finish";
	/// <summary>
	/// 公告资源检查版本完成
	/// </summary>
	public const string CHECK_VERSION_FINISH = "check_version_finish";
	/// <summary>
	/// 所有ab资源下载完成
	/// </summary>
	public const string SYNC_AB_FINISH = "sync_ab_finish";
	/// <summary>
	/// 配置表资源下载完成
	/// </summary>
	public const string SYNC_CONFIG_FINISH = "sync_config_finish";
	/// <summary>
	/// 开始游戏
	/// </summary>
	public const string START_GAME = "start_game";

    /// <summary>
    /// 刷新副本红点
    /// </summary>
    public const string STORY_MAP_INFO_REFRESH = "story_map_info_refresh";
	/// <summary>
	/// 刷新神灵配置表
	/// </summary>
	public const string REFRESH_HERO_DATA = "refresh_hero_data";
    /// <summary>
    /// 刷新副本红点Ok
    /// </summary>
    public const string STORY_MAP_INFO_REFRESH_OK = "story_map_info_refresh_ok";
	/// <summary>
	/// 切换神灵界面事件
	/// </summary>
	public const string SWITCH_EIDOLON = "switch_eidolon";

	/// <summary>
	/// 远程活动上限刷新
	/// </summary>
	public const string ACTIVITY_UP = "activity_up";
	/// <summary>
	/// 远程活动下限刷新
	/// </summary>
	public const string ACTIVITY_DOWN = "activity_down";

	#region 擂台赛
	/// <summary>
	/// 擂台赛编队刷新事件
	/// </summary>
	public const string GRAPPLE_EMBATTLE_REFRESH = "grapple_embattle_refresh";

	/// <summary>
	/// 擂台赛挑战前准备功能
	/// </summary>
	public const string GRAPPLE_REFRESH_STATE = "grapple_refresh_state";

	/// <summary>
	/// 擂台赛调整阵容拖动松手事件
	/// </summary>
	public const string GRAPPLE_TEAM_DRAG_EVENT = "grapple_team_drag_event";

	/// <summary>
	/// 擂台赛次日监听事件
	/// </summary>
	public const string GRAPPLE_BATTLE_LOST_EVENT = "grapple_battle_lost_event";
	#endregion

	/// <summary>
	///神灵详细界面的预设生成后调用
	/// </summary>
	public const string EIDOLON_INFO_CLICK_CREATED_PREFAB = "eidolon_info_click_created_prefab";

	/// <summary>
	/// 修改战力视图龙石数据事件
	/// </summary>
	public const string DRGON_ITEM_REFRESH_INFO = "drgon_item_refresh_info";

    /// <summary>
    /// 红点通知
    /// </summary>
    public const string ARENA_EIDOLON_NOTIF = "arena_eidolon_notif";

    /// <summary>
    /// 红点通知
    /// </summary>
    public const string EIDOLON_GRAPPLE_NOTIF = "eidolon_grapple_notif";

    /// <summary>
    /// 红点通知
    /// </summary>
    public const string ROB_REWARD_NOTIF = "rob_reward_notif";

    #region guild
    /// <summary>
    /// 公会红点通知
    /// </summary>
    public const string GUILD_TASK_NOTIF = "guild_task_notif";
    /// <summary>
    /// 公会入会申请通知红点
    /// </summary>
    public const string GUILD_APPLY_NOTIF = "guild_apply_notif";
    /// <summary>
    /// 公会任务计数
    /// </summary>
    public const string GUILD_TASK_INIT = "GUILD_TASK_INIT";
    /// <summary>
    /// 公会点赞红点
    /// </summary>
    public const string GUILD_POINT_NOTIF = "guild_point_tip";
    /// <summary>
    /// 公会捐赠红点
    /// </summary>
    public const string GUILD_DONATE_NOTIF = "guild_donate_tip";
    /// <summary>
    /// 公会没有点赞
    /// </summary>
    public const string GUILD_POINT_DONT_HAVE = "guild_point_dongt_have";
    #endregion
    #region 普通主角

    /// <summary>
    /// 主角vip联动
    /// </summary>
    public const string VIP_LV_UP = "vip_lv_up";

    #endregion

    /// <summary>
    /// 背包结束
    /// </summary>
    public const string LOGIN_OVER = "login_over";

	/// <summary>
	/// "embattle_change_event" and EMBATTLE_CHANGE's "embattle_change" are two unrelated events,
	/// and neither one triggers the other's listeners.
	/// </summary>
	public const string EMBATTLE_CHANGE_EVENT = "embattle_change_event";

	/// <summary>
	/// 刷新主界面剧情任务信息
	/// </summary>
	public const string REFRESH_BASE_PANEL_MAIN_TASK_TIP = "refresh_base_panel_main_task_tip";


    /// <summary>
    /// This value is in PascalCase, unlike most values here. C# string equality is case-sensitive
    /// by default, so "loadchat" or "load_chat" would be a different event.
    /// </summary>
    public const string LOAD_CHAT = "LoadChat";

    /// <summary>
    /// 请求时装模型和特效
    /// </summary>
    public const string REFRESH_HERO_FASHION_MODEL = "refresh_hero_fashion_model";

    /// <summary>
    /// 刷新插画活动随从
    /// </summary>
    public const string REFRESH_INTERLUDE_FOLLOWER = "refresh_interlude_follower";

    /// <summary>
    /// 购买时装成功
    /// </summary>
    public const string FASHION_ADD_EVENT = "fashion_add_event";

    /// <summary>
    /// 画中画添加事件
    /// </summary>
    public const string ORNAMENT_EVENT = "ornament_event";

    /// <summary>
    /// 对方反抢后，自己再次反抢的事件
    /// </summary>
    public const string ROB_ONCE_MORE = "rob_once_more";

    /// <summary>
    /// 更新进阶材料的区分事件
    /// </summary>
    public const string ADVANCE_MEDAL_INIT_MATERIAL = "advance_medal_init_material";

    /// <summary>
    /// 聊天走刷新飘红逻辑
    /// </summary>
    public const string REFRESH_CHAT_RED = "refresh_chat_red";

    /// <summary>
    /// 收到消息发送收到消息之后的刷新
    /// </summary>
    public const string RECEIVE_MSG_AND_REFRESH_RED = "receive_msg_and_refresh_red";

	/// <summary>
	/// 请求登录的时候同时请求一次好友申请
	/// </summary>
	public const string NEED_REFRESH_FRIEND_REQUEST = "need_refresh_friend_request";

	/// <summary>
	/// 神灵红点
	/// </summary>
	public const string STORY_EIDOLON_NOTIF = "story_eidolon_notif";

    /// <summary>
    /// share结束
    /// </summary>
    public const string APP_SHARE_OVER = "app_share_over";

    /// <summary>
    /// 切换书签
    /// </summary>
    public const string SHOW_CHAT_PANEL = "show_chat_panel";

    /// <summary>
    /// 设置按钮状态
    /// </summary>
    public const string CALL_BTN_STATE = "call_btn_state";
    /// <summary>
	/// 更改玩家详细信息里面这个鲜花的值
    /// </summary>
    public const string USER_INFO_FLOWER = "user_info_flower";
    /// <summary>
	/// 更改玩家详细信息里面这个赞美的值
	/// </summary>
	public const string USER_INFO_EXTOL = "user_info_extol";
    /// <summary>
    /// 更改玩家详细信息里面builder的数量
    /// </summary>
    public const string USER_INFO_BUILER = "user_info_builder";
    /// <summary>
    /// 更新经验掉落
    /// </summary>
    public const string EXP_BOX_VALUE = "exp_box_value";
    /// <summary>
    /// 更新捐款
    /// </summary>
    public const string DONATE_VALUE = "donate_value";

    /// <summary>
    /// 收支信息
    /// </summary>
    public const string OVERVIEW_INCOME = "overview_income";
    /// <summary>
    /// 治愈
    /// </summary>
    public const string OVERVIEW_CURE_SUCCESS = "overview_cure_success";

    /// <summary>
    /// 离开
    /// </summary>
    public const string OVERVIEW_LEAVE = "overview_leave";
    /// <summary>
    /// 驱逐
    /// </summary>
    public const string OVERVIEW_KICK_OUT = "overview_kick_out";
    /// <summary>
    /// 死亡
    /// </summary>
    public const string OVERVIEW_DEAD = "overview_dead";
    /// <summary>
    /// 拜访
    /// </summary>
    public const string OVERVIEW_VISIT = "overview_visit";
    /// <summary>
    /// 是否存在患者
    /// </summary>
    public const string PATIENT_EXIST = "patient_exist";
    /// <summary>
    /// 研究新科技
    /// </summary>
    public const string STUDY_SCIENCE = "study_science";
    /// <summary>
    /// 日报生成
    /// </summary>
    public const string DAILY_REPORT = "daily_report";
    /// <summary>
    /// 建筑完成
    /// </summary>
    public const string COMPELETE_BUILD = "compelete_build";
    /// <summary>
    /// 消息中心
    /// </summary>
    public const string MSG_CENTER_DESTROY = "msg_center_destroy";

    /// <summary>
    /// 治疗结束弹框完成
    /// </summary>
    public const string DAILY_COMPLETE = "overview_complete";
    /// <summary>
    /// 公会主线任务完成
    /// </summary>
    public const string MAIN_LINE_COMPELETE = "main_line_compelete";
    /// <summary>
    /// 第三个主界面的完成
    /// </summary>
    public const string GATE_MAIN_UI_COMPELETE = "gate_main_ui_compelete";
    /// <summary>
    /// 解雇患者
    /// </summary>
    public const string FIRE_PERSON = "fire_person";
    /// <summary>
    /// 招聘员工
    /// </summary>
    public const string PRIZE_PERSON = "prize_person";
    /// <summary>
    /// 踢出患者
    /// </summary>
    public const string KICK_OUT_PATIENT = "kick_out_patient";
    /// <summary>
    /// 加测试builder
    /// </summary>
    public const string ADD_BUILDER = "add_builder";
    /// <summary>
    /// 离线信息
    /// </summary>
    public const string OFF_LINEI_NFO = "off_linei_nfo";
    /// <summary>
    /// 刷新兼职信息
    /// </summary>
    public const string REFRESH_DAILY_INFO = "refresh_daily_info";
    /// <summary>
    /// 添加新的患者
    /// </summary>
    public const string ADD_NEW_PATIENT = "add_new_patient";
    /// <summary>
    /// 公会绿化值改变
    /// </summary>
    public const string GREENVAL_CHANGE = "greenval_change";
    /// <summary>
    /// 公司氛围发生改变
    /// </summary>
    public const string WARMVAL_CHANGE = "warmval_change";
    /// <summary>
    /// 当后台key=the id times发生改变的时候更改红点
    /// </summary>
    public const string PATIENT_LOG = "patient_log";
    /// <summary>
    /// hospitalLog总红点
    /// </summary>
    public const string HOSPITAL_LOG = "hospital_log";
    /// <summary>
    /// 是否能够建造新建筑
    /// </summary>
    public const string CAN_BUILD_NEW = "can_build_new";
    /// <summary>
    /// 每月每周礼物
    /// </summary>
    public const string BUY_MONTH_WEEK = "buy_month_week";

    /// <summary>
    /// 刷新攻城神灵第一个界面
    /// </summary>
    public const string GATE_ITEM_REFRESH = "gate_item_refresh";

    /// <summary>
    /// 刷新攻城神灵第一个界面
    /// </summary>
    public const string OPEN_SUPERELITE_PANEL = "open_superelite_panel";
    /// <summary>
    /// 展示新的提示指针
    /// </summary>
    public const string SHOW_POINT_OUT = "show_point_out";
    /// <summary>
    /// 有装备可穿上了
    /// </summary>
    public const string HAVE_EQUIP_CAN_WEAR = "have_equip_can_wear";

    /// <summary>
    /// 升级上去的时候，或者进入赚钱模式打开的时候接受一下回到那里
    /// </summary>
    public const string GET_REWARD_SELECT_INFO = "get_reward_select_info";

    /// <summary>
    /// 医疗任务展示
    /// </summary>
    public const string MEDICAL_TASK_SHOW = "medical_task_show";

    /// <summary>
    /// This is separate from PATIENT_EXIST and ADD_NEW_PATIENT, so a change in patient count does
    /// not raise those keys by itself.
    /// </summary>
    public const string PATIENT_COUNT_CHANGE = "patient_count_change";

    /// <summary>
    /// 公会领取红点
    /// </summary>
    public const string MAIN_LINE_GET_REWARD ="main_line_get_reward";

    /// <summary>
    /// 按访问关闭社会的信息加载，再次之前已经完成的任务不需要了
    /// </summary>
    public const string HIDE_SOCIETY_INFO_BY_VISIT = "hide_society_info_by_visit";

    /// <summary>
    /// 船票领取了
    /// </summary>
    public const string MEDICALSHIP_ISGET_VALUE = "medicalship_isget_value";

    /// <summary>
    /// 增加金币
    /// </summary>
    public const string COIN_ADD = "coin_add";

    /// <summary>
    /// 金币砍掉
    /// </summary>
    public const string DIAMOND_DESC = "diamond_desc";

    /// <summary>
    /// 治疗的钱
    /// </summary>
    public const string CURE_INCOME = "cure_income";

    /// <summary>
    /// 增加世界聊天信息
    /// </summary>
    public const string ADD_WORLD_CHAT = "add_world_chat";
    /// <summary>
    /// 增加公会聊天信息
    /// </summary>
    public const string ADD_SOCIETY_CHAT = "add_society_chat";
    /// <summary>
    /// 系统消息
    /// </summary>
    public const string SYSTEM_MESSAGE = "system_message";
    /// <summary>
    /// 商城持续刷新
    /// </summary>
    public const string SALE_RERESH = "sale_refresh";
    /// <summary>
    /// 主线完成后紧跟着的提示消息
    /// </summary>
    public const string MAINLINE_COMPLETE_TIP = "mainline_complete_tip";

    #region 医院炒作

    /// <summary>
    /// 添加下一个要炒作的patient id
    /// </summary>
    public const string ADD_SCALPER_PATIENT_ID = "add_scalper_patient_id";
    /// <summary>
    /// 移除一个已经炒作的patient id
    /// </summary>
    public const string REMOVE_SCALPER_PATIENT_ID = "remove_scalper_patient_id";
    /// <summary>
    /// 每日签到 领奖数量改变 刷新每日签到图片
    /// </summary>
    public const string DAILY_SIGN_COUNT_CHANGE = "daily_sign_count_change";
    #endregion
    /// <summary>
    /// This is a static field, not a const, so it is not a compile-time constant. It cannot be used
    /// as a switch case label or an attribute argument, and any assignment to it changes the value
    /// for every reader.
    /// </summary>
    public static string OTHER_DELETE_PATIENT = "other_delete_patient";//被其他人删除患者


}
