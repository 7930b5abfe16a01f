/*
 * Spawns a ghost effect under a given parent that drifts to local (0, 20) and fades out over 1.8
 * s, then destroys itself. While it lives, Update mirrors the ghost whenever the parent is flipped
 * horizontally, so its net facing stays unflipped.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace QuavaNix
{
	public class Ghost : MonoBehaviour
	{
		private const string OBJ_PATH = "QuavaNixObj/Ghost";

		public Image bg;

		public static void Create(GameObject parent)
		{
			GameObject go = Instantiate(Resources.Load(OBJ_PATH)) as GameObject;
			QuavaNixUtility.SetParent(go, parent);

			Ghost ghost = go.GetComponent<Ghost>();
			ghost._Init();
		}

		private void _Init()
		{
			LeanTween.moveLocal(gameObject, new Vector3(0.0f, 20.0f, 0.0f), 1.8f);
			LeanTween.alpha(bg.rectTransform, 0.0f, 1.8f);
			StartCoroutine(_DestroySelf());
		}

		IEnumerator _DestroySelf()
		{
			yield return new WaitForSeconds(1.8f);

			// This check skips destruction if the object has already been removed.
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
