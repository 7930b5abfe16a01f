/*
 * Handles string notifications by parsing each as JSON and routing it into login, session,
 * payment, share, shop-price, exit and loading-mask handling. The component survives scene loads
 * and publishes itself through the static Instance set in Awake. Login handlers branch on the
 * current scene: on LoginScene they move LoginManager state forward, and elsewhere they may log
 * out or refresh social data. Payment handlers send order data to the server as SocketManager
 * commands. They also run two coroutine loops, a fixed-count poll for buy notices and a retry loop
 * for the pay request, each driven by its own counter field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MobileSDKPlatformMsgHandler : MonoBehaviour
{
	private const string ORDER_NO_FIELD = "orderNo";
	
	private const string ORDER_TOKEN_FIELD = "orderToken";
	
	private const string PACKAGE_NAME_FIELD = "packageName";
	
	private const string PRODUCT_ID_FIELD = "productId";
	
	private const string STORE_ORDER_NO_FIELD = "storeOrderNo";

	/// <summary>
	/// Number of buy-notice polls PullBuyInfo schedules; spaced TIME_STEP seconds apart, ten
	/// requests go out at 15, 30, … 150 seconds after the call.
	/// </summary>
	private const int MAX_COUNT = 10;

	private const int TIME_STEP = 15;
	
	/// <summary>
	/// Attempts allowed for the pay request, counting the first one: failures one to nine each
	/// schedule a resend GALROTRA_PAY_RETRY_TIME_STEP seconds later, and the tenth failure stops
	/// the loop.
	/// </summary>
	private const int MAX_GALROTRA_PAY_RETRY_COUNT = 10;

	private const int GALROTRA_PAY_RETRY_TIME_STEP = 10;

	private const short CMD_LOGIN_QQ_YELLOW_INFO = 201;

	private const short CMD_CALL_TENCENT_PAY_SUCCESS = 471;

	private const short CMD_GET_BUY_NOTIFY = 20007;

	private const short CMD_SEND_ERROR_LOG = 306;
	
	/// <summary>
	/// Remaining buy-notice polls, reset by PullBuyInfo and decremented once per coroutine step.
	/// </summary>
	private int count_;
	
	private int galrotraPayRetryCount_;
	
	/// <summary>
	/// Payload saved from the latest pay notification so every retry resends the same fields; a new
	/// notification replaces it and resets the retry count.
	/// </summary>
	private JsonValue galrotraPayJsonData_;

	private static MobileSDKPlatformMsgHandler instance_;
	/// <summary>
	/// Keeps this object alive across scene loads so the handlers stay reachable; the most recently
	/// woken instance becomes Instance, which stays null until some Awake has run.
	/// </summary>
	public void Awake(){
		DontDestroyOnLoad(this.gameObject);
		instance_ = this;
	}

	public static MobileSDKPlatformMsgHandler Instance{
		get{
			return instance_;
		}
	}
	
	/// <summary>
	/// Dispatches on the cmd field. The params command returns early, but the exit command does
	/// not, so the share and friend-list checks below still run for it. Empty input yields JsonNull
	/// and is ignored.
	/// </summary>
	public void kResultNotification(String val){
		PrintMsgLog("[kResultNotification]");
		JsonValue jsonData = ToJsonValue(val);
		if( jsonData.IsNull() ){
			return;
		}

		int cmd = (int)jsonData.Get("cmd").GetInt();
		if( cmd == CMD_GET_QQ_PARAMS ){
			QQWebLogin( jsonData );
			return;
		}
		if( cmd == CMD_CONFIRM_EXIT ){
			kNdExitBox();
		}

		if( cmd == SdkType.CMD_SHARE_SUCCESS){
			// The share reward is claimed only for scene 1 and only while ShareCount is zero; the
			// success tip shows for every scene.
			if(!JsonValue.IsNull(jsonData.Get("scene"))){
				int scene = (int)jsonData.Get("scene").GetInt();
				if(scene == 1 && SocialManager.GetInstance().ShareCount == 0){
					SocialManager.GetInstance().GetShareReward();
				}
			}
			WeakTip.CreateTip(LanguageManager.GetInstance().GetText("facebook_share_success"));
		}
		if( cmd == SdkType.CMD_SHARE_FAIL){
			WeakTip.CreateTip(LanguageManager.GetInstance().GetText("facebook_share_fail"));
		}

		// fbFriendlist arrives as a JSON string nested in the message, so it is parsed a second
		// time; this check runs whatever cmd is.
		if (!JsonUtility.IsNull(jsonData.Get("fbFriendlist"))) {
			JsonValue data = JsonUtility.ToObjectFromJS(jsonData.Get("fbFriendlist").GetString());
			if(!JsonUtility.IsNull(data)){
				SocialManager.GetInstance().SetFriendList(data);
			}
		}
	}
	private const int CMD_CONFIRM_EXIT = 10001;
	
	private const int CMD_GET_QQ_PARAMS = 10010;
	/// <summary>
	/// Stores the four credentials in QQWebManager first, where later VIP refresh and purchase
	/// requests read them back. It then sends the login command to the endpoint in PlatformMetaData
	/// rather than to SocketManager's SLB address.
	/// </summary>
	private void QQWebLogin(JsonValue jsonData){
		string openId = jsonData.Get("openid").GetString();
		string openKey = jsonData.Get("openkey").GetString();
		string pf = jsonData.Get("pf").GetString();
		string pfKey = jsonData.Get("pfkey").GetString();
		
		QQWebManager.GetInstance().AddParam(QQWebManager.OPENID, openId);
		QQWebManager.GetInstance().AddParam(QQWebManager.OPENKEY, openKey);
		QQWebManager.GetInstance().AddParam(QQWebManager.PF, pf);
		QQWebManager.GetInstance().AddParam(QQWebManager.PFKEY, pfKey);
		
		SocketNetCommand command = new SocketNetCommand(CMD_LOGIN_QQ_YELLOW_INFO, QQWebLoginSuccess, QQWebLoginFail);
		command.SetHost(PlatformMetaData.Instance.topSLBHost);
		command.SetPort(PlatformMetaData.Instance.topSLBPort);
		command.SetNoBlock();
		command.UnAddGID();
		command.AddField(QQWebManager.OPENID, openId);
		command.AddField(QQWebManager.OPENKEY, openKey);
		command.AddField(QQWebManager.PF, pf);
		command.AddField(QQWebManager.PFKEY, pfKey);
		command.AddField("storeId", GamePlatform.GetInstance().GetDevice());
		command.AddField("channelId", GamePlatform.GetInstance().GetChannelName());
		SocketManager.GetInstance().SendAsyncCMD(command);
	}
	/// <summary>
	/// Records the profile image and posts the login as account type QQ_WEB, then caches the four
	/// VIP values as ints for IsQQYellowVIP and PushVIPToServer.
	/// </summary>
	private void QQWebLoginSuccess(JsonValue jsonData){
		DorberioAccountManager.GetInstance().SetImageURL(jsonData.Get("figureurl").GetString());
		DorberioAccountManager.GetInstance ().PostLogin(jsonData.Get("openid").GetString(), jsonData.Get("nickname").GetString(), (int) SdkType.QQ_WEB);
		QQWebManager.GetInstance ().AddParam(QQWebManager.IS_YELLOW_VIP, jsonData.Get(QQWebManager.IS_YELLOW_VIP).GetInt());
		QQWebManager.GetInstance ().AddParam(QQWebManager.IS_YELLOW_YEAR_VIP, jsonData.Get(QQWebManager.IS_YELLOW_YEAR_VIP).GetInt());
		QQWebManager.GetInstance ().AddParam(QQWebManager.YELLOW_VIP_LEVEL, jsonData.Get(QQWebManager.YELLOW_VIP_LEVEL).GetInt());
		QQWebManager.GetInstance ().AddParam(QQWebManager.IS_YELLOW_HIGH_VIP, jsonData.Get(QQWebManager.IS_YELLOW_HIGH_VIP).GetInt());
		if(LoginManager.GetInstance() != null){
			LoginManager.GetInstance().UpdateState(LoginState.AccountLoginFinish);
		}
	}
	/// <summary>
	/// A failed web login still moves the flow to AccountLoginFinish, so the login screen does not
	/// stay waiting on this request.
	/// </summary>
	private void QQWebLoginFail(JsonValue jsonData){
		if(LoginManager.GetInstance() != null){
			LoginManager.GetInstance().UpdateState(LoginState.AccountLoginFinish);
		}
	}
	public void kResult(String val){
		PrintMsgLog("[kResult] : "+val);
	}

	/// <summary>
	/// Guards against stacking exit dialogs: it is set when one opens and cleared by either button.
	/// </summary>
	private bool isOpenKNdExitBox = false;
	public void kNdExitBox(){
		if (isOpenKNdExitBox)
			return;

		isOpenKNdExitBox = true;

		ConfirmDlg.CreateConfirmAndCancel(LanguageManager.GetInstance().GetText("is_quit_game"),
		                                  delegate(GameObject obj) {
			isOpenKNdExitBox = false;

			kNdGameCenterExit();

		}, 
		                                  delegate(GameObject obj) {
			isOpenKNdExitBox = false;
		},string.Empty, string.Empty, false);
	}
	public void kNdGameCenterExit(){
		Application.Quit();
	}
	/// <summary>
	/// Marks the SDK as initialized before parsing, so even an empty payload counts as init done;
	/// the channel is overridden only by a non-empty value.
	/// </summary>
	public void kSDKInitFinishNotification(String val){
		PrintMsgLog("[kSDKInitFinishNotification] : "+val);
		GamePlatform.GetInstance().SetInitSDK(true);
		JsonValue jsonData = ToJsonValue(val);
		if( jsonData.IsNull() ){
			return;
		}

		String channel = jsonData.Get("channel").GetString();
		
		if (!string.IsNullOrEmpty(channel)) {
			GamePlatform.GetInstance().SetChannel(channel);
		}
	}
	
	/// <summary>
	/// When IsYYB is true, the session credentials are copied before the null check;
	/// CallTencentPaySuccess later signs a payment with them.
	/// </summary>
	public void kLoginNotification(String val){
		PrintMsgLog("[kLoginNotification]");
		JsonValue jsonData = ToJsonValue(val);
		if(GamePlatform.GetInstance().IsYYB())
		{
			SessionManager.GetInstance().type = jsonData.Get("type").GetString();
			SessionManager.GetInstance().openId = jsonData.Get("openId").GetString();
			SessionManager.GetInstance().openKey = jsonData.Get("openKey").GetString();
			SessionManager.GetInstance().pf = jsonData.Get("txpf").GetString();
			SessionManager.GetInstance().pfkey = jsonData.Get("pfKey").GetString();
		}
		HTScene curScene = HTSceneManager.GetInstance().GetCurrentScene();
		// A missing payload on LoginScene still advances the login state, so the flow moves on
		// without an account.
		if( jsonData.IsNull() ){
			if(curScene != null && curScene.GetName().Equals("LoginScene")){
				LoginManager.GetInstance().UpdateState(LoginState.AccountLoginFinish);
			}

			return;
		}

		if(!jsonData.Get("userId").IsNull()) {
			if(jsonData.HasKey("imageUrl")){
				// For Facebook accounts, imageUrl holds a nested JSON string whose data.url is the
				// picture address; other account types give the URL directly.
				if (jsonData.Get("accountType").GetInt() == SdkType.Facebook) {
					JsonValue json = JsonUtility.ToObjectFromJS(jsonData.Get("imageUrl").GetString());
					DorberioAccountManager.GetInstance().SetImageURL(json.Get("data").Get("url").GetString());
				} else {
					DorberioAccountManager.GetInstance().SetImageURL(jsonData.Get("imageUrl").GetString());
				}
			}
			if(GamePlatform.GetInstance().IsAnzhi()){
				DorberioAccountManager.GetInstance().InitAnzhiParam(jsonData);
			}
			// Outside LoginScene, a third-party SDK login for an account the session does not
			// already hold posts the new login and logs out, sending the player back through
			// login; otherwise only social data is refreshed. A null scene takes the else branch.
			if(curScene != null && !curScene.GetName().Equals("LoginScene")){
				if(PlatformMetaData.Instance.IsThirdSDK() && !SessionManager.GetInstance().HasLoginAccount(jsonData.Get("userId").GetString(), jsonData.Get("accountType").GetInt())){
					DorberioAccountManager.GetInstance().PostLogin(jsonData.Get("userId").GetString(), jsonData.Get("userName").GetString(), (int)jsonData.Get("accountType").GetInt());
					HTSceneManager.GetInstance().Logout();
					return;
				}
				SocialManager.GetInstance().SetImage(DorberioAccountManager.GetInstance().GetImageURL());
				SocialManager.GetInstance().LoginSuccess(jsonData);
			}
			else{
				DorberioAccountManager.GetInstance().PostLogin(jsonData.Get("userId").GetString(), jsonData.Get("userName").GetString(), (int)jsonData.Get("accountType").GetInt());
				if(curScene != null && curScene.GetName().Equals("LoginScene")){
					LoginManager.GetInstance().UpdateState(LoginState.AccountLoginFinish);
				}
			}
		}
	}

	public void kSwitchWaitLayerNotification(String val){
		PrintMsgLog("[kSwitchWaitLayerNotification] : "+val);
		JsonValue jsonData = ToJsonValue(val);
		// A positive open adds one loading mask; zero or negative removes one.
		if( jsonData.Get("open").GetInt() > 0 ){
			LoadingMaskLayerController.LoadingMaskAdd();
		}else{
			LoadingMaskLayerController.LoadingMaskReduce();
		}
	}
	
	/// <summary>
	/// Resets the retry budget, keeps the payload for resends and sends it, then also starts the
	/// buy-notice poll, so both loops run side by side.
	/// </summary>
	public void kGalrotraPaySuccessNotification(String val){
		PrintMsgLog("[kGalrotraPaySuccessNotification]");
		galrotraPayRetryCount_ = MAX_GALROTRA_PAY_RETRY_COUNT;
		galrotraPayJsonData_ = ToJsonValue(val);
		GalrotraRequestPayMarket(galrotraPayJsonData_);
		PullBuyInfo();
	}
	
	public void kThirdPaySuccessNotification(String val){
		PrintMsgLog("[kThirdPaySuccessNotification]");
		// Only the IsYYB path confirms the payment with the server and shows the tip when the
		// server answers; other paths show the tip immediately.
		if( GamePlatform.GetInstance().IsYYB() ){
			CallTencentPaySuccess();
		}else{
			BasicWidgetFactory.GetInstance().CreateWeakTip( LanguageManager.GetInstance().GetText(LanguageBasicKey.dialog_pay_success.ToString()), true);
		}
	}
	
	/// <summary>
	/// Signs with Md5Sum over the same session values sent as fields, joined as
	/// orderNo=…&amp;openId=…&amp;openKey=…&amp;txpf=…&amp;pfKey=… plus a fixed trailing segment,
	/// so changing any value or the join order changes the sign. It uses Send rather than
	/// SendAsyncCMD and registers no failure callback.
	/// </summary>
	private void CallTencentPaySuccess(){
		var command = new SocketNetCommand( CMD_CALL_TENCENT_PAY_SUCCESS, CallSuccess, null );
		command.AddField( "type", SessionManager.GetInstance().type );
		command.AddField( ORDER_NO_FIELD, SessionManager.GetInstance().orderNo );
		command.AddField( "openId", SessionManager.GetInstance().openId );
		command.AddField( "openKey", SessionManager.GetInstance().openKey );
		command.AddField( "txpf", SessionManager.GetInstance().pf );
		command.AddField( "pfKey", SessionManager.GetInstance().pfkey );
		command.AddField( "zoneId", SessionManager.GetInstance().GetCurrentServerId() );
		var sb = new System.Text.StringBuilder();
		sb = sb.Append("orderNo=" + SessionManager.GetInstance().orderNo).Append ("&openId=" + SessionManager.GetInstance().openId)
				.Append("&openKey="+ SessionManager.GetInstance().openKey).Append("&txpf=" + SessionManager.GetInstance().pf)
				.Append ("&pfKey="+ SessionManager.GetInstance().pfkey).Append ("&YOUR_PAY_SIGN_KEY");

		string str = Md5Sum.Encode (sb.ToString ());

		command.AddField( "sign", str );
		
		command.SetHost( SocketManager.GetInstance().GetSLBIPAddress() );
		command.SetPort( SocketManager.GetInstance().GetSLBPort() );
		command.UnAddGID();
		SocketManager.GetInstance().Send( command );
	}
	
	private void CallSuccess( JsonValue go ){
		BasicWidgetFactory.GetInstance().CreateWeakTip( LanguageManager.GetInstance().GetText(LanguageBasicKey.dialog_pay_success.ToString()), true);
	}
	
	// 启动后台购买查询
	public void PullBuyInfo(){
		count_ = MAX_COUNT;
		GetBuyNotifyCallback();
	}
	public void GetBuyNotifyCallback(){
		StartCoroutine( GetBuyNotifyStep() );
	}
	
	/// <summary>
	/// Each step waits TIME_STEP seconds. While count_ is still positive, it sends one poll and
	/// starts the next step, and it decrements afterwards. Starting from 10, steps see 10 down to 1
	/// and send; the eleventh sees 0, sends nothing and leaves count_ at -1.
	/// </summary>
	public IEnumerator GetBuyNotifyStep(){
		yield return new WaitForSeconds(TIME_STEP);
		if( count_ > 0 ){
			GetBuyNotifyCommand();
			GetBuyNotifyCallback();
		}
		count_--;
	}
	
	//向服务器拉取购买消息
	private void GetBuyNotifyCommand(){
		var command = new SocketNetCommand( CMD_GET_BUY_NOTIFY, GetBuyNotifyCommandSuccess, null );
		command.SetNoBlock();
		SocketManager.GetInstance().SendAsyncCMD( command );
	}
	
	private void GetBuyNotifyCommandSuccess( JsonValue jsonData ){ }
	
	/// <summary>
	/// Clears the session and its day time. On LoginScene it closes every UI and returns the login
	/// state to DorberioLogin; elsewhere it logs out through the scene manager.
	/// </summary>
	public void kLeavePlatformNotification(String val){
		PrintMsgLog("[kLeavePlatformNotification] : "+val);
		SessionManager.GetInstance ().ClearSession ();
		SessionManager.GetInstance().SetDayTimeNull();
		HTScene curScene = HTSceneManager.GetInstance().GetCurrentScene();
		if(curScene.GetName() == "LoginScene"){
			PrintMsgLog("HTSceneManager.sceneLoadScene");
			UIManager.GetInstance ().CloseAllUI(true,true);
			LoginManager.GetInstance ().UpdateState (LoginState.DorberioLogin);
		}
		else{
			HTSceneManager.GetInstance().Logout();
		}
	}
	
	public void kSessionInvalidNotification(String val){
		PrintMsgLog("[kSessionInvalidNotification] : "+val);
		GamePlatform.GetInstance().Login();
	}
	
	// //////////////////统计//////////////////
	public void kSendStatNotification(String val){
		if( string.IsNullOrEmpty(val) ){
			return;
		}
	}
	
	/// <summary>
	/// Each top-level key and its string value are stored as a localized shop price; an empty
	/// object returns before the loop.
	/// </summary>
	public void kLoadAppShopNotification(string val){
		PrintMsgLog("[kLoadAppShopNotification] : "+val);
		JsonValue jsonData = ToJsonValue(val);
		if( jsonData.GetLength() <= 0 )
			return;
		
		foreach(string key in jsonData.GetKeys()){
			string sLocalizedPrice = jsonData.Get(key).GetString();
			GamePlatform.GetInstance().AddShopLocalizedPrice(key, sLocalizedPrice);
		}
	}
	
	// 发送请求给服务器
	private void GalrotraRequestPayMarket(JsonValue jsonData){
		// Every key of the payload is forwarded as a string field, so the request mirrors whatever
		// the notification carried.
		short CMD_GALROTRA_PAY = 305;
		SocketNetCommand command = new SocketNetCommand(CMD_GALROTRA_PAY, GalrotraRequestPayMarketSuccess, GalrotraRequestPayMarketFail);
		command.SetNoBlock();
		command.SetHost( SocketManager.GetInstance().GetSLBIPAddress() );
		command.SetPort( SocketManager.GetInstance().GetSLBPort() );
		
		foreach( var key in jsonData.GetKeys()){
			command.AddField(key, jsonData.Get(key).GetString());
		}
		SocketManager.GetInstance().SendAsyncCMD(command);
	}

	/// <summary>
	/// Left empty, so a success ends the retry chain, since only the failure path schedules another
	/// send.
	/// </summary>
	private void GalrotraRequestPayMarketSuccess(JsonValue jsonData){
	}

	/// <summary>
	/// Decrements before checking: from 10, failures leave 9 down to 1 and retry, and the failure
	/// that reaches 0 stops.
	/// </summary>
	private void GalrotraRequestPayMarketFail(JsonValue jsonData){
		galrotraPayRetryCount_ --;
		if( galrotraPayRetryCount_ > 0){
			GalrotraPayRetryCallback();
		}
	}
	
	public void GalrotraPayRetryCallback(){
		StartCoroutine( GalrotraPayRetryStep() );
	}
	
	/// <summary>
	/// Logs the remaining budget, waits, then resends the saved payload; another failure comes back
	/// through GalrotraRequestPayMarketFail, closing the loop.
	/// </summary>
	public IEnumerator GalrotraPayRetryStep(){
		Debug.Log ("[GalrotraPayRetryStep] Galrotra Pay Retry Times: " + galrotraPayRetryCount_);
		yield return new WaitForSeconds(GALROTRA_PAY_RETRY_TIME_STEP);
		GalrotraRequestPayMarket(galrotraPayJsonData_);
	}

	public void PrintMsgLog(String val){
		BJDebug.Log("[MobileSDKMsgHandler] REC : "+val);
	}

	/// <summary>
	/// Returns the JsonNull singleton instead of null for null or empty input, so callers can use
	/// IsNull or Get without a null check.
	/// </summary>
	public JsonValue ToJsonValue(String val){
		JsonValue obj = JsonNull.GetInstance();
		if( String.IsNullOrEmpty(val) ){
			return obj;
		}
		obj = JsonUtility.ToObject(val);
		return obj;
	}

	/// <summary>
	/// Reports the given logType with the serialized JSON as content, and fills the numbered custom
	/// fields with login id, role id, last area and store id.
	/// </summary>
	private void SendErrorLog(JsonValue jsonData, int logType){
		SocketNetCommand command = new SocketNetCommand(CMD_SEND_ERROR_LOG, SendErrorLogSuccess, null);
		command.SetNoBlock();
		command.SetDoGlobalHandle(false);
		command.SetHost(SocketManager.GetInstance().GetSLBIPAddress());
		command.SetPort(SocketManager.GetInstance().GetSLBPort());
		command.UnAddGID();
		command.AddField("cusParam1", SessionManager.GetInstance().GetLoginId().ToString());
		command.AddField("cusParam2", PlayerInfo.GetInstance().GetGpId().ToString());
		command.AddField("cusParam3", SessionManager.GetInstance().GetLastAreaId().ToString());
		command.AddField("cusParam4", GamePlatform.GetInstance().GetStoreId());
		command.AddField("logType", logType);
		command.AddField("content", JsonUtility.ToStringForJS(jsonData));
		SocketManager.GetInstance().SendAsyncCMD(command);
	}

	private void SendErrorLogSuccess(JsonValue jsonData)
	{
	}
}
