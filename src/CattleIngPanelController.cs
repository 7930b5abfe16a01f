/*
 * Shows the running scalper's patient types as icons and counts down to its end time once per
 * frame, closing the panel when the time is up or when the stop request's callback runs.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The working scalper: the patient types it serves, the time left, and the button that stops it
/// early (QuavaNix.Scalper.OnStopScalper). Closes itself when the time runs out.
/// </summary>
public class CattleIngPanelController : MonoBehaviour
{
	private const string PREFAB_PATH = "GuiPrefab/Cattle/Panel_CattleIng";

	public UIGrid mPatientGrid;
	//病人子项：头像
	public GameObject mPatientChild;
	public UILabel mTimeLab;
	public GameObject mStopBtn;
	public GameObject mCloseBtn;

	public static CattleIngPanelController Create(List<QuavaNixObjType> targetType)
	{
		GameObject obj = GameObject.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
		NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
		CattleIngPanelController controller = obj.GetComponent<CattleIngPanelController>();
		controller._Init(targetType);
		return controller;
	}

	private void _Init(List<QuavaNixObjType> targetType)
	{
		// Stop does not close the panel at once; it closes only when OnStopScalper runs its
		// callback.
		UIEventListener.Get(mStopBtn).onClick = delegate (GameObject go) { QuavaNix.Scalper.instance.OnStopScalper(delegate (JsonValue json) { Close(); }); };
		UIEventListener.Get(mCloseBtn).onClick = delegate (GameObject go) { Close(); };
		// The template is switched on while it is cloned so the copies start active, then hidden
		// again so only the copies show.
		mPatientChild.SetActive(true);
		for (int i = 0; i < targetType.Count; i++)
		{
			NGUITools.AddChild(mPatientGrid.gameObject, mPatientChild).GetComponentInChildren<UISprite>().spriteName = ((int)targetType[i]).ToString();
		}
		mPatientChild.SetActive(false);
		mPatientGrid.Reposition();
		// Called directly so the time label is filled before the first frame; an end time that has
		// already passed closes the panel right away.
		Update();
	}

	private void Update()
	{
		long left = QuavaNix.Scalper.instance.data.endTime - GameManager.GetInstance().GetCurrentTime();
		if (left <= 0)
		{
			Close();
			return;
		}
		mTimeLab.text = Timer.GetFormatTime(left);
	}

	private void Close()
	{
		// Unity's overloaded null check is false once the panel is destroyed, so a callback
		// arriving after that does nothing.
		if (this != null)
		{
			GetComponent<UIComponent>().End();
		}
	}
}
