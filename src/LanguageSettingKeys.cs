using System;

/// <summary>
/// 设定语言种类
/// </summary>
[Serializable]
public enum LanguageSettingKeys
{
    /// <summary>
    /// Implicit values from zero, unlike the Language enum, which starts at 1.
    /// </summary>
    zh_cn, //简体中文
	tw, //繁体中文
	en, //英语
}
