/*
 * Shows a countdown to the absolute time cdTime, recomputed every frame against GameManager's
 * current time. Once that time is reached, the text keeps its last value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuavaNix
{
    public class SaviorHudController : MonoBehaviour
    {
        /// <summary>
        /// 冷却时间文本
        /// </summary>
        public Text cdTimeTex;
        long cdTime;


        public void SetActive(bool value)
        {
            gameObject.SetActive(value);
        }

        public void SetCdTime(long cd)
        {
            cdTime = cd;
        }

        void Update()
        {
            if (cdTime <= GameManager.GetInstance().GetCurrentTime())
            {
                return;
            }

            cdTimeTex.text = Timer.GetFormatTime(cdTime - GameManager.GetInstance().GetCurrentTime());
        }
    }
}
