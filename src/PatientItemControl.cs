/*
 * Fills a patient entry from a PatientConfig: a sprite named after the id, the localized name and
 * a level-2 marker. Each reference is optional and skipped when unset.
 */
using UnityEngine;

public class PatientItemControl : MonoBehaviour {

    public UISprite Icon;
    public UILabel Name;
    public GameObject SecondTypeIcon;

    public void Init(PatientConfig config)
    {
        if (Icon)
        {
            Icon.spriteName = config.id + "";
            Icon.MakePixelPerfect();
        }

        if (Name)
        {
            Name.text = GlobalFormat.GetPatientName(config.id, false);
        }

        if (SecondTypeIcon)
        {
            SecondTypeIcon.SetActive(config.level == 2);
        }
    }
}
