/*
 * Shows a patient's thank-you letter with two reward choices, the first and second items of its
 * reward info. Picking one sends socket command 22311 with the letter id and the chosen item's
 * type, and NetEvening blocks further clicks until the server replies. On success the currency
 * result is processed, "msg_center_destroy" is broadcast with the thank index, and the dialog
 * ends. On failure a dialog shows the server code's text and the letter stays open.
 */
using UnityEngine;

public class MsgThanks : MonoBehaviour
{
	private const string PREFAB_PATH = "GuiPrefab/MsgCenter/MsgThanks";
	
	public UILabel mTalkContent;
	
	public UILabel mContent;
	
	public UILabel mOr;
	
	public UISprite mPatientIcon;
	
	public GameObject mCoinBtn;
	
	public GameObject mExpBtn;
	
	private string mKey;
	
	private int mConfigId;
	
	private int mThankIndex;
	
	private ThanksLetterInfo mInfo;
	
	/// <summary>
	/// Set while a claim request is pending so a double click cannot send twice. Both SuccessGet
	/// and Fail clear it.
	/// </summary>
	private bool NetEvening = false;
	
	public static MsgThanks Create(ThanksLetterInfo info, int thankIndex)
	{
		GameObject obj = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
		NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
		
		MsgThanks item = obj.GetComponent<MsgThanks>();
		item.Init(info, thankIndex);
		return item;
	}
	
	private void Init(ThanksLetterInfo info, int thankIndex)
	{
		mKey = MsgEvent.LetterOfThans;
		mInfo = info;
		mThankIndex = thankIndex;
		
		// The sprite name is the patient config id, so the atlas needs one sprite per patient id.
		mPatientIcon.spriteName = mInfo.patientConfigId + string.Empty;
		mPatientIcon.MakePixelPerfect();
		
		mContent.text = GetText("msg_thanks_content");
		mTalkContent.text = GetText("disease_thank_" + mInfo.patientConfigId);
		mOr.text = GetText("msg_thanks_or");
		// This requires the reward to hold at least two items: index 0 feeds the coin button and
		// index 1 the exp button.
		mCoinBtn.GetComponent<KnapsackItemController>().Refresh(mInfo.rewardInfo.GetItems()[0],0, false);
		mExpBtn.GetComponent<KnapsackItemController>().Refresh(mInfo.rewardInfo.GetItems()[1],0, false);
		
		UIEventListener.Get(mCoinBtn).onClick = OnGetCoin;
		UIEventListener.Get(mExpBtn).onClick = OnGetExp;
	}
	
	private string GetText(string key)
	{
		return LanguageManager.GetInstance().GetText(key);
	}
	
	private void OnGetCoin(GameObject go)
	{
		if(NetEvening) return;
		NetEvening = true;
		
		SocketNetCommand cmd = new SocketNetCommand((short)22311
,SuccessGet,Fail);
		cmd.AddField("letterId", mInfo.id);
		cmd.AddField("type", (int)(mInfo.rewardInfo.GetItems()[0].type));
		SocketDelayManager.Instance.SendDelay(cmd, true);
		EventNotificationCenter.GetInstance().Broadcast("msg_center_destroy", mKey, mThankIndex+string.Empty);
	}
	private void SuccessGet(JsonValue json) {
		NetEvening = false;
		KnapsackManager.GetInstance().ProcessCurrency(json, true);
		EventNotificationCenter.GetInstance().Broadcast("msg_center_destroy", mKey, mThankIndex+string.Empty);
		gameObject.GetComponent<UIComponent>().End();
	}
	private void Fail(JsonValue json) {
		NetEvening = false;
		// The reply's "sc" code picks the message key, so sc 5 shows the text for "server_sc_5".
		int sc = json.Get("sc").GetInt();
		ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc),null, null);
	}
	
	private void OnGetExp(GameObject go)
	{
		if(NetEvening) return;
		NetEvening = true;
		
		SocketNetCommand cmd = new SocketNetCommand((short)22311
,SuccessGet,Fail);
		cmd.AddField("letterId", mInfo.id);
		cmd.AddField("type", (int)(mInfo.rewardInfo.GetItems()[1].type));
		SocketDelayManager.Instance.SendDelay(cmd, true);
	}
}
