using System;

[Serializable]
public enum LanguageTitleKey
{
    /// <summary>
    /// Value 0 even though its comment says 1; dialog_game_module_load_title takes 1.
    /// </summary>
    null_key = 0, //1_检查不通过的Key
    dialog_game_module_load_title=1, //1_游戏模块加载标题_加载游戏模块_ 
    dialog_account_title, //2_账号Title_医院大亨_Casino tycoon _
    /// <summary>
    /// Explicit 4 skips 3, so eidolon_info_btn_title is 5 and hero_info_btn_title is 6.
    /// </summary>
    summon_button_tip =4, 
    eidolon_info_btn_title, //5_英灵图标标题_英灵_Eidolon
    hero_info_btn_title, //6_会长资料按钮标题_设置_SETUP
    dialog_first_pay_title =9, //9_页面标题_首冲_First charge
    dialog_newbie_task_title, //10_页面_新手任务_New missions
    basic_panel_friend_title, //11_好友表图标_好友_Friend
    confirm_title, //12_确定_确定_Sure
    cancle_title, //13_取消_取消_Cancel
    /// <summary>
    /// After 15 the next explicit value is 21, so 16 to 20 are unused.
    /// </summary>
    basic_panel_tips_title=15, //15_Tips标题_Tips_Tips
    friend_list_title=21, //21_好友列表标题_好友列表_List of friends
    new_friend_fond_title, //22_添加好友标题_查找会长_Find the captain
    friend_request_title, //23_添加好友请求标题_好友请求_Friend requests
	infoDlg_title = 24,//24_弹出性功能性标题_温馨提示,
}
