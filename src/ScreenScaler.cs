/*
 * Scales the object uniformly by screen aspect ratio times stdAspectRatio, once at Start.
 */
using UnityEngine;

public class ScreenScaler : MonoBehaviour
{
	private float mScale;
	public float stdAspectRatio = 9f/16;

	public void Resize(){
		
		float aspectRatio = (Screen.width * 1f / Screen.height) * 1.0f;			
		// A 1920x1080 screen gives 1.778 × 0.5625 = 1.0; a 1080x1920 screen gives about 0.32.
		mScale = aspectRatio * stdAspectRatio;
		this.transform.localScale = new Vector3(mScale, mScale,mScale);
	}
	
	public void Start(){
		Resize();
	}
}
