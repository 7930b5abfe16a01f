/*
 * Shows the message log, with patient and hospital tabs over one shared endless list. Init sets
 * the static instance, takes the record lists from MsgRecord, localizes labels, subscribes to
 * toggle and notification events and builds the list. One frame later it selects the tab whose
 * new-message tip is lit, preferring patient. Selecting a tab clears its tip, switches mSelectMod
 * and repositions the list. OnDestroy saves records and removes the listeners.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LogPanelController : MonoBehaviour {
	private const string PREFAB_PATH = "GuiPrefab/Log/Panel_Log";
	public UIGrid mParent;
	public GameObject mChild;
	public UIToggle mPatientTog;
	public UIToggle mHospitalTog;
	public UIToggle mShowWindowTog;
	public UILabel mShowWindowLab;
	public UIEndlessList mEndLess;
	public GameObject hospitalTip;
	public GameObject patientTip;
	public GameObject LogNoneTip;

	private static LogPanelController instance;
	/// <summary>
	/// Stored on MsgRecord rather than on the panel, so the setting outlives the panel.
	/// </summary>
	private bool showWindow{ get { return MsgRecord.GetInstance ().mShowWindow; } set { MsgRecord.GetInstance ().mShowWindow = value; } }
	private RecordType mSelectMod;
	private List<MsgRecordItem> mHospitalRecord = new List<MsgRecordItem>();
	private List<MsgRecordItem> mPatientRecord = new List<MsgRecordItem>();
	private List<LogItemController> mLogItemList = new List<LogItemController> ();

	public static LogPanelController GetInstance(){
		return instance;
	}

	public static LogPanelController Create() {
		GameObject go = (GameObject)Instantiate (Resources.Load (PREFAB_PATH));
		NGUIUtility.SetParent (go, UIManager.GetInstance ().GetUIAnchor ());
		var script = go.GetComponent<LogPanelController> ();
		script.Init ();
		return script;
	}

	public void Init () {
		instance = this;
		mChild.SetActive (false);
		hospitalTip.SetActive (MsgCenter.GetInstance ().HasNewHospitalMsg ());
		patientTip.SetActive (MsgCenter.GetInstance ().HasNewPatientMsg ());
		// These are the same list objects MsgRecord holds, so records added there appear on the
		// next RefreshChild.
		mHospitalRecord = MsgRecord.GetInstance ().mBobiRecord;
		mPatientRecord = MsgRecord.GetInstance ().mPatientRecord;
		var patientlab = mPatientTog.GetComponentsInChildren<UILabel> (true);
		var hospitallab = mHospitalTog.GetComponentsInChildren<UILabel> (true);
		// The first two labels under each toggle, inactive ones included, receive the same text,
		// so each toggle needs at least two labels.
		patientlab [0].text = patientlab [1].text = GetText ("log_patient");
		hospitallab [0].text = hospitallab [1].text = GetText ("log_hospital");
		LogNoneTip.GetComponent<UILabel> ().text = GetText ("log_none_tip");
		mShowWindowLab.text = GetText ("log_show");

		// The toggle is inverted: checked means log windows are not shown.
		mShowWindowTog.value = !showWindow;

		EventDelegate.Add (mPatientTog.onChange, OnPatient);
		EventDelegate.Add (mHospitalTog.onChange, OnHospital);
		EventDelegate.Add (mShowWindowTog.onChange, OnChangeShow);
		EventNotificationCenter.GetInstance().AddListener("patient_log", RefreshChild);
		EventNotificationCenter.GetInstance().AddListener("hospital_log", RefreshChild);
		InitChild ();
		// Tab selection waits one frame. Setting a toggle then fires OnPatient or OnHospital,
		// which clears that tab's tip.
		StartCoroutine (NextFrame ());
	}

	private IEnumerator NextFrame(){
		yield return 1;
		if (patientTip.activeSelf) {
			mPatientTog.value = true;
		} else if (hospitalTip.activeSelf) {
			mHospitalTog.value = true;
		} else {
			mPatientTog.value = true;
		}
	}

	/// <summary>
	/// Runs before any tab is chosen, so mSelectMod still holds its default enum value here.
	/// </summary>
	private void InitChild() {
		LogNoneTip.SetActive ((mSelectMod == RecordType.isHospital && mHospitalRecord.Count == 0)
			|| (mSelectMod == RecordType.isPatient && mPatientRecord.Count == 0));
		mEndLess.Init(OnInitializeItem,
            mSelectMod == RecordType.isHospital ? mHospitalRecord.Count : mPatientRecord.Count);
	}

    void OnInitializeItem(GameObject itemObj, int realIndex)
    {
		// During a guide, rows are left unfilled.
		if (!GuideManager.GetInstance ().IsGuiding ()) {
			var item = itemObj.GetComponent<LogItemController> ();
			if (mSelectMod == RecordType.isHospital) {
				item.Init (mHospitalRecord [realIndex]);
			} else {
				item.Init (mPatientRecord [realIndex]);
			}
		}
    }






	/// <summary>
	/// onChange fires on both select and deselect; only the newly selected tab acts.
	/// </summary>
	private void OnPatient() {
		if (mPatientTog.value) {
			patientTip.SetActive(false);
			MsgCenter.GetInstance().SetNoNewPatientMsg();
			mSelectMod = RecordType.isPatient;
			RefreshChild();
		}
	}

	private void OnHospital() {
		if (mHospitalTog.value) {
			hospitalTip.SetActive(false);
			MsgCenter.GetInstance().SetNoNewHospitalLog();
			mSelectMod = RecordType.isHospital;
			RefreshChild();
		}
	}
	
	private void OnChangeShow() {
		showWindow = !mShowWindowTog.value;
	}

	private void RefreshChild() {
		LogNoneTip.SetActive ((mSelectMod == RecordType.isHospital && mHospitalRecord.Count == 0)
			|| (mSelectMod == RecordType.isPatient && mPatientRecord.Count == 0));
        // Uses the same empty-state rule as InitChild and passes the active tab's record count to
        // the list.
        mEndLess.Reposition(mSelectMod == RecordType.isHospital ? mHospitalRecord.Count : mPatientRecord.Count);
    }

	string GetText (string key){
		return LanguageManager.GetInstance ().GetText (key);
	}

	void OnDestroy() {
		MsgRecord.GetInstance ().SaveRecord ();
		// The log tip is stopped only when showing windows is turned off.
		if (!showWindow) {
			TipManager.GetInstance ().StopLogTip ();
		}
		// These removals match the two AddListener calls in Init; without them, the notification
		// center would keep calling RefreshChild on this destroyed panel.
		EventNotificationCenter.GetInstance().RemoveListener("patient_log", RefreshChild);
		EventNotificationCenter.GetInstance().RemoveListener("hospital_log", RefreshChild);
	}
}
