/*
 * One queue row. It shows the patient icon, a marker for level-2 patients, a 1-based position and
 * a selection background. A status sprite cycles through the patient's attention states. Init
 * fills the row and starts the ShowStatus coroutine. The owner sets the position with Refresh, and
 * a click passes mIndex back through del.
 */
using UnityEngine;
using System.Collections;
using QuavaNix;
using System.Collections.Generic;

public class PatientQueueItemController : MonoBehaviour {

	public UISprite Icon;
	public GameObject secondTypeIcon;
	public UILabel mIndexLabel;
	public GameObject mSelectBg;
	public UISprite status;

	public int mIndex { get; private set; }
	public string mUId { get; private set; }

	public SystemDelegate.IntDelegate del;

	/// <summary>
	/// Taken from the patient's hud in Init. ShowStatus scans this same list object again on every
	/// pass.
	/// </summary>
	List<QuavaNix.PersonHudController.PersonState> stateList;
	List<QuavaNix.PersonHudController.PersonState> needStateList = new List<QuavaNix.PersonHudController.PersonState>();
	int stateIndex;
	float timeCounter;
	
	void Start () {
		UIEventListener.Get (Icon.gameObject).onClick = OnClick;
	}

    public void Init(QuavaNixCreature patient) {
		stateList = patient.personHud.GetCurStateList ();
		QuavaNixPatient lPatient = (QuavaNixPatient)patient;
	    if (Icon)
	    {
	        Icon.spriteName = ((int)patient.objType) + string.Empty;
	        Icon.MakePixelPerfect();
	    }

        secondTypeIcon.SetActive(lPatient.data.config.level == 2);
	    mUId = patient.uId;
        // Names the GameObject after the patient's uId.
        name = mUId;

        // Patients with special info get a purple ping-pong colour tween on the icon.
        if (lPatient.data._specialInfo != null) {
            TweenColor tc = TweenColor.Begin(Icon.gameObject, 1.5f,new Color32(189, 114, 255, 255));
            tc.style = UITweener.Style.PingPong;
            tc.PlayForward();
        }

        InitNeedState();
		StartCoroutine (ShowStatus ());
	}

	/// <summary>
	/// Adds to the list without clearing it, so the list holds the five states once only when Init
	/// runs once per item.
	/// </summary>
	void InitNeedState() {
		needStateList.Add(PersonHudController.PersonState.Emergency);
		needStateList.Add(PersonHudController.PersonState.Medical);
		needStateList.Add(PersonHudController.PersonState.Dying);
		needStateList.Add(PersonHudController.PersonState.Angry);
		needStateList.Add(PersonHudController.PersonState.VIP);
	}

	public void Refresh(int index,bool isSelected = false) {
		mIndex = index;
		// Index 0 is shown as "1".
		mIndexLabel.text = (mIndex + 1) + string.Empty;
		mSelectBg.SetActive(isSelected);
	}

	public void SetSelected(bool isSelected) {
		mSelectBg.SetActive(isSelected);
	}

	private void OnClick(GameObject go) {
		if (del != null) {
			del(mIndex);
		}
	}

    /// <summary>
    /// Each pass keeps only the states in needStateList. Example: with Medical and Angry present,
    /// the icon shows Medical, waits 2s, shows Angry, waits 2s, then wraps around. With none
    /// present, the icon is hidden and the list is polled again every 0.1s.
    /// </summary>
    IEnumerator ShowStatus() {
		while (true) {
			// 获取显示列表中的状态图标
			List<QuavaNix.PersonHudController.PersonState> iconList = new List<QuavaNix.PersonHudController.PersonState>();
			for(int i = 0; i < stateList.Count; i++) {
				if (needStateList.Contains(stateList[i])) {
					iconList.Add(stateList[i]);
				}
			}
			if(iconList.Count == 0) {
				status.enabled = false;
				stateIndex = 0;
			    yield return new WaitForSeconds(0.1f);
				continue;
			} else {
				if(!status.enabled) {
					status.enabled = true;
				}
			}
			// The filtered list can shrink between passes, so an index past its end wraps back to
			// 0.
			if(stateIndex >= iconList.Count) {
				stateIndex = 0;
			}
		    status.spriteName = "Status-icon-" + ((int)iconList[stateIndex]);
			stateIndex++;
		    yield return new WaitForSeconds(2f);
	    }
	}
}
