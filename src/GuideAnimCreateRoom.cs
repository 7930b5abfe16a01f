using UnityEngine;
using System.Collections;

/// <summary>
/// Guide intro animation for building the first room: the prefab's own animation plays once under the
/// guide panel, then onEnd runs with this object, as a tap on the guide would.
/// </summary>
public class GuideAnimCreateRoom : MonoBehaviour
{
	private const string PREFAB_PATH = "GuiPrefab/Guide/GuideAnimCreateRoom";

	private UIEventListener.VoidDelegate mOnEnd;

	public static GuideAnimCreateRoom Create(GameObject parent, UIEventListener.VoidDelegate onEnd)
	{
		GameObject go = NGUITools.AddChild(parent, Resources.Load(PREFAB_PATH) as GameObject);
		GuideAnimCreateRoom anim = go.GetComponent<GuideAnimCreateRoom>();
		if (anim == null)
		{
			anim = go.AddComponent<GuideAnimCreateRoom>();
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
