using UnityEngine;

/// <summary>
/// The healthy-gaming notice shown at start-up on domestic platforms. It is a plain root object, so
/// the following scene load removes it.
/// </summary>
public class HealthNoticePanelController : MonoBehaviour
{
	private const string PREFAB_PATH = "GuiPrefab/Panel_HealthNotice";

	public UILabel mContent;

	public static HealthNoticePanelController Create()
	{
		GameObject obj = GameObject.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
		HealthNoticePanelController controller = obj.GetComponent<HealthNoticePanelController>();
		controller.mContent.text = LanguageManager.GetInstance().GetText("health_notice");
		return controller;
	}
}
