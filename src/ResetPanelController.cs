/*
 * Runs the account reset flow. The confirm button stays hidden until the input label reads "yes"
 * in any letter case. Clicking it asks for a second confirmation, and only then is command 20014
 * sent, after hospital AI is stopped. On success an info dialog is shown, and the local managers
 * are cleared and the player logged out only when that dialog is dismissed. NetEvening blocks
 * repeat sends until success is dismissed or the request fails.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class ResetPanelController : MonoBehaviour {
	private const string PREFAB_PATH = "GuiPrefab/Setting/Panel_Reset";
	private bool NetEvening = false;
	
	public UILabel mInputValue = null;
	public UILabel mTitle = null;
	public UILabel mContent = null;
	public UILabel mTipTitle = null;
	public UILabel mTipContent = null;
	public UIInput mUIInput = null;
	public GameObject mConfirmBtn = null;
	
	public static ResetPanelController Create() {
		GameObject prefab = Object.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
		NGUIUtility.SetParent(prefab, UIManager.GetInstance().GetUIAnchor());
		ResetPanelController handler = prefab.GetComponent<ResetPanelController>();
		handler.Init();
		return handler;
	}
	
	private void Init() {
		mTitle.text		= GetText("reset_game");
		mContent.text	= GetText("reset_content");
		mTipTitle.text	= GetText("reset_tip_title");
		mTipContent.text = GetText("reset_tip_2");
		mConfirmBtn.GetComponentInChildren<UILabel>().text = GetText("confirm_lab");
		// Runs once before the change listener is registered, so the button starts in the right
		// state; "YES" enables it, but "yes " with a trailing space does not.
		OnCheckBtn();
		EventDelegate.Add(mUIInput.onChange,OnCheckBtn);
		UIEventListener.Get(mConfirmBtn).onClick = OnReset;
	}
	
	private void OnReset(GameObject go) {
		ConfirmDlg.CreateTitleDlg(GetText("reset_game"), GetText("cant_back"),
			CallReset, null, String.Empty, String.Empty, false);
	}
	
	private void CallReset(GameObject noUse) {
		if(NetEvening) {
			return;	
		}
		NetEvening = true;
		
		if(VirtualHospitalManagerSystem.HospitalManagerSystem.instance != null) {
			VirtualHospitalManagerSystem.HospitalManagerSystem.instance.StopAllAI();
		}
		
		SocketNetCommand command = new SocketNetCommand((short)20014, RealReset, Fail);
		SocketDelayManager.Instance.SendDelay(command, true);
	}
	
	private void RealReset(JsonValue json) {
		BasicWidgetFactory.GetInstance().CreateInfoDlg(ResetSuccess, GetText("reset_success"));
	}

	private void ResetSuccess(GameObject noUse) {
		BJDebug.Log("----------------------------重置成功");
		NetEvening = false;
		// Local user state is cleared in these managers before Logout, so cached overview,
		// message, donation and building data do not carry into the next session.
		OverviewManager.GetInstance().ResetUser();
		MsgRecord.GetInstance().ResetUser();
		MsgRecordDonate.GetInstance().ResetUser();
		BuildingManager.GetInstance().Clear();
		OverviewManager.GetInstance().ClearNewPatientInfo();
		HTSceneManager.GetInstance().Logout();
	}
	
	private void Fail(JsonValue json) {
		NetEvening = false;
		// The server status code picks the message key, so sc 7 shows the text stored under
		// "server_sc_7".
		int sc = json.Get("sc").GetInt();	
		ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"),
			GetText("server_sc_" + sc), null, null, String.Empty, String.Empty, false);
	}

	private void OnCheckBtn() {
		// On each input change this reads the label's text, not mUIInput's value.
		bool isOpen = mInputValue.text.ToLower() == "yes";
		mConfirmBtn.SetActive(isOpen);
	}

	private string GetText(string key) {
		return LanguageManager.GetInstance().GetText(key);
	}
}
