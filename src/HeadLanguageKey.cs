using System;

/// <summary>
/// Serializable with explicit values, so a stored key keeps its meaning if members move.
/// </summary>
[Serializable]
public enum HeadLanguageKey
{
    /// <summary>
    /// Each trailing comment starts with the key's own number; keep the two in step when editing.
    /// </summary>
    null_key = 1, //1_头像buffer为空的描述_头像buffer为空的描述
    modify_head_btn = 2, //2_头像显示区_修改头像按钮_sex_
    modify_player_name_btn = 3, //3_头像显示区_修改玩家昵称按钮_sex_
    game_bbs_btn = 4, //4_头像显示区_游戏讨论区按钮_sex_
    problem_feedback_btn = 5, //5_头像显示区_问题反馈按钮_sex_
    system_setting_btn = 6, //6_头像显示区_系统设置按钮_sex_
    back_login_btn = 7, //7_头像显示区_返回登录按钮_sex_
    player_exp_label = 8, //8_人物总经验值显示_经验_sex_
    player_id_label = 9, //9_人物ID显示_ID_sex_
    player_guild_label = 10, //10_人物军团名称_军团_sex_
    player_level_in_head = 11, //11_人物等级_Level_sex_
    modify_name_title = 12, //12_修改名字弹框标题_修改昵称_
    input_modify_name = 13, //13_修改名字_请输入要修改的昵称_sex_
    cost_modify_name = 14, //14_更改名字消耗_更改名字消耗:_
    confim_modify_btn = 15, //15_确认修改按钮_确认修改_
    problem_bug_label = 16, //16_游戏BUG_游戏BUG_
    problem_complaint_label = 17, //17_投诉建议_投诉建议_
    problem_addvise_label = 18, //18_游戏建议_游戏建议_
    problem_other_label = 19, //19_问题反馈_其他_
    problem_confirm_btn = 20, //20_问题反馈_确认按钮_确认按钮_
    input_problem_label = 21, //21_问题反馈_请输入反馈信息内容_
    game_music_label = 22, //22_游戏音乐_游戏音乐_
    game_sound_effect_label = 23, //23_游戏音效_游戏音效_
    twelve_get_pp_label = 24, //24_声望值每12小时获取提示_声望值每12小时增加{0}点。_
    eighteen_get_pp_label = 25, //25_声望值每18小时获取提示_声望值每18小时增加{0}点。_
    get_pp_full_label = 26, //26_是否已达声望值上限提示_声望值已达到{0}点的上限。_
    battle_attacked_label = 27, //27_战斗通报_开启是否已被进攻_
    /// <summary>
    /// There is no member with value 28, so the numbers are not contiguous.
    /// </summary>
    push_title_label = 29, //29_推送标题标签_推送标题:_
    basic_head_label = 30, //30_基础头像获得方式_当前会长头像。_
    eidolon_head_label = 31, //31_英灵头像获得方式_当前会长所拥有的英灵头像。_
    eidolon_head_get_label = 32, //32_英灵头像未获得提示_您尚未拥有该英灵_
    special_head_label = 33, //33_特殊头像获得方式_当前会长所拥有的特殊头像。_
    special_head_get_label = 34, //34_特殊头像未获得提示_您尚未拥有该头像_
    change_name_success = 35, //35_改名成功提示_您已修改名字为【{0}】。_
    head_modify_success = 36, //36_更改头像成功提示_您已修改头像为【{0}】。_
    head_modify_fail = 37, //37_更改头像失败提示_对应头像尚未解锁。_
    /// <summary>
    /// Text carrying {0} is filled in by string formatting, so it needs one argument.
    /// </summary>
    confirm_buy_head = 38, //38_确认购买头像提示_您是否确认借设备【{0}】作为医院头像长期在用？_
    buy_head_success = 39, //39_购买头像成功提示_您已成功购买设备【{0}】作为医院头像。_
}
