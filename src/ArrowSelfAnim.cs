/*
 * Rocks the arrow forever around its z axis: each Play tweens from the last angle to a fresh
 * random angle between -30.5 and 30.5 degrees and, when finished, calls Play again.
 */
using UnityEngine;

public class ArrowSelfAnim : MonoBehaviour
{

    Vector3 startPos = Vector3.zero;

    TweenRotation rot;

    float moveTimeMax = 1.0f;

    float moveTimeMin = 0.1f;

    float moveAngleMin = -30.5f;

    float moveAngleMax = 30.5f;

    private float args0
    {
        get {
            float value = UnityEngine.Random.Range (moveTimeMin, moveTimeMax);
            return value;
        }

    }

    private Vector3 args1
    {
        get {
            float value = UnityEngine.Random.Range (moveAngleMin, moveAngleMax);
            Vector3 arg = new Vector3 (0, 0, value);
            return arg;
        }
    }

    void Awake ()
    {
        startPos = Vector3.zero;
        Play ();
    }

    //循环播放随机旋转tween
    void Play ()
    {
        rot = UITweener.Begin<TweenRotation> (gameObject, args0);
        // Each read of args0 draws a new random time between 0.1 and 1.0, so this value replaces
        // the one given to Begin.
        rot.duration = args0;
        rot.from = startPos;
        rot.to = args1;
        rot.style = UITweener.Style.Once;
        rot.SetOnFinished (Play);
        rot.PlayForward ();
        startPos = rot.to;
    }

}
