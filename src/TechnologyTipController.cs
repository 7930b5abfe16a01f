/*
 * Shows the science building's tip and its upgrade countdown, with speed-up cost; Instance gives
 * global access to the latest one. ShowCD sets the technology being upgraded, and Update
 * recomputes remaining time, progress and diamond cost each frame, or hands control to ActiveTip
 * when no upgrade is running, the player level is too low, or time is up. While visiting a friend,
 * the tip and countdown are always hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TechnologyTipController : MonoBehaviour
{
	public static TechnologyTipController Instance;

	public GameObject tipObj;
	public GameObject upgradeProgress;

	public QuavaNix.QuavaNixCustomClick scienceSpeed;

	public Slider scienceProgress;

	public Text scienceCdCount;

	public Text costCount;
	public AnimationClip clickAnim;
	int techSpeedUpCostUnit;
	TechInfo curInfo;
	TechnologyConfig curConfig;
	TechnologyConfig UpGradeCfg;

	int unlockLevel;

	void Awake()
	{
		scienceSpeed.clickAnim = clickAnim;
		scienceSpeed.onClick = OnUpgrade;
		// The player level needed before a countdown is shown, from the science building's open
		// level.
		unlockLevel = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.Science).openLevel_;
		if (QuavaNix.FriendManager.instance.IsVisiting())
		{
			Show(false);
			if (upgradeProgress)
			{
				ShowCD(false);
			}
		}
		Instance = this;
	}

	public void Show(bool isActive)
	{
		if (QuavaNix.FriendManager.instance.IsVisiting())
		{
			isActive = false;
		}
		if (tipObj)
		{
			tipObj.gameObject.SetActive(isActive);
		}
	}

	public void ShowCD(bool isActive, TechInfo info = null)
	{
		if (QuavaNix.FriendManager.instance.IsVisiting())
		{
			isActive = false;
			info = null;
		}
		curInfo = info;
		techSpeedUpCostUnit = GlobalConfig.GetInstance().technologySpeedUpMoneyCostUnit;
		if (upgradeProgress)
		{
			upgradeProgress.SetActive(isActive);
		}
	}

	void Update()
	{
		if (curInfo == null || PlayerInfo.GetInstance().GetLevel() < unlockLevel)
		{
			TechnologyManager.GetInstance().ActiveTip();
			return;
		}

		long time = curInfo.levelUpEndTime - GameManager.GetInstance().GetCurrentTime();
		if (time <= 0)
		{
			TechnologyManager.GetInstance().ActiveTip();
			return;
		}

		
		scienceCdCount.text = Timer.GetFormatTime(time, false);
		curConfig = TechnologyManager.GetInstance().GetCurTechConfig(curInfo.Id);
		UpGradeCfg = TechnologyManager.GetInstance().GetTechConfig(curConfig.id, curConfig.level + 1);
		// Remaining over total time, so the slider falls toward 0; 300 left of 600 gives 0.5.
		scienceProgress.value = (float)time / (float)UpGradeCfg.costTime;
		// Cost rounds up per unit; 125 remaining with a unit of 60 gives 3.
		int diamonNum = Mathf.CeilToInt((float)time / techSpeedUpCostUnit);
		costCount.text = diamonNum.ToString();
	}

	void OnUpgrade()
	{
		long time = curInfo.levelUpEndTime - GameManager.GetInstance().GetCurrentTime();
		int diamonNum = Mathf.CeilToInt((float)time / techSpeedUpCostUnit);
		// The speed-up runs only from the callback passed to IsItemEnough, not from this method
		// after the check.
		if (!KnapsackManager.GetInstance().IsItemEnough(KnapsackType.Diamond, diamonNum, false, ((ob) => { OnUpSpeed(null); })))
		{
			return;
		}
	}

	void OnUpSpeed(GameObject ob)
	{
		long time = curInfo.levelUpEndTime - GameManager.GetInstance().GetCurrentTime();
		// Under 5 remaining nothing is sent.
		if (time < 5) return;

		TechnologyManager.GetInstance().OnSpeedScience((int)curInfo.Id, () =>
			{
				// Uses curConfig and UpGradeCfg as last set by Update, then hides the countdown.
				TechnologyManager.GetInstance().mTechInfo.UpdateInfo(curConfig.id, UpGradeCfg);
				ShowCD(false);
			});
		// Reports main-line progress as the tech id plus 1000.
		MainLineManager.GetInstance().AddMainLineValue((int)curInfo.Id + 1000);
	}
}
