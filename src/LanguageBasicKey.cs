using System;

/// <summary>
/// Serializable; implicit members count on from the last explicit value.
/// </summary>
[Serializable]
public enum LanguageBasicKey
{
    /// <summary>
    /// Counts from 1, so dialog_button_close is 2 and fix_game_btn is 6.
    /// </summary>
    null_key =1 , //1_检查不通过的Key
    dialog_button_close, //2_弹出框按钮_关闭_Close
    dialog_button_enter, //3_弹出框按钮_确认_Confirm
    basic_return, //4_基础_返回_Return
    basic_money, //5_金钱_金钱_Money
    fix_game_btn, //6_ 一键装修按钮_最强医院_Fitting
    /// <summary>
    /// Reset to 100; members below it number 101, 102 and onward until the next explicit value.
    /// </summary>
    dialog_button_login = 100,
    //100_弹出框按钮_登录_Log in
    dialog_button_sign_up, //101_弹出框按钮_注册_Sign up
    dialog_label_input_email, //102_弹出框标签_输入帐号_Input email
    dialog_label_input_password, //103_弹出框标签_输入密码_Input password
    dialog_input_email_notify, //104_输入框未输入警告_请输入帐号_ Email can's be empty!
    dialog_input_password_notify, //105_输入框未输入警告_请输入密码_ Verification code can't be empty
    dialog_label_input_repassword, //106_弹出框标签_再次输入密码_Enter password again
    dialog_input_repassword_notify, //107_输入框未输入警告_请再次输入密码_Enter password again
    dialog_select_server_last_login_label, //108_服务器选择界面_最近一次登录选择行标签_上次选择服务器
    dialog_select_server, //109_服务器选择界面_选择服务器行标签_服务器选择（已更改名称）_Server Selection
    dialog_server_select, //110_服务器选择界面_服务器按钮_服务器1_ SERVER1
    dialog_button_account_switch, //111_注册服务器选择_切换账号按钮_切换账号_Accounts switch
    enter_game_start_btn, //112_开始游戏开始按钮_开始游戏_Enter the game
    dialog_button_get_reward, //113_获得奖励按钮_获得奖励_Harvest
    visitors_experience, //114_游客体验按钮_游客体验_Visitor experience
    dialog_pay_success, //115_充值成功提示_充值成功!_Top up successfully
    /// <summary>
    /// Jumps to 119, so values 116 to 118 are unused.
    /// </summary>
    player_level_label = 119, //119_玩家等级标签_lv._LV
    refresh_friend_list, //120_刷新好友列表按钮_刷新_ Refresh
    search_friend_input, //121_搜索好友输入框标题_输入会长ID搜索_ Search the captain ID
    search_friend_button, //122_搜索好友按钮_搜索_ Search
    agree_button, //123_同意按钮_同意_ Open
    refuse_button, //124_拒绝按钮_拒绝_ Refuse
    agree_all_button, //125_一键同意按钮_一键同意_ Open all
    refuse_all_button, //126_一键拒绝按钮_一键拒绝_ Refuse all
    time_of_final_login, //127_上次登陆时间_上次登陆时间_Login at the last time
    fighting_capacity, //128_战斗力_战斗力_Athletic power
    basic_panel_setting_panel, //129_设置面板标题_设置_SETUP
    /// <summary>
    /// Its trailing comment is placed on the line below; the value is 130.
    /// </summary>
    hint_register_accounts,
    //130_重复注册账号提示语_该名称已存在，请采用其他名称进行注册。_ Registered SUCCCESSFUL all server SERVER 1 SERVER 2
    basic_exp_value_format, //131_经验值格式_经验/累计经验_ 
    friend_add, //132_添加好友标题_好友验证_Add friends
    friend_visit, //133_访问标题_访问_visit
    game_NameTitle, //134_游戏名称标题_医院大亨_ Hospital Tycoon
    dialog_button_aKeyRegistration, //135_一键注册按钮_一键注册_ one-key register
    fight_for_play, //136_抢占按钮名称_抢占_ Preemption
    server_select_recently_login ,//137_服务器选择界面_最近登录_Recently login
    server_select_all_server, //138_服务器选择界面_全服服务器_oll server service
    registered_account_ , //139_注册账号_账号_user ID
    /// <summary>
    /// This explicit 140 matches the implicit count, so it pins the value and does not reset the
    /// numbering.
    /// </summary>
    registered_registered = 140, //140_注册按钮_ 创建账号 _ registered
    registered_input_password = 141, //141_设置密码_输入密码_Setting the Password

    //资源部分的Key
    unzip_ab_intro = 150, //150_解压包名_解压必要的AB资源包_ Extraction of necessary AB resource package
    sync_res_config, //151_检查资源更新_检查资源更新_Check updates
    load_common_ab_res, //152_ 加载资源包_加载资源包_ Load the resource package
    /// <summary>
    /// Reset to 160, so the title_ keys following it run from 161 up to title_uphode at 174.
    /// </summary>
    title_logout=160,
    title_server ,
    title_version_number ,
    title_account ,
    title_passward ,
    title_register_account ,
    title_role_chose ,
    title_role_desc ,
    title_nick_name ,
    title_recommand_server ,
    title_recent_login ,
    title_recommand_ser ,
    title_smooth ,
    title_crowd ,
    title_uphode ,//172-174
    //common
    title_xarea ,//常用服务器
    sync_config_progress ,//176
    sync_bundle_progress ,//177
    load_config_progress ,//178
    title_xarea_recent ,
    title_xarea_now,
    title_all_server,
    title_not_recent_login,
    title_register_name,
    other_login_text,
    modify_password_text,
    new_title_passward,
    /// <summary>
    /// Explicit 187 follows new_title_passward, which the implicit count from title_xarea_recent at
    /// 179 puts at 186.
    /// </summary>
    confirm_modify_passward = 187,
    modify_passward_success,
    title_nohave_server,
    /// <summary>
    /// Implicit value 190, since modify_passward_success is 188 and title_nohave_server is 189.
    /// </summary>
    heath_game_lab_enter_game, //点击界面的game进游戏，显示。
    plcard_title,
}
