/*
 * Pops a panel open: the target shrinks to 1% and the panel alpha drops to 0.01, a frame passes,
 * alpha returns to 1, then chained scale tweens grow it to full size in 0.18 s, dip to 0.98 in
 * 0.06 s and settle at 1 in 0.06 s, 0.3 s in all.
 */
#region

using System.Collections;
using UnityEngine;

#endregion

public class NormalOpenAnim : UIAniAction
{
    public Transform target;
    //动画时间
    private const float time = 0.3f;

    public override void OnPanelStart()
    {
        StartCoroutine(_PlayAnim());
    }

    private IEnumerator _PlayAnim()
    {
        if (target == null)
        {
            target = transform;
        }

        target.localScale = Vector3.one * 0.01f;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.alpha = 0.01f;
        }
        yield return 1;
        if (panel != null)
        {
            panel.alpha = 1;
        }
        TweenScale action1 = TweenScale.Begin(target.gameObject, time * 0.6f, Vector3.one);
        action1.AddOnFinished(Action1);
    }

    private void Action1()
    {
        TweenScale action2 = TweenScale.Begin(target.gameObject, time * 0.2f, Vector3.one * 0.98f);
        action2.AddOnFinished(Action2);
    }

    private void Action2()
    {
        TweenScale action3 = TweenScale.Begin(target.gameObject, time * 0.2f, Vector3.one);
    }
}
