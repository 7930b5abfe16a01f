/*
 * Spins the object endlessly about its z axis while enabled: each cycle turns it from 0 to -720
 * degrees in roatateTime seconds at constant speed, then restarts. Disabling kills the tween, so
 * re-enabling starts one fresh tween from zero.
 */
using UnityEngine;
using DG.Tweening;

public class HotweenRotate : MonoBehaviour {

    public bool timeScaleIgnore = false;
    Tween mTweener;
    public float roatateTime = 3;
    void OnEnable()
    {

        this.transform.localEulerAngles = new Vector3(0, 0, 0);
        mTweener = this.transform.DORotate(new Vector3(0, 0, -720), roatateTime, RotateMode.FastBeyond360)
               .SetEase(Ease.Linear)
               .SetLoops(-1, LoopType.Restart);

        if (timeScaleIgnore)
        {
            // Runs on unscaled time, so it keeps spinning when Time.timeScale is 0.
            mTweener.SetUpdate(true);
        }

        mTweener.Play();
               
    }

    void OnDisable()
    {
        if (mTweener != null)
        {
            mTweener.Kill();
        }
    }
}
