/*
 * Fills a member row's name, level and duty labels, either from a MemberInfo or from a ChatInfo
 * whose duty is looked up in a SocietyInfo by gpId_. Each label is optional and skipped when
 * unassigned, and duty text comes from the language table keyed by the SocietyDuty enum name.
 */
using UnityEngine;

/// <summary>
/// 社团成员Item控制器
/// </summary>
public class MemberItemController : MonoBehaviour {
    public UILabel mName;
    public UILabel mLv;
    public UILabel mDuty;

    public void Init(MemberInfo info, bool dutyTitle = false) {
        if (mName != null) {
            mName.text = info.name_;
        }
        if (mLv != null) {
            mLv.text = info.level_ + string.Empty;
        }
        if (mDuty != null) {
            // With dutyTitle, GlobalFormat.GetColon joins the localized duty_title label and the
            // duty text; otherwise only the duty text is shown.
            mDuty.text = dutyTitle ? GlobalFormat.GetColon(GetText("duty_title"), GetText(info.duty_.ToString())) : GetText(info.duty_.ToString());
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    internal void Init(ChatInfo mInfo, SocietyInfo mSociety, bool dutyTitle = true) {
        SocietyDuty duty = mSociety.GetDuty(mInfo.gpId_);
        if (mDuty != null) {
            mDuty.text = dutyTitle ? GlobalFormat.GetColon(GetText("duty_title"), GetText(duty.ToString())) : GetText(duty.ToString());
        }
        if (mName != null) {
            mName.text = mInfo.name_;
        }
        if (mLv != null) {
            mLv.text = mInfo.level_ + string.Empty;
        }
    }

    string GetText(string key) {
        return LanguageManager.GetInstance().GetText(key);
    }
}
