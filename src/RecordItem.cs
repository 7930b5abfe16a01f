using UnityEngine;

/// <summary>
/// Log tab of the donate/exp box panel: one row per donate box record, newest first. The row text
/// is "donate_record_" + type, formatted with the time, the player's name and the first reward.
/// </summary>
public class RecordItem : MonoBehaviour
{
	public UIGrid mGrid;
	public GameObject mChild;
	public UILabel mEmptyLab;

	public void Refresh()
	{
		NGUIUtility.ClearChildren(mGrid.gameObject);
		var records = MsgRecordDonate.GetInstance().mDonateRecord;
		if (mEmptyLab != null)
		{
			mEmptyLab.gameObject.SetActive(records.Count == 0);
		}
		mChild.SetActive(true);
		for (int i = 0; i < records.Count; i++)
		{
			DonateMsgRecordItem record = records[i];
			GameObject go = NGUITools.AddChild(mGrid.gameObject, mChild);
			var items = record.stealInfo.rewardInfo.GetItems();
			go.GetComponentInChildren<UILabel>().text = string.Format(LanguageManager.GetInstance().GetText("donate_record_" + record.type),
				Timer.GetRecordTimes(record.stealTime), record.stealInfo.name, items.Count > 0 ? items[0].num : 0);
		}
		mChild.SetActive(false);
		mGrid.Reposition();
	}
}
