/*
 * Slides the chat panel in: the target's current local position is kept as the destination, the
 * target jumps left past the screen edge by bgWidth at y and z zero, then tweens back over 0.15 s.
 */
#region

using UnityEngine;

#endregion

public class ChatOpenAnim : UIAniAction
{
    public Transform target;

    //背景宽度
    public float bgWidth;

    public override void OnPanelStart()
    {
        if (target == null)
        {
            target = transform;
        }
        var endPos = new Vector3(target.localPosition.x, target.localPosition.y,
            target.localPosition.z);

        target.localPosition = new Vector3(-bgWidth - Screen.width * 0.5f, 0, 0);
        TweenPosition.Begin(target.gameObject, 0.15f, endPos).PlayForward();
    }
}
