/*
 * Clock built from one Image per character of the formatted world time. Start launches a coroutine
 * that waits one frame and then, every second, formats GameManager's world time and swaps each
 * image's sprite to match. Tapping the clock opens the hospital name dialog, without the visiting
 * check that QuavaNixName makes. Drags pass to QuavaNixObjManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// 时间
/// </summary>
namespace QuavaNix
{
    public class QuavaNixTime : MonoBehaviour, EventInterface
    {
        public Image[] TimeImgs = new Image[5];

        private void Start()
        {
            StartCoroutine(TimeMove());
        }

        private IEnumerator TimeMove()
        {
            // Yielding a plain value waits a single frame before the first update.
            yield return 1;
            while (true)
            {
                var strTime = Timer.GetFormatTimeByWatch(GameManager.GetInstance().GetWorldTime());
                char[] chars = strTime.ToCharArray();
                // Each character needs an image of its own, so a string of any other length is
                // logged and not drawn that second.
                if (chars.Length != TimeImgs.Length)
                {
                    BJDebug.LogWarning("chars count:" + chars.Length + "...TimeImgs count:" + TimeImgs.Length);
                    // While the lengths differ, wait the usual second before checking again.
                    yield return new WaitForSeconds(1);
                    continue;
                }
                for (int i = 0; i < chars.Length; i++)
                {
                    // A colon uses the sprite "time_mao"; every other character uses "time_" plus
                    // the character, e.g. '7' gives "time_7".
                    string str = chars[i] == ':' ? "mao" : (chars[i] + string.Empty);
                    TimeImgs[i].sprite = QuavaNixUtility.GetSprite("Others_1", "time_" + str);
                }

                yield return new WaitForSeconds(1);
            }
        }

        #region 响应事件 - interface

        public void OnEventClick(GameObject obj)
        {
            HospitalNameController.Create();
        }

        public void OnEventUp(PointerEventData eventData) { }

        public void OnEventDown(PointerEventData eventData) { }

        public void cr(GameObject go) { }

        public void crl(GameObject go) { }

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

        #endregion
    }
}
