/*
 * Shows a popup telling the player that a patient cannot be treated, either because a needed
 * science level is missing or because a needed department is not built, with one button to wait or
 * learn and one to kick the patient out. Create instantiates the prefab and Init fills the labels
 * through MsgNormalInfo, wires both buttons and subscribes to patient and building events. Each
 * way out, whether a button press or the patient leaving, being kicked out or the building
 * completing, ends in OnEnd. Button presses also broadcast msg_center_destroy, so
 * MsgPanelController drops its matching list item.
 */
using UnityEngine;
using QuavaNix;
using DG.Tweening;

public class MsgNormal : MonoBehaviour
{

	/// <summary>
	/// Create loads this prefab and calls GetComponent&lt;MsgNormal&gt; on it without a null check,
	/// so the prefab must carry this component.
	/// </summary>
	private const string PREFAB_PATH = "GuiPrefab/MsgCenter/MsgNormal";

	public UILabel mContent;
	public GameObject mWaitBtn;
	public GameObject mKickOutBtn;

	/// <summary>
	/// Set only by Init. mType picks the text builder and the key format CloseBroadcast sends. The
	/// science fields matter only for NoScience and arrive as -1 when Create's defaults are used.
	/// </summary>
	string mType;
	QuavaNixPatient mInfo;
	int mScienceId;
	int mScienceLv;

	/// <summary>
	/// itemCtr is the list item that opened the popup. Init needs it only to clear a NoDepartment
	/// item that turns out to be stale.
	/// </summary>
	public static MsgNormal Create (string type, QuavaNixPatient info, MsgItemControl itemCtr = null, int science = -1, int scienceLv = -1)
	{
		GameObject obj = GameObject.Instantiate (Resources.Load (PREFAB_PATH)) as GameObject;

		NGUIUtility.SetParent (obj, UIManager.GetInstance ().GetUIAnchor ());

		MsgNormal normal = obj.GetComponent<MsgNormal> ();

		normal.Init (type, info, itemCtr, science, scienceLv);

		return normal;
	}

	private void Init (string type, QuavaNixPatient info, MsgItemControl itemCtr, int science, int scienceLv)
	{
		mInfo = info;
		mType = type;
		mScienceId = science;
		mScienceLv = scienceLv;

		MsgNormalInfo normalInfo = new MsgNormalInfo ();

		// For any type other than these two, normalInfo's strings stay unset before they are
		// copied to the labels.
		if (type == MsgEvent.NoScience) {
			normalInfo.InitByScience (mInfo.data.config.id, science, scienceLv);
		} else if (type == MsgEvent.NoDepartment) {

			QuavaNixObjType buildType = mInfo.currentProcess;

			// None means the patient no longer waits for any building, so the alert is stale. The
			// list item is cleared and the popup ends before any label is set or listener added.
			if (buildType == QuavaNixObjType.None) {
				if (itemCtr != null) {
					MsgPanelController.GetInstance ().ClearInvalidItem (MsgEvent.NoDepartment, itemCtr);
				}

				OnEnd ();
				return;
			}

			normalInfo.InitByDepatment (mInfo.data.config.id, (int)buildType);
		}

		mContent.text = normalInfo.content_;

		mWaitBtn.GetComponentInChildren<UILabel> ().text = normalInfo.btnWaitText;
		mKickOutBtn.GetComponentInChildren<UILabel> ().text = normalInfo.btnKickoutText;

		UIEventListener.Get (mWaitBtn).onClick = OnWait;
		UIEventListener.Get (mKickOutBtn).onClick = OnKickOut;

		// Each handler is removed before it is added, so running Init again on this object should
		// not leave a handler subscribed twice.
		EventNotificationCenter.GetInstance ().RemoveListener<QuavaNix.QuavaNixPatient> ("overview_leave", CallLeave);
		EventNotificationCenter.GetInstance ().RemoveListener<QuavaNix.QuavaNixPatient> ("overview_dead", CallLeave);
		EventNotificationCenter.GetInstance ().RemoveListener<QuavaNix.QuavaNixPatient> ("overview_cure_success", CallLeave);
		EventNotificationCenter.GetInstance ().RemoveListener<QuavaNix.QuavaNixPatient> ("overview_kick_out", CallLeave);
		EventNotificationCenter.GetInstance ().RemoveListener<QuavaNix.QuavaNixPatient> ("kick_out_patient", CallKickOutPatient);
		EventNotificationCenter.GetInstance ().RemoveListener<BuildingConfig> ("compelete_build", CallBuild);

		EventNotificationCenter.GetInstance ().AddListener<QuavaNix.QuavaNixPatient> ("overview_leave", CallLeave);
		EventNotificationCenter.GetInstance ().AddListener<QuavaNix.QuavaNixPatient> ("overview_dead", CallLeave);
		EventNotificationCenter.GetInstance ().AddListener<QuavaNix.QuavaNixPatient> ("overview_cure_success", CallLeave);
		EventNotificationCenter.GetInstance ().AddListener<QuavaNix.QuavaNixPatient> ("overview_kick_out", CallLeave);
		EventNotificationCenter.GetInstance ().AddListener<QuavaNix.QuavaNixPatient> ("kick_out_patient", CallKickOutPatient);
		EventNotificationCenter.GetInstance ().AddListener<BuildingConfig> ("compelete_build", CallBuild);
	}

	/// <summary>
	/// Compares the finished building's config id with the building the patient waits for. For
	/// example, currentProcess 12 closes the popup only when building 12 completes.
	/// </summary>
	private void CallBuild (BuildingConfig config)
	{
		if (config.id == (int)mInfo.currentProcess) {
			OnEnd ();
		}
	}

	/// <summary>
	/// Patients are compared by reference, so events for other patients leave this popup open.
	/// </summary>
	private void CallLeave (QuavaNixPatient info)
	{
		if (info == mInfo) {
			info.IHaveFoundMyTargetBuild ();
			OnEnd ();
		}
	}

	private void CallKickOutPatient (QuavaNixPatient info)
	{
		if (info == mInfo) {
			info.IHaveFoundMyTargetBuild ();
			OnEnd ();
		}
	}

	/// <summary>
	/// Every close path ends here, and it needs a UIComponent on the popup's own object.
	/// </summary>
	private void OnEnd ()
	{
		gameObject.GetComponent<UIComponent> ().End ();
	}

	/// <summary>
	/// For a NoScience alert the wait button opens the science screen before closing.
	/// </summary>
	private void OnWait (GameObject go)
	{
		if (mType == MsgEvent.NoScience) {
			ScienceController.Create ();
		}
		CloseBroadcast ();
		OnEnd ();
	}

	private void OnKickOut (GameObject go)
	{
		// The kick_out_patient listener comes off first, so a broadcast of that event for this
		// patient no longer reaches CallKickOutPatient and repeats the end of the popup.
		if (mInfo != null && mInfo.gameObject != null) {
			EventNotificationCenter.GetInstance ().RemoveListener<QuavaNix.QuavaNixPatient> ("kick_out_patient", CallKickOutPatient);
			mInfo.BeKickOut ();
		}

		CloseBroadcast ();
		OnEnd ();
	}

	/// <summary>
	/// The second argument must match MsgPanelController's inner key: a building id for
	/// NoDepartment, "scienceId_level" for NoScience (science 3 at level 2 gives "3_2"), or else
	/// the patient config id.
	/// </summary>
	private void CloseBroadcast ()
	{
		if (mType == MsgEvent.NoDepartment) {
			EventNotificationCenter.GetInstance ().Broadcast<string, string> ("msg_center_destroy", mType.ToString (), ((int)mInfo.currentProcess) + string.Empty);
		} else if (mType == MsgEvent.NoScience) {
			EventNotificationCenter.GetInstance ().Broadcast<string, string> ("msg_center_destroy", mType.ToString (), mScienceId + "_" + mScienceLv);
		} else {
			EventNotificationCenter.GetInstance ().Broadcast<string, string> ("msg_center_destroy", mType.ToString (), mInfo.data.config.id + string.Empty);
		}
	}

	/// <summary>
	/// Removes every listener registered in Init.
	/// </summary>
	void OnDestroy ()
	{
		EventNotificationCenter.GetInstance ().RemoveListener<QuavaNix.QuavaNixPatient> ("overview_leave", CallLeave);
		EventNotificationCenter.GetInstance ().RemoveListener<QuavaNix.QuavaNixPatient> ("overview_dead", CallLeave);
		EventNotificationCenter.GetInstance ().RemoveListener<QuavaNix.QuavaNixPatient> ("overview_cure_success", CallLeave);
		EventNotificationCenter.GetInstance ().RemoveListener<QuavaNix.QuavaNixPatient> ("overview_kick_out", CallLeave);
		EventNotificationCenter.GetInstance ().RemoveListener<QuavaNix.QuavaNixPatient> ("kick_out_patient", CallKickOutPatient);
		EventNotificationCenter.GetInstance ().RemoveListener<BuildingConfig> ("compelete_build", CallBuild);
	}

}

/// <summary>
/// Holds the popup's text, filled by one of its two Init methods from language keys.
/// </summary>
public class MsgNormalInfo
{
	public string content_;

	public string btnWaitText;
	public string btnKickoutText;

	public void InitByScience (int configId, int scienceId, int scienceLv)
	{
		string content = "msg_science";

		btnWaitText = GetText ("msg_science_learn");
		btnKickoutText = GetText ("msg_kick_out");

		string name = GlobalFormat.GetPatientName (configId, false);

		// The name, the level and the science name are passed in that order as format arguments 0,
		// 1 and 2 of the localized msg_science text.
		content_ = string.Format (GetText (content), name, scienceLv, GlobalFormat.GetScienceName (scienceId));
	}

	public void InitByDepatment (int patientId, int configId)
	{
		string content = "msg_depatment";

		btnWaitText = GetText ("msg_depatment_build");
		btnKickoutText = GetText ("msg_kick_out");

		string name = GlobalFormat.GetPatientName (patientId, false);

		string build = GlobalFormat.GetBuildingName (configId, false);

		// Here the format arguments are the patient name (0) and the building name (1).
		content_ = string.Format (GetText (content), name, build);
	}

	private string GetText (string key)
	{
		return LanguageManager.GetInstance ().GetText (key);
	}
}
