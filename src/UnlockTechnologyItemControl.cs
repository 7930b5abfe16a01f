/*
 * Fills one unlocked-technology entry. The icon sprite is named by the numeric tech Id, and the
 * label joins the formatted unlock level with the science type name keyed by that Id. Each part is
 * skipped when its widget is not assigned.
 */
using UnityEngine;

public class UnlockTechnologyItemControl : MonoBehaviour
{
    public UISprite icon;
    public UILabel techLevel;

    public void Init(TechInfo info)
    {
        if (icon)
        {
            // An Id of value 3 selects sprite "3" and, below, the text key science_type_3.
            icon.spriteName = (int)info.Id + string.Empty;
            icon.MakePixelPerfect();
        }

        if (techLevel)
        {
            string lvText = string.Format(LanguageManager.GetInstance().GetText("unlock_tech_level"), info.level);
            techLevel.text = lvText + LanguageManager.GetInstance().GetText("science_type_" + (int)info.Id);
        }
    }
}
