/*
 * Starts the target, or this transform when unset, at y -380, lets a frame pass, then slides it up
 * to y -108 over 0.25 s.
 */
#region

using System.Collections;
using UnityEngine;

#endregion

public class WarehouseOpenAnim : UIAniAction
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
        target.localPosition = new Vector3(0, -380);
        yield return 1;

        TweenPosition.Begin(target.gameObject, 0.25f, new Vector3(0, -108)).PlayForward();
    }
}
