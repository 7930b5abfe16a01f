using UnityEngine;
using QuavaNix;
#if !UNITY_EDITOR
#endif

public class PatientMapItem : MonoBehaviour {
	public const string PATIENT_NORMAL_ATLAS = "Atlas/GUI/PatientIcon/PatientIconAtlas";
	public const string PATIENT_GRAY_ATLAS = "Atlas/GUI/PatientIcon/PatientIconGrayAtlas";

    public UISprite photo;
	public UILabel nameLab;

	public GameObject Avertir;

	public PatientConfig _config;

	public void InitData(PatientConfig config) {
        _config = config;
		photo.atlas = Resources.Load<UIAtlas>(config.unLockLevel > PlayerInfo.GetInstance().GetLevel() ? PATIENT_GRAY_ATLAS : PATIENT_NORMAL_ATLAS);
		photo.spriteName = config.id +"";
		photo.MakePixelPerfect ();
		if (_config.unLockLevel > PlayerInfo.GetInstance ().GetLevel ()) {
			nameLab.text = LanguageManager.GetInstance().GetText("unknown_patient");
		} else {
			nameLab.text = config.name;
		}

		Avertir.SetActive (config.isSpecial);

		UIEventListener.Get (photo.gameObject).onClick = OnClick;
	}

	public void OnClick(GameObject go) {
	    if (_config.unLockLevel > PlayerInfo.GetInstance().GetLevel())
	    {
	        WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("disease_level_not_enough"), _config.unLockLevel));
	        return;
	    }
		PatientMapInfoController.Create (_config);
	}
}
