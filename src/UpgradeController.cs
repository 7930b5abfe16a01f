/*
 * Shows a technology's current patient ids and, when a next level exists, its cost, time and the
 * ids it adds. The upgrade button checks player level, then that no other upgrade is running, then
 * cost, and closes the panel when the cost check passes. Create loads the prefab under the UI
 * anchor and calls Init.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradeController : MonoBehaviour
{
	public const string OBJ_PATH = "GuiPrefab/Panel_ScienceUpgrade";

	public UILabel titleNameLab;

	public UILabel timeLab;

	public UILabel unlockLab;

	public UILabel canunlockLab;

	public UILabel upgradeLab;

	public GameObject template;

	public UIGrid itemGrid;

	public GameObject newTemple;

	public UIGrid newitemGrid;

	public GameObject upgrade;

	public GameObject upgradeBtn;

	public KnapsackItemController costItem;

	TechnologyConfig curConfig;

	TechnologyConfig upGradeCfg;

	public static UpgradeController Create(TechnologyConfig config)
	{
		GameObject go = Instantiate(Resources.Load(OBJ_PATH) as GameObject);
		go.SetParent(UIManager.GetInstance().GetUIAnchor());

		UpgradeController pc = go.GetComponent<UpgradeController>();
		pc.Init(config);
		return pc;
	}

	/// <summary>
	/// Runs during Instantiate in Create, before Init sets the config.
	/// </summary>
	private void Awake()
	{
		unlockLab.text = LanguageManager.GetInstance().GetText("science_unlock_ill");
		canunlockLab.text = LanguageManager.GetInstance().GetText("science_can_unlock_ill");
		upgradeLab.text = LanguageManager.GetInstance().GetText("society_upgrade_tips");
		UIEventListener.Get(upgradeBtn).onClick = OnUpgradeClick;
	}

	public void Init(TechnologyConfig config)
	{
		curConfig = config;
		titleNameLab.text = GlobalFormat.GetScienceName((int)curConfig.id);
		unlockLab.text = LanguageManager.GetInstance().GetText("science_unlock_ill");
		canunlockLab.text = LanguageManager.GetInstance().GetText("science_can_unlock_ill");


		// Null at the highest level, in which case the upgrade section is hidden.
		upGradeCfg = TechnologyManager.GetInstance().GetTechConfig(config.id, config.level + 1);

		itemGrid.transform.DestroyChildren();
		newitemGrid.transform.DestroyChildren();
		List<int> ids = TechnologyManager.GetInstance().GetPatientIds(curConfig.id, curConfig.level);
		for (int i = 0, imax = ids.Count; i < imax; i++)
		{
			var item= Instantiate(template, itemGrid.transform);
			item.SetActive(true);
			item.GetComponent<ScienceDisaseaItem>().Refresh(ids[i]);
		}
		if (upGradeCfg != null)
		{
			upgrade.SetActive(true);
			// Only the first cost item is shown.
			costItem.Refresh(upGradeCfg.costInfo.GetCostItems()[0]);
			timeLab.text = Timer.GetFormatTime(upGradeCfg.costTime);
			for (int i = 0, imax = upGradeCfg.patientIds.Count; i < imax; i++)
			{
				var item = Instantiate(newTemple, newitemGrid.transform);
				item.SetActive(true);
				item.GetComponent<ScienceDisaseaItem>().Refresh(upGradeCfg.patientIds[i]);
			}
		}
		else
		{
			upgrade.SetActive(false);
		}
		itemGrid.Reposition();
		newitemGrid.Reposition();
	}

	void OnUpgradeClick(GameObject go)
	{
		if (upGradeCfg.unlockLevel > PlayerInfo.GetInstance().GetLevel())
		{
			WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("science_unlock_level"), upGradeCfg.unlockLevel));
			return;
		}
		if (TechnologyManager.GetInstance().IsHaveLevelUpInfo())
		{
			WeakTip.CreateTip(LanguageManager.GetInstance().GetText("science_level_up_tips"));
			return;
		}

		// The upgrade request runs from the callback given to IsCostInfoEnough; the panel ends
		// only when the check returns true.
		if (KnapsackManager.GetInstance().IsCostInfoEnough(upGradeCfg.costInfo, true, (g) => { TechnologyManager.GetInstance().OnUpScience((int)curConfig.id); }))
		{
			GetComponent<UIComponent>().End();
		}
	}
}
