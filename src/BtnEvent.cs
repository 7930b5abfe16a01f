/*
 * Pairs a button's label text with the callback that runs when the button is clicked.
 */
using UnityEngine;

public class BtnEvent {
	public string mTxt;
	public SystemDelegate.VoidDelegate mClickEvent;

	public BtnEvent(string BtnLab, SystemDelegate.VoidDelegate EventDel) {
		mTxt = BtnLab;
		mClickEvent = EventDel;
	}
}
