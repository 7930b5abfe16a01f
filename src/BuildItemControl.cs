/*
 * Fills one building entry with its name and icon and, if a callback is given, passes the building
 * id to it on click.
 */
using UnityEngine;

public class BuildItemControl : MonoBehaviour {

	public UILabel Name;
	public UISprite Icon;

	public void Init(int buildId, SystemDelegate.IntDelegate del = null)
	{
		// set name
		if (Name) {
			Name.text = GlobalFormat.GetBuildingName(buildId);
		}
		// set icon
		if (Icon) {
			// Id 15003 takes its sprite from a separate atlas; other ids use the id itself as
			// sprite name.
			if (buildId == 15003) {
				Icon.atlas = Resources.Load<UIAtlas>("Atlas/GUI/ShopCenter/ShopCenterAtlas");
				Icon.spriteName = "PFSC-accelerate";
			} else {
				Icon.spriteName = buildId +"";
			}
			Icon.MakePixelPerfect ();
			Icon.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
		}
		if (del != null) {
			UIEventListener.Get(this.gameObject).onClick = delegate(GameObject _go) {
				del(buildId);
			};
		}
	}
}
