/*
 * Drives the login screen through a state machine: Init fills a dictionary with one StateAction
 * per LoginState and enters the Init state, Update forwards each frame to the active action, and
 * UpdateState swaps actions by calling OnExit on the old one and OnEnter on the new. Most button
 * handlers act only in the Idle state; OnStartGame then moves the machine to DorberioLogin.
 * OpenNotice fetches the announcement board over a socket, and the board opens by itself only when
 * its content hash changes. The intro animation starts once the board is skipped or dismissed. A
 * static instance set in Awake is returned by GetInstance.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class LoginManager : MonoBehaviour
{
	public GameObject fixButton;

	/// <summary>
	/// Server stored by SetSelectServer and returned by GetSelectServer. Starting the game checks
	/// the session's current server instead.
	/// </summary>
	private AreaServerInfo whichServer;

	public LanguageBasicTextPair fixGameBtnText;

	public LanguageBasicTextPair severSleBtnText;

	public LanguageBasicTextPair enterGameBtnText;

	public LanguageBasicTextPair otherEnterGameBtnText;

	public UILabel tipLab;

	/// <summary>
	/// Number of loading tips; it matches the upper bound ChangeTip passes to Random.Next.
	/// </summary>
	private const int TipCount = 10;

	public UILabel progressTxt;

	public UISlider progress;

	public GameObject loadObj;

	public GameObject alreadyLogin;

	public GameObject serverSelectBtn;

	public UILabel serverName;

	public Transform spineAnim;

	public Transform loginAnim;

	public TweenAlpha selectServerAnim;

	public TweenScale loginBtnAnim;

	public GameObject reloginBtn;

	public UILabel reloginTxt;

	public GameObject serverSelectObj;

	public UILabel serverPanelTitle;

	public UILabel serverNameLabel;

	public UILabel areaLabel;

	public GameObject preItem;

	/// <summary>
	/// The highlighted row in the server list. ServerItemController replaces it on click, so at
	/// most one row shows as selected.
	/// </summary>
	public ServerItemController currentItem;

	public UIGrid itemParent;

	private GameObject mAgainLogin;

	/// <summary>
	/// State last passed to UpdateState; IsIdleState and the button handlers read it.
	/// </summary>
	private LoginState currentState_;

	private StateAction currentStateAction_;

	/// <summary>
	/// Set in Awake; a second instance logs an error and then replaces the first.
	/// </summary>
	private static LoginManager instance_;

	private JsonValue json200Data;

	public GameObject mPlcard;

	public LanguageBasicTextPair plcardTitle;

	public UILabel plcardInfo;

	public GameObject plcardAnim;

	public GameObject plcardHide;

	public GameObject opnePlcard;

	public UILabel openPlcardLab;

	public GameObject pla1;

	public GameObject pla2;

	public GameObject serverEnterGameBtn;

	public GameObject switchBtn;

	public UILabel switchBtnLab;

	public UIGrid leftTopGrid;

	/// <summary>
	/// True only while InitPlacard has opened the board by itself, so OnHide starts the intro once
	/// when that board is closed.
	/// </summary>
	private bool isOpenPlacard;

	private Timer changeTipEventTime;

	private bool isRelogin;

	/// <summary>
	/// Set the first time the server panel opens, so the rows are built only once.
	/// </summary>
	private bool isCreated;

	private bool isLogining;

	private string mEmptyAreaTip = string.Empty;

	/// <summary>
	/// Filled by Init. UpdateState looks each state up here, and the indexer throws
	/// KeyNotFoundException for a state that was never registered.
	/// </summary>
	private Dictionary<LoginState, StateAction> stateActions_ = new Dictionary<LoginState, StateAction>(default(FastEnumIntEqualityComparer<LoginState>));

	private bool lastShowLogo_ = true;

	public static LoginManager GetInstance()
	{
		return LoginManager.instance_;
	}

	/// <summary>
	/// Refreshes the localized texts and binds the buttons before Start runs. The switch-account
	/// button is shown when the platform is neither a third-party SDK nor a single-game platform,
	/// or when IsYYB holds, and hidden otherwise.
	/// </summary>
	public void Awake()
	{
		if (LoginManager.instance_ != null)
		{
			BJDebug.LogError("Constructor twice!!!");
		}
		LoginManager.instance_ = this;
		this.alreadyLogin.gameObject.SetActive(false);
		this.leftTopGrid.gameObject.SetActive(true);
		this.fixGameBtnText.Refresh();
		this.severSleBtnText.Refresh();
		this.enterGameBtnText.Refresh();
		this.otherEnterGameBtnText.Refresh();
		this.plcardTitle.Refresh();
		this.openPlcardLab.text = LanguageManager.GetInstance().GetText("official_announcement");
		this.switchBtnLab.text = LanguageManager.GetInstance().GetText("switch_account");
		UIEventListener.Get(this.serverSelectBtn).onClick = new UIEventListener.VoidDelegate(this.OpenServerPanel);
		UIEventListener.Get(this.reloginBtn).onClick = new UIEventListener.VoidDelegate(this.OnRelogin);
		UIEventListener.Get(this.loginBtnAnim.gameObject).onClick = new UIEventListener.VoidDelegate(this.OnStartGame);
		UIEventListener.Get(this.serverEnterGameBtn).onClick = new UIEventListener.VoidDelegate(this.OnServerEnterGame);
		UIEventListener.Get(this.plcardHide).onClick = new UIEventListener.VoidDelegate(this.OnHide);
		UIEventListener.Get(this.opnePlcard).onClick = new UIEventListener.VoidDelegate(this.OnOpenPlcard);
		UIEventListener.Get(this.fixButton).onClick = new UIEventListener.VoidDelegate(this.OnFixGame);
		if (!PlatformMetaData.Instance.IsThirdSDK() && !GamePlatform.GetInstance().IsSingleGamePlatform())
		{
			this.switchBtn.SetActive(true);
			UIEventListener.Get(this.switchBtn).onClick = new UIEventListener.VoidDelegate(this.OnSwitchAccountBtn);
		}
		else if (GamePlatform.GetInstance().IsYYB())
		{
			this.switchBtn.SetActive(true);
			UIEventListener.Get(this.switchBtn).onClick = new UIEventListener.VoidDelegate(this.OnSwitchAccountBtn);
		}
		else
		{
			this.switchBtn.SetActive(false);
		}
	}

	/// <summary>
	/// Opens the account dialog only while idle, so it cannot cut into a login in progress.
	/// </summary>
	private void OnSwitchAccountBtn(GameObject go)
	{
		if (this.currentState_ != LoginState.Idle)
		{
			return;
		}
		UserLoginController.Create();
	}

	/// <summary>
	/// Asks for confirmation first. On confirm it clears the saved top server, the configs, the
	/// data and battle logs and the NewPatientId file, then restarts the game; cancel does nothing.
	/// </summary>
	private void OnFixGame(GameObject go)
	{
		BasicWidgetFactory.GetInstance().CreateConfirmDlg(delegate(GameObject o)
		{
			ApplicationManager.GetInstance().ResetLastTopServer();
			BJUtility.RemoveConfigs();
			BJUtility.RemoveDataLogConfigs();
			BJUtility.RemoveBattleLogConfigs();
			BJUtility.RemoveSomeFile("NewPatientId");
			GamePlatform.GetInstance().RestartGame();
		}, delegate(GameObject o)
		{
		}, LanguageManager.GetInstance().GetText("fix_game_dlg"));
	}

	/// <summary>
	/// Skipped during auto login, where EnterWaitForPlayer starts the game directly and no intro is
	/// shown.
	/// </summary>
	public void LoginAnimPlay()
	{
		if (!SessionManager.GetInstance().IsAutoLogin)
		{
			base.StartCoroutine(this.LoginAnim());
		}
	}

	/// <summary>
	/// Endless loop started by OnStartGame. Every 6 seconds the character switches between x = 622
	/// mirrored (scale x -1) and x = -622 facing normally, and the first switch goes to the right
	/// side.
	/// </summary>
	private IEnumerator SpineAnim()
	{
		bool isTriger = false;
		while (true)
		{
			yield return new WaitForSeconds(6f);
			if (!isTriger)
			{
				isTriger = true;
				this.spineAnim.localPosition = new Vector3(622f, 151f, 0f);
				this.spineAnim.localScale = new Vector3(-1f, 1f, 1f);
			}
			else
			{
				isTriger = false;
				this.spineAnim.localPosition = new Vector3(-622f, 151f, 0f);
				this.spineAnim.localScale = new Vector3(1f, 1f, 1f);
			}
		}
	}

	/// <summary>
	/// Shows the intro but hides the login button and server selector so they appear in sequence.
	/// After 2.5 s the selector fades in, and when that finishes the login button is shown and
	/// scaled in. One second after the fade starts, the intro object is hidden.
	/// </summary>
	private IEnumerator LoginAnim()
	{
		this.selectServerAnim.gameObject.SetActive(true);
		this.loginBtnAnim.gameObject.SetActive(true);
		this.loginAnim.gameObject.SetActive(true);
		this.loginBtnAnim.gameObject.SetActive(false);
		this.selectServerAnim.gameObject.SetActive(false);
		yield return new WaitForSeconds(2.5f);
		this.selectServerAnim.gameObject.SetActive(true);
		this.selectServerAnim.PlayForward();
		EventDelegate.Add(this.selectServerAnim.onFinished, delegate()
		{
			this.loginBtnAnim.gameObject.SetActive(true);
			this.loginBtnAnim.PlayForward();
		});
		yield return new WaitForSeconds(1f);
		this.loginAnim.gameObject.SetActive(false);
		yield break;
	}

	/// <summary>
	/// OnRelogin calls this again, which repeats every step, including rebuilding the state machine
	/// through Init. In debug mode the relogin button shows the current assist id.
	/// </summary>
	public void Start()
	{
		this.isRelogin = false;
		if (PlatformMetaData.Instance.isDebugMode)
		{
			this.reloginTxt.text = string.Concat(new object[]
			{
				"注销\n当前账号为该设备上的第",
				ApplicationManager.GetInstance().GetAssistId(),
				"个"
			});
			this.reloginBtn.SetActive(true);
		}
		else
		{
			this.reloginBtn.SetActive(false);
		}
		// Runs ChangeTip on a repeating timer so the loading tip keeps changing.
		this.changeTipEventTime = Timer.Create(base.gameObject, new Timer.TimeTickDel(this.ChangeTip), 0f, 5f);
		this.changeTipEventTime.StartTimer();
		this.Init();
		Audio2DManager.instance.PlayBGM(new Audio2DData(Resources.Load<AudioClip>("Audio/music/loginScene"), true, false), true);
		base.StartCoroutine(this.DelayOneFrame());
	}

	private IEnumerator DelayOneFrame()
	{
		// Yielding a plain value resumes the coroutine on the next frame, so the splash is closed
		// after the scene's first frame.
		yield return 1;
		MobileSDK.InvokeSDKMethod(SdkType.GameCloseSplash, string.Empty);
		yield break;
	}

	/// <summary>
	/// Picks an index from 0 to 9 and shows the tip under key loading_tip_ plus that index; for
	/// example, 7 gives loading_tip_7. The same tip can be picked twice in a row.
	/// </summary>
	private void ChangeTip(float time)
	{
		System.Random random = new System.Random();
		int index = random.Next(0, 10);
		this.tipLab.text = LanguageManager.GetInstance().GetText("loading_tip_" + index);
	}

	/// <summary>
	/// Every state must be registered before UpdateState(LoginState.Init) runs, because UpdateState
	/// looks the action up by key. A second call replaces the entries with new action objects.
	/// </summary>
	private void Init()
	{
		this.stateActions_[LoginState.Init] = new InitStateAction();
		this.stateActions_[LoginState.VersionCheck] = new VersionCheckStateAction();
		this.stateActions_[LoginState.LoadServer] = new LoadServerStateAction();
		this.stateActions_[LoginState.ServerMaintain] = new ServerMaintainStateAction();
		this.stateActions_[LoginState.AccountLogin] = new AccountLoginStateAction();
		this.stateActions_[LoginState.AccountLoginFinish] = new AccountLoginFinishStateAction();
		this.stateActions_[LoginState.Idle] = new IdleStateAction();
		this.stateActions_[LoginState.DorberioLogin] = new DorberioLoginStateAction();
		this.stateActions_[LoginState.DorberioLoginFinish] = new DorberioLoginFinishStateAction();
		this.stateActions_[LoginState.SyncConfig] = new SyncConfigStateAction();
		this.stateActions_[LoginState.PlayerLogin] = new PlayerLoginStateAction();
		this.UpdateState(LoginState.Init);
	}

	/// <summary>
	/// Only the active state's action is ticked; nothing runs until Init has entered a state.
	/// </summary>
	public void Update()
	{
		if (this.currentStateAction_ != null)
		{
			this.currentStateAction_.Update();
		}
	}

	/// <summary>
	/// OnExit runs on the old action before currentState_ changes, then OnEnter runs on the new
	/// one. Re-entering the same state calls OnExit and then OnEnter on the same object.
	/// </summary>
	public void UpdateState(LoginState state)
	{
		if (this.currentStateAction_ != null)
		{
			this.currentStateAction_.OnExit();
		}
		this.currentState_ = state;
		this.currentStateAction_ = this.stateActions_[this.currentState_];
		this.currentStateAction_.OnEnter();
	}

	public void OnSystemSetting()
	{
	}

	/// <summary>
	/// Its button is shown only in debug mode. It clears the session and its day time and advances
	/// the assist id, so QuickPlayerBuilder forms a different ID, then reruns Start, which also
	/// clears isRelogin.
	/// </summary>
	public void OnRelogin(GameObject noUse)
	{
		if (this.isRelogin)
		{
			return;
		}
		this.isRelogin = true;
		SessionManager.GetInstance().ClearSession();
		SessionManager.GetInstance().SetDayTimeNull();
		ApplicationManager.GetInstance().AddAssistId();
		this.Start();
	}

	public void OnLogOut()
	{
		if (!this.IsIdleState())
		{
			return;
		}
		this.alreadyLogin.SetActive(false);
		GamePlatform.GetInstance().Logout();
	}

	/// <summary>
	/// Keeps at most one copy, because an old button is destroyed first. The new button sits on the
	/// login button one depth above it, and both labels sit 10 above its sprite; for example, a
	/// login sprite at depth 5 gives the button 6 and the labels 16. The prefab needs at least two
	/// UILabels among its children.
	/// </summary>
	public void CreateLoginAgainButton()
	{
		if (this.mAgainLogin != null)
		{
			UnityEngine.Object.Destroy(this.mAgainLogin);
			this.mAgainLogin = null;
		}
		this.mAgainLogin = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>("AgainLoginBtn"));
		NGUIUtility.SetParent(this.mAgainLogin, base.gameObject);
		this.mAgainLogin.transform.position = this.loginBtnAnim.transform.position;
		this.mAgainLogin.GetComponent<UISprite>().depth = this.loginBtnAnim.GetComponent<UISprite>().depth + 1;
		UILabel[] componentsInChildren = this.mAgainLogin.GetComponentsInChildren<UILabel>();
		componentsInChildren[0].depth = this.mAgainLogin.GetComponent<UISprite>().depth + 10;
		componentsInChildren[0].text = LanguageManager.GetInstance().GetText("again_login");
		componentsInChildren[1].depth = componentsInChildren[0].depth;
		componentsInChildren[1].text = LanguageManager.GetInstance().GetText("logging_in");
		UIEventListener.Get(this.mAgainLogin).onClick = new UIEventListener.VoidDelegate(this.OnAgainLogin);
	}

	public void RemoveLoginAgainButton()
	{
		if (this.mAgainLogin != null)
		{
			UnityEngine.Object.Destroy(this.mAgainLogin);
			this.mAgainLogin = null;
		}
	}

	/// <summary>
	/// Goes straight to the platform login without checking the state.
	/// </summary>
	public void OnAgainLogin(GameObject go)
	{
		BJDebug.Log("[LoginManager] OnAgainLogin");
		GamePlatform.GetInstance().Login();
	}

	public void OnSelectServer()
	{
		if (!this.IsIdleState())
		{
			return;
		}
	}

	private void OnServerClose()
	{
		this.alreadyLogin.SetActive(true);
	}

	/// <summary>
	/// Shows the account info and hides the progress bar. With auto login the flag is cleared
	/// first, so later LoginAnimPlay calls play, and the game starts at once.
	/// </summary>
	public void EnterWaitForPlayer()
	{
		this.ShowLoginInfo(true);
		this.EnableProgress(false);
		if (SessionManager.GetInstance().IsAutoLogin)
		{
			SessionManager.GetInstance().IsAutoLogin = false;
			this.OnStartGame(null);
		}
	}

	/// <summary>
	/// The labels are refreshed on every open, but the rows are built only on the first.
	/// </summary>
	private void OpenServerPanel(GameObject noUse)
	{
		this.serverSelectObj.SetActive(true);
		this.serverPanelTitle.text = LanguageManager.GetInstance().GetText("choose_server");
		this.serverNameLabel.text = LanguageManager.GetInstance().GetText("server_name_label");
		this.areaLabel.text = LanguageManager.GetInstance().GetText("area");
		if (!this.isCreated)
		{
			this.CreateServerItem();
		}
	}

	/// <summary>
	/// The template is switched on while it is cloned so the copies come out active, then hidden
	/// again. The row whose ID matches the session's current server is preselected, and
	/// repositionNow makes the grid lay the rows out.
	/// </summary>
	private void CreateServerItem()
	{
		this.isCreated = true;
		this.preItem.SetActive(true);
		foreach (AreaServerInfo current in SessionManager.GetInstance().GetServers())
		{
			ServerItemController serverItemController = ServerItemController.Create(this.preItem, this.itemParent.gameObject, this, current);
			if (current.GetID() == SessionManager.GetInstance().GetCurrentServerId())
			{
				this.currentItem = serverItemController;
				this.currentItem.SetSelectState(true);
			}
		}
		this.preItem.SetActive(false);
		this.itemParent.repositionNow = true;
	}

	/// <summary>
	/// Works like OnStartGame but shows a centered tip, rather than reopening the server panel,
	/// when no server is selected.
	/// </summary>
	public void OnServerEnterGame(GameObject noUse)
	{
		if (SessionManager.GetInstance().GetCurrentServer() == null)
		{
			WeakTip.CreateTip(TipOffset.Center, LanguageManager.GetInstance().GetText("select_server_first"));
			return;
		}
		this.OnStartGame(null);
	}

	/// <summary>
	/// Without a current server it opens the server panel and stops there. Otherwise, if the state
	/// is Idle, it starts the character loop and the progress bar and hands over to
	/// OnStartGameImpl.
	/// </summary>
	public void OnStartGame(GameObject go)
	{
		if (SessionManager.GetInstance().GetCurrentServer() == null)
		{
			this.OpenServerPanel(null);
			return;
		}
		this.isLogining = true;
		BJDebug.Log(this.currentState_.ToString());
		if (!this.IsIdleState())
		{
			return;
		}
		base.StartCoroutine(this.SpineAnim());
		this.EnableProgress(true);
		this.OnStartGameImpl();
	}

	/// <summary>
	/// Broadcasts start_game, then switches the machine to DorberioLogin.
	/// </summary>
	public void OnStartGameImpl()
	{
		EventNotificationCenter.GetInstance().Broadcast("start_game");
		this.UpdateState(LoginState.DorberioLogin);
	}

	/// <summary>
	/// Holds a JSON value for later reads through GetJson200Data; nothing here parses it.
	/// </summary>
	public void SetJson200Data(JsonValue jsonData)
	{
		this.json200Data = jsonData;
	}

	public JsonValue GetJson200Data()
	{
		return this.json200Data;
	}

	public void RefreshServerName()
	{
		this.serverName.text = SessionManager.GetInstance().GetCurrentServerName();
	}

	public void RefreshNotice()
	{
	}

	/// <summary>
	/// With no current server the notice is skipped and the intro plays. Otherwise the request goes
	/// to the saved top SLB host and port when one exists, or else to the defaults in
	/// PlatformMetaData, and carries the area id and the language.
	/// </summary>
	public void OpenNotice()
	{
		AreaServerInfo currentServer = SessionManager.GetInstance().GetCurrentServer();
		if (currentServer == null)
		{
			this.LoginAnimPlay();
			return;
		}
		SocketNetCommand socketNetCommand = new SocketNetCommand(this, 470, new SystemDelegate.NetDelegate(this.InitPlacard), new SystemDelegate.NetDelegate(this.InitPlacardFailed));
		if (ApplicationManager.GetInstance().HasLastTopServer())
		{
			socketNetCommand.SetHost(ApplicationManager.GetInstance().GetLastTopSLBHost());
			socketNetCommand.SetPort(ApplicationManager.GetInstance().GetLastTopSLBPort());
		}
		else
		{
			socketNetCommand.SetHost(PlatformMetaData.Instance.topSLBHost);
			socketNetCommand.SetPort(PlatformMetaData.Instance.topSLBPort);
		}
		socketNetCommand.UnAddGID();
		socketNetCommand.AddField("areaId", currentServer.GetID());
		socketNetCommand.AddField("lang", LanguageManager.GetInstance().GetLanguage());
		SocketManager.GetInstance().Send(socketNetCommand);
	}

	/// <summary>
	/// On a null reply or an empty notice list the intro plays. Otherwise the first notice's
	/// content is unescaped into the label, and the MD5 of the whole notice list decides what
	/// follows. A new hash is saved and the board pops up, leaving the intro to OnHide; an
	/// unchanged hash keeps the board hidden and plays the intro, so each set of notices opens by
	/// itself only once.
	/// </summary>
	private void InitPlacard(JsonValue json)
	{
		if (!JsonUtility.IsNull(json))
		{
			if (json.Get("notices").GetLength() == 0)
			{
				this.mPlcard.SetActive(false);
				this.LoginAnimPlay();
			}
			else
			{
				string text = Md5Sum.Encode(json.Get("notices").GetString());
				this.plcardInfo.text = Regex.Unescape(json.Get("notices").Get(0).Get("content").ToString());
				if (text != SessionManager.GetInstance().GetPlacardMD5())
				{
					SessionManager.GetInstance().SetPlacardMD5(text);
					SessionManager.GetInstance().Save();
					this.mPlcard.SetActive(true);
					this.isOpenPlacard = true;
					Transform tPlcardAnim = this.plcardAnim.transform;
					Transform t1 = this.pla1.transform;
					Transform t2 = this.pla2.transform;
					// The board slides to the center in 0.5 s, then squashes to scale (1.0008,
					// 0.98) and back to 1.0008, taking 0.1 s for each step. Meanwhile both markers
					// bounce in y from -85 to -100 to -94 and settle at -100 over 0.9 s.
					tPlcardAnim.DOLocalMove(new Vector3(0f, 0f, 0f), 0.5f, false).OnComplete(delegate
					{
						DOTween.To(() => tPlcardAnim.localScale, delegate(Vector3 r)
						{
							tPlcardAnim.localScale = r;
						}, new Vector3(1.0008f, 0.98f, 1.0008f), 0.1f).OnComplete(delegate
						{
							DOTween.To(() => tPlcardAnim.localScale, delegate(Vector3 r)
							{
								tPlcardAnim.localScale = r;
							}, new Vector3(1.0008f, 1.0008f, 1.0008f), 0.1f);
						});
						t1.DOLocalMove(new Vector3(-651f, -85f, 2.5f), 0.2f, false).OnComplete(delegate
						{
							t1.DOLocalMove(new Vector3(-651f, -100f, -2f), 0.2f, false).OnComplete(delegate
							{
								t1.DOLocalMove(new Vector3(-651f, -94f, 0f), 0.25f, false).OnComplete(delegate
								{
									t1.DOLocalMove(new Vector3(-651f, -100f, 0f), 0.25f, false);
								});
							});
						});
						t2.DOLocalMove(new Vector3(-217f, -85f, 2.5f), 0.2f, false).OnComplete(delegate
						{
							t2.DOLocalMove(new Vector3(-217f, -100f, -2f), 0.2f, false).OnComplete(delegate
							{
								t2.DOLocalMove(new Vector3(-217f, -94f, 0f), 0.25f, false).OnComplete(delegate
								{
									t2.DOLocalMove(new Vector3(-217f, -100f, 0f), 0.25f, false);
								});
							});
						});
					});
				}
				else
				{
					this.mPlcard.SetActive(false);
					this.LoginAnimPlay();
				}
			}
		}
		else
		{
			this.LoginAnimPlay();
		}
	}

	/// <summary>
	/// A failed request still lets the intro play.
	/// </summary>
	private void InitPlacardFailed(JsonValue json)
	{
		this.LoginAnimPlay();
	}

	/// <summary>
	/// Opens the board on request, only while idle and with the server panel closed, using the text
	/// InitPlacard left in the label. isOpenPlacard is not set here, so closing the board does not
	/// replay the intro.
	/// </summary>
	private void OnOpenPlcard(GameObject go)
	{
		if (this.currentState_ != LoginState.Idle || this.serverSelectObj.activeInHierarchy)
		{
			return;
		}
		if (string.IsNullOrEmpty(this.plcardInfo.text))
		{
			BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("no_notice_yet"), true);
			return;
		}
		this.mPlcard.SetActive(true);
		this.plcardAnim.transform.DOLocalMove(new Vector3(0f, 0f, 0f), 0.5f, false);
	}

	/// <summary>
	/// Slides the board up to y 650 over 0.5 s and hides it when the slide finishes.
	/// </summary>
	private void OnHide(GameObject go)
	{
		this.plcardAnim.transform.DOLocalMove(new Vector3(0f, 650f, 0f), 0.5f, false).OnComplete(delegate
		{
			this.mPlcard.SetActive(false);
			// Only the board that opened by itself starts the intro on close, and clearing the
			// flag first makes that happen once.
			if (this.isOpenPlacard)
			{
				this.isOpenPlacard = false;
				this.LoginAnimPlay();
			}
		});
	}

	public bool IsIdleState()
	{
		return this.currentState_ == LoginState.Idle;
	}

	public GameObject GetAccountObj()
	{
		return this.alreadyLogin;
	}

	public void SetSelectServer(AreaServerInfo server)
	{
		this.whichServer = server;
	}

	public AreaServerInfo GetSelectServer()
	{
		return this.whichServer;
	}

	public void ShowLoginInfo(bool isShow)
	{
		this.alreadyLogin.SetActive(isShow);
	}

	/// <summary>
	/// Shows the loading bar at sliderValue and hides the account info and the server panel; the
	/// progress label is left empty.
	/// </summary>
	public void SetProgressValue(string txt, float sliderValue)
	{
		this.loadObj.SetActive(true);
		this.progressTxt.text = string.Empty;
		this.progress.value = sliderValue;
		this.OnProgressShowOrHide(true);
		this.serverSelectObj.SetActive(false);
	}

	public void EnableProgress(bool isShowSlider)
	{
		this.loadObj.SetActive(isShowSlider);
	}

	/// <summary>
	/// Account info and the progress display take turns: showing progress hides the account info.
	/// </summary>
	private void OnProgressShowOrHide(bool isShow)
	{
		this.alreadyLogin.SetActive(!isShow);
	}

	public void SetEmptyAreaTip(string tip)
	{
		this.mEmptyAreaTip = tip;
	}
}
