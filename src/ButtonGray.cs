/*
 * Each frame, mirrors the attached UIButton's state onto two object lists: Normal shows ActiveObj
 * and hides InactiveObj, Disabled does the reverse, and any other state leaves both lists as they
 * are.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonGray : MonoBehaviour {

	public List<GameObject> ActiveObj = new List<GameObject>();
	public List<GameObject> InactiveObj = new List<GameObject>();


	void Update () {
		// Fetched every frame, so a missing button simply means nothing changes.
		UIButton uiButton = gameObject.GetComponent<UIButton>();
		if ( uiButton != null )
		{
			if ( uiButton.state == UIButtonColor.State.Normal )
			{
				for( int i=0; i<ActiveObj.Count; ++i )
				{
					ActiveObj[i].SetActive(true);
				}
				
				for ( int i=0; i<InactiveObj.Count; ++i )
				{
					InactiveObj[i].SetActive(false);
				}
			}
			else if ( uiButton.state == UIButtonColor.State.Disabled )
			{
				for( int i=0; i<ActiveObj.Count; ++i )
				{
					ActiveObj[i].SetActive(false);
				}
				
				for ( int i=0; i<InactiveObj.Count; ++i )
				{
					InactiveObj[i].SetActive(true);
				}
			}
		}
	}
}
