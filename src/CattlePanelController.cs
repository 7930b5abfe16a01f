/*
 * Builds one toggle per unlocked patient type from the keys of PatientManager's patient config,
 * keeps the hour count clamped between the two limits, and on hire sends the checked types with
 * the hours to the scalper. The panel closes only when that hire call runs its callback. mToggles
 * is the only link between the grid built in _Init and the list OnHire sends.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hiring panel for the scalper (代熬): pick which unlocked patient types it serves and for how
/// many hours (1 to 24), then hire through QuavaNix.Scalper.OnHireScalper; the server takes the cost.
/// </summary>
public class CattlePanelController : MonoBehaviour
{
	private const string PREFAB_PATH = "GuiPrefab/Cattle/Panel_Cattle";
	private const int MIN_HOURS = 1;
	private const int MAX_HOURS = 24;

	public UIGrid mPatientGrid;
	//病人子项：UIToggle，头像
	public GameObject mPatientChild;
	public UILabel mHoursLab;
	public GameObject mAddBtn;
	public GameObject mReduceBtn;
	public GameObject mHireBtn;
	public GameObject mCloseBtn;

	private int mHours = MIN_HOURS;
	/// <summary>
	/// Filled once in _Init; OnHire reads each toggle's current value from it, so the order of the
	/// sent types follows this dictionary's enumeration.
	/// </summary>
	private Dictionary<QuavaNixObjType, UIToggle> mToggles = new Dictionary<QuavaNixObjType, UIToggle>();

	public static CattlePanelController Create()
	{
		GameObject obj = GameObject.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
		NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
		CattlePanelController controller = obj.GetComponent<CattlePanelController>();
		controller._Init();
		return controller;
	}

	private void _Init()
	{
		UIEventListener.Get(mAddBtn).onClick = delegate (GameObject go) { SetHours(mHours + 1); };
		UIEventListener.Get(mReduceBtn).onClick = delegate (GameObject go) { SetHours(mHours - 1); };
		UIEventListener.Get(mHireBtn).onClick = OnHire;
		UIEventListener.Get(mCloseBtn).onClick = delegate (GameObject go) { Close(); };
		mPatientChild.SetActive(true);
		foreach (QuavaNixObjType type in PatientManager.GetInstance().GetPatientConfigValueColloection().Keys)
		{
			// Types for which IsPatientUnlock returns false get no toggle and so can never be
			// sent.
			if (!PatientManager.GetInstance().IsPatientUnlock(type, 1))
			{
				continue;
			}
			GameObject go = NGUITools.AddChild(mPatientGrid.gameObject, mPatientChild);
			go.GetComponentInChildren<UISprite>().spriteName = ((int)type).ToString();
			mToggles[type] = go.GetComponent<UIToggle>();
		}
		mPatientChild.SetActive(false);
		mPatientGrid.Reposition();
		// Fills the hours label with the minimum before any button is pressed.
		SetHours(MIN_HOURS);
	}

	private void SetHours(int hours)
	{
		// Both buttons go through this clamp, e.g. add at 24 tries 25 and stays at 24, and reduce
		// at 1 tries 0 and stays at 1.
		mHours = Mathf.Clamp(hours, MIN_HOURS, MAX_HOURS);
		mHoursLab.text = mHours.ToString();
	}

	private void OnHire(GameObject go)
	{
		List<QuavaNixObjType> types = new List<QuavaNixObjType>();
		foreach (KeyValuePair<QuavaNixObjType, UIToggle> pair in mToggles)
		{
			if (pair.Value.value)
			{
				types.Add(pair.Key);
			}
		}
		// With nothing checked, a tip is shown and no hire request is sent.
		if (types.Count == 0)
		{
			WeakTip.CreateTip(LanguageManager.GetInstance().GetText("cattle_choose_patient"));
			return;
		}
		QuavaNix.Scalper.instance.OnHireScalper(types, mHours, delegate (JsonValue json) { Close(); });
	}

	private void Close()
	{
		if (this != null)
		{
			GetComponent<UIComponent>().End();
		}
	}
}
