/*
 * Builds the send-thief flow. SendThiefPanelController requests a list of target players from the
 * server and fills a grid with SendThiefItem rows. It tracks one selected row through the rows'
 * click callback. A send goes through TrickyManager, after a paid confirmation once the free daily
 * count is used up, and the reply becomes a ThiefAttackInfo handed to MsgThief before the panel
 * closes. ThiefCoolingPanelController counts down to a return time, walks the thief back and
 * forth, and offers a diamond-priced speed-up.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

#region ---------------------- 偷宝列表项
/// <summary>
/// One selectable row for a target player. It swaps sprites and label colours between a normal and
/// a selected look, wobbles when shown or selected, and reports clicks to its owner through mDel.
/// </summary>
public class SendThiefItem : MonoBehaviour{
	public const string SELECTED_BG = "ZGXT_Selected";
	public const string NORMAL_BG = "ZGXT_normal";
	public const string SELECTED_FRAME = "frame-W";
	public const string NORMAL_FRAME = "frame-Y";

	public UISprite bg;
	public GameObject nail;
	public UISprite frame;
	public UITexture icon;
	public GameObject defaultIcon;

	public UILabel lv;
	public UILabel nameLab;
	public UILabel online;
	
	public TrickyPlayerInfo mInfo;
	private ClickCallBack mDel;//!---- 点击回掉

	/// <summary>
	/// Palette: color1 is the selected name, color2 is the normal name and the selected online
	/// label, color3 is the normal online label, and color4 is the offline label in the selected
	/// state.
	/// </summary>
	private Color32 color1 = new Color32 (90, 88, 88, 255);
	private Color32 color2 = new Color32 (101, 173, 0, 255);
	private Color32 color3 = new Color32 (127, 206, 16, 255);
	private Color32 color4 = new Color32 (113, 113, 113, 255);

	/// <summary>
	/// When isChosen_ is true, the flag is cleared first so that OnItemClick's SetIsChosen(true)
	/// sees a change, applies the selected look and fires the callback during Init. Otherwise the
	/// normal look is set directly and the row plays the settle wobble.
	/// </summary>
	public void Init(TrickyPlayerInfo info, ClickCallBack del, bool isChosen_ = false) {
		mInfo = info;
		mDel = del;

		isChosen = isChosen_;
		if (isChosen) {
			isChosen = false;
			OnItemClick(null);
		} else {
			bg.spriteName = NORMAL_BG;
			nail.SetActive(false);
			frame.spriteName = NORMAL_FRAME;
			nameLab.color = color2;
			online.color = color3;

			Anim(false);
		}

		lv.text = info.level.ToString ();
		nameLab.text = info.name;
		online.text = info.isOnline ? LanguageManager.GetInstance().GetText("online") : LanguageManager.GetInstance().GetText("offline");

		// A click on the row itself selects it. A row that is already selected stays selected, but
		// the callback still runs on each click.
		UIEventListener.Get (gameObject).onClick = OnItemClick;
		RefreshIcon(mInfo.icon);
	}
	
	/// <summary>
	/// An empty or null URL keeps the default icon. Otherwise the downloaded bytes are applied at
	/// 93 by 93, and the placeholder is hidden only when that succeeds.
	/// </summary>
	private void RefreshIcon(string url) {
		if (!string.IsNullOrEmpty(url)) {
			IconManager.Instance.LoadIcon(url, (byte[] bytes) => {
				if (IconManager.Instance.SetIconTexture(icon, bytes, 93, 93))
					defaultIcon.SetActive(false);
			});
		}
	}
	
	private void OnItemClick(GameObject go) {
		SetIsChosen (true);
		if (mDel != null) {
			mDel (this);
		}
	}

	bool isChosen = false;
	/// <summary>
	/// Does nothing when the state is unchanged, so repeated calls never restart the animation or
	/// reapply sprites.
	/// </summary>
	public void SetIsChosen(bool isChosen_) {
		if (isChosen != isChosen_) {
			isChosen = isChosen_;

			if (isChosen) {
				Anim (true);

				bg.spriteName = SELECTED_BG;
				nail.SetActive (true);
				frame.spriteName = SELECTED_FRAME;
				nameLab.color = color1;
				if(mInfo.isOnline){
					online.color = color2;
				}else{
					online.color = color4;
				}
			}
			else {
				// Stops any running wobble tweens on this transform without finishing them, then
				// resets the rotation so a deselected row is left upright instead of at the
				// selected tilt.
				DOTween.Kill(transform, false);
				transform.localRotation = Quaternion.identity;

				bg.spriteName = NORMAL_BG;
				nail.SetActive (false);
				frame.spriteName = NORMAL_FRAME;
				nameLab.color = color2;
				if(mInfo.isOnline){
					online.color = color3;
				}else{
					online.color = color4;
				}
			}
		}
	}

	/// <summary>
	/// Chains five rotations about Z of 0.08 seconds each, 0.4 seconds in all. Unselected goes -3,
	/// 3, -1, 1, 0 and ends upright. Selected goes -6, 6, -3, 3, -3 and stays tilted by -3 degrees.
	/// </summary>
	void Anim (bool isChoose) {
		if (!isChoose) {
			transform.DOLocalRotateQuaternion (Quaternion.Euler(0, 0, -3), 0.08f).OnComplete(() => {
				transform.DOLocalRotateQuaternion (Quaternion.Euler(0, 0, 3), 0.08f).OnComplete(() => {
					transform.DOLocalRotateQuaternion (Quaternion.Euler(0, 0, -1), 0.08f).OnComplete(() => {
						transform.DOLocalRotateQuaternion (Quaternion.Euler(0, 0, 1), 0.08f).OnComplete(() => {
							transform.DOLocalRotateQuaternion (Quaternion.Euler(0, 0, 0), 0.08f).OnComplete(() => {
							});
						});
					});
				});
			});
		}else {
			transform.DOLocalRotateQuaternion (Quaternion.Euler(0, 0, -6), 0.08f).OnComplete(() => {
				transform.DOLocalRotateQuaternion (Quaternion.Euler(0, 0, 6), 0.08f).OnComplete(() => {
					transform.DOLocalRotateQuaternion (Quaternion.Euler(0, 0, -3), 0.08f).OnComplete(() => {
						transform.DOLocalRotateQuaternion (Quaternion.Euler(0, 0, 3), 0.08f).OnComplete(() => {
							transform.DOLocalRotateQuaternion (Quaternion.Euler(0, 0, -3), 0.08f).OnComplete(() => {
							});
						});
					});
				});
			});
		}
	}

	/// <summary>
	/// Receives the clicked row so the owner can read its mInfo and deselect the previous row.
	/// </summary>
	public delegate void ClickCallBack(SendThiefItem info);
}
#endregion

#region ------------------ 偷宝主界面
/// <summary>
/// Panel for picking a target player and sending a thief. Selection state lives in selectedGpId and
/// curItem, and list requests are rate-limited by lastRefreshTime.
/// </summary>
public class SendThiefPanelController : MonoBehaviour
{
	public const string GUI_PATH = "GuiPrefab/Panel_SendThief";

	//!------------------- 静态内容
	public UILabel title;
	public UILabel introduceTitle;
	public UILabel introduceContent;
	public UILabel sendTargetLab;
	public UILabel sendTimesLab;
	public GameObject sendBtn;
	public UILabel sendBtnLab;
	public GameObject descBtn;
	public GameObject changeBtn;
	public UILabel changeBtnLab;
	public GameObject closeBtn;
	public GameObject preItem;
	public UIGrid grid;
	

	//!------------------ 介绍板
	public GameObject descPanel;
	public UILabel[] descLab;
	public UITable descTable;

	//!------------------ 数据
	string selectedGpId;
	/// <summary>
	/// selectedGpId stops reselecting the same player. curItem is the row whose gpId gets sent, and
	/// it is null while the list is empty.
	/// </summary>
	SendThiefItem curItem;
	List<TrickyPlayerInfo> curTrickyPlayerList = new List<TrickyPlayerInfo> ();
	long lastRefreshTime = 0;
	/// <summary>
	/// Player id to ask the server to include in the list; empty means no preference.
	/// </summary>
	string initGpId_;
	//!------------------ 初始化

	public static SendThiefPanelController Create(string initGpId = "") {
		// Returns null without building the panel when the player is below the Tricky building's
		// open level or targets their own gpId, showing a tip in each case.
		int open = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.Tricky).openLevel_;
		if (PlayerInfo.GetInstance().GetLevel() < open) {
			WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("unlock_after_level"), open));
			return null;
		}

		if(initGpId == PlayerInfo.GetInstance().GetGpId()){
			WeakTip.CreateTip(LanguageManager.GetInstance().GetText("trick_self_tip"));
			return null;
		}

		GameObject go = Instantiate (Resources.Load (GUI_PATH)) as GameObject;
		
		SendThiefPanelController controller = go.GetComponent<SendThiefPanelController> ();
		controller.initGpId_ = initGpId;
		controller.Init ();
		
		return controller;
	}
	
	/// <summary>
	/// Sets the static text first, then the handlers, then the first list request, whose reply
	/// fills the grid asynchronously.
	/// </summary>
	private void Init() {
		InitStaticPart ();
		BindEvent ();
		RefreshData ();
	}

	private void InitStaticPart() {
		title.text = GetText ("send_thief_title");
		introduceTitle.text = GetText ("send_thief_introduce_title");
		introduceContent.text = GetText ("send_thief_introduce_content");
		sendBtnLab.text = GetText ("send_thief_btn_lab");
		changeBtnLab.text = GetText ("send_thief_change_btn_lab");
		// Remaining free sends, clamped at zero. With a daily count of 3 and 5 already used, the
		// label shows 0, not -2.
		int price = GlobalConfig.GetInstance().mischiefDailyCount - TrickyManager.GetInstance().mischiefCount;
		if(price < 0){
			price = 0;
		}
		sendTimesLab.text = string.Format (GetText ("send_thief_times_tip"), price);

		// Each description label gets the key send_thief_desc_ plus its index, so the array order
		// must match the text keys. The table is then repositioned to fit the new text heights.
		for (int i = 0; i < descLab.Length; ++i) {
			descLab[i].text = GetText("send_thief_desc_" + i);
		}
		descTable.Reposition ();
	}

	/// <param name="key">Key.</param>
	private string GetText(string key) {
		return LanguageManager.GetInstance().GetText(key);
	}
	
	private void BindEvent() {
		UIEventListener.Get(sendBtn).onClick = OnSendBtn;
		UIEventListener.Get(changeBtn).onClick = OnChangeBtn;
		UIEventListener.Get(descBtn).onClick = OnDescBtn;
		UIEventListener.Get(closeBtn).onClick = OnCloseBtn;
		UIEventListener.Get (descPanel).onClick = OnDescPanelBtn;
	}

	// 数据
	private void RefreshData() {
		// 防止刷新过快
		if (GameManager.GetInstance ().GetCurrentTime () - lastRefreshTime < 5) {
			// Throttle example: with the last request at 100 and the current time at 102, the tip
			// shows 3 and no request is sent. lastRefreshTime starts at 0, so the first call is
			// blocked only if the current time is below 5.
			BasicWidgetFactory.GetInstance().CreateWeakTip(string.Format(GetText("can_refresh_after_some_time"),
			                                                             5 - (GameManager.GetInstance ().GetCurrentTime () - lastRefreshTime)), true);
			return;
		}

		// 刷新数据
		lastRefreshTime = GameManager.GetInstance ().GetCurrentTime ();
		// Command 25505 asks for the target list. DataRefreshSuccess handles the reply, and no
		// failure handler is given.
		SocketNetCommand netCommand = new SocketNetCommand((short)25505, DataRefreshSuccess, null);
		// Only a non-empty initGpId_ is sent; this is how a panel opened for a specific player
		// asks for that player in the list.
		if (initGpId_ != string.Empty) {
			netCommand.AddField("selectedGpId",initGpId_);
		}
		SocketManager.GetInstance().Send (netCommand);
	}
	
	/// <summary>
	/// Rebuilds the list from mischiefPlayerInfo, then destroys the old rows and clears curItem
	/// before making new ones.
	/// </summary>
	public void DataRefreshSuccess(JsonValue json) {
		curTrickyPlayerList.Clear ();
		json = json.Get("mischiefPlayerInfo");
		for (int i = 0; i < json.GetLength (); ++i ) {
			TrickyPlayerInfo mInfo = new TrickyPlayerInfo();
			mInfo.Init(json.Get(i));
			curTrickyPlayerList.Add(mInfo);
		}
		NGUITools.DestroyChildren (grid.transform);
		curItem = null;

		// An empty list leaves the grid empty, curItem cleared and nothing selected.
		if (curTrickyPlayerList.Count == 0) {
			return;
		}
		// The first row is created preselected. Its Init triggers ItemClickDel while curItem is
		// still null, so nothing is deselected, and then curItem is set to it. If its gpId equals
		// the previous selectedGpId, ItemClickDel returns early and the target label keeps its old
		// text.
		SendThiefItem firstItem = NGUITools.AddChild (grid.gameObject, preItem).GetComponent<SendThiefItem>();
		firstItem.Init (curTrickyPlayerList[0], ItemClickDel, true);
		curItem = firstItem;

		// At most nine rows are shown in total. With 12 players, i runs from 1 to 8 and the last
		// three players get no row.
		for (int i = 1; i < Mathf.Min(curTrickyPlayerList.Count, 9); ++i) {
			SendThiefItem item = NGUITools.AddChild (grid.gameObject, preItem).GetComponent<SendThiefItem>();
			item.Init (curTrickyPlayerList[i], ItemClickDel, false);
		}
		grid.repositionNow = true;
	}

	// 选择小偷
	private void ItemClickDel(SendThiefItem item) {
		// A click on the already selected player returns early. Otherwise the target label is
		// updated and the previous row is deselected before curItem switches, so the old row loses
		// the selected look.
		var info = item.mInfo;
		if (info.gpId == selectedGpId) {
			return;
		}
		selectedGpId = info.gpId;
		sendTargetLab.text = string.Format (GetText ("send_thief_target_lab"), info.name);

		if (curItem != null) {
			curItem.SetIsChosen(false);
		}
		curItem = item;
	}

	// 发送小偷
	private void OnSendBtn(GameObject go) {
		// Once the free daily sends are used, each send first costs the first item of
		// mischiefExtraCost. The send happens only after the player confirms and IsCostInfoEnough
		// calls back OnSendThief.
		if (TrickyManager.GetInstance ().mischiefCount >= GlobalConfig.GetInstance ().mischiefDailyCount) {
			RewardInfo costInfo = GlobalConfig.GetInstance().mischiefExtraCost;
			KnapsackItem item = costInfo.GetCostItems()[0];
			ConfirmDlg.CreateConfirmAndCancel(string.Format(GetText("send_thief_buy_time_tip"),
			                                                item.num,
			                                                GlobalFormat.GetKnapName((int)item.type)),
			                                  (g)=>{
				KnapsackManager.GetInstance().IsCostInfoEnough(costInfo, true, OnSendThief);
			});
		} else {
			OnSendThief(null);
		}
	}

	private void OnSendThief(GameObject go) {
		// Nothing is sent when the list came back empty, because then no row is selected.
		if (curItem == null) {
			return;
		}
		TrickyManager.GetInstance ().SendThief (curItem.mInfo.gpId, SendDel);
	}

	//切换小偷
	private void OnChangeBtn(GameObject go) {
		// Clearing the preferred id before refreshing lets the server return any targets rather
		// than pinning the same player again. The refresh is still subject to the throttle of 5.
		initGpId_ = string.Empty ;//!-------- 以防剩下一个小偷
		RefreshData ();
	}

	//显示介绍
	private void OnDescBtn(GameObject go) {
		descPanel.SetActive (true);
	}

	//关闭介绍
	private void OnDescPanelBtn(GameObject go) {
		descPanel.SetActive (false);
	}

	// 关闭
	private void OnCloseBtn(GameObject go) {
		// Closing goes through the UIComponent on this object rather than destroying it here.
		GetComponent<UIComponent> ().End ();
	}

	// 成功开始动画
	private void SendDel(JsonValue json) {
		// Builds the result from the reply and the current row's name, so curItem must still be
		// the row that was sent. The panel closes right after handing the result to MsgThief.
		RewardInfo info = new RewardInfo ();
		info.InitTotalInfo (json);
		ThiefAttackInfo attackInfo = new ThiefAttackInfo (curItem.mInfo.name, info, json.Get("mischiefResult").GetInt());

		MsgThief.Create (attackInfo, true);

		OnCloseBtn (null);
	}
}
#endregion

#region ------------------ 偷宝过程及结果界面
/// <summary>
/// Countdown panel shown while a thief is away. Update refreshes the remaining time and the
/// speed-up price each frame, and closes the panel once returnTime is reached.
/// </summary>
public class ThiefCoolingPanelController : MonoBehaviour
{
	public const string GUI_PATH = "GuiPrefab/Panel_ThiefCooling";

	/// <summary>
	/// 切换小偷方向的时间间隔
	/// </summary>
	public const float changeInterval = 2f;

	public GameObject thiefSpr;
	public TweenPosition tp;
	public UILabel tipLabel;
	public UILabel returnTimeTip;
	public UILabel returnTimeLab;
	public GameObject speedBtn;
	public UILabel speedBtnLab;
	public UILabel speedCostVal;
	public GameObject closeBtn;

	/// <summary>
	/// returnTime is compared directly with GameManager's current time. timeCounter accumulates
	/// frame time for the direction flips.
	/// </summary>
	long returnTime;
	float timeCounter;
	/// <summary>
	/// Optional hook run after a successful speed-up, before the panel closes.
	/// </summary>
	SystemDelegate.VoidDelegate mSpeedClickDel; //!--- 购买时间回调
	KnapsackItem speedCostItem;

	public static ThiefCoolingPanelController Create(long returnTime, SystemDelegate.VoidDelegate speedClickDel = null) {
		GameObject go = Instantiate (Resources.Load (GUI_PATH)) as GameObject;
		
		ThiefCoolingPanelController controller = go.GetComponent<ThiefCoolingPanelController> ();
		controller.returnTime = returnTime;
		controller.mSpeedClickDel = speedClickDel;
		controller.Init ();
		
		return controller;
	}
	
	private void Init() {
		// The unit price is the first cost item of ratKingSpeedUpCost; only its num is used.
		speedCostItem = GlobalConfig.GetInstance ().ratKingSpeedUpCost.GetCostItems () [0];
		tipLabel.text = LanguageManager.GetInstance().GetText ("thief_sending_tip");
		returnTimeTip.text = LanguageManager.GetInstance().GetText ("thief_return_time_tip");
		speedBtnLab.text = LanguageManager.GetInstance().GetText ("thief_speed_cooling_lab");
		UIEventListener.Get (closeBtn).onClick = End;
		UIEventListener.Get (speedBtn).onClick = OnSpeed;

		// Starts facing forward with the position tween playing forward, matching the initial true
		// value of isPlayingRight.
		thiefSpr.transform.localScale = Vector3.one;
		tp.PlayForward ();
	}

	private void Update() {
		returnTimeLab.text = BJUtility.GetCountdown (returnTime);
		// Price shown each frame: with 250 remaining, a unit time of 60 and a unit price of 2,
		// ceil(250/60) gives 5 units, which cost 10.
		int interval = (int)(returnTime - GameManager.GetInstance ().GetCurrentTime ());
		if (interval <= 0) {
			End (null);
		}
		speedCostVal.text = (Mathf.CeilToInt(1f * interval / GlobalConfig.GetInstance().ratKingSpeedUpUnitTime) * speedCostItem.num).ToString();

		// 小偷半途返回的动画
		timeCounter += Time.deltaTime;
		// Every changeInterval seconds the sprite is mirrored on X and the position tween
		// reversed, so the thief walks back and forth. The counter resets to 0, dropping any
		// overshoot.
		if (timeCounter >= changeInterval) {
			timeCounter = 0;
			if (isPlayingRight) {
				thiefSpr.transform.localScale = new Vector3(-1f, 1f, 1f);
				tp.PlayReverse();
				isPlayingRight = false;
			} else {
				thiefSpr.transform.localScale = Vector3.one;
				tp.PlayForward();
				isPlayingRight = true;
			}
		}
	}

	bool isPlayingRight = true;
	// 加速
	void OnSpeed(GameObject go) {
		// The cost is recomputed at click time with the same formula as Update. When the countdown
		// has expired, no dialog is shown.
		int interval = (int)(returnTime - GameManager.GetInstance ().GetCurrentTime ());
		if (interval <= 0) {
			return;
		}
		int cost = Mathf.CeilToInt(1f * interval / GlobalConfig.GetInstance().ratKingSpeedUpUnitTime) * speedCostItem.num;
		string tip = string.Format(LanguageManager.GetInstance ().GetText ("thief_cost_confirm_tip"), cost);
		// Charged as diamonds whatever the type in ratKingSpeedUpCost. Only after the player
		// confirms and IsItemEnough passes does _OnSpeed ask TrickyManager to speed up.
		KnapsackItem costItem = new KnapsackItem (KnapsackType.Diamond, cost);
		ConfirmDlg.CreateConfirmAndCancel (tip, (g) => {
			KnapsackManager.GetInstance().IsItemEnough(costItem, true, _OnSpeed);
		});
	}
	
	void _OnSpeed(GameObject go) {
		TrickyManager.GetInstance().SpeedThiefCooling(SpeedDel);
	}
	
	// 加速成功
	void SpeedDel(JsonValue json) {
		if (mSpeedClickDel != null) {
			mSpeedClickDel();
		}

		End (null);
	}

	void End(GameObject go) {
		GetComponent<UIComponent> ().End ();
	}
}
#endregion

#region -------------------- 偷宝结果及过程动画
/// <summary>
/// One thief result; its properties are set only by the constructors.
/// </summary>
public class ThiefAttackInfo {
	/// <summary>
	/// Reads a server log entry: logId plus the stealInfo fields, with mischiefResult cast straight
	/// to Result.
	/// </summary>
	public ThiefAttackInfo(JsonValue json) {
		uId = json.Get ("logId").GetString ();
		JsonValue attackerInfo = json.Get ("stealInfo");
		name = attackerInfo.Get ("name").GetString ();
		money = attackerInfo.Get ("coins").GetInt ();
		gpId = attackerInfo.Get ("gpId").GetString ();
		level = attackerInfo.Get ("level").GetString ();
		attackTime = attackerInfo.Get ("time").GetInt ();
		type = (Result)attackerInfo.Get ("mischiefResult").GetInt ();
	}
	/// <param name="name_">Name.</param>
	/// <param name="reward">Reward.</param>
	public ThiefAttackInfo(string name_, RewardInfo reward, int type_) {
		// Local result after a send. Only name, type and money are set, so uId, gpId and level
		// stay null and attackTime stays 0. Money stays 0 when the thief was caught; otherwise it
		// is the reward's coin count.
		name = name_;
		type = (Result)type_;
		if (type != Result.BeCaught) {
			money = reward.GetItem (KnapsackType.Coin).num;
		}
	}

	public string uId { private set; get; }
	public string name { private set; get; }
	public int money { private set; get; }
	public string gpId { private set; get; }
	public string level { private set; get; }
	public int attackTime { private set; get; }
	/// <summary>
	/// 1 警察偷懒 2 逃跑了 3 被抓
	/// </summary>
	/// <value>The type.</value>
	public Result type { private set; get; }

	/// <summary>
	/// The values match the integer codes in mischiefResult, so the casts rely on them staying 1 to
	/// 3.
	/// </summary>
	public enum Result {
		PoliceLazy = 1,
		Escape = 2,
		BeCaught = 3
	}
}
#endregion
