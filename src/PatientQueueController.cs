/*
 * Shows one building's waiting queue as a row of patient items and lets the player select a waiter
 * and move it one place left, one place right or to the front. Either Create loads the panel
 * prefab and takes the building from the patient's wait building or from the building info. If
 * there is no building, the panel closes at once. Otherwise InitStatic wires the buttons and
 * subscribes RefreshWaitQueue to the building's waiter changes, and OnDestroy unsubscribes it.
 * RefreshWaitQueue keeps one item controller per waiting uId and tracks the selection in uId_ and
 * mCurItemCtr. Move requests go to HospitalManagerSystem with RefreshWaitQueue as the completion
 * callback.
 */
using UnityEngine;
using System.Collections.Generic;
using QuavaNix;
using VirtualHospitalManagerSystem;

public class PatientQueueController : MonoBehaviour  {

	private const string GUI_PATH = "GuiPrefab/PatientQueue/PatientQueuePanel";

	public UILabel mTitelLab;
	public UISprite mBuildingSprite;
	public UILabel mQueueLenthTip;
	public UILabel mQueueLenthNum;
	public GameObject mLeftBtn;
	public GameObject mRightBtn;
	public GameObject mSetTopBtn;
	public GameObject mCloseBtn;
	public UIGrid mPatientParent;
	public GameObject mPatientChild;

    QuavaNixUsefulBuilding mCurWaitBuilding;

    /// <summary>
    /// One item controller per patient uId on screen. RefreshWaitQueue reconciles these keys
    /// against waitList_ on every call.
    /// </summary>
    Dictionary<string, PatientQueueItemController> patientUIdCtrDic = new Dictionary<string, PatientQueueItemController>();
    List<QuavaNixPatient> waitList_ = new List<QuavaNixPatient>();


    /// <summary>
    /// uId of the selected waiter. It is empty when the panel is opened from a building, so the
    /// first refresh falls back to the first waiter.
    /// </summary>
    private string uId_;
    private PatientQueueItemController mCurItemCtr;

    public static PatientQueueController Create(PatientInfo info) {
		GameObject go = Instantiate (Resources.Load (GUI_PATH) as GameObject) as GameObject;
		PatientQueueController controller = go.GetComponent<PatientQueueController> ();
		controller.Init (info);
		return controller;
	}

	public static PatientQueueController Create(BuildingInfo info) {
		GameObject go = Instantiate (Resources.Load (GUI_PATH) as GameObject) as GameObject;
		PatientQueueController controller = go.GetComponent<PatientQueueController>();
		controller.Init (info);
		return controller;
	}

	private void Init(PatientInfo info) {
		mCurWaitBuilding = info.patient.mWaitBuilding;
		if (mCurWaitBuilding == null) {
            // The panel closes when the patient is not waiting anywhere. InitStatic is skipped, so
            // no listener is registered, and OnDestroy's null check skips the removal.
            GetComponent<UIComponent>().CloseImmediately(false);
            return;
		}
		InitStatic ();
        uId_ = info.patient.uId;
		InitWaitQueue ();
	}

	private void Init(BuildingInfo info) {
		mCurWaitBuilding = (QuavaNixUsefulBuilding)info.building;
		if (mCurWaitBuilding == null) {
            GetComponent<UIComponent>().CloseImmediately(false);
            return;
		}
		InitStatic ();
        uId_ = string.Empty;
		InitWaitQueue ();
	}

    void InitStatic()
    {
        mTitelLab.text = mCurWaitBuilding.data.config.name;
        mBuildingSprite.spriteName = ((int)mCurWaitBuilding.objType) + string.Empty;
        mBuildingSprite.MakePixelPerfect();
        mBuildingSprite.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);

        mQueueLenthTip.text = LanguageManager.GetInstance().GetText("queue_length");
        mCurWaitBuilding.AddWaiterChangeListener(RefreshWaitQueue);
        UIEventListener.Get(mLeftBtn).onClick = OnClickLeftBtn;
        UIEventListener.Get(mRightBtn).onClick = OnClickRightBtn;
        UIEventListener.Get(mSetTopBtn).onClick = OnClickSetTopBtn;
        UIEventListener.Get(mCloseBtn).onClick = OnClose;
    }

    void InitWaitQueue()
    {
        waitList_ = mCurWaitBuilding.GetWaitList();
        // Clears the prefab's children before the first refresh. The dictionary is still empty
        // here, so every waiter gets a new item.
        BJUtility.ClearChild(mPatientParent.gameObject);

        RefreshWaitQueue();
    }

    private void OnDestroy() {
        if (mCurWaitBuilding != null) {
            mCurWaitBuilding.RemoveWaiterChangeListener(RefreshWaitQueue);
        }
    }


    /// <summary>
    /// Works in three passes: destroy items whose uId left the list, create items for new uIds,
    /// then give each item its list position. Example: items {A, B} and list [B, C] end with A
    /// destroyed, B at index 0 and C created at index 1.
    /// </summary>
    void RefreshWaitQueue() {
        bool hasKey = false;
        mQueueLenthNum.text = mCurWaitBuilding.GetWaiterCount().ToString();
        List<string> removeUIdList = new List<string>();
        foreach (string uId in patientUIdCtrDic.Keys) {
            bool isIn = false;
            for (int i = 0; i < waitList_.Count; i++) {
                if (uId == waitList_[i].uId) {
                    isIn = true;
                    break;
                }
            }
            if (!isIn) {
                removeUIdList.Add(uId);
            }
        }

		for (int j=0;j<removeUIdList.Count;j++) {
            // DestroyImmediate removes the child now, so the sibling ordering and Reposition below
            // no longer see it.
            DestroyImmediate(patientUIdCtrDic[removeUIdList[j]].gameObject);
            patientUIdCtrDic.Remove(removeUIdList[j]);
        }

        for (int i = 0; i < waitList_.Count; i++) {
            if (!patientUIdCtrDic.ContainsKey(waitList_[i].uId)) {
                GameObject item = NGUITools.AddChild(mPatientParent.gameObject, mPatientChild);
                item.SetActive(true);
                PatientQueueItemController ctr = item.GetComponent<PatientQueueItemController>();
                ctr.Init(waitList_[i]);
				ctr.del = OnClickPatient;
                patientUIdCtrDic.Add(waitList_[i].uId, ctr);
            }
            // The selected waiter is refreshed with its highlight on. Every other item calls
            // Refresh(i), whose default turns the highlight off.
            if (waitList_[i].uId == uId_) {
                patientUIdCtrDic[uId_].Refresh(i, true);
                mCurItemCtr = patientUIdCtrDic[uId_];
                hasKey = true;
            } else {
                patientUIdCtrDic[waitList_[i].uId].Refresh(i);
            }
        }

        // If the selected patient is no longer waiting, the first waiter becomes selected. With an
        // empty queue mCurItemCtr becomes null, and each move handler returns early on null.
        if (!hasKey) {
            if (waitList_.Count > 0) {
                uId_ = waitList_[0].uId;
                mCurItemCtr = patientUIdCtrDic[uId_];
                mCurItemCtr.SetSelected(true);
            } else {
                mCurItemCtr = null;
            }
        }

        foreach (PatientQueueItemController ctr in patientUIdCtrDic.Values)
        {
            // Sets the sibling order from mIndex so the grid shows items in queue order.
            ctr.transform.SetSiblingIndex(ctr.mIndex);
        }
        mPatientParent.Reposition();
    }

	/// <summary>
	/// Finds the clicked item by its list index, not its uId. It also stores that item's uId so the
	/// next refresh keeps the same selection.
	/// </summary>
	private void OnClickPatient(int index) {
		foreach(PatientQueueItemController ctr in patientUIdCtrDic.Values) {
			if(index == ctr.mIndex) {
				ctr.SetSelected(true);
				mCurItemCtr = ctr;
                uId_ = mCurItemCtr.mUId;
			} else {
				ctr.SetSelected(false);
			}
		}
	}

    void OnClickLeftBtn(GameObject go) {
        if (mCurItemCtr == null || mCurItemCtr.mIndex == 0)
        {
            return;
        }
        // mIndex was set from this patient's position in waitList_ during the last refresh, so
        // this entry is the selected patient.
        HospitalManagerSystem.instance.ChangeWaiterIndex(waitList_[mCurItemCtr.mIndex], mCurItemCtr.mIndex - 1, RefreshWaitQueue);
    }

    void OnClickRightBtn(GameObject go)
    {
        // The upper bound is the building's current waiter count, so the last waiter cannot move
        // further right.
        if (mCurItemCtr == null || mCurItemCtr.mIndex >= mCurWaitBuilding.GetWaiterCount() - 1)
        {
            return;
        }
        HospitalManagerSystem.instance.ChangeWaiterIndex(waitList_[mCurItemCtr.mIndex], mCurItemCtr.mIndex + 1, RefreshWaitQueue);

    }

    void OnClickSetTopBtn(GameObject go)
    {
        if (mCurItemCtr == null || mCurItemCtr.mIndex == 0)
        {
            return;
        }
        HospitalManagerSystem.instance.ChangeWaiterIndex(waitList_[mCurItemCtr.mIndex], 0, RefreshWaitQueue);
    }


	private void OnClose(GameObject go) {
		GetComponent<UIComponent> ().End ();
	}
}
