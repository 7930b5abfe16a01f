/*
 * Shows offline mode state from OffilineModeManager in a panel. Create loads the prefab, places it
 * under the UI anchor, then _Init shows either the switch section or the earnings section, wires
 * the buttons and fills both sections. Switching calls Refresh again only after the server accepts
 * the change. Collecting, single or doubled, closes the panel once the server replies.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Offline mode panel. From the menu (isSetting) it switches the mode on or off; after login it
/// shows the time away and the earnings, collected once or doubled after a video ad.
/// </summary>
public class OffilineModePanelController : MonoBehaviour
{
	private const string PREFAB_PATH = "GuiPrefab/Setting/Panel_OffilineMode";

	public GameObject mSettingObj;
	public UILabel mStateLab;
	public GameObject mSwitchBtn;

	public GameObject mRewardObj;
	public UILabel mTimeLab;
	public UIGrid mRewardGrid;
	public GameObject mRewardChild;
	public GameObject mReceiveBtn;
	public GameObject mDoubleBtn;

	public GameObject mCloseBtn;

	public static OffilineModePanelController Create(bool isSetting)
	{
		GameObject obj = GameObject.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
		NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
		OffilineModePanelController controller = obj.GetComponent<OffilineModePanelController>();
		controller._Init(isSetting);
		return controller;
	}

	private void _Init(bool isSetting)
	{
		mSettingObj.SetActive(isSetting);
		mRewardObj.SetActive(!isSetting);
		UIEventListener.Get(mCloseBtn).onClick = OnClose;
		UIEventListener.Get(mSwitchBtn).onClick = OnSwitch;
		UIEventListener.Get(mReceiveBtn).onClick = OnReceive;
		UIEventListener.Get(mDoubleBtn).onClick = OnDouble;
		Refresh();
	}

	private void Refresh()
	{
		OffilineModeManager manager = OffilineModeManager.GetInstance();
		mStateLab.text = GetText(manager.IsOpen() ? "offline_mode_on" : "offline_mode_off");
		mTimeLab.text = string.Format(GetText("offline_mode_time"), Timer.GetFormatTime(manager.GetOfflineTime()));
		// Old entries leave the grid at once, so Reposition lays out only the new ones.
		NGUIUtility.ClearChildren(mRewardGrid.gameObject);
		// The template is active while it is cloned so the copies start active, then hidden again.
		mRewardChild.SetActive(true);
		List<KnapsackItem> items = manager.GetReward().GetItems();
		for (int i = 0; i < items.Count; i++)
		{
			NGUITools.AddChild(mRewardGrid.gameObject, mRewardChild).GetComponent<KnapsackItemController>().Refresh(items[i]);
		}
		mRewardChild.SetActive(false);
		mRewardGrid.Reposition();
		// The double button is shown only when a reward video is ready to play.
		mDoubleBtn.SetActive(AdsManager.GetInstance().IsRewardVideoReady());
	}

	private void OnSwitch(GameObject go)
	{
		// Passing Refresh as the callback updates the label only after the server reply.
		OffilineModeManager.GetInstance().SetOpen(!OffilineModeManager.GetInstance().IsOpen(), Refresh);
	}

	private void OnReceive(GameObject go)
	{
		OffilineModeManager.GetInstance().Receive(false, Close);
	}

	private void OnDouble(GameObject go)
	{
		// The doubled collection is sent only from the ad's callback.
		AdsManager.GetInstance().ShowAd(AdsManager.ADType.Offline, delegate () { OffilineModeManager.GetInstance().Receive(true, Close); });
	}

	private void OnClose(GameObject go)
	{
		Close();
	}

	private void Close()
	{
		GetComponent<UIComponent>().End();
	}

	private string GetText(string key)
	{
		return LanguageManager.GetInstance().GetText(key);
	}
}
