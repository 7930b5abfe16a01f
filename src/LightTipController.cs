/*
 * Spawns a text panel under the UI anchor, passes it to UIManager's CreateTopLayer, clamps its
 * label to the screen, and stacks later panels above earlier ones.
 */
using UnityEngine;

public class LightTipController : MonoBehaviour {
	
	private const string PREFAB_PATH = "GuiPrefab/Tools/LightTipPanel";
	
	public UILabel mTipContent;

	/// <param name="content">Content.</param>
	public static GameObject Create(string content) {
		GameObject go = Instantiate (Resources.Load (PREFAB_PATH)) as GameObject;
		NGUIUtility.SetParent (go, UIManager.GetInstance().GetUIAnchor());
		
		LightTipController controller = go.GetComponent<LightTipController> ();
		controller.Init (content);
		
		return controller.gameObject;
	}
	
	static int sortIndex = 0;
	public void Init(string content) {
		
		UIManager.GetInstance().CreateTopLayer(this.transform);
		//!----- 初始化文字
		mTipContent.text = content;
		mTipContent.overflowMethod = UILabel.Overflow.ClampContent;
		mTipContent.width = Mathf.Min (mTipContent.width, Screen.width);
		mTipContent.height = Mathf.Min (mTipContent.height + 200, Screen.height);
		
		// sortIndex is shared by every instance, so the first panel gets +0 depth, the second +1,
		// and so on.
		this.gameObject.GetComponent<UIPanel> ().depth += sortIndex++;
	}
}
