/*
 * A clickable sign that shows either a sign-in prompt with scrolling text or a logo, depending on
 * whether the daily sign-in is done. Clicked outside a friend visit, it opens the daily sign
 * panel. Refresh switches between the two states and starts the scroll only in the unsigned one.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace QuavaNix
{
    public class Brand : QuavaNixClickableObj
    {
        public GameObject signTipObj;
        public GameObject logoObj;
        public Text mainText;
        public Text smallText;

        public static Brand instance;

        private GameObject mainTextClone;
        /// <summary>
        /// Used as a tween duration in seconds, not a speed: the text covers 346 to -454, 800
        /// units, in 10 s, which is 80 units per second.
        /// </summary>
        public const float MOVE_SPEED = 10;

        protected override void OnBehaviorStart()
        {
            base.OnBehaviorStart();
            
            instance = this;

            mainText.text = LanguageManager.GetInstance().GetText("daily_welfare_lab");
            smallText.gameObject.SetActive(!LanguageManager.GetInstance().IsEnglish);

            Refresh(DailySignManager.GetInstance().isSigned);
        }
        
        //动画
        private void Anim()
        {
            Transform mainTrans = mainText.transform;
            // Killing existing tweens first makes repeated Refresh(false) calls restart the scroll
            // instead of stacking tweens.
            DOTween.Kill(mainTrans);
            mainTrans.localPosition = new Vector3(346, -41, -46);
            mainTrans.DOLocalMove(new Vector3(-454, -41, -46), MOVE_SPEED).SetLoops(-1).SetEase(Ease.Linear);

            if (mainTextClone == null)
            {
                // Created once and reused; it copies mainText as it stands at this moment.
                mainTextClone = (GameObject)Instantiate(mainText.gameObject);
                QuavaNixUtility.SetParent(mainTextClone, mainText.transform.parent.gameObject);
                mainTextClone.transform.localRotation = Quaternion.identity;
            }
            DOTween.Kill(mainTextClone.transform);
            mainTextClone.transform.localPosition = new Vector3(346, -41, -46);
            // The 5 s delay puts the copy half of the 10 s pass behind the original, so the two
            // texts scroll by in turn.
            mainTextClone.transform.DOLocalMove(new Vector3(-454, -41, -46), MOVE_SPEED).SetLoops(-1).SetEase(Ease.Linear).SetDelay(5);
        }

        public void Refresh(bool isSigned)
        {
            signTipObj.SetActive(!isSigned);
            logoObj.SetActive(isSigned);

            if (!isSigned)
            {
                Anim();
            }
        }

        public override void OnEventClick(GameObject obj)
        {
            ClickAnim();

            if(FriendManager.instance.IsVisiting() == true)
            {
                return;
            }

            DailySignPanelController.Create();
        }
    }
}
