/*
 * Writes a SocietyInfo into whichever labels and logo the prefab wires up. Each target is
 * null-checked, so the same script serves layouts that show only some fields. Language and type
 * texts come from keys built from the stored number, so language 1 reads society_language_1 and
 * type is cast to int first.
 */
using UnityEngine;

public class SocietyItemController : MonoBehaviour
{
    public UILabel mName;
    public UILabel mDesc;
    public UILabel mLanguage;
    public UILabel mType;
    public UILabel mLimie;
    public UILabel mMemberCount;
    public LogoItemController mLogo;

    public void Init(SocietyInfo info, int memberCount, bool countCompaMax = false)
    {
        if (mName != null)
        {
            mName.text = info.societyName;
        }
        if (mDesc != null)
        {
            mDesc.text = info.societyDesc;
        }
        if (mLanguage != null)
        {
            mLanguage.text = GlobalFormat.GetColon(GetText("society_language"), GetText("society_language_" + info.societyLanguage));
        }
        if (mLimie != null)
        {
            mLimie.text = GlobalFormat.GetColon(GetText("lv_limit"), info.joinLevel + string.Empty);
        }
        if (mMemberCount != null)
        {
            // With countCompaMax the count is shown against maxSocietyMemberCount; otherwise it is
            // a plain number after the society_count label.
            mMemberCount.text = countCompaMax ? GlobalFormat.GetComparison(memberCount, GlobalConfig.GetInstance().maxSocietyMemberCount) : GlobalFormat.GetColon(GetText("society_count"), memberCount + string.Empty);
        }
        if (mType != null)
        {
            mType.text = GlobalFormat.GetColon(GetText("society_type"), GetText("society_type_" + (int)info.societyType));
        }
        if (mLogo != null)
        {
            mLogo.Init(info.logoInfo, 0.6f);
        }
    }

    string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}
