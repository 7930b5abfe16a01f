/*
 * Popup for the first-link reward of a social account, with two states. Before linking it shows a
 * link button that calls the delegate passed to Create; after linking it shows a claim button that
 * requests the reward from the server. Both states show the icon and amount of the first item in
 * the configured fbLoginReward. Whether the claim succeeds or fails, the first-login-reward flag
 * is cleared and the panel closes.
 */
using UnityEngine;

public class LoginFbRewardPanelController: MonoBehaviour
{
	public const string GUI_PATH = "GuiPrefab/Panel_LoginFBReward";

	public UILabel title;

	public GameObject loginObj;

	public GameObject connectedObj;
	public UILabel connectedTip;
    public UILabel connectedRewardNum;


	public GameObject getBtn;
	public UILabel getBtnLab;
	public UILabel rewardTipLab;
	public UILabel rewardNum;
	public UISprite rewardIcon;

	public UISprite getRewardIcon;
	public UILabel gotRewardTipLab;

	public GameObject closeBtn;
	public GameObject closeZone;

	/// <summary>
	/// May be null; ClickLinkBtn checks before calling it.
	/// </summary>
	private SystemDelegate.VoidDelegate fbLoginDel;

	public static LoginFbRewardPanelController Create(SystemDelegate.VoidDelegate fbLoginDel_ = null,bool isLogin = false)
	{
		GameObject obj = UnityEngine.Object.Instantiate(Resources.Load(GUI_PATH)) as GameObject;
		LoginFbRewardPanelController panel = obj.GetComponent<LoginFbRewardPanelController>();
		panel.fbLoginDel = fbLoginDel_;
		panel.Init(isLogin);
		return panel;
	}

	void Init(bool isLogin)
	{
		KnapsackItem item = GlobalConfig.GetInstance().fbLoginReward.GetItems()[0];
        // The icon sprite is named by the item type's integer value, shared by the unlinked and
        // linked views.
        getRewardIcon.spriteName = rewardIcon.spriteName = ((int)item.type).ToString();
        connectedRewardNum.text = rewardNum.text = item.num.ToString(); 
		Refresh(isLogin);
	}

	public void Refresh(bool isLogin)
	{
		// Close and backdrop handlers are wired only in the unlinked state; on China servers the
		// reward text key is swapped.
		if (!isLogin)
		{
			title.text = LanguageManager.GetInstance().GetText("first_login_fb_title");
			loginObj.SetActive(true);
			connectedObj.SetActive(false);

			getBtnLab.text = LanguageManager.GetInstance().GetText("facebook_link");
			rewardTipLab.text = LanguageManager.GetInstance().GetText("first_connect_fb_reward_tip");
            if(SessionManager.GetInstance().IsChinaServer())
            {
                rewardTipLab.text = LanguageManager.GetInstance().GetText("first_connect_weixin_reward_tip");
            }
			UIEventListener.Get(getBtn).onClick = ClickLinkBtn;
			UIEventListener.Get(closeBtn).onClick = End;
			UIEventListener.Get(closeZone).onClick = End;
		}
		else
		{
			loginObj.SetActive(false);
			connectedObj.SetActive(true);
			title.text = LanguageManager.GetInstance().GetText("first_connected_fb_reward_title");
            if(SessionManager.GetInstance().IsChinaServer())
            {
                title.text = LanguageManager.GetInstance().GetText("first_connected_weixin_reward_title");
            }
			connectedTip.text = LanguageManager.GetInstance().GetText("first_connected_fb_tip");
			getBtnLab.text = LanguageManager.GetInstance().GetText("get_btn_lab");
			gotRewardTipLab.text = LanguageManager.GetInstance().GetText("first_conn_fb_got_reward_tip");
			UIEventListener.Get(getBtn).onClick = ClickGetBtn;
		}
	}

	void ClickLinkBtn(GameObject go)
	{
		if(fbLoginDel != null)
		{
			fbLoginDel();
		}
	}

	void ClickGetBtn(GameObject go)
	{
		// Reward claim request; the reply is routed to GetSuccess or GetFail.
		SocketNetCommand sc = new SocketNetCommand(20017, GetSuccess, GetFail);
		SocketDelayManager.Instance.SendDelay(sc,true);
	}

	void GetSuccess(JsonValue json)
	{
		KnapsackManager.GetInstance().ProcessCurrency(json, true);
        SocialManager.GetInstance().SetFirstLoginReward(false);
		End(null);
	}

	void GetFail(JsonValue json)
	{
        SocialManager.GetInstance().SetFirstLoginReward(false);
		int sc = json.Get("sc").GetInt();
		// The message key is built from the server status code: for example sc 5 looks up
		// "server_sc_5".
		ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc), null, null, string.Empty, string.Empty, false);
        End(null);
	}

	void End(GameObject go)
	{
		GetComponent<UIComponent>().End();
	}


	string GetText(string key)
	{
		return LanguageManager.GetInstance().GetText(key);
	}

}
