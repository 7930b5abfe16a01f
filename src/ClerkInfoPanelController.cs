using UnityEngine;

/// <summary>
/// Popup over one clerk on the map; opened from the clerk list's check button it comes with the
/// clerk's arrow already shown.
/// </summary>
public class ClerkInfoPanelController : MonoBehaviour
{
	private const string PREFAB_PATH = "GuiPrefab/Panel_ClerkInfo";

	// The clerk's view in the panel: name, level, icon and skills.
	public ClerkInfoControl clerkView;

	private ClerkInfo mClerkInfo;

	private bool mIsFromList;

	public static ClerkInfoPanelController Create(ClerkInfo info, bool isFromList = false)
	{
		GameObject obj = GameObject.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
		NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
		ClerkInfoPanelController controller = obj.GetComponent<ClerkInfoPanelController>();
		controller.mClerkInfo = info;
		controller.mIsFromList = isFromList;
		controller.clerkView.Init(info);
		return controller;
	}
}
