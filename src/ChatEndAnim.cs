/*
 * Slides ChatOpenAnim's target left over 0.15 s to six units short of where opening starts it, and
 * waits the same 0.15 s so the caller resumes after the slide.
 */
#region

using System.Collections;
using UnityEngine;

#endregion

[RequireComponent(typeof(ChatOpenAnim))]
public class ChatEndAnim : UIAniAction
{
    private Transform target;
    private ChatOpenAnim openAnim;

    public override IEnumerator ExecuteImpl()
    {
        openAnim = GetComponent<ChatOpenAnim>();
        target = openAnim.target;
        TweenPosition.Begin(target.gameObject, 0.15f, new Vector3(-Screen.width*0.5f - openAnim.bgWidth+6, 0)).
            PlayForward();
        yield return new WaitForSeconds(0.15f);
    }
}
