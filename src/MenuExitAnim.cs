/*
 * Slides the target, or this transform when unset, to x -322 over 0.15 s and waits the same time,
 * so the closing caller resumes after the slide.
 */
#region

using System.Collections;
using UnityEngine;

#endregion

public class MenuExitAnim : UIAniAction
{
    public Transform target;

    public override IEnumerator ExecuteImpl()
    {
        if (target == null)
        {
            target = transform;
        }
        TweenPosition.Begin(target.gameObject, 0.15f, new Vector3(-322, 0)).PlayForward();
        yield return new WaitForSeconds(0.15f);
    }
}
