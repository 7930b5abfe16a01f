/*
 * Shows a login choice panel and hands the chosen method to SessionManager, MobileSDK or
 * GamePlatform. Awake picks which buttons are visible by platform and binds each button to a
 * handler, and every handler ends by calling End on the panel's UIComponent.
 */
using UnityEngine;
using Newtonsoft.Json;

[RequireComponent(typeof(UIComponent))]
public class UserLoginController : MonoBehaviour {
	public UILabel title;
	public GameObject quickLoginBtn;
	public UILabel quickLoginBtnLab;
	public GameObject facebookBtn;
	public GameObject gameCenterBtn;
	public GameObject gameServiceBtn;
	public GameObject weixinBtn;
	public GameObject qqBtn;
	public GameObject closeGo;

	private UIComponent mRoot;

	public static UserLoginController Create() {
		GameObject go = Instantiate(Resources.Load("Base/UserLoginPanel")) as GameObject;
		// Returns null if the loaded prefab has no UserLoginController on its root.
		UserLoginController controller = go.GetComponent<UserLoginController>();
		return controller;
	}

	private void Awake() {
		mRoot = gameObject.GetComponent<UIComponent>();

		title.text = LanguageManager.GetInstance().GetText("choose_login_way");
		// YYB shows only the weixin and QQ buttons. Elsewhere QQ is hidden, facebook and
		// gameService are shown, gameCenter is hidden, and weixin is shown only for TapTap.
		if (GamePlatform.GetInstance().IsYYB()) {
			quickLoginBtn.SetActive(false);
			facebookBtn.SetActive(false);
			gameCenterBtn.SetActive(false);
			gameServiceBtn.SetActive(false);

			weixinBtn.SetActive(true);
			qqBtn.SetActive(true);
		} else {
			qqBtn.SetActive(false);

			if (LanguageManager.GetInstance().IsEnglish) {
				// English text gets a smaller font, 24 against 30.
				quickLoginBtnLab.fontSize = 24;
			} else {
				quickLoginBtnLab.fontSize = 30;
			}
			quickLoginBtnLab.text = LanguageManager.GetInstance().GetText("quick_login_lab");

			NGUITools.SetActive(facebookBtn, true);
			NGUITools.SetActive(gameServiceBtn, true);
			NGUITools.SetActive(gameCenterBtn, false);

			NGUITools.SetActive(weixinBtn, GamePlatform.GetInstance().GetPlatformType() == PlatformType.TapTap);
		}

		UIEventListener.Get(quickLoginBtn).onClick = OnQuickLogin;
		UIEventListener.Get(weixinBtn).onClick = OnWeixin;
		UIEventListener.Get(facebookBtn).onClick = OnFacebook;
		// The gameService and gameCenter buttons both run OnGameCenter.
		UIEventListener.Get(gameServiceBtn).onClick = OnGameCenter;
		UIEventListener.Get(gameCenterBtn).onClick = OnGameCenter;
		UIEventListener.Get(qqBtn).onClick = OnQQLogin;
		UIEventListener.Get(closeGo).onClick = OnClose;
	}

	private void OnQuickLogin(GameObject go) {
		QuickPlayerBuilder builder = new QuickPlayerBuilder();
		SessionManager.GetInstance().SetThirdId(builder.GetID());
		SessionManager.GetInstance().SetAccountType(105);

		// Unity's object test is false when LoginManager has no live instance, and then the state
		// change is skipped.
		if (LoginManager.GetInstance()) {
			LoginManager.GetInstance().UpdateState(LoginState.AccountLoginFinish);
		}

		End();
	}

	private void OnQQLogin(GameObject go) {
		MobileSDK.InitSDK(214);
		MobileSDK.Login ();

		End();
	}

	private void OnWeixin(GameObject go) {
		// The SDK id passed for weixin depends on whether the platform is YYB.
		if (GamePlatform.GetInstance().IsYYB()) {
			MobileSDK.InitSDK(215);
		} else {
			MobileSDK.InitSDK(108);
		}
		MobileSDK.Login ();

		End();
	}

	private void OnFacebook(GameObject go) {
		MobileSDK.InitSDK(102);
		MobileSDK.Login();
		End();
	}

	private void OnGameCenter(GameObject go) {
		GamePlatform.GetInstance().LoginGameCenter();

		End();
	}

	private void OnClose(GameObject go) {
		// Closing also moves the login state to AccountLoginFinish, without setting a third id or
		// an account type.
		if (LoginManager.GetInstance()) {
			LoginManager.GetInstance().UpdateState(LoginState.AccountLoginFinish);
		}

		End();
	}

	public void End() {
		mRoot.End();
	}
}
