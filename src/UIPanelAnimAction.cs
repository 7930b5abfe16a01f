/*
 * Plays an AnimationClip on a target under a fixed clip name, adding an Animation component if
 * needed, and waits until it ends while marking the target's UIPanel dirty each frame so NGUI
 * redraws.
 */
using UnityEngine;
using System.Collections;

public class UIPanelAnimAction : UIAniAction
{
	public GameObject target;
	public AnimationClip anim;
	public float speed = 1;
	private const string clipName = "anim";

	public override IEnumerator ExecuteImpl()
	{
		if (target == null)
		{
			target = gameObject;
		}
		if (target.GetComponent<Animation>() == null)
		{
			target.AddComponent<Animation>();
		}

		if (anim != null)
		{
			var animation = target.GetComponent<Animation>();
			animation.AddClip(anim, clipName);

			if (speed < 0)
			{
				// A negative speed starts at the clip's end so it plays backward.
				animation[clipName].time = animation[clipName].clip.length;
			}

			animation[clipName].speed = speed;
			animation.Play(clipName);

			var panel = target.GetComponent<UIPanel>();
			while (animation.isPlaying)
			{
				yield return 1;
				if (panel != null)
				{
					panel.SetDirty();
				}
			}
			animation.RemoveClip(clipName);
		}
		
	}
}
