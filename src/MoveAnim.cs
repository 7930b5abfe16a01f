/*
 * Moves a target between two positions over 0.15 s: PlayStart snaps it to TargetPos and tweens to
 * StartPos, PlayEnd tweens from wherever it is back to TargetPos, each calling an optional
 * callback when done. OnPanelStart plays the start without a callback, and ExecuteImpl plays the
 * end and waits 0.15 s so the caller resumes after it.
 */
#region

using System.Collections;
using UnityEngine;

#endregion

public class MoveAnim : UIAniAction
{
    public Transform target;
    public Vector3 TargetPos;
    public Vector3 StartPos;

    public override void OnPanelStart()
    {
        PlayStart(null);
    }

    public void OnEnd(SystemDelegate.VoidDelegate finDel)
    {
        PlayEnd(finDel);
    }

    public void OnStart(SystemDelegate.VoidDelegate finDel)
    {
        PlayStart(finDel);
    }

    ///播放开始动画
    public void PlayStart(SystemDelegate.VoidDelegate finDel)
    {
        if (target == null)
        {
            target = transform;
        }
        // The snap makes every start animation begin from TargetPos, whatever the current
        // position.
        target.localPosition = TargetPos;

        var tween = TweenPosition.Begin(target.gameObject, 0.15f, StartPos);

        // Begin has already cleared a reused tween's handlers, so this is the only one that runs.
        tween.AddOnFinished(() =>
        {
            if (finDel != null)
            {
                finDel();
            }
        });
        tween.PlayForward();
    }

    ///播放结束动画
    public void PlayEnd(SystemDelegate.VoidDelegate finDel)
    {
        if (target == null)
        {
            target = transform;
        }
        var tween = TweenPosition.Begin(target.gameObject, 0.15f, TargetPos);
        tween.AddOnFinished(() =>
        {
            if (finDel != null)
            {
                finDel();
            }
        });
        tween.PlayForward();
    }

    public override IEnumerator ExecuteImpl()
    {
        PlayEnd(null);
        yield return new WaitForSeconds(0.15f);
    }
}
