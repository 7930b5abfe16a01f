/*
 * Drives the cloud transition overlay. Create instantiates it, and Init matches the UI root's
 * scale, keeps it across scene loads, collects the cloud sprites and sets the static Instance.
 * PlayForward swaps each cloud's tween endpoints, replays the tweens and can run a callback 2.5
 * seconds later. PlayReverse waits 0.5 seconds, reverses the tweens and destroys the overlay 2
 * seconds after that. Each cloud sprite needs both a TweenPosition and a TweenAlpha.
 */
using UnityEngine;
using System.Collections;

public class LoadCloudController : MonoBehaviour {
	private const string GUI_PATH = "GUI/Base/CloudAnimation";
	public static LoadCloudController Instance;
	private UISprite[] clouds;
	private const float reverseScale = 2.0f;

	public static LoadCloudController Create() {
		GameObject go = (GameObject)Instantiate (Resources.Load (GUI_PATH));
		var script = go.GetComponent<LoadCloudController> ();
		script.Init ();
		return script;
	}

	public void Init() {
		transform.localScale = UIManager.GetInstance().transform.localScale;
		DontDestroyOnLoad (this);
		clouds = transform.GetComponentsInChildren<UISprite> ();

		Instance = this;
	}

	public void PlayReverse() {
		StartCoroutine (_DelayDestroy ());
	}

	private IEnumerator _DelayDestroy(){
		yield return new WaitForSeconds (0.5f);
		for (int i = 0; i < clouds.Length; i++) {
			TweenPosition tpos = clouds [i].GetComponent<TweenPosition> ();
			tpos.PlayReverse ();
			clouds [i].GetComponent<TweenAlpha> ().PlayReverse ();
			// Clears the position tweens' onFinished handlers so nothing fires when the reversed
			// tweens end.
			tpos.onFinished = null;
		}
		yield return new WaitForSeconds (reverseScale);
		DestroyImmediate (this.gameObject);
	}

	public void SetActive(bool active){
		gameObject.SetActive (active);
	}

	public void PlayForward(SystemDelegate.VoidDelegate onComplete = null){
		var length = clouds.Length;
		TweenPosition tpos = null;
		TweenAlpha talpha = null;
		for (int i = 0; i < length; i++) {
			tpos = clouds [i].GetComponent<TweenPosition> ();
			// Swapping from and to through value makes each call play the opposite direction of
			// the previous one: a tween from A to B becomes B to A.
			tpos.value = tpos.to;
			tpos.to = tpos.from;
			tpos.from = tpos.value;
			tpos.PlayForward ();

			talpha = clouds [i].GetComponent<TweenAlpha> ();
			talpha.value = talpha.to;
			talpha.to = talpha.from;
			talpha.from = talpha.value;
			talpha.PlayForward ();
		}
		if (onComplete != null) {
			StartCoroutine(_DelayFunc(onComplete));
		}
	}

	private IEnumerator _DelayFunc(SystemDelegate.VoidDelegate onComplete = null){
		// reverseScale (2) × 1.25 gives a 2.5-second wait before the callback.
		yield return new WaitForSeconds (reverseScale*1.25f);
		if (onComplete != null) {
			onComplete.Invoke ();
		}
	}
}
