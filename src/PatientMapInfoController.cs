using UnityEngine;
using System.Collections.Generic;
using QuavaNix;
#if !UNITY_EDITOR
#endif

public class PatientMapInfoController : MonoBehaviour {

	public const string GUI_PATH = "GuiPrefab/Panel_PatientMapInfo";

	public GameObject tabObj;
	public UIToggle normalToggle;

	public GameObject infoObj;
	public GameObject unlockObj;
	public GameObject rewardObj;
	public GameObject closeObj;

	public UISprite patientIcon;
	public GameObject secondTypeIcon;
	public UILabel patientName;
	public UILabel content;

	public UILabel departementNeedTip;
	public UIGrid departementNeedGrid;
	public GameObject departementItemPre;

	public UILabel baseDiseaseTip;
	public UILabel baseDiseaseVal;

	public UILabel rewardtip;
	public UISprite rewardIcon;
	public UISprite rewardBg;
	public UILabel obtainProbabilityLabel;

	public GameObject activateBtn;
	public UILabel activateBtnLab;
	public GameObject activatedBtn;
	public UILabel activatedBtnLab;

	public UILabel unlockTip;
	public GameObject unlockBtn;
	public UILabel unlockBtnLab;
	public UILabel unlockRewardtip;
	public UISprite unlockRewardIcon;
	public UISprite unlockRewardBg;
	public UILabel unlockRewardNum;
	public UIGrid conditionGrid;
	public GameObject conditionItemPre;

	private PatientConfig _config;
	private PatientConfig _typeTwoConfig;
	private UIAtlas grayAtlas;
	private bool isPatientUnlock;
	private bool canUnlock;

	public static PatientMapInfoController Create(PatientConfig config) {
		GameObject go = Instantiate (Resources.Load (GUI_PATH) as GameObject) as GameObject;
		PatientMapInfoController ctrl = go.GetComponent<PatientMapInfoController> ();
		ctrl._config = config;
		ctrl.Init ();
		return ctrl;
	}

	private void Init() {
		InitStaticPart ();

		if (_config.type != QuavaNixObjType.PhoneAddiction) {
			BindEvent ();

			_typeTwoConfig = PatientManager.GetInstance ().GetPatientConfig (_config.type,2);
			isPatientUnlock = PatientManager.GetInstance ().IsPatientUnlock (_config.type, 2);

			if (!isPatientUnlock) {
				InitUnlockPart ();
				InitUnlockReward ();
			}
		} else {
			patientName.text = _config.name;
			secondTypeIcon.SetActive (false);
			rewardObj.transform.localPosition = new Vector3(0,-81);
			infoObj.SetActive (true);
			unlockObj.SetActive (false);

			infoObj.SetActive (true);
			unlockObj.SetActive (false);

			tabObj.SetActive (false);
		}

		RefreshNeedDepartementAndDisease (_config);

		RefreshReward (_config);

		RefreshBtns ();

		UIEventListener.Get (closeObj).onClick = OnClose;
	}

	private void InitStaticPart() {
		patientIcon.spriteName = _config.id.ToString ();
		patientIcon.MakePixelPerfect ();
		content.text = LanguageManager.GetInstance ().GetText ("disease_desc_" + _config.id );
		departementNeedTip.text = LanguageManager.GetInstance ().GetText ("need_building_tip") + "：";
		baseDiseaseTip.text = LanguageManager.GetInstance ().GetText ("base_disease_tip");
		rewardtip.text = LanguageManager.GetInstance ().GetText ("cure_obtain_tip");
		activatedBtnLab.text = LanguageManager.GetInstance ().GetText ("already_activated");
		activateBtnLab.text = LanguageManager.GetInstance ().GetText ("can_activate");
		departementItemPre.GetComponentInChildren<UILabel> ().text = LanguageManager.GetInstance ().GetText ("no_build_tip");
		grayAtlas =  Resources.Load<UIAtlas> ("Atlas/GUI/BuildingLittleIcon/BuildingLittleGrayIconAtlas");
	}

	private void BindEvent() {
		UIEventListener.Get (activateBtn).onClick = OnNormalActivateBtn;
		UIEventListener.Get (unlockBtn).onClick = OnUnlockBtn;
		EventDelegate.Add (normalToggle.onChange , OnNormalToggle);
	}

	private void RefreshReward(PatientConfig config) {
		if (config.rewardInfo.GetItems ().Count > 0) {
			rewardIcon.gameObject.SetActive (true);
			rewardBg.gameObject.SetActive (true);
			rewardIcon.spriteName = config.rewardInfo.GetItems () [0].GetIconName ();
			rewardBg.spriteName = GlobalFormat.GetKnapBGName ((int)config.rewardInfo.GetItems () [0].type,false);
			rewardIcon.MakePixelPerfect ();
			float scale = (float)rewardIcon.width / (float)rewardIcon.height;
			if (rewardIcon.width > rewardIcon.height) {
				rewardIcon.width = 35;
				rewardIcon.height = Mathf.RoundToInt (35 / scale);
			} else {
				rewardIcon.height = 35;
				rewardIcon.width = Mathf.RoundToInt (35 * scale);
			}
			obtainProbabilityLabel.text = GetObtainProbability (config.rewardRate);
		} else {
			rewardIcon.gameObject.SetActive (false);
			rewardBg.gameObject.SetActive (false);
			obtainProbabilityLabel.text = LanguageManager.GetInstance ().GetText ("none_tip");
		}
	}

	private void InitUnlockReward() {
		if (_typeTwoConfig.unlockReward.GetItems ().Count > 0) {
			KnapsackItem tempData = _typeTwoConfig.unlockReward.GetItems ()[0];
			unlockRewardIcon.spriteName = GlobalFormat.GetKnapSprName((int)tempData.type);
			unlockRewardBg.spriteName = GlobalFormat.GetKnapBGName((int)tempData.type,false);
			unlockRewardIcon.MakePixelPerfect ();
			float scale = (float)unlockRewardIcon.width / (float)unlockRewardIcon.height;
			if (unlockRewardIcon.width > unlockRewardIcon.height) {
				unlockRewardIcon.width = 35;
				unlockRewardIcon.height = Mathf.RoundToInt (35 / scale);
			} else {
				unlockRewardIcon.height = 35;
				unlockRewardIcon.width = Mathf.RoundToInt (35 * scale);
			}
			unlockRewardNum.text = "x" + tempData.num;
		} else {
			unlockRewardIcon.gameObject.SetActive (false);
			unlockRewardBg.gameObject.SetActive (false);
			unlockRewardNum.text = LanguageManager.GetInstance ().GetText ("none_tip");
		}
	}

	private void RefreshNeedDepartementAndDisease(PatientConfig config) {
		baseDiseaseVal.text = config.value.ToString ();

		NGUITools.DestroyChildren (departementNeedGrid.transform);

		List<QuavaNixObjType> buildIds = config.buildIds;

		for (int i=1;i<buildIds.Count;i++) {
			GameObject go = NGUITools.AddChild (departementNeedGrid.gameObject, departementItemPre);
			go.GetComponent<UISprite> ().spriteName = ((int)buildIds[i]).ToString ();
			go.GetComponentInChildren<UILabel> ().gameObject.SetActive (BuildingManager.GetInstance().CheckBuildIsNew(buildIds[i]));
			if (!BuildingManager.GetInstance ().CheckBuildHasBuild (buildIds[i])) {
				go.GetComponent<UISprite> ().atlas = grayAtlas;
			}
		}
		departementNeedGrid.Reposition ();
	}

	private void InitUnlockPart () {
		unlockTip.text = LanguageManager.GetInstance ().GetText ("unlock_condition_tip");
		unlockBtnLab.text = LanguageManager.GetInstance ().GetText ("unlock_lab");
		unlockRewardtip.text = LanguageManager.GetInstance ().GetText ("unlock_reward_tip") + "：";

		canUnlock = true;
		List<PatientUnlockItem> tempList = new List<PatientUnlockItem> ();
		int descWidth = 0;

		NGUITools.DestroyChildren (conditionGrid.transform);
		for (int i=0;i<_typeTwoConfig.unlockConditions.Count;i++) {
			GameObject go = NGUITools.AddChild (conditionGrid.gameObject, conditionItemPre);
			PatientUnlockItem item = go.GetComponent<PatientUnlockItem> ();
			tempList.Add (item);
			if (!item.Refresh (_typeTwoConfig.unlockConditions [i])) {
				canUnlock = false;
			}
			if (descWidth < item.desc1.width) {
				descWidth = item.desc1.width;
			}
		}

		for(int j=0;j<tempList.Count;j++) {
			tempList[j].desc1.transform.localPosition = new Vector3(51-descWidth,-2);
		}
		conditionGrid.Reposition ();
	}

	private string GetObtainProbability(float rate) {
		if (rate < GlobalConfig.GetInstance ().getKnapsackRateNum [0]) {
			return LanguageManager.GetInstance ().GetText ("low_probability");
		} else if (GlobalConfig.GetInstance ().getKnapsackRateNum [0] <= rate && rate < GlobalConfig.GetInstance ().getKnapsackRateNum [1]) {
			return LanguageManager.GetInstance ().GetText ("middle_probability");
		}

		return LanguageManager.GetInstance ().GetText ("high_probability");
	}

	private void OnNormalToggle() {
		if (normalToggle.value) {
			patientName.text = _config.name;
			secondTypeIcon.SetActive (false);
			RefreshNeedDepartementAndDisease (_config);
			RefreshReward (_config);
			RefreshBtns ();
			rewardObj.transform.localPosition = new Vector3(0,-81);
			infoObj.SetActive (true);
			unlockObj.SetActive (false);
		} else {
			patientName.text = _typeTwoConfig.name;
			secondTypeIcon.SetActive(true);
			RefreshReward(_typeTwoConfig);
			if (isPatientUnlock) {
				RefreshNeedDepartementAndDisease (_typeTwoConfig);
				RefreshBtns ();
				rewardObj.transform.localPosition = new Vector3(0,-81);
			} else {
				rewardObj.transform.localPosition = new Vector3(0,133);
				infoObj.SetActive (false);
				unlockObj.SetActive (true);
			}
		}
	}

	private void RefreshBtns() {
		UnlockPatientInfo tempInfo = PatientManager.GetInstance().GetUnlockPatientInfo(_config.type);
		int currentToggle = normalToggle.value ? 1 : 2;
		activateBtn.SetActive (tempInfo.current != currentToggle);
		activatedBtn.SetActive (tempInfo.current == currentToggle);
	}

	private void OnNormalActivateBtn(GameObject go) {
		ChangePatientType ();
	}

	private void ChangePatientType() {
		SocketNetCommand command = new SocketNetCommand ((short)NetProtocol.CHANGE_PATIENT_TYPE, ChangePatientTypeSuccess, null);
		command.AddField ("patientId", _config.id);
		command.AddField ("level", normalToggle.value ? 1 : 2);
		SocketDelayManager.Instance.SendDelay (command, true);
	}

	private void ChangePatientTypeSuccess(JsonValue json) {
		PatientManager.GetInstance ().ChangePatientCurrentLevel (_config.type, normalToggle.value ? 1 : 2);
		RefreshBtns ();
	}

	private void OnUnlockBtn(GameObject go) {
		if (!canUnlock) {
			WeakTip.CreateTip (LanguageManager.GetInstance ().GetText ("patient_cannot_unlock_tip"));
		} else {
			SocketNetCommand command = new SocketNetCommand ((short)NetProtocol.UNLOCK_PATIENT_TYPE, UnlockPatientSuccess, null);
			command.AddField ("patientId", _config.id);
			command.AddField ("level",2);
			SocketDelayManager.Instance.SendDelay (command, true);
		}
	}

	private void UnlockPatientSuccess (JsonValue json) {
		isPatientUnlock = true;
		KnapsackManager.GetInstance ().ProcessCurrency (json, true);
		PatientManager.GetInstance ().UnlockPatient (_config.type, 2);
		infoObj.SetActive (true);
		unlockObj.SetActive (false);

		RefreshReward (_typeTwoConfig);
		RefreshNeedDepartementAndDisease (_typeTwoConfig);
		RefreshBtns ();
		rewardObj.transform.localPosition = new Vector3(0,-81);
	}

	private void OnClose(GameObject go) {
		GetComponent<UIComponent> ().End ();
	}
}
