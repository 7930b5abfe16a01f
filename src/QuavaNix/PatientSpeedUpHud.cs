/*
 * Speed-up panel shown over a patient during a cure. PersonHudController feeds it elapsed and
 * total seconds through UpdateState, and the button spends diamonds to shorten the cure. Refresh
 * only marks the icon as stale. The next Init then finds the parent QuavaNixPatient and reloads
 * its icon, which is how _patient gets set before the button uses it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuavaNix
{
    public class PatientSpeedUpHud : MonoBehaviour
    {
        QuavaNixPatient _patient;
        PersonHudController _parent;

        public Slider progress;
        public Image icon;
        public Text time;
        public QuavaNixCustomClick speedUpBtn;
        public Text diamondNum;

        float _value;
        int _max;

        bool _hasRefreshIcon;

        public void Awake()
        {
            speedUpBtn.onClick = _OnSpeedUp;
        }

        public void Refresh()
        {
            _hasRefreshIcon = true;
        }

        public void Init()
        {
            _value = 0;
            _max = 0;
            if (_hasRefreshIcon)
            {
                _hasRefreshIcon = false;
                _patient = transform.GetComponentInParent<QuavaNixPatient>();
                icon.sprite = QuavaNixUtility.GetSprite("PatientIcon", (int)_patient.objType + string.Empty);
                icon.SetNativeSize();
            }
        }

        public void SetActive(bool value)
        {
            gameObject.SetActive(value);
        }

        /// <summary>
        /// value is elapsed seconds and max the total, so the bar and clock show the remaining
        /// delta. Example: value 30, max 150 and 60 s per diamond give delta 120, "00:02:00" and
        /// (int)120/60+1 = 3 diamonds.
        /// </summary>
        public void UpdateState(float value, int max)
        {
            _value = value;
            _max = max;
            float delta = _max - _value;
            progress.maxValue = _max;
            progress.value = delta;
            var left = System.TimeSpan.FromSeconds(delta);
            time.text = string.Format("{0:D2}:{1:D2}:{2:D2}", left.Hours, left.Minutes, left.Seconds);
            var diamondCost = (int)delta / GlobalConfig.GetInstance().speedUpCureTimePerDiamond + 1;
            diamondNum.text = diamondCost.ToString();
        }

        void _OnSpeedUp()
        {
            // Taps with under two seconds left cost nothing and do nothing.
            if (_max - _value < 2)
            {
                return;
            }
            float delta = _max - _value;
            var diamondCost = (int)delta / GlobalConfig.GetInstance().speedUpCureTimePerDiamond + 1;
            // The diamond check uses the same cost that UpdateState displays, and the patient
            // receives that same count.
            if (KnapsackManager.GetInstance().IsItemEnough(KnapsackType.Diamond, diamondCost, true))
                _patient.CureSpeedUp((int)delta / GlobalConfig.GetInstance().speedUpCureTimePerDiamond + 1);
        }

    }
}
