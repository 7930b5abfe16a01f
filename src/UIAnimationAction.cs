/*
 * UIAniAction whose step plays an AnimationClip on target. OnPanelStart shrinks target to 0.001
 * scale. After its delay, Execute runs ExecuteImpl, which adds the clip under a fixed name, plays
 * it at speed, waits until it stops and removes it again.
 */
using System.Collections;
using UnityEngine;

public class UIAnimationAction : UIAniAction
{

    /// <summary>
	/// 动作执行目标
	/// </summary>
	public GameObject target;
    /// <summary>
	/// 动作文件
	/// </summary>
    public AnimationClip anim;
	/// <summary>
	/// 实际添加的动作名称
	/// </summary>
	private const string clipName = "anim";

	public float speed = 1.0f;

	public override void OnPanelStart ()
	{
		target.transform.localScale = new Vector3(0.001f,0.001f,0.001f);
	}

    /// <summary>
	/// 动画执行类
	/// </summary>
    public override IEnumerator ExecuteImpl()
    {
        // An Animation component is added when missing; with no clip the step finishes at once.
        if (target.GetComponent<Animation>() == null)
        {
            target.AddComponent<Animation>();
        }

        if (anim != null)
        {
            Animation ani = target.GetComponent<Animation>();

            ani.AddClip(anim, clipName);
			
			ani[clipName].speed = speed;

            ani.Play(clipName);

            UIPanel panel_ = target.GetComponent<UIPanel>();
            while (ani.isPlaying)
            {
                yield return 1;
				if (panel_ != null)
				{
                	// Marks the panel dirty every frame so NGUI redraws the widgets the clip is
                	// changing.
                	panel_.SetDirty();
				}
				
            }

            ani.RemoveClip(clipName);
        }
    }
}
