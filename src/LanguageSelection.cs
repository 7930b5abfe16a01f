using UnityEngine;

/// <summary>
/// A very simple class that works with the UIPopupList to select to language to use.
/// </summary>

[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;

	/// <summary>
	/// Refresh runs in Awake so the list is filled before Start hooks onChange.
	/// </summary>
	void Awake () { mList = GetComponent<UIPopupList>(); Refresh(); }

	/// <summary>
	/// Select the specified language.
	/// </summary>

	void Start () { EventDelegate.Add(mList.onChange, delegate() { Localization.language = UIPopupList.current.value; }); }

	/// <summary>
	/// Refresh the label with a valid language.
	/// </summary>

	public void Refresh ()
	{
		// If no languages are known, the list is left untouched.
		if (mList != null && Localization.knownLanguages != null)
		{
			mList.Clear();

			for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i)
				mList.items.Add(Localization.knownLanguages[i]);

			// The value is set only after the items are filled, so it selects one of them.
			mList.value = Localization.language;
		}
	}
}
