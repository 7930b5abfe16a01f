/*
 * Pops up an item icon under a parent. It holds for 0.5 s, then floats 14 units up or down while
 * its background, icon and frame fade over 2 s, and finally destroys itself. The timing coroutine
 * runs on GameManager, and OnDestroy stops it. Update cancels the parent's horizontal flip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuavaNix
{
	public class QuavaNixGoodsObj : MonoBehaviour
	{
		private const string OBJ_PATH = "QuavaNixObj/GoodsObj";

		public Image goodsQualityBg;

		public Image goodsIcon;

		public Image goodsFrame;

		private Coroutine _corountin;

		private bool isUp;

		public static void Create(KnapsackItem item, GameObject parent, bool isUp = true)
		{
			GameObject go = Instantiate(Resources.Load(OBJ_PATH)) as GameObject;
			QuavaNixUtility.SetParent(go, parent);

			QuavaNixGoodsObj goodsObj = go.GetComponent<QuavaNixGoodsObj>();
			goodsObj.isUp = isUp;
			goodsObj._Init((int)item.type);
		}

		private void _Init(int goodsId)
		{
			// The item type's number is used as the sprite name, so type value 105 looks up "105".
			// If none is found, the prefab's sprite stays.
			Sprite sprite = BuildingManager.GetInstance().GetWallpaperSpriteOfName(goodsId.ToString());
			if (sprite != null)
				goodsIcon.sprite = sprite;

			// Hosting the coroutine on GameManager keeps it running even if this object is
			// deactivated, and the handle lets OnDestroy stop it.
			_corountin =  GameManager.GetInstance().StartCoroutine(_DestroySelf()) ;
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
			yield return new WaitForSeconds(0.5f);

			if (gameObject)
			{ 
				// isUp picks the drift direction: true moves to local y 14, false moves to y -14.
				float offset = isUp ? 14.0f : -14.0f;
				LeanTween.moveLocal(gameObject, new Vector3(0.0f, offset, 0.0f), 2.0f);
				LeanTween.alpha(goodsQualityBg.rectTransform, 0.0f, 2.0f);
				LeanTween.alpha(goodsIcon.rectTransform, 0.0f, 2.0f);
				LeanTween.alpha(goodsFrame.rectTransform, 0.0f, 2.0f);
			}

			yield return new WaitForSeconds(2.0f);

			// This check skips destruction if the object has already been removed.
			if (gameObject)
				DestroyImmediate(gameObject);
		}

		private void Update()
		{
			// When the parent has negative x scale, mirroring the popup makes the net scale
			// positive, so the icon is not shown mirrored.
			if (transform.parent.localScale.x < 0.0f)
				transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
			else
				transform.localScale = Vector3.one;
		}
	}
}
