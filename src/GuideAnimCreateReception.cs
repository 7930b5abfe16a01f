using UnityEngine;
using System.Collections;

/// <summary>
/// Guide intro animation for creating the reception desk: the prefab's own animation plays once under the
/// guide panel, then onEnd runs with this object, as a tap on the guide would.
/// </summary>
public class GuideAnimCreateReception : MonoBehaviour
{
	private const string PREFAB_PATH = "GuiPrefab/Guide/GuideAnimCreateReception";

	private UIEventListener.VoidDelegate mOnEnd;

	public static GuideAnimCreateReception Create(GameObject parent, UIEventListener.VoidDelegate onEnd)
	{
		GameObject go = NGUITools.AddChild(parent, Resources.Load(PREFAB_PATH) as GameObject);
		GuideAnimCreateReception anim = go.GetComponent<GuideAnimCreateReception>();
		if (anim == null)
		{
			anim = go.AddComponent<GuideAnimCreateReception>();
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
