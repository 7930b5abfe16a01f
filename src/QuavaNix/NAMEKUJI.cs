/*
 * A patient type with its own info class and behaviour tree, plus a countdown label shown above
 * it.
 */
using BehaviorTree;
using UnityEngine;
using UnityEngine.UI;

namespace QuavaNix
{
    public class NAMEKUJI : QuavaNixPatient
    {
        public GameObject timeObj;
        public Text shitTime;

        public override PatientInfo InitMyInfo(IsOtherPatient isOther, SpecialPatientInfo specialInfo)
        {
            NAMEKUJIInfo info = new NAMEKUJIInfo(this, isOther, specialInfo);
            data = info;
            return data;
        }

        protected override void InitMainAI()
        {
            mainAI = PoolManager.instance.GetOrCreateInstance<BehaviorTree.NAMEKUJIOperation, QuavaNixPatient>(this);
        }

        public void RegisterShitTime(int time)
        {
            // A time of 1 or more is shown as a whole number; zero or a negative value hides the
            // label rather than showing 0.
            if (time >= 1)
            {
                timeObj.SetActive(true);
                shitTime.text = time.ToString();
            }
            else
            {
                timeObj.SetActive(false);
            }
        }

        protected override void UpdateOperate()
        {
            base.UpdateOperate();
            if (timeObj)
            {
                // A negative x scale means the body is mirrored, so the label is scaled by -1 to
                // cancel it and keep its text readable.
                if (transform.localScale.x < 0)
                {
                    timeObj.transform.localScale = new Vector3(-1, 1, 1);
                }
                else
                {
                    timeObj.transform.localScale = Vector3.one;
                }
            }
        }
    }
}
