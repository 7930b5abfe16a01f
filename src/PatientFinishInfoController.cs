/*
 * Shows the result of a finished treatment for a patient. Create loads the prefab and parents it
 * under the UI anchor, and Init fills the time taken, the outcome and the patient icon. A failed
 * cure maps its failure reason to a localized message and uses the failed-patient atlas, while a
 * successful cure shows the payment and uses the cured-patient atlas. Tapping or starting a drag
 * on the close zone ends the panel.
 */
using System;
using UnityEngine;

public class PatientFinishInfoController : MonoBehaviour
{
    private const string OBJ_PATH = "GuiPrefab/Panel_FinishInfo";
    public const string PATIENT_CURE_ATLAS = "Atlas/GUI/PatientCureIcon/PatientCureIconAtlas";
    public const string PATIENT_FAIL_ATLAS = "Atlas/GUI/PatientIcon/PatientIconAtlas";
    public UILabel title;
    public UILabel patientDiseaseLabel;

    public UILabel reasonLabel;
    public UILabel useTimeLabel;

    public UILabel timeTitleLab;
    public UILabel reason;

    public UISprite patientSprite;
    public GameObject secondTypeIcon;
    public GameObject closeZone;

    public static PatientFinishInfoController Create(PatientInfo info)
    {
        var obj = Instantiate(Resources.Load(OBJ_PATH)) as GameObject;
        NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
        var script = obj.GetComponent<PatientFinishInfoController>();

        script.Init(info);
        return script;

    }

    private void Init(PatientInfo info)
    {
        // The cure time in seconds is split into minutes and seconds components for the time_s
        // format: 125 seconds gives 2 and 5.
        TimeSpan time = TimeSpan.FromSeconds(info.GetCureTime());
        timeTitleLab.text = LanguageManager.GetInstance().GetText("cure_time_title");
        useTimeLabel.text = String.Format(LanguageManager.GetInstance().GetText("time_s"), time.Minutes, time.Seconds);
        reason.text = LanguageManager.GetInstance().GetText("reason_fin");

        // States other than CureFailed and CureSuccess change neither the title nor reasonLabel,
        // which keep the prefab text, and leave the sprite atlas as it is.
        if (info.currentState == QuavaNixObjState.CureFailed)
        {
            title.text = LanguageManager.GetInstance().GetText("patient_solve_fail");
            if (info.GetCureFailedReason() == PatientInfo.CureFailedReason.Angry)
            {
                reasonLabel.text = LanguageManager.GetInstance().GetText("failedreason_angry");
            }
            else if (info.GetCureFailedReason() == PatientInfo.CureFailedReason.KickOut)
            {
                reasonLabel.text = LanguageManager.GetInstance().GetText("failedreason_kickout");
            }
            else if (info.GetCureFailedReason() == PatientInfo.CureFailedReason.CureFailed)
            {
                reasonLabel.text = LanguageManager.GetInstance().GetText("failedreason_failed");
            }
            else if (info.GetCureFailedReason() == PatientInfo.CureFailedReason.Technology)
            {
                reasonLabel.text = LanguageManager.GetInstance().GetText("failedreason_technology");
            }
            else if (info.GetCureFailedReason() == PatientInfo.CureFailedReason.Death)
            {
                reasonLabel.text = LanguageManager.GetInstance().GetText("failedreason_deader_kickout");
            }
            patientSprite.atlas =Resources.Load<UIAtlas>(PATIENT_FAIL_ATLAS);
        }
        else if (info.currentState == QuavaNixObjState.CureSuccess)
        {
            // On success, the reason caption becomes the money caption and reasonLabel shows
            // payCounter instead of a reason.
            reason.text = LanguageManager.GetInstance().GetText("get_moneyfin");
            title.text = LanguageManager.GetInstance().GetText("patient_solve_success");
            reasonLabel.text = info.payCounter + string.Empty;
            patientSprite.atlas = Resources.Load<UIAtlas>(PATIENT_CURE_ATLAS);
        }
        patientDiseaseLabel.text = info.config.name;
        patientSprite.spriteName = info.config.id.ToString();
        patientSprite.MakePixelPerfect();
        patientSprite.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        // The extra type icon shows only for patients whose config level is 2.
        secondTypeIcon.SetActive(info.config.level == 2);
        // The offset is added after SetParent, so the panel sits 235 units below where parenting
        // placed it.
        gameObject.transform.localPosition += new Vector3(0.0f, -235.0f, 0.0f);
        UIEventListener.Get(closeZone).onClick = OnClose;
        UIEventListener.Get(closeZone).onDragStart = OnClose;

    }



    private void OnClose(GameObject go)
    {
        GetComponent<UIComponent>().End();
    }
}
