/*
 * Handles clicks generically. It plays an optional sound, then either calls onClick at once or
 * first plays clickAnim and calls it after the clip's length. _clickProtect blocks further clicks
 * until onClick has run. Drag events are passed to the object manager.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

namespace QuavaNix
{
	public class QuavaNixCustomClick : MonoBehaviour
		, EventInterface
	{
		public SystemDelegate.VoidDelegate onClick;

		public AnimationClip clickAnim;

		public AudioClip sound;

		private const string _clipName = "anim";

		private bool _clickProtect;

		private Animation _anim;

		public void OnEventClick(GameObject obj)
		{
			if (_clickProtect)
				return;

			// Set before any callback runs, so a second click during the animation or inside
			// onClick is ignored.
			_clickProtect = true;

			if(sound != null)
			{
				Audio2DManager.instance.PlaySound(sound);
			}

			if (clickAnim == null)
			{
				if (onClick != null)
					onClick();

				_clickProtect = false;
			}
			else
			{
				StartCoroutine(_BtnAnim());
			}
		}
		public void OnEventUp(PointerEventData eventData)
		{
		}
		public void OnEventDown(PointerEventData eventData)
		{
		}

		private void OnDisable()
		{
			// Disabling stops the animation coroutine midway, so the flag is reset here or clicks
			// would stay blocked for good.
			_clickProtect = false;
		}

		IEnumerator _BtnAnim()
		{
			if(_anim == null)
			{
				// The Animation component is added on the first animated click and reused
				// afterwards, with the clip registered under the fixed name.
				_anim = gameObject.AddComponent<Animation>();
				_anim.AddClip(clickAnim, _clipName);
			}

			_anim.Play(_clipName);

			yield return new WaitForSeconds(clickAnim.length);

			// Restores unit scale after the clip, whatever scale its last frame left.
			transform.localScale = Vector3.one;

			if (onClick != null)
				onClick();

			_clickProtect = false;
		}

		public void OnEventBeginDrag(PointerEventData eventData)
		{
			QuavaNixObjManager.instance.OnEventBeginDrag(eventData);
		}
		public void OnEventDrag(PointerEventData eventData)
		{
			QuavaNixObjManager.instance.OnEventDrag(eventData);
		}
		public void OnEventEndDrag(PointerEventData eventData)
		{
			QuavaNixObjManager.instance.OnEventEndDrag(eventData);
		}
	}
}
