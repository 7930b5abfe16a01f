/// <summary>
/// Values start at 1, so 0 matches no language; r2_en and gv_en are separate English entries.
/// </summary>
public enum Language
{
    zh = 1, //X_语言选择_zh  简体中文
    tw = 2, //S_语言选择_tw  繁体中文
    r2_en = 3, //R1_语言选择_ci1  R1英语
    gv_en = 4, //H1_语言选择_ci2  H1英语
    ru = 5, //E_语言选择_ru  俄语
    tr = 6, //T_语言选择_tr  土耳其语
    fr = 7, //F_语言选择_fr  法语
    de = 8, //G_语言选择_de  德语
    th = 9, //Q_语言选择_th  泰国话
    pt = 10, //P_语言选择_pt  葡萄牙语
    es = 11, //Z_语言选择_es  西班牙语
    xd_zh = 12, //D_语言选择_xin  新大陆中文
    en = 13, //N_语言选择_en  英语
    ar = 14,
    id = 15,
}
