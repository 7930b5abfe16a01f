/*
 * Runs a clickable bat. Each click plays a shared sound, spawns a click-effect child, replays the
 * Animation, and deletes that child after animTime seconds. The up and down events do nothing, and
 * the drag events are passed to the object manager, so a drag that starts on the bat still reaches
 * it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace QuavaNix
{
	public class QuavaNixBat : MonoBehaviour
	, EventInterface
	{
		public int maxCount = 3;

		public float animTime = 3.5f;

		public GameObject clickPreObj;

		public Animation anim;

		static AudioClip _batSound;

		public static AudioClip batSound
		{
			get
			{
				// The clip is loaded on first access and then shared by all bats through the
				// static field.
				if (_batSound == null)
					_batSound = Resources.Load<AudioClip>("Audio/sound_effect/bat_sound");

				return _batSound;
			}
		}

		public void OnEventClick(GameObject obj)
		{
			// Caps the number of spawned effects. With maxCount 3, clicks are ignored once there
			// are 4 or more children, and any children the prefab already has count too.
			if (transform.childCount > maxCount)
				return;

			Audio2DManager.instance.PlaySound(batSound);
			GameObject go = Instantiate(clickPreObj) as GameObject;
			QuavaNixUtility.SetParent(go, gameObject);

			anim.Play();

			StartCoroutine(DestroyClickObj(go));
		}
		public void OnEventUp(PointerEventData eventData)
		{
		}
		public void OnEventDown(PointerEventData eventData)
		{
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

		IEnumerator DestroyClickObj(GameObject obj)
		{
			yield return new WaitForSeconds(animTime);

			DestroyImmediate(obj);
		}
	}
}
