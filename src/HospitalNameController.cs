/*
 * Runs the player-name entry panel. Create loads the prefab, parents it under the UI anchor and
 * calls Init, which pre-fills the input and wires input edits to RefreshBtn and the confirm button
 * to OnConfirmName. Confirming validates the trimmed text with CheckName. During a guide the name
 * is sent at once; otherwise a diamond-cost confirmation dialog comes first. CallSaveName sends
 * command 20012, and the success callback stores the name and ends the panel. oldInput and oldTip
 * carry the last checked name and its error message between CheckName, Fail and OnConfirmName.
 */
using System;
using UnityEngine;

public class HospitalNameController : MonoBehaviour
{
	public GameObject mPanel;
	public GameObject mConfirmBtn;
	public UILabel mNameDefault;
	public UIInput mNameValue;
	public UILabel mTalkLab;

	private string oldInput;
	private string oldTip;
	/// <summary>
	/// Panel position used outside a guide; during a guide Init moves the panel to (0, -36, 0) and
	/// hides the talk label instead.
	/// </summary>
	Vector3 targetPos = new Vector3 (0, -181, 0);

	/// <summary>
	/// Set while a name-change request is in flight so repeated confirms don't send a second
	/// request; both the success and failure callbacks clear it.
	/// </summary>
	private bool NetEvening = false;
	private const string comfirBtn = "Button-green";
	private const string comfirGrayBtn = "Button-gray";

	public static HospitalNameController Create() {
		GameObject go = Instantiate (Resources.Load ("GuiPrefab/Panel_HospitalName")) as GameObject;
		NGUIUtility.SetParent (go, UIManager.GetInstance ().GetUIAnchor ());
		var ctrl = go.GetComponent<HospitalNameController> ();
		ctrl.Init ();
		return ctrl;
	}

	private void Init() {
		if (PlayerInfo.GetInstance ().GetName () == string.Empty) {
			mNameDefault.text = GetText ("input_default");
		} else {
			string lastName = PlayerInfo.GetInstance ().GetName ();
			mNameDefault.text = lastName;
			mNameValue.value = lastName;
		}

		EventDelegate.Add (mNameValue.onChange, RefreshBtn);
		UIEventListener.Get (mConfirmBtn).onClick = OnConfirmName;

		if (!GuideManager.GetInstance ().IsGuiding ()) {
			mPanel.transform.localPosition = targetPos;
			mTalkLab.gameObject.SetActive (true);
			mTalkLab.text = GetText ("input_talk_content");
		} else {
			mPanel.transform.localPosition = new Vector3 (0, -36, 0);
			mTalkLab.gameObject.SetActive (false);
		}
		RefreshBtn ();
	}

	void RefreshBtn() {
		// Only leading whitespace is dropped while typing; CheckName trims both ends when
		// confirming.
		mNameValue.value = mNameValue.value.TrimStart ();
		// The button is greyed and its collider disabled only when the text is non-empty and
		// equals the current name. For example, with current name "Ann", typing "Ann" blocks
		// confirming. An empty input leaves the button enabled so CheckName can show the
		// empty-name tip.
		bool mIsNone = !string.IsNullOrEmpty (mNameValue.value) 
			&& mNameValue.value == PlayerInfo.GetInstance ().GetName ();
		mConfirmBtn.GetComponent<UISprite> ().spriteName = mIsNone ? comfirGrayBtn : comfirBtn;
		mConfirmBtn.GetComponent<BoxCollider> ().enabled = !mIsNone;
	}

	private void OnConfirmName(GameObject go)
	{
		if (!CheckName())
			return;

		if (GuideManager.GetInstance ().IsGuiding ()) {
			CallSaveName ();
		} else {
			ConfirmDlg.CreateTitleCostDlg (GetText ("change_name"),
				GetText ("change_name_cost"),
				new KnapsackItem(KnapsackType.Diamond, GlobalConfig.GetInstance().refreshPlayerNameMoneyNum),
				(GameObject g) => {
					CallSaveName ();
				});
			// Drops any tip left over from an earlier name, so the only tip CheckName can replay
			// for this name is one a later Fail sets.
			oldTip = string.Empty;
		}
	}

	private void CallSaveName() {
		if (NetEvening)
			return;
		NetEvening = true;
		SocketNetCommand cmd = new SocketNetCommand((short)20012, ChangeNameSuccess, Fail);
		// oldInput is the trimmed name CheckName last accepted, so the value sent is the validated
		// one rather than the live input text.
		cmd.AddField("name", oldInput);
		SocketDelayManager.Instance.SendDelay(cmd);
	}

	private void ChangeNameSuccess(JsonValue json) {
		NetEvening = false;
		PlayerInfo.GetInstance ().SetName (oldInput);
		KnapsackManager.GetInstance().ProcessCurrency(json, true);
		WeakTip.CreateTip(TipOffset.Bottom, GetText("success_name"));
		OnEnd();
	}

	private void OnEnd() {
		gameObject.GetComponent<UIComponent>().End();
	}

	private void Fail(JsonValue json) {
		NetEvening = false;
		// The server's "sc" code picks the localized key "server_sc_<code>". Keeping the message
		// in oldTip lets CheckName replay it if the same name is confirmed again without edits.
		int sc = json.Get("sc").GetInt();
		oldTip = GetText("server_sc_" + sc);
		WeakTip.CreateTip(oldTip);
	}

	string GetText (string key)
	{
		return LanguageManager.GetInstance ().GetText (key);
	}

	bool CheckName() {
		mNameValue.value = mNameValue.value.Trim ();
		string inputName = mNameValue.value;

		// Resubmitting an unchanged name that already produced a tip just shows that tip again,
		// without re-checking or sending anything.
		if (oldInput == inputName
			&& !string.IsNullOrEmpty(oldTip)) {
			WeakTip.CreateTip (oldTip);
			return false;
		}
		oldInput = inputName;
		if (string.IsNullOrEmpty (inputName)) {
			oldTip = GetText("content_cant_empty");
			WeakTip.CreateTip(oldTip);
			return false;
		}

		// Length comes from BJUtility.GetStringCharacterLength rather than string.Length. The
		// range 4 to 14 is inclusive, so 3 or 15 fails.
		int length = BJUtility.GetStringCharacterLength (inputName);
		if (length < 4 || length > 14) {
			oldTip = GetText ("content_length_limit");
			WeakTip.CreateTip (oldTip);
			return false;
		}
		return true;
	}
}
