/*
 * Floating number that drifts 14 units up, or down, from its parent while fading out over two
 * seconds, then removes itself. Create instantiates the prefab, parents it, sets the text and
 * starts the tweens. The destroy coroutine runs on GameManager rather than on this object, and
 * OnDestroy stops it if the object goes away first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 飘字动画
/// </summary>
namespace QuavaNix
{
    public class QuavaNixMoneyObj : MonoBehaviour
    {
        const string OBJ_PATH = "QuavaNixObj/Earn";

        public Image bg;
        public Text value;
        private Coroutine _corountin;
        private GameObject mParent;

        public static void Create(int value, GameObject parent, bool isUp = true)
        {
            var obj = Instantiate(Resources.Load(OBJ_PATH)) as GameObject;
            QuavaNixUtility.SetParent(obj, parent);
            var script = obj.GetComponent<QuavaNixMoneyObj>();
            script.value.text = value.ToString();
            script.mParent = parent;
            script._Init(isUp);
        }

        private void _Init(bool isUp)
        {
            // The move, both fades and the destroy delay all last 2 seconds, so they end together.
            var y = isUp ? 14f : -14f;
            LeanTween.moveLocal(gameObject, new Vector3(0, y, 0),
                2f);//上浮动画
            LeanTween.alpha(bg.rectTransform, 0, 2f);
            LeanTween.alphaText(value.rectTransform, 0, 2f);
            _corountin = GameManager.GetInstance().StartCoroutine(_DestroySelf());
        }


        void OnDestroy()
        {
            if (_corountin!=null)
            {
                GameManager.GetInstance().StopCoroutine(_corountin);
            }
        }

        IEnumerator _DestroySelf()
        {
            yield return new WaitForSeconds(2f);
            // Checks that the object still exists before destroying it, since it may already have
            // been destroyed another way.
            if (gameObject)
            {
                DestroyImmediate(gameObject);
            }
        }


        private void Update()
        {
            // Cancels a mirrored parent so the number never appears backwards.
            if (transform.parent.localScale.x < 0)
            {
                transform.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                transform.localScale = Vector3.one;
            }
        }
    }
}
