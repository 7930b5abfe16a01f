/*
 * Fills a tip's title and text from localization keys built from the building type's integer
 * value, and hides the tip object when it is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using QuavaNix;

public class BuildingFuncTipItem : MonoBehaviour {
    public Text title;
    public Text tipContent;
    public void Init (FixBuildingType type) {
        title.text = LanguageManager.GetInstance ().GetText ("building_name_" + (int) type);
        tipContent.text = LanguageManager.GetInstance ().GetText ("building_func_tip_" + (int) type);
        QuavaNixEventListener.Add (this.gameObject).onClick = OnClickTip;
    }

    private void OnClickTip (GameObject go) {
        this.gameObject.SetActive (false);
    }
}
