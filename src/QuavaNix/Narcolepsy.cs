/*
 * A patient that falls asleep and can be woken by tapping a button over it. Sleep shows the button
 * and sends GOOD_NIGHT to the behaviour tree. A tap plays the wake animation, and 0.8 seconds
 * later the sleep HUD is hidden and YOU_BUILDING_UP is sent. A flag lets only one tap through per
 * sleep.
 */
using BehaviorTree;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace QuavaNix
{
    public class Narcolepsy : QuavaNixPatient
    {
        public GameObject timeObj;
        public Text sleepTime;
        public GameObject awakeBtn;
        public GameObject awakeObj;
        public Anim2DController awakeAnim;

        /// <summary>
        /// Set back to true by Sleep and cleared by the first accepted tap, so repeated taps during
        /// the 0.8-second animation start no second coroutine or message.
        /// </summary>
        private bool isCanClickAwaken = true;

        public override PatientInfo InitMyInfo(IsOtherPatient isOther, SpecialPatientInfo specialInfo)
        {
            NarcolepsyInfo info = new NarcolepsyInfo(this, isOther, specialInfo);
            data = info;
            return data;
        }


        protected override void OnBehaviorAwake()
        {
            base.OnBehaviorAwake();
            // The click handler is attached once, at behaviour awake, and stays for the object's
            // life; whether awakeBtn is active decides if it can be tapped.
            QuavaNixEventListener.Add(awakeBtn).onClick = Awaken;
        }

        protected override void InitMainAI()
        {
            mainAI = PoolManager.instance.GetOrCreateInstance<BehaviorTree.NarcolepsyOperation, QuavaNixPatient>(this);
        }

        protected override void UpdateOperate()
        {
            base.UpdateOperate();
            if (timeObj)
            {
                // Only timeObj is tested, but awakeBtn and awakeObj are flipped with it to cancel
                // a mirrored body, keeping all three the right way round.
                if (transform.localScale.x < 0)
                {
                    timeObj.transform.localScale = new Vector3(-1, 1, 1);
                    awakeBtn.transform.localScale = new Vector3(-1, 1, 1);
                    awakeObj.transform.localScale = new Vector3(-1, 1, 1);
                }
                else
                {
                    timeObj.transform.localScale = Vector3.one;
                    awakeBtn.transform.localScale = Vector3.one;
                    awakeObj.transform.localScale = Vector3.one;
                }
            }
        }

        public void RegisterSleepTime(int time)
        {
            // Values below 1 hide the countdown instead of showing 0.
            if (time >= 1)
            {
                timeObj.SetActive(true);
                sleepTime.text = time.ToString();
            }
            else
            {
                timeObj.SetActive(false);
            }
        }

        public void Sleep()
        {
            isCanClickAwaken = true;
            awakeBtn.SetActive(true);
            BehaviorTree.BehaviorMessageCenter.instance.SendMessage(this,
                new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.GOOD_NIGHT), true);
        }

        public void Awaken(GameObject noUse)
        {
            if (!isCanClickAwaken)
            { return; }
            isCanClickAwaken = false;
            awakeObj.SetActive(true);
            awakeAnim.ChangeState(Anim2DState.Action, false);
            StartCoroutine(_DelayHideAwakeAnim());
        }

        public void HideSleepHud()
        {
            awakeObj.SetActive(false);
            awakeBtn.SetActive(false);
            awakeAnim.ChangeState(Anim2DState.Hide, false);
        }

        private IEnumerator _DelayHideAwakeAnim()
        {
            // The delay lets the wake animation play before the HUD is hidden; the message is sent
            // only after that.
            yield return new WaitForSeconds(0.8f);
            HideSleepHud();
            BehaviorTree.BehaviorMessageCenter.instance.SendMessage(this,
                    new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.YOU_BUILDING_UP), false);
        }
    }
}
