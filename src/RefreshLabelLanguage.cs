/*
 * On Start, sets the attached UILabel's text to the localized string keyed by the GameObject's
 * name; without a UILabel nothing changes.
 */
using UnityEngine;

public class RefreshLabelLanguage : MonoBehaviour {
	void Start () {
        if (gameObject.GetComponent<UILabel>() != null)
        {
            UILabel label = gameObject.GetComponent<UILabel>();
            label.text = LanguageManager.GetInstance().GetText(gameObject.name);
        }
    }
}
