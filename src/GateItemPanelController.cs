/*
 * Builds one gate's panel from GateManager on creation and again on every
 * SceneEvent.GATE_ITEM_REFRESH broadcast; the listener added in _Init is removed in OnDestroy.
 * Each Refresh clears and refills the task and reward grids from template children that stay
 * hidden. OnConfirm claims the reward through the manager, and the panel closes in the manager's
 * callback.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One gate's panel: its tasks with progress, its reward, and the claim button. Only the current
/// gate has progress; earlier gates show as done. Redraws on SceneEvent.GATE_ITEM_REFRESH.
/// </summary>
public class GateItemPanelController : MonoBehaviour
{
	private const string PREFAB_PATH = "GuiPrefab/Gate/Panel_GateItem";

	public UILabel mTitle;
	public UIGrid mTaskGrid;
	//任务子项，带一个文本
	public GameObject mTaskChild;
	public UIGrid mRewardGrid;
	public GameObject mRewardChild;
	public GameObject mConfirmBtn;
	public GameObject mCloseBtn;

	private int mGateId;

	public static GateItemPanelController Create(int gateId)
	{
		GameObject obj = GameObject.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
		NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
		GateItemPanelController controller = obj.GetComponent<GateItemPanelController>();
		controller._Init(gateId);
		return controller;
	}

	private void _Init(int gateId)
	{
		mGateId = gateId;
		UIEventListener.Get(mConfirmBtn).onClick = OnConfirm;
		UIEventListener.Get(mCloseBtn).onClick = OnClose;
		EventNotificationCenter.GetInstance().AddListener(SceneEvent.GATE_ITEM_REFRESH, Refresh);
		Refresh();
	}

	private void OnDestroy()
	{
		EventNotificationCenter.GetInstance().RemoveListener(SceneEvent.GATE_ITEM_REFRESH, Refresh);
	}

	public void Refresh()
	{
		GateManager manager = GateManager.GetInstance();
		// Task rows and the claim button depend on this check; for any other gate the task grid
		// stays empty.
		bool isCurrent = mGateId == manager.GetGateId();
		mTitle.text = string.Format(GetText("gate_item_title"), mGateId);

		NGUIUtility.ClearChildren(mTaskGrid.gameObject);
		// The template is switched on only while cloning, so the clones come out active and the
		// template itself stays hidden.
		mTaskChild.SetActive(true);
		if (isCurrent)
		{
			List<int> itemIds = manager.GetGateItemIds();
			for (int i = 0; i < itemIds.Count; i++)
			{
				GateItemConfig config = manager.GetGateItemConfig(itemIds[i]);
				// Items with no config are left out of the list.
				if (config == null)
				{
					continue;
				}
				GameObject go = NGUITools.AddChild(mTaskGrid.gameObject, mTaskChild);
				// Progress is capped at the target: a value of 12 against a target of 10 shows
				// 10/10.
				go.GetComponentInChildren<UILabel>().text = string.Format(GetText("gate_task_" + config.mTaskType), config.mTargetValue)
					+ " " + Mathf.Min(manager.GetGateItemValue(itemIds[i]), config.mTargetValue) + "/" + config.mTargetValue;
			}
		}
		mTaskChild.SetActive(false);
		mTaskGrid.Reposition();

		NGUIUtility.ClearChildren(mRewardGrid.gameObject);
		GateConfig gateConfig = manager.GetGateConfig(mGateId);
		// Without a gate config the reward grid is left cleared.
		if (gateConfig != null)
		{
			mRewardChild.SetActive(true);
			List<KnapsackItem> rewards = gateConfig.mReward.GetItems();
			for (int i = 0; i < rewards.Count; i++)
			{
				NGUITools.AddChild(mRewardGrid.gameObject, mRewardChild).GetComponent<KnapsackItemController>().Refresh(rewards[i]);
			}
			mRewardChild.SetActive(false);
			mRewardGrid.Reposition();
		}
		mConfirmBtn.SetActive(isCurrent && manager.IsGateComplete());
	}

	private void OnConfirm(GameObject go)
	{
		// Close is handed to the manager as its callback, so the panel stays open until the
		// manager calls it.
		GateManager.GetInstance().GetGateReward(Close);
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
