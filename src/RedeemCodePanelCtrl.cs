/*
 * Shows a redeem-code panel that sends the entered code to the server and reports the result. Init
 * sets the labels and wires the confirm button. OnConfirm sends command 21803 with the trimmed
 * code. On success the returned currency is applied and the input is cleared. On failure, status
 * codes 8501, 8502 and 8503 map to tips.
 */
using UnityEngine;

public class RedeemCodePanelCtrl : MonoBehaviour {
	private const string GUI_PATH = "GuiPrefab/Panel_RedeemCode";
	
	public UILabel title;
	public UILabel tipContent;
	public UIInput input;
	public GameObject confirmBtn;
	public UILabel confirmBtnLab;

	public static RedeemCodePanelCtrl Create()
	{
		GameObject go = Instantiate(Resources.Load(GUI_PATH)) as GameObject;
		RedeemCodePanelCtrl panel = go.GetComponent<RedeemCodePanelCtrl>();
		panel.Init();
		
		return panel;
	}
	
	private void Init()
	{
		title.text = LanguageManager.GetInstance().GetText("redeem_gift");
		tipContent.text = LanguageManager.GetInstance().GetText("redeem_code_input_tip");
		confirmBtnLab.text = LanguageManager.GetInstance().GetText("dialog_button_enter");
		UIEventListener.Get(confirmBtn).onClick = OnConfirm;
	}
	
	///确定
	private void OnConfirm(GameObject go)
	{
		string code = input.value.Trim();
		// A code that is empty or only whitespace sends nothing.
		if(code == string.Empty){
			return;
		}
		SocketNetCommand command = new SocketNetCommand(21803, OnRedeemSuccess, OnRedeemFail);
        command.AddField("code", code);
        SocketDelayManager.Instance.SendDelay(command);
	}

	private void OnRedeemSuccess(JsonValue json)
	{
		KnapsackManager.GetInstance().ProcessCurrency(json);

		// The input is cleared only on success, so a rejected code stays in the box for editing.
		input.value = string.Empty;
	}

	private void OnRedeemFail(JsonValue json)
	{
		int sc = json.Get("sc").GetInt();
		// Status codes other than these three show no message.
		if(sc == 8501){
			WeakTip.CreateTip(LanguageManager.GetInstance().GetText("dialog_cd_key_invalid"));
		}
		else if(sc == 8502){
			WeakTip.CreateTip(LanguageManager.GetInstance().GetText("dialog_cd_key_used"));
		}
		else if(sc == 8503){
			WeakTip.CreateTip(LanguageManager.GetInstance().GetText("dialog_cd_key_limit"));
		}
	}
}
