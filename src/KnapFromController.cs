/*
 * Shows where an item can be obtained: patients whose reward is that item, and buildings. Create
 * loads the full or small prefab and runs Init, which takes the patient and building id lists from
 * the equipment or goods config of the id; InitChild then fills one grid with each. Clicking a
 * building entry calls OnBuildClick, which checks the player level before closing all UI and
 * opening the lottery or shop panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class KnapFromController : MonoBehaviour {

	const string PREFAB_PATH = "GuiPrefab/Bag/FromPanel";
	const string SMALL_PATH = "GuiPrefab/Bag/SmallFromPanel";

	public UILabel mCureLab;
	public UILabel mBuildLab;

	public GameObject mPatientChild;
	public GameObject mBuildChild;
	public UIGrid mPatientParent;
	public UIGrid mBuildParent;

	bool isEquip;
	EquipConfig equipConfig;
	GoodsConfig goodsConfig;

	List<int> patientWay;
	List<int> buildWay;

	int mItemId;

	public static KnapFromController Create(int itemId, bool isSmall = false)
	{
		GameObject go = Instantiate(Resources.Load(isSmall ? SMALL_PATH : PREFAB_PATH)) as GameObject;		
		NGUIUtility.SetParent(go, UIManager.GetInstance().GetUIAnchor());
		
		KnapFromController control = go.GetComponent<KnapFromController> ();
		control.Init (itemId);
		return control;
	}

	/// <summary>
	/// The id serves both as a KnapsackType and as a config id; KnapsackTools.isEquip decides which
	/// manager supplies the config.
	/// </summary>
	void Init(int itemId)
	{
		mItemId = itemId;
		if (KnapsackTools.isEquip((KnapsackType)itemId)) {
			isEquip = true;
			equipConfig = EquipManager.GetEquipConfig(itemId);
			patientWay = equipConfig.patientWay_;
			buildWay = equipConfig.buildWay_;
		} else {
			isEquip = false;
			goodsConfig = GoodsManager.GetInstance().GetGoodsConfigOfId(itemId);
			patientWay = goodsConfig.patientWay_;
			buildWay = goodsConfig.buildWay_;
		}

		mCureLab.text = GlobalFormat.GetColon(GetText("cure_patient"));
		mBuildLab.text = GlobalFormat.GetColon(GetText("build_effect"));

		InitChild();
	}

	void InitChild()
	{
		// Grids are emptied first so repeated calls don't stack duplicate entries.
		NGUIUtility.ClearChildren (mPatientParent.gameObject);
		NGUIUtility.ClearChildren (mBuildParent.gameObject);
		BJDebug.LogWarning ("count:" + patientWay.Count + "..." + buildWay.Count);
		// Each patient type is tried with second argument 1, then 2; an entry is added only when
		// that config's first reward has this item's type. The second lookup is checked for null,
		// the first is not.
		for (int i = 0; i < patientWay.Count; i++) {
			PatientConfig config = PatientManager.GetInstance().GetPatientConfig((QuavaNixObjType)patientWay[i], 1);
			if (config.rewardInfo.GetItems().Count > 0 && config.rewardInfo.GetItems () [0].type == (KnapsackType)mItemId) {
				GameObject temp = NGUITools.AddChild(mPatientParent.gameObject, mPatientChild);
				PatientItemControl control = temp.GetComponent<PatientItemControl>();
				control.Init (config);
			} else {
				config = PatientManager.GetInstance().GetPatientConfig((QuavaNixObjType)patientWay[i], 2);
				if(config != null && config.rewardInfo.GetItems().Count > 0 && config.rewardInfo.GetItems () [0].type == (KnapsackType)mItemId) {
					GameObject temp = NGUITools.AddChild(mPatientParent.gameObject, mPatientChild);
					PatientItemControl control = temp.GetComponent<PatientItemControl>();
					control.Init (config);
				}
			}
		}

		// Every building id gets an entry, without a reward check.
		for (int i = 0; i < buildWay.Count; i++) {
			GameObject temp = NGUITools.AddChild(mBuildParent.gameObject, mBuildChild);
			BuildItemControl control = temp.GetComponent<BuildItemControl>();
			control.Init (buildWay[i], OnBuildClick);
		}
	}

	/// <summary>
	/// 如果是扭蛋机，必须满足建筑物的开启等级要求
	/// </summary>
	/// <param name="buildId">Build identifier.</param>
	void OnBuildClick(int buildId)
	{
		// 15002 is gated by the lottery building's openLevel and 15003 by the shop's. Example:
		// openLevel 10 and player level 9 shows a tip and returns; at level 10 all UI is closed
		// before the target opens. Other ids do nothing.
		if (buildId == 15002) {
			int openLevel = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.Lottery).openLevel_;
			if(PlayerInfo.GetInstance().GetLevel() < openLevel) {
				WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("building_level_not_enough"), 
				                                openLevel, GlobalFormat.GetBuildingName(-1)));
				return;
			}

			UIManager.GetInstance().CloseAllUI ();
			LotteryPanelController.Create ();
		}

		if (buildId == 15003) {
			int openLevel = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.Shop).openLevel_;
			if(PlayerInfo.GetInstance().GetLevel() < openLevel) {
				WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("building_level_not_enough"), 
				                                openLevel, GlobalFormat.GetBuildingName(-5)));
				return;
			}

			UIManager.GetInstance().CloseAllUI ();
			ShopUIController.Create();
		}
	}
	
	string GetText(string key)
	{
		return LanguageManager.GetInstance().GetText(key);
	}
}
