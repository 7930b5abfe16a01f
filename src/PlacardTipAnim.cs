/*
 * Scrolls a tip label leftwards until it has fully left the panel, then deactivates itself.
 * Example: a clip width of 400 and a label width of 100 start the label at x=200 and stop it at
 * x=-300.
 */
using UnityEngine;

public class PlacardTipAnim : MonoBehaviour {

	public float speed;

	private float endX;
	public UILabel tipLab;

	public UIPanel bgPanel;

	void Start () {
		speed = GlobalConfig.GetInstance().placardTipMoveSpeed;
	}

	void FixedUpdate() {
		tipLab.transform.localPosition += speed * Time.deltaTime * Vector3.left;
		if(tipLab.transform.localPosition.x < endX) {
			gameObject.SetActive(false);
		}
	}

	public void Play() {
		int width = tipLab.width;
		float midW = bgPanel.baseClipRegion.z / 2;

		tipLab.transform.localPosition = new Vector3 (midW, 0, 0);
		endX = 0 - (width + midW);
		gameObject.SetActive (true);
	}
}
