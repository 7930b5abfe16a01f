/*
 * Sets up two TweenPosition components that slide their objects apart from x 0, in opposite
 * directions, each by a quarter of the two sprites' combined width, keeping each object's current
 * y. Sprite widths are captured once in Awake, and PlayTween starts both tweens together.
 */
using UnityEngine;

public class TweenAnimationController : MonoBehaviour {

	public GameObject targetObj_;
	public GameObject anOtherObj_;
	public UISprite targetSprite_;
	public UISprite anOtherSprite_;

	private float targetWide_;
	private float anOtherWide_;
	private TweenPosition targetTween_;
	private TweenPosition anOtherTween_;

	// Use this for initialization
	void Awake () 
	{
		targetWide_ = targetSprite_.width;
		anOtherWide_ = anOtherSprite_.width;
		targetTween_ = targetObj_.GetComponent<TweenPosition>();
		anOtherTween_ = anOtherObj_.GetComponent<TweenPosition>();
		// RefreshTarget uses the widths captured just above, so a later width change needs no new
		// Awake but only takes effect if the widths are read again.
		RefreshTarget();
	}

	public void RefreshTarget()
	{
		targetTween_.from = new Vector3(0,targetObj_.transform.position.y,0);
		// Widths 200 and 120 give a target x of 80 here and -80 for the other object.
		targetTween_.to = new Vector3((targetWide_ + anOtherWide_)/4,targetObj_.transform.position.y,0);
		anOtherTween_.from = new Vector3(0,anOtherObj_.transform.position.y,0);
		anOtherTween_.to = new Vector3(-(targetWide_ + anOtherWide_)/4,anOtherObj_.transform.position.y,0);	
	}

	public void PlayTween()
	{
		targetTween_.PlayForward();
		anOtherTween_.PlayForward();
	}

}
