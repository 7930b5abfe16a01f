/*
 * Plays a clip on target when NGUI sends OnClick, with hooks for subclasses: HandleEvent runs at
 * once, and TriggerEventAfterAnim runs after the clip's length.
 */
using UnityEngine;
using System.Collections;

public class UIButtonAnim : MonoBehaviour
{
	public Transform target;
	public AnimationClip anim;

	protected const string clipName = "anim";
	protected Animation mAnimation;

	void Start()
	{
		Init ();
	}

	/// <summary>
	/// Target defaults to this object, and the clip is registered under a fixed name at Start;
	/// without a clip mAnimation stays null.
	/// </summary>
	protected virtual void Init()
	{
		if (target == null)
		{
			target = this.gameObject.transform;
		}

		if (anim == null)
		{
			return ;
		}

		if (target.GetComponent<Animation >() == null)
		{
			mAnimation = target.gameObject.AddComponent<Animation>();
		}
		else
		{
			mAnimation = target.GetComponent<Animation >();
		}
		
		mAnimation.AddClip(anim, clipName);
	}

	void OnClick()
	{
		Click ();
	}

	protected virtual void Click()
	{
		// Without a clip a click does nothing, not even HandleEvent.
		if (anim == null)
		{
			return ;
		}

		HandleEvent ();
		StartCoroutine (PlayAnim ());
	}

	protected virtual IEnumerator PlayAnim()
	{
		if (mAnimation == null)
		{
			yield break;
		}

		mAnimation.Play (clipName);

		// Waits the clip's length in scaled time.
		yield return new WaitForSeconds (anim.length);

		TriggerEventAfterAnim ();
	}

	protected virtual void HandleEvent()
	{

	}

	protected virtual void TriggerEventAfterAnim()
	{

	}
}
