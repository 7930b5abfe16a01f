/*
 * Reverse of MenuExitAnim: the target, or this transform when unset, is put at x -322, a frame
 * passes, then it slides to x -4 over 0.15 s.
 */
#region

using System.Collections;
using UnityEngine;

#endregion

public class MenuOpenAnim : UIAniAction
{
    public Transform target;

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
        target.localPosition = new Vector3(-322, 0);
        yield return 1;
        TweenPosition.Begin(target.gameObject, 0.15f, new Vector3(-4, 0)).PlayForward();
    }
}
