/*
 * Pillarboxes the camera when the screen is wider than maxAspect, once in Awake, and tells a
 * parent UIRoot, if any, to fit height.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class AdaptiveResolution2D : MonoBehaviour {
	public float maxAspect = 16f / 9;

	private void Awake()
	{
		Camera cam = GetComponent<Camera>();
		float aspect = (Screen.width * 1f) / Screen.height;
		if (aspect > maxAspect)
		{
			// For a 2:1 screen, aspect 2 against 16/9 gives margin (1 − 0.889) / 2 ≈ 0.056, so the
			// viewport covers x 0.056 to 0.944.
			float margin = (1f - maxAspect / aspect) / 2;
			cam.rect = new Rect(margin, 0f, 1f - 2 * margin, 1f);

			UIRoot root = transform.GetComponentInParent<UIRoot>();
			if (root != null)
			{
				root.fitHeight = true;
			}
		}
	}
}
