/*
 * Opens a panel showing one clerk's portrait, level, name, role icon, four stats and up to four
 * mastery skills. Create instantiates the prefab from Resources, parents it under the UI anchor,
 * stores the ClerkInfo and only then calls Init, since InitInfo reads mClerkInfo. Init fills the
 * localized stat captions first and then the clerk-specific values. The values are copied into
 * labels at that point, so the panel does not follow later changes to the ClerkInfo.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StarClerkInfoController : MonoBehaviour
{
    private const string PREFAB_PATH = "GuiPrefab/Panel_StarClerkInfo";

    /// <summary>
    /// Caption labels for the values in abilityLab, charmLab, efficLab and maxEngreLab.
    /// </summary>
    public UILabel s_abilityLab, s_charmLab, s_efficLab, s_maxEnerLab;
    public UISprite headSp;
    public UILabel nameLab, lvLab;
    public UISprite clerkTypeSp;
    public UILabel abilityLab, charmLab, efficLab, maxEngreLab;
    public GameObject skill_1_obj;
    public UISprite skill_1_icon;
    public UILabel  skill_1_level;
    public GameObject skill_2_obj;
    public UISprite skill_2_icon;
    public UILabel skill_2_level;
    public GameObject skill_3_obj;
    public UISprite skill_3_icon;
    public UILabel skill_3_level;
    public GameObject skill_4_obj;
    public UISprite skill_4_icon;
    public UILabel skill_4_level;

    /// <summary>
    /// Must be set before Init runs; Create does this.
    /// </summary>
    public ClerkInfo mClerkInfo;

    public static StarClerkInfoController Create(ClerkInfo tClerkInfo)
    {

        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());

        StarClerkInfoController ssccScript = obj.GetComponent<StarClerkInfoController>();

        ssccScript.mClerkInfo = tClerkInfo;
        ssccScript.Init();
        return ssccScript;
    }

    private void Init()
    {
        InitFixed();
        InitInfo();
    }

    private void InitFixed()
    {
        LanguageManager languageManager = LanguageManager.GetInstance();
        // The keys are not in caption order: key 3 labels charm and key 2 labels efficiency.
        s_abilityLab.text = languageManager.GetText("attr_type_1") + ":";
        s_charmLab.text = languageManager.GetText("attr_type_3") + ":";
        s_efficLab.text = languageManager.GetText("attr_type_2") + ":";
        s_maxEnerLab.text = languageManager.GetText("attr_type_4") + ":";
    }

    private void InitInfo()
    {
        headSp.spriteName = mClerkInfo.config.icon.ToString();
        // MakePixelPerfect sizes the sprite to its new image, so it must follow the spriteName
        // change.
        headSp.MakePixelPerfect();
        lvLab.text = mClerkInfo.level.ToString();
        nameLab.text = mClerkInfo.name;
        // A type other than these three leaves whatever sprite the prefab already had.
        if (mClerkInfo.config.type == ClerkType.Doctor)
        {
            clerkTypeSp.spriteName = "GY-doctor";
        }
        else if (mClerkInfo.config.type == ClerkType.Nurse)
        {
            clerkTypeSp.spriteName = "GY-nurse";
        }
        else if (mClerkInfo.config.type == ClerkType.Cleaner)
        {
            clerkTypeSp.spriteName = "GY-Cleaner";
        }
        clerkTypeSp.MakePixelPerfect();
        // Each shown stat is base plus extra; for example, ability 50 with extraAbility 10 shows
        // "60". Efficiency gets a percent sign, and maximum energy adds the bonus to the
        // configured cap.
        abilityLab.text = (mClerkInfo.ability + mClerkInfo.extraAbility) + "";
        charmLab.text = (mClerkInfo.charm + mClerkInfo.extraCharm) + "";
        efficLab.text = (mClerkInfo.effective + mClerkInfo.extraEffective) + "%";
        maxEngreLab.text = (mClerkInfo.extraEnergy + mClerkInfo.config.maxEnergy) + "";

        List<MasteryItem> masteryItem = mClerkInfo.skillInfo.GetMasteryInfoIsArr();
        // Slot i+1 is shown only when the list has more than i entries. With two items, slots 1
        // and 2 show and slots 3 and 4 are hidden; entries past the fourth are not shown.
        for (int i = 0; i < 4; i++)
        {
            if (i == 0)
            {
                if (masteryItem.Count >= 1)
                {
                    skill_1_obj.SetActive(true);
                    // The icon sprite is named after the integer value of buildId; for example, a
                    // buildId of 3 gives sprite "3".
                    skill_1_icon.spriteName = ((int)(masteryItem[i].buildId)) + "";
                    skill_1_level.text = masteryItem[i].level.ToString();
                }
                else
                {
                    skill_1_obj.SetActive(false);
                }
            }
            else if (i == 1)
            {
                if (masteryItem.Count >= 2)
                {
                    skill_2_obj.SetActive(true);
                    skill_2_icon.spriteName = ((int)(masteryItem[i].buildId)) + "";
                    skill_2_level.text = masteryItem[i].level.ToString();
                }
                else
                {
                    skill_2_obj.SetActive(false);
                }
            }
            else if (i == 2)
            {
                if (masteryItem.Count >= 3)
                {
                    skill_3_obj.SetActive(true);
                    skill_3_icon.spriteName = ((int)(masteryItem[i].buildId)) + "";
                    skill_3_level.text = masteryItem[i].level.ToString();
                }
                else
                {
                    skill_3_obj.SetActive(false);
                }
            }
            else if (i == 3)
            {
                if (masteryItem.Count >= 4)
                {
                    skill_4_obj.SetActive(true);
                    skill_4_icon.spriteName = ((int)(masteryItem[i].buildId)) + "";
                    skill_4_level.text = masteryItem[i].level.ToString();
                }
                else
                {
                    skill_4_obj.SetActive(false);
                }
            }
        }
    }


}
