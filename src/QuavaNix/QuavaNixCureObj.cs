/*
 * Pops up a "+value" label with an icon under a parent. It holds for 1 s, then floats 14 units up
 * or down while fading over 2 s, and finally destroys itself. Update cancels the parent's
 * horizontal flip so the text reads correctly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuavaNix
{
	public class QuavaNixCureObj : MonoBehaviour
	{
		private const string OBJ_PATH = "QuavaNixObj/CureObj";

		public Image icon;

		public Text value;

		private Coroutine _corountin;

		private bool isUp;

		public static void Create(int value, GameObject parent, bool isUp = true)
		{
			GameObject go = Instantiate(Resources.Load(OBJ_PATH)) as GameObject;
			QuavaNixUtility.SetParent(go, parent);

			QuavaNixCureObj cureObj = go.GetComponent<QuavaNixCureObj>();
			// For example, value 25 shows "+25".
			cureObj.value.text = "+" + value;
			cureObj.isUp = isUp;
			cureObj._Init();
		}

		private void _Init()
		{
			// The coroutine runs on GameManager rather than this object, so deactivating this
			// object does not stop it. The handle is kept so OnDestroy can stop it.
			_corountin = GameManager.GetInstance().StartCoroutine(_DestroySelf());
		}

		private void OnDestroy()
		{
			if (_corountin != null)
			{
				GameManager.GetInstance().StopCoroutine(_corountin);
			}
		}

		IEnumerator _DestroySelf()
		{
			yield return new WaitForSeconds(1.0f);

			if(gameObject) 
			{
				// isUp picks the drift direction: true moves to local y 14, false moves to y -14.
				float offset = isUp ? 14.0f : -14.0f;
				LeanTween.moveLocal(gameObject, new Vector3(0.0f, offset, 0.0f), 2.0f);
				LeanTween.alpha(icon.rectTransform, 0.0f, 2.0f);
				LeanTween.alphaText(value.rectTransform, 0.0f, 2.0f);
			}

			yield return new WaitForSeconds(2.0f);

			if (gameObject)
				DestroyImmediate(gameObject);
		}

		private void Update()
		{
			if (transform.parent.localScale.x < 0.0f)
				transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
			else
				transform.localScale = Vector3.one;
		}
	}
}
