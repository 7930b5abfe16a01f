using UnityEngine;

/// <summary>
/// Upgrade tab of the donate/exp box panel (type 1 donate box, 2 exp box): the limit and speed now
/// and at the next level, the cost, and the upgrade button.
/// </summary>
public class UpgradeItem : MonoBehaviour
{
	public UILabel levelLab;
	public UILabel limitLab;
	public UILabel produceSpeedLab;
	public UILabel costLab;
	public GameObject upgradeBt;

	private int panel_type;
	private DonateExpConfig mNextConfig;

	public void Refresh(int type)
	{
		panel_type = type;
		UIEventListener.Get(upgradeBt).onClick = OnEventUpgrade;
		DonateExpManager manager = DonateExpManager.GetInstance();
		int level = type == 1 ? manager.GetCurDonateLevel() : manager.GetCurExpBoxLevel();
		DonateExpConfig cur = type == 1 ? manager.GetDonateBoxConfig(level) : manager.GetExpBoxConfig(level);
		mNextConfig = type == 1 ? manager.GetDonateBoxConfig(level + 1) : manager.GetExpBoxConfig(level + 1);

		levelLab.text = mNextConfig == null ? level.ToString() : level + " > " + mNextConfig.level;
		limitLab.text = mNextConfig == null ? cur.produceLimit.ToString() : cur.produceLimit + " > " + mNextConfig.produceLimit;
		produceSpeedLab.text = mNextConfig == null ? GetSpeed(cur) : GetSpeed(cur) + " > " + GetSpeed(mNextConfig);
		// At the top level there is nothing to pay and the button is hidden.
		upgradeBt.SetActive(mNextConfig != null);
		costLab.text = mNextConfig == null ? LanguageManager.GetInstance().GetText("tip_level_max")
			: mNextConfig.costInfo.GetCostItems()[0].num.ToString();
	}

	/// <summary>
	/// Per hour, as the info tab shows it.
	/// </summary>
	private string GetSpeed(DonateExpConfig cf)
	{
		return ((float)cf.produceSpeed / (float)cf.produceUnit * 3600).ToString();
	}

	private void OnEventUpgrade(GameObject go)
	{
		if (mNextConfig == null)
		{
			return;
		}
		if (PlayerInfo.GetInstance().GetLevel() < mNextConfig.unlockLevel)
		{
			WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("unlock_after_level"), mNextConfig.unlockLevel));
			return;
		}
		KnapsackManager.GetInstance().IsCostInfoEnough(mNextConfig.costInfo, true, SendUpgrade);
	}

	private void SendUpgrade(GameObject go)
	{
		SocketNetCommand command = new SocketNetCommand(panel_type == 1 ? NetProtocol.DONATE_UPGRADE : NetProtocol.EXPBOX_UPGRADE, UpgradeSuccess, null);
		SocketDelayManager.Instance.SendDelay(command, true);
	}

	private void UpgradeSuccess(JsonValue json)
	{
		KnapsackManager.GetInstance().ProcessCurrency(json, true);
		if (panel_type == 1)
		{
			DonateExpManager.GetInstance().UpdateDonateData(json.Get("donateCoinBoxInfo"));
		}
		else
		{
			DonateExpManager.GetInstance().UpdateExpBoxData(json.Get("donateExpBoxInfo"));
		}
		Refresh(panel_type);
	}
}
