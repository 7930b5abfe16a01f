/*
 * Builds a popup column of buttons, one for each BtnEvent, at a screen position. Create loads the
 * prefab, puts it under the UI anchor and calls Init. Init adds one grid child per entry and sizes
 * the bottom background to the row count. SetOffset then places the panel and shifts it up when
 * the background would run below the camera view. Clicking a button only runs its callback.
 * Clicking mCloseBG closes the panel through UIComponent.End.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BtnGridPanel : MonoBehaviour {

	#region const

	private const string PREFAB_PATH = "GuiPrefab/BtnGrid/BtnGridPanel";
	private const int NORMAL_SIZE = 16;
	private const int WIDTH_SIZE = 200;

	#endregion

	#region public values

	public GameObject mOffset;
	public UIGrid mGrid;
	public GameObject mChild;
	public UISprite mBottomBG;
	public GameObject mCloseBG;
	public GameObject mTitlePanel;
	public GameObject mAllOffset;

	#endregion

	#region private values

	private List<BtnEvent> mBtnEvents;

	private Vector3 mPivotPos;

	#endregion

	#region private methods

	private int GetHeight() {
		// The height is the cell height times the row count plus a fixed margin, rounded up. For
		// example, with cellHeight 40 and 3 buttons it is 40*3+16 = 136.
		return Mathf.CeilToInt(mGrid.cellHeight * mBtnEvents.Count + NORMAL_SIZE);
	}

	private void SetBtnEvent(List<BtnEvent> btnEvent) {
		// A null list leaves mBtnEvents as it was.
		if (btnEvent != null) mBtnEvents = btnEvent;
	}

	#endregion

	#region public methods

	public static BtnGridPanel Create(List<BtnEvent> btnEvent, Vector3 worldPos) {
		// Returns null for a null or empty list, so callers must check the result before using the
		// panel.
		if (btnEvent == null || btnEvent.Count <= 0) return null;
		GameObject prefeb = Resources.Load(PREFAB_PATH) as GameObject;
		GameObject obj = GameObject.Instantiate(prefeb) as GameObject;
		NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
		BtnGridPanel ctr = obj.GetComponent<BtnGridPanel>();
		ctr.Init(btnEvent, worldPos);
		return ctr;
	}

	public void Init(List<BtnEvent> btnEvent, Vector3 worldPos) {
		UIEventListener.Get(mCloseBG).onClick = this.End;
		mPivotPos = worldPos;
		SetBtnEvent(btnEvent);
		for (int i = 0; i < mBtnEvents.Count; i++) {
			GameObject child = NGUITools.AddChild(mGrid.gameObject, mChild);
			child.GetComponentInChildren<UILabel>().text = mBtnEvents[i].mTxt;
			// The callback is copied into a local inside the loop. Each closure then captures its
			// own entry instead of the shared loop variable i.
			SystemDelegate.VoidDelegate DoThing = mBtnEvents[i].mClickEvent;
			UIEventListener.Get(child).onClick = delegate(GameObject obj) {
				DoThing();
			};
		}
		// The grid must be repositioned and the background resized before SetOffset measures the
		// background's bottom edge.
		mGrid.Reposition();
		mBottomBG.height = GetHeight();
		SetOffset();
		return;
	}

	public void SetOffset() {
		// mPivotPos is treated as a screen position and is converted to world space through the
		// current UI camera.
		this.transform.position = UICamera.currentCamera.ScreenToWorldPoint(mPivotPos);
		Camera cam = UIManager.GetInstance().camera2D;

		// This is the viewport y of the background's bottom edge, found by moving down by its
		// height from its local position. A value below 0 means the edge is off the bottom of the
		// screen.
		float down = cam.WorldToViewportPoint(mBottomBG.transform.parent.TransformPoint(mBottomBG.transform.localPosition -
		                                                 mBottomBG.height * Vector3.up)).y;
		if (down < 0) {
			float one = cam.WorldToViewportPoint(mBottomBG.transform.position).y;
			// This converts the viewport overflow into the background's height units. For example,
			// with height 200, top at 0.3 and bottom at -0.1, the shift is 200/0.4*0.1 = 50 units
			// upward.
			float x = mBottomBG.height / (one - down) * -down;
			mAllOffset.transform.localPosition += new Vector3(0, x, 0);
		}
	}

	public void End(GameObject obj = null) {
		this.gameObject.GetComponent<UIComponent>().End();
	}

	public void SetSpecielPanel(string title) {
		if (string.IsNullOrEmpty(title))	return;
		mTitlePanel.SetActive(true);
		mTitlePanel.GetComponentInChildren<UILabel>(true).text = title;
		return;
	}

	#endregion
}
