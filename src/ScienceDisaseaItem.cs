/*
 * Fills one disease row with the patient name and an icon whose sprite name is the id, scaled to
 * 0.9.
 */
using UnityEngine;

public class ScienceDisaseaItem : MonoBehaviour {

	public UILabel disName;
	public UISprite icon;

	public void Refresh(int disId){
		disName.text = GlobalFormat.GetPatientName(disId);
		icon.spriteName = disId.ToString();
        icon.MakePixelPerfect();
        icon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
	}
}
