/*
 * Shows a short message naming a saved patient. Create puts the panel under the UI anchor, and
 * Init formats the localized savior tip with the patient's name. Init then starts a coroutine that
 * ends the panel after delayTime seconds (1 unless set in the inspector). OnDestroy stops that
 * coroutine if the panel is destroyed first.
 */
using System.Collections;
using UnityEngine;


public class SaviorEffectController : MonoBehaviour {
    public const string GUI_PATH = "GuiPrefab/Panel_SaviorEffect";
    public UILabel tips;
    public float delayTime = 1;
    Coroutine cor = null;
    private int _patientId;
    public static SaviorEffectController Create(int patientId)
    {
        GameObject panelObject = Object.Instantiate(Resources.Load(GUI_PATH) as GameObject);

        NGUIUtility.SetParent (panelObject, UIManager.GetInstance().GetUIAnchor());

        SaviorEffectController res = panelObject.GetComponent<SaviorEffectController>();

        res.Init(patientId);

        return res;
    }

    void Init(int patientId){ 
        _patientId = patientId;
        tips.text = string.Format(LanguageManager.GetInstance().GetText("savior_tips"),  GlobalFormat.GetPatientName(patientId));
        cor = StartCoroutine(DealayDestroy());
    }

    IEnumerator DealayDestroy()
    {
        yield return new WaitForSeconds(delayTime);
        gameObject.GetComponent<UIComponent>().End();
    }

    void OnDestroy()
    { 
        if (cor != null)
        {
            StopCoroutine(cor);
        }
    }
        
}
