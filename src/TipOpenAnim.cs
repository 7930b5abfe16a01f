/*
 * Shows a tip that grows from 60% height to full in 0.2 s, then plays a 3 s fade tween after a 1 s
 * delay and destroys itself when the fade finishes.
 */
#region

using DG.Tweening;
using UnityEngine;

#endregion

public class TipOpenAnim : UIAniAction
{

    public override void OnPanelStart()
    {
        base.OnPanelStart();

        transform.localScale = new Vector3(1, 0.6f, 1);

        //淡出
        TweenAlpha alpha = TweenAlpha.Begin(gameObject, 3, 0, 0);
        alpha.delay = 1;
        alpha.SetOnFinished(() => { Destroy(gameObject); });

        //弹出
        TweenScale scale = TweenScale.Begin(gameObject, 0.2f, Vector3.one);
        scale.SetOnFinished(() =>
        {
            if (gameObject)
            {
                alpha.PlayForward();
            }
        });
        scale.PlayForward();
    }
}
