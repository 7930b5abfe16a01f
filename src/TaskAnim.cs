/*
 * Plays the slide-and-fade animations of a task banner made of the object itself, an image layer
 * ImgAnim and a task icon. PlayForward and Play slide the banner in over one second with
 * LeanTween, then fade ImgAnim out, fade the icon in and drop it with a bounce; PlayReverse slides
 * the banner back and hides ImgAnim. Each step starts from the previous tween's finish callback,
 * so the chain runs strictly in order, and all positions are fixed local coordinates.
 */
using DG.Tweening;
using UnityEngine;

public class TaskAnim : MonoBehaviour {

	public GameObject taskIcon;
	public GameObject ImgAnim;

	public void PlayForward(SystemDelegate.VoidDelegate endFun=null) {
		// When the icon lands, a running guide is advanced one step and the main UI's
		// task-complete button collider is enabled.
		gameObject.transform.localPosition = new Vector3(169,33.9f,0);
		taskIcon.SetActive(false);
		ImgAnim.SetActive(true);
		TweenAlpha.Begin(ImgAnim, 0.1f, 1,0).PlayForward();
		ImgAnim.transform.localPosition = new Vector3(-154,46,0);
		ImgAnim.transform.localRotation = new Quaternion(0,0,0,0);

		// Needs a TweenAlpha on this object; delay 0 lets the banner fade in together with the
		// slide.
		gameObject.GetComponent<TweenAlpha>().delay =0;
		gameObject.GetComponent<TweenAlpha>().PlayForward();
		LeanTween.moveLocal(gameObject, new Vector2(640, 33.9f), 1).onComplete = delegate() {
			// Runs after the one-second slide: ImgAnim fades out over one second, then the icon is
			// placed at alpha 0, fades in over 0.5 seconds and drops from y 87 to y 14, 73 units,
			// with a bounce.
			TweenAlpha alpTemp = TweenAlpha.Begin(ImgAnim, 1, 0,0);
			alpTemp.SetOnFinished(() => {
				
				taskIcon.SetActive(true);
				taskIcon.transform.localPosition = new Vector3(-119,87);
				taskIcon.GetComponent<UISprite>().alpha = 0;
				TweenAlpha taskAlpTemp = TweenAlpha.Begin(taskIcon, 0.5f, 1,0);
				taskAlpTemp.SetOnFinished(() => {
					ImgAnim.SetActive(false);
					taskIcon.transform.DOLocalMove(new Vector3(-119,14), 1).SetEase(Ease.OutBounce).OnComplete(() => {
						if (GuideManager.GetInstance().IsGuiding()) {
							GuideManager.GetInstance()._NextStep();
							MainUIController.instance.taskBtCompelete.GetComponent<BoxCollider>().enabled = true;
						}
						
					});
				});
				taskAlpTemp.PlayForward();
			});
			alpTemp.PlayForward();

		};
	}

	public void PlayReverse(SystemDelegate.VoidDelegate endFun=null) {
		// ImgAnim shows over 0.1 seconds, then fades out over 0.4 seconds after a 0.4 second
		// delay, while the banner's own alpha tween runs backward after 0.5 seconds; endFun runs
		// when the one-second slide back to x 169 ends.
		gameObject.transform.localPosition = new Vector3(640,33.9f,0);
		taskIcon.SetActive(true);
		ImgAnim.SetActive(true);
		TweenAlpha taskAlpTemp = TweenAlpha.Begin(ImgAnim, 0.1f, 1,0);
		taskAlpTemp.SetOnFinished(() => {
			TweenAlpha alpTemp = TweenAlpha.Begin(ImgAnim, 0.4f, 0,0);
			alpTemp.delay = 0.4f;
			alpTemp.PlayForward();
		});
		taskAlpTemp.PlayForward();
		gameObject.GetComponent<TweenAlpha>().delay =0.5f;
		gameObject.GetComponent<TweenAlpha>().PlayReverse();
		ImgAnim.transform.localPosition = new Vector3(154,46);
		ImgAnim.transform.localRotation = new Quaternion(0,180,0,0);
		LeanTween.moveLocal(gameObject, new Vector2(169, 33.9f), 1).onComplete = delegate() {
			ImgAnim.SetActive(false);
			if(endFun!=null){
				endFun();
			}
		};
	}

	public void Play(SystemDelegate.VoidDelegate endFun = null) {
		// Same chain as PlayForward from a lower start, sliding to x 0, but ending by calling
		// endFun instead of touching the guide.
		gameObject.transform.localPosition = new Vector3(-790, -339.1f,0);
		taskIcon.SetActive(false);
		ImgAnim.SetActive(true);
		TweenAlpha.Begin(ImgAnim, 0.1f, 1,0).PlayForward();
		ImgAnim.transform.localPosition = new Vector3(-154,46,0);
		ImgAnim.transform.localRotation = new Quaternion(0,0,0,0);

		gameObject.GetComponent<TweenAlpha>().delay =0;
		gameObject.GetComponent<TweenAlpha>().PlayForward();
		LeanTween.moveLocal(gameObject, new Vector2(0, -339.1f), 1).onComplete = delegate() {
			TweenAlpha alpTemp = TweenAlpha.Begin(ImgAnim, 1, 0,0);
			alpTemp.SetOnFinished(() => {
				
				taskIcon.SetActive(true);
				taskIcon.transform.localPosition = new Vector3(-119,87);
				taskIcon.GetComponent<UISprite>().alpha = 0;
				TweenAlpha taskAlpTemp = TweenAlpha.Begin(taskIcon, 0.5f, 1,0);
				taskAlpTemp.SetOnFinished(() => {
					ImgAnim.SetActive(false);
					taskIcon.transform.DOLocalMove(new Vector3(-119,14), 1).SetEase(Ease.OutBounce).OnComplete(() => {
						if (endFun != null) {
							endFun();
						}
					});
				});
				taskAlpTemp.PlayForward();
			});
			alpTemp.PlayForward();

		};
	}
}
