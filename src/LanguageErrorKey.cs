using System;

/// <summary>
/// Serializable; counts from 1, matching the numbers noted in the comments.
/// </summary>
[Serializable]
public enum LanguageErrorKey
{
    net_unknow_error = 1, //1_未知网络错误错误提示_Unknown network errors. Please contact customer service personnel to handle.
    net_param_error, //2_参数问题错误提示_The parameter error!
    command_sign_error,
    //3_签名验证失败错误提示_check sign failed!Package error, please download the game again, and the mobile app market redownload, or contact customer service
    dialog_config_data_error_notify, //4_配置表不同错误提示_Configuration table error
    dialog_server_unusual, //5_服务器异常错误提示_Server exception
    network_not_reachable, //6_网络连接异常错误提示_Network connection to the server is abnormal
    dialog_server_maintain, //7_服务器维护服务器维护提示.
    no_enough_money, //8_医院资金不足
    no_enough_vip_level, //9_VIP等级不足
    /// <summary>
    /// no_enough_money and no_enough_coin share a description but are separate values, 8 and 10.
    /// </summary>
    no_enough_coin, //10_医院资金不足
    no_enough_exp, //11_经验不足
    no_enough_physical_power, //12_体力不足
    player_basic_data_isnt_sync,//13
    no_enough_player_level,//14
    login_in_other_place,// 15_账号在别处登录.
    /// <summary>
    /// Implicit value 16, so sync_config_error is 19 and time_sync_error is 23.
    /// </summary>
    force_relogin,
    error_state,
    net_maitain_error,//18 维护中.
    sync_config_error,
    no_enough_props,
    server_close,//21.
    talent_no_open, //22 天赋树未开放
    time_sync_error,//23.
    
}
