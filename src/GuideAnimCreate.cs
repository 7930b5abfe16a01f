using UnityEngine;
using System.Collections;

/// <summary>
/// A guide intro animation: the prefab's own animation plays once under the guide panel, then
/// onEnd runs with this object, as a tap on the guide would.
/// </summary>
public class GuideAnimCreate : MonoBehaviour
{
	private UIEventListener.VoidDelegate mOnEnd;

	protected static T Create<T>(string prefabPath, GameObject parent, UIEventListener.VoidDelegate onEnd) where T : GuideAnimCreate
	{
		GameObject go = NGUITools.AddChild(parent, Resources.Load(prefabPath) as GameObject);
		T anim = go.GetComponent<T>();
		if (anim == null)
		{
			anim = go.AddComponent<T>();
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
