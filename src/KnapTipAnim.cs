/*
 * Pops a tip in and floats it away: the object starts at 1% height and scales to full in 0.2 s,
 * then after a further 0.35 s its alpha tween plays while it moves 200 units up over 2.8 s, and it
 * destroys itself when the fade finishes.
 */
#region

using System.Collections;
using DG.Tweening;
using UnityEngine;

#endregion

//图鉴高亮动画表现
public class KnapTipAnim : UIAniAction
{
    private TweenAlpha alpha;
    private Vector3 target;

    // Use this for initialization
    public override void OnPanelStart()
    {
        base.OnPanelStart();

        transform.localScale = new Vector3(1, 0.01f, 1);
        if (gameObject)
        {
            // The rise target is taken from the position at panel start, so later moves of the
            // object do not shift it.
            target = new Vector3(0, 200, 0) + gameObject.transform.localPosition;
        }

        //透明度
        var curve = new AnimationCurve(new Keyframe(0f, 0), new Keyframe(0.3f, 0), new Keyframe(0.5f, 0.2f),
            new Keyframe(0.8f, 0.6f), new Keyframe(1f, 1));
        alpha = TweenAlpha.Begin(gameObject, 2, 0, curve);

        //弹出
        var scale = TweenScale.Begin(gameObject, 0.2f, Vector3.one);
        scale.SetOnFinished(() =>
        {
            if (gameObject)
            {
                StartCoroutine(DelayPlayMoveAndHide());
            }
        });
        scale.PlayForward();
    }

    IEnumerator DelayPlayMoveAndHide()
    {
        //淡出
        alpha.SetOnFinished(() => { Destroy(gameObject); });
        yield return new WaitForSeconds(0.35f);
        alpha.PlayForward();
        //移动
        transform.DOLocalMove(target, 2.8f);
    }
}
