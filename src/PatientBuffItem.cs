/*
 * Shows a buff's icon and level. When an explanation object is supplied, the item also becomes
 * clickable, fills that object with the localized description and shows it just above the item.
 */
using UnityEngine;

public class PatientBuffItem : MonoBehaviour
{
    public UISprite icon;
    public UILabel level;
    private PatientBuffConfig mConfig;
    private GameObject buffExplain;

    public void Init(PatientBuffConfig config, GameObject explainObj = null)
    {
        mConfig = config;
        buffExplain = explainObj;
        icon.spriteName = "TSBZ-" + (int)config.type;
        icon.MakePixelPerfect();
        level.text = string.Empty + config.level;
        // Without an explanation object no click handler is attached, so the item is display-only.
        if (buffExplain)
        {
            buffExplain.SetActive(false);
            UIEventListener.Get(gameObject).onClick = OnItemClick;
        }
    }

    private void OnItemClick(GameObject go)
    {
        // The localized text is looked up by buff type and used as a format string, with the
        // config's factor as its argument.
        buffExplain.GetComponentInChildren<UILabel>().text = string.Format(LanguageManager.GetInstance().GetText("patient_buff_desc_" + (int)mConfig.type), mConfig.factor);
        buffExplain.transform.position = transform.position;
        // The world position is set first, then the tooltip is shifted 66 local units up so it
        // sits above the item.
        buffExplain.transform.localPosition += Vector3.up * 66f;
        buffExplain.SetActive(true);
    }
}
