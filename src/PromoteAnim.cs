/*
 * Loops an animation of three diamonds with LeanTween. diamond1 rises and drops back, then
 * diamond3 tilts up and settles. While diamond3 settles, diamond2 tilts up and settles too. The
 * end of diamond2's final rotation restarts the sequence. The three speed values are passed as the
 * tween durations in seconds.
 */
using UnityEngine;

public class PromoteAnim : MonoBehaviour {

	public GameObject diamond1;
	public GameObject diamond2;
	public GameObject diamond3;

	// Use this for initialization
	void Start () {
		PlayPromoteAnim ();
	}

	void PlayPromoteAnim() {
		float moveSpeed = 0.2f;
		float midSpeed = 0.15f;
		float halfSpeed = 0.1f;
		// Each step starts in the previous tween's onComplete, which keeps the motions in order
		// and makes the loop run forever.
		LeanTween.moveLocal(diamond1, new Vector2(0,16), moveSpeed).onComplete = () => {
			LeanTween.moveLocal(diamond1, new Vector2(0,9), moveSpeed).onComplete = () => {
				LeanTween.moveLocal(diamond3, new Vector2(11,30), midSpeed);
				LeanTween.rotateLocal(diamond3, new Vector3(0,0,-20), midSpeed).onComplete = () => {
					LeanTween.moveLocal(diamond3, new Vector2(11,20), moveSpeed);
					LeanTween.rotateLocal(diamond3, Vector3.zero, moveSpeed);

					LeanTween.moveLocal(diamond2, new Vector2(-18,28), halfSpeed);
					LeanTween.rotateLocal(diamond2, new Vector3(0,0,25), halfSpeed).onComplete = () => {
						LeanTween.moveLocal(diamond2, new Vector2(-18,22), moveSpeed);
						LeanTween.rotateLocal(diamond2, Vector3.zero, moveSpeed).onComplete = () => {
							PlayPromoteAnim ();
						};
					};
				};
			};
		};
	}
}
