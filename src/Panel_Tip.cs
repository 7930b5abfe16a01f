/*
 * Shows short text tips and queued reward or cost notices through one WeakTip singleton, created
 * on first use. Text tips go to a top, center or bottom anchor, and each anchor holds at most one
 * tip because older children are destroyed first. Reward notices are queued, and a coroutine
 * started in Init shows them one at a time with a one-second gap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 提示位置
/// </summary>
public enum TipOffset
{
	/// <summary>
	/// 中下
	/// </summary>
	Bottom,
	/// <summary>
	/// 中间
	/// </summary>
	Center,
	/// <summary>
	/// 中上
	/// </summary>
	Top,
	/// <summary>
	/// 闲置
	/// </summary>
	Idle,
}

public class WeakTip : MonoBehaviour  {
	#region //!------------------- UI参数
	/// <summary>
	///  UI路径
	/// </summary>
	private const string PREFAB_PATH = "GuiPrefab/Tip/TipPanel";

	public GameObject mOffsetTop;
	public GameObject mOffsetBottom;
	public GameObject mOffsetCenter;
	public GameObject mRewardParent;
	
	#endregion // UI参数

	private Queue<WeakTipItem> _weakTipQueue = new Queue<WeakTipItem>();
	
	/// <summary>
	/// 创建父容器
	/// </summary>
	private static WeakTip Create() {
		GameObject go = Instantiate (Resources.Load (PREFAB_PATH)) as GameObject;
		NGUIUtility.SetParent (go, UIManager.GetInstance().GetUIAnchor());

		var ret = go.GetComponent<WeakTip>();
		ret.Init();
		
		return ret;
	}
	
	/// <summary>
	/// Init sets the static instance, which Create relies on so the public methods can use instance
	/// right after calling it.
	/// </summary>
	private void Init() {
		GetComponent<UIPanel> ().sortingOrder = 10;

		float alpha = mOffsetTop.GetComponent<UIGrid>().cellHeight;
		// The anchors sit at plus or minus 40% of screen height, shifted down by one grid cell.
		// With a 1000-pixel screen and a cellHeight of 50, top is at 350, bottom at -450 and
		// center at -50.
		mOffsetTop.transform.localPosition = new Vector3 (0, Screen.height*0.8f * 0.5f - alpha, 0);
		mOffsetBottom.transform.localPosition = new Vector3 (0, -1 * Screen.height*0.8f * 0.5f - alpha, 0);
		mOffsetCenter.transform.localPosition = new Vector3 (0, -alpha, 0);

		instance = this;
		StartCoroutine(WeakTipCreate());
	}

	IEnumerator WeakTipCreate() {
		for (;;) {
			// Waits a frame between checks and shows at most one queued notice per check. It plays
			// the reward sound only for gains, then pauses a second before the next notice.
			yield return 1;

			if (_weakTipQueue.Count > 0) {
				var item = _weakTipQueue.Dequeue();

				if (item.isAdd) {
					Audio2DManager.instance.PlaySound("sound_reward");
				}
				
				KnapTipChildController.Create (mRewardParent, item.item, item.isAdd);

				yield return new WaitForSeconds(1);
			}
		}
	}
	
	private void AddChild(TipOffset pos, string content) {
		GameObject tmpParent;
		// Idle and any other value add nothing.
		switch (pos) {
		case TipOffset.Top:
			tmpParent = mOffsetTop;
			break;
		case TipOffset.Center:
			tmpParent = mOffsetCenter;
			break;
		case TipOffset.Bottom:
			tmpParent = mOffsetBottom;
			break;
		default:
			return;
		}
		NGUITools.DestroyChildren (tmpParent.transform);

		TipChildController t = TipChildController.Create(tmpParent, content);
	}

	private void AddChild(RewardInfo reward) {
		//!----- 逐个创建, 有动画延迟
		List<KnapsackItem> items = null;
		List<KnapsackItem> costItems = null;
		
		costItems = reward.GetCostItems();
		items = reward.GetItems();
		
		// Gains are queued before costs, so all reward notices appear ahead of the cost notices.
		for (int i = 0; i < items.Count; ++i) {
			CreateRewardAndCostTip(items[i], true);
		}
		for (int i = 0; i < costItems.Count; ++i) {
			CreateRewardAndCostTip(costItems[i], false);
		}
	}

	private void CreateRewardAndCostTip(KnapsackItem item, bool isAdd) {
		_weakTipQueue.Enqueue(new WeakTipItem(item, isAdd));
	}
	
	private class WeakTipItem {
		public KnapsackItem item;
		public bool isAdd;
		
		public WeakTipItem(KnapsackItem i, bool add) {
			item = i;
			isAdd = add;
		}
	}
	
	#region //!-------------- 公共接口
	/// <summary>
	/// Each entry point creates the singleton on first use.
	/// </summary>
	public static void CreateTip(TipOffset pos, string content) {
		if (instance == null) {
			Create();
		}
		instance.AddChild (pos, content);
	}

	public static void CreateRewardAndCostTip(RewardInfo reward) {
		if (instance == null) {
			Create ();
		}
		instance.AddChild(reward);
	}
	
	/// <param name="content">Content.</param>
	public static void CreateTip(string content) {
		if (instance == null) {
			Create();
		}
		TipOffset pos = TipOffset.Bottom;
		instance.AddChild (pos, content);
	}
	#endregion //!------------- 公共接口

	public static WeakTip instance;
}
