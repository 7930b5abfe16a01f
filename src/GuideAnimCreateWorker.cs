using UnityEngine;
using System.Collections;

/// <summary>
/// Guide intro animation for hiring the first doctor: the prefab's own animation plays once under the
/// guide panel, then onEnd runs with this object, as a tap on the guide would.
/// </summary>
public class GuideAnimCreateWorker : MonoBehaviour
{
	private const string PREFAB_PATH = "GuiPrefab/Guide/GuideAnimCreateWorker";

	private UIEventListener.VoidDelegate mOnEnd;

	public static GuideAnimCreateWorker Create(GameObject parent, UIEventListener.VoidDelegate onEnd)
	{
		GameObject go = NGUITools.AddChild(parent, Resources.Load(PREFAB_PATH) as GameObject);
		GuideAnimCreateWorker anim = go.GetComponent<GuideAnimCreateWorker>();
		if (anim == null)
		{
			anim = go.AddComponent<GuideAnimCreateWorker>();
		}
		anim.mOnEnd = onEnd;
		anim.StartCoroutine(anim.Play());
		return anim;
	}

	private IEnumerator Play()
	{
		Animation animation = GetComponent<Animation>();
		if (animation != null && animation.clip != null)
		{
			animation.Play();
			yield return new WaitForSeconds(animation.clip.length);
		}
		yield return null;
		if (mOnEnd != null)
		{
			mOnEnd(gameObject);
		}
	}
}
