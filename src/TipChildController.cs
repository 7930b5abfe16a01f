/*
 * Spawns one text tip under a given parent. The prefab is instantiated, its panel is set to
 * sorting order 10 and the object is named after that order, then the text is applied and its
 * TipOpenAnim started, which the prefab must carry.
 */
using UnityEngine;

public class TipChildController : MonoBehaviour {

	#region //!----- UI参数

	/// <summary>
	/// UI路径
	/// </summary>
	private const string PREFAB_PATH = "GuiPrefab/Tip/TipChild";
	public UILabel mContent;

	#endregion // UI参数

	public static TipChildController Create(GameObject parent,string content) {
		GameObject go = Instantiate (Resources.Load (PREFAB_PATH)) as GameObject;
		NGUIUtility.SetParent (go, parent);

		var ret = go.GetComponent<TipChildController> ();
		ret.Init();

		ret.Init(content);

		return ret;
	}

	private void Init() {
		GetComponent<UIPanel> ().sortingOrder = 10;
		gameObject.name = GetComponent<UIPanel>().sortingOrder.ToString();
	}

	private TipChildController Init(string content) {
		mContent.text = content;

		//!----- 开始动画
		TipOpenAnim animComponent = transform.GetComponent<TipOpenAnim> ();
		animComponent.OnPanelStart ();

		return this;
	}
}
