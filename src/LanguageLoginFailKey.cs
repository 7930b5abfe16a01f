using UnityEngine;
using System;

/// <summary>
/// Failure values 1 to 7 follow sign-up result codes; later members jump to 8, 21 and 32.
/// </summary>
[Serializable]
public enum LanguageLoginFailKey
{
    sign_up_fail_1 = 1, //1_结果1失败提示_Failed_ Registration failed (over length)
    sign_up_fail_2, //2_结果2失败提示_Error_ System error
    sign_up_fail_3, //3_结果3失败提示_Fail_ Account IDis invalid
    sign_up_fail_4, //4_结果4失败提示_Account already exist!_ Account IDalready exist
    sign_up_fail_5, //5_结果5失败提示_Invalid account SignUp_ Account IDformat was wrong
    sign_up_fail_6, //6_结果6失败提示_Invalid password SignUp!_ Invalid password SignUp!
    sign_up_fail_7, //7_结果7失败提示_Invalid password!_ The password format was wrong
    /// <summary>
    /// Value 8; despite its name it does not equal 14.
    /// </summary>
    dialog_sign_up_fail_14_notify = 8,
    dialog_sign_up_fail_16_notify = 9,
    /// <summary>
    /// Reset to 21, so dialog_password_different is 22 and dialog_please_login is 23.
    /// </summary>
    dialog_server_maintain = 21, //21_服务器维护_Server maintenance
    dialog_password_different, //22_密码不一致_The password is inconsistency
    dialog_please_login, //23_请登录___ please login
    /// <summary>
    /// Reset to 32, so the last three members are 33 to 35.
    /// </summary>
    dialog_server_full = 32,//服务器已满人  server is full
    account_is_ban, //账号被封禁 Your account is blocked
    dialog_account_binding_success_notify, //您正在绑定重新登录
    dialog_login_id_had_existed_notify, //该账号已存在 请修改登录信息
}
