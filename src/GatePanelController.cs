/*
 * Create instantiates the prefab under the UI anchor and runs _Init, which wires the close button
 * to end the panel's UIComponent and clones the mChild row template once per gate id.
 */
using UnityEngine;

/// <summary>
/// The gate list: one GateItemController per gate config, in id order; opening a gate closes it.
/// </summary>
public class GatePanelController : MonoBehaviour
{
	private const string PREFAB_PATH = "GuiPrefab/Gate/Panel_Gate";

	public UIGrid mGrid;
	public GameObject mChild;
	public GameObject mCloseBtn;

	public static GatePanelController Create()
	{
		GameObject obj = GameObject.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
		NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
		GatePanelController controller = obj.GetComponent<GatePanelController>();
		controller._Init();
		return controller;
	}

	private void _Init()
	{
		UIEventListener.Get(mCloseBtn).onClick = delegate (GameObject go) { GetComponent<UIComponent>().End(); };
		var ids = new System.Collections.Generic.List<int>(GateManager.GetInstance().GetGateConfigs().Keys);
		ids.Sort();
		// The template is active only while cloning, so each copy starts active and the template
		// itself never shows as a row.
		mChild.SetActive(true);
		for (int i = 0; i < ids.Count; i++)
		{
			NGUITools.AddChild(mGrid.gameObject, mChild).GetComponent<GateItemController>().Init(this, ids[i]);
		}
		mChild.SetActive(false);
		mGrid.Reposition();
	}
}
