/*
 * Fills one log row from a MsgRecordItem. Patient records set result, reason, analysis, time and
 * icon on the patient panel; any other record type sets only result and time on the hospital
 * panel. SetMod then shows the panel that matches the record type and activates the row.
 */
using UnityEngine;

public class LogItemController : MonoBehaviour {
	public GameObject patientPanel;
	public UILabel mPatientResult;
	public UILabel mPatientReason;
	public UILabel mPatientAnalysis;
	public UILabel mPatientTime;
	public UISprite mPatientIcon;
	public GameObject hospitalPanel;
	public UILabel mHospitalResult;
	public UILabel mHospitalTime;

	private MsgRecordItem mData;

	public void Init(MsgRecordItem data) {
		mData = data;
		if (mData.type_ == RecordType.isPatient) {
			mPatientResult.text = mData.GetResult ();
			mPatientReason.text = mData.GetReason ();
			mPatientAnalysis.text = mData.GetAnalysis();
			mPatientTime.text = Timer.GetRecordTimes (mData.operaTime_);
			// Pixel-perfect sizing resets the icon's size, so the saved x scale is multiplied back
			// to keep the prefab's scale.
			float scale = mPatientIcon.transform.localScale.x;
			mPatientIcon.spriteName = mData.mIcon;
			mPatientIcon.MakePixelPerfect ();
			mPatientIcon.transform.localScale *= scale;
		} else {
			mHospitalResult.text = mData.GetResult ();
			mHospitalTime.text = Timer.GetRecordTimes (mData.operaTime_);
		}
		SetMod (mData.type_);
	}

	public void SetMod(RecordType mod) {
		// A type that is neither patient nor hospital leaves both panels hidden.
		patientPanel.SetActive (mod == RecordType.isPatient);
		hospitalPanel.SetActive (mod == RecordType.isHospital);
		gameObject.SetActive (true);
	}

	string GetText (string key){
		return LanguageManager.GetInstance ().GetText (key);
	}
}
