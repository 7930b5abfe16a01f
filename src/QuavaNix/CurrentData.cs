/*
 * Shows the in-game date and year as rows of character sprites. Two coroutines started in Start
 * each read the current game time once per second, format it with Timer, and set one sprite from
 * the Others_1 atlas per character. The date string must be exactly as long as TimeImgs and the
 * year string as long as YearImgs. The click, pointer and cr handlers do nothing, while drag
 * events are passed to QuavaNixObjManager so drags that begin on this widget still reach it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;

namespace QuavaNix
{
    public class CurrentData : MonoBehaviour, EventInterface
    {
        /// <summary>
        /// Five slots for the date and four for the year; these lengths are the string lengths the
        /// coroutines expect.
        /// </summary>
        public Image[] TimeImgs = new Image[5];
        public Image[] YearImgs = new Image[4];

        void Start()
        {
            StartCoroutine(TimeMove());
            StartCoroutine(YearMove());
        }

        IEnumerator TimeMove()
        {
            // Waits one frame before the first read.
            yield return 1;
            while (true)
            {
                string worldTime = Timer.GetData(GameManager.GetInstance().GetCurrentTime());

                char[] chars = worldTime.ToCharArray();
                if (chars.Length != TimeImgs.Length)
                {
                    BJDebug.LogWarning("chars count:" + chars.Length + "...TimeImgs count:" + TimeImgs.Length);
                    // On a length mismatch the loop waits a second and then reads the time again.
                    yield return new WaitForSeconds(1f);
                    continue;
                }
                for (int i = 0; i < chars.Length; i++)
                {
                    // Each character names its own sprite; only '/' is mapped, to the sprite named
                    // xie.
                    string file = chars[i] == '/' ? "xie" : chars[i] + "";
                    TimeImgs[i].sprite = QuavaNixUtility.GetSprite("Others_1", "" + file);
                }

                yield return new WaitForSeconds(1f);
            }
        }

        IEnumerator YearMove()
        {
            yield return 1;
            while (true)
            {
                string worldTime = Timer.GetYear(GameManager.GetInstance().GetCurrentTime());

                char[] chars = worldTime.ToCharArray();
                if (chars.Length != YearImgs.Length)
                {
                    // Same wait-and-retry on a length mismatch as the date loop; the message still
                    // says TimeImgs.
                    BJDebug.LogWarning("chars count:" + chars.Length + "...TimeImgs count:" + YearImgs.Length);
                    yield return new WaitForSeconds(1f);
                    continue;
                }
                for(int i = 0; i < chars.Length; i++)
                {
                    // In the year row '/' maps to the sprite named mao instead.
                    string file = chars[i] == '/' ? "mao" : chars[i] + "";
					YearImgs[i].sprite = QuavaNixUtility.GetSprite("Others_1", "" + file);
                }
                
                yield return new WaitForSeconds(1f);
            }
        }
    
        public void OnEventClick(GameObject obj)
        {

        }

        public void OnEventUp(PointerEventData eventData)
        {
            
        }

        public void OnEventDown(PointerEventData eventData)
        {
            
        }

        public void cr(GameObject go)
        {
            
        }

        public void crl(GameObject go)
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
    }
}
