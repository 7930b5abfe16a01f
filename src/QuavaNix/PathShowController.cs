/*
 * Draws a temporary path preview for a moving object: one pooled segment per step from its current
 * path index to the end, plus pulsing markers at the start and final points. The preview hides
 * itself after 2.8 seconds. A new Show call first returns any existing segments to the pool and
 * stops the pending hide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace QuavaNix
{
    public class PathShowController : MonoBehaviour
    {
        public RectTransform current;
        public RectTransform target;

        private static PathShowController instance;
        private List<PathShowItem> items = new List<PathShowItem>();

        public static PathShowController GetInstance()
        {
            return instance;
        }

        public void Awake()
        {
            // GetInstance returns the most recently awakened controller, and null before any has
            // run Awake.
            instance = this;
        }

        public void Show(UpdateMove move)
        {
            if(items.Count > 0)
            {
                StopAllCoroutines();
                hideLine();
            }
            List<Vector2> list = move.pathList;

            int index = move.pathIndex;

            // At least two steps must remain. With 5 points, index 2 draws segments 2 and 3, while
            // index 3 returns here after the old preview was already cleared.
            if (index > list.Count - 3)
            {
                return;
            }

            for(int i = index;i < list.Count - 1; i++)
            {
                items.Add(PathPool.GetInstance().MyCreate(list[i], QuavaNixUtility.CheckDirection(list[i], list[i+1]), gameObject));
            }

            current.localPosition = QuavaNixUtility.GetObjLocalPos(list[index]);
            current.gameObject.SetActive(true);
            // Moving the marker to the end of its parent's children makes Unity UI draw it over
            // earlier siblings.
            current.SetAsLastSibling();
            current.GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, 1);
            LeanTween.alpha(current, 0.7f, 0.4f).setLoopPingPong(7);

            target.localPosition = QuavaNixUtility.GetObjLocalPos(list[list.Count - 1]);
            target.gameObject.SetActive(true);
            target.SetAsLastSibling();
            target.GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, 1);
            LeanTween.alpha(target, 0.7f, 0.4f).setLoopPingPong(7);
            StartCoroutine(delayHide());
        }

        IEnumerator delayHide()
        {
            // The delay equals seven times the 0.4-second tween time used for the markers.
            yield return new WaitForSeconds(2.8f);
            hideLine();
        }

        private void hideLine()
        {
            for(int i = 0;i < items.Count;i++)
            {
                PathPool.GetInstance().MyDisable(items[i]);
            }

            current.gameObject.SetActive(false);
            target.gameObject.SetActive(false);
            items.Clear();
        }
    }
}
