/*
 * Slides the children of a UIGrid or UITable on this object into place. Start offsets the children
 * by one panel width or height in the chosen direction. A TweenPosition on each child then moves
 * it back, each starting delyAdd later than the one before. The tween on the last child also runs
 * the callback from SetFinishDel, and every tween removes itself when finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIListItemAnim : MonoBehaviour
{
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0, 0, 1.337492f, 1.337492f), new Keyframe(0.6313297f, 0.8443982f, 1.032428f, 1.032428f), new Keyframe(0.9035912f, 1.042431f, 0.1436221f, 0.1436221f), new Keyframe(1, 1, -0.4401201f, -0.4401201f));
    public float duration = 0.4f;
    public int startDely = 1;
    public float delyAdd = 0.05f;
    public direction dir;
    public UITweener.Style playStyle;

    private bool mIsGrid = true;
    private UIPanel mPanel;
    private UIScrollView mScorllView;
    private UIGrid mGrid;
    private UITable mTable;
    private List <TweenPosition> tweens = new List<TweenPosition>();
    private EventDelegate.Callback mFinishDel;
    private Vector3 mDirPos;
    
    void Start () 
    {
        if (GetComponent<UIGrid>() != null)
        {
            mGrid =GetComponent<UIGrid>();
        }
        else if (GetComponent<UITable>() != null)
        {
            mTable = GetComponent<UITable>();
            mIsGrid = false;
        }
        mPanel = NGUITools.FindInParents<UIPanel>(this.gameObject);
        mScorllView = mPanel.GetComponent<UIScrollView>();
        JudgeDirPos();
        StartCoroutine(PlayAnim());
    }

    private void JudgeDirPos()
    {
        switch (dir)
        {
            case direction.rightToLeft:
                // rightToLeft starts the children one panel width to the right, so they move
                // leftwards.
                mDirPos = new Vector3(mPanel.width, 0, 0);
                break;
            case direction.leftToRight:
                mDirPos = new Vector3( -mPanel.width, 0, 0);
                break;
            case direction.downToUp:
                mDirPos = new Vector3(0,  -mPanel.height, 0);
                break;
            case direction.upToDown:
                mDirPos = new Vector3(0, mPanel.height, 0);
                break;
        }
    }

    private void InitPos()
    {
        List<Transform> children = mIsGrid ? mGrid.GetChildList() : mTable.GetChildList();
        int i = 1;
        foreach (var chid in children)
        {
            // The current layout position becomes the tween's end, and the offset position its
            // start.
            Vector3 toPos = chid.localPosition;
            chid.localPosition += mDirPos;
            TweenPosition tp;
            // Only the last child gets mFinishDel, so SetFinishDel must be called before InitPos
            // runs, one frame after Start.
            if (i == children.Count)
            {
                //最后一个挂上回调
                tp = AddTweenComponent(chid.gameObject, chid.localPosition, toPos, i, true);
            }
            else
            {
                tp = AddTweenComponent(chid.gameObject, chid.localPosition, toPos, i);
            }

            tweens.Add(tp);
            ++i;
        }
    }

    private IEnumerator PlayAnim()
    {
        // Yielding an int makes Unity resume the coroutine on the next frame.
        yield return startDely;
        InitPos();
        foreach (var tween in tweens)
        {
            tween.PlayForward();
        }
    }

    /// <summary>
    /// 设置回调，会附加在最后一个动画完成上
    /// </summary>
    /// <param name="del"></param>
    public void SetFinishDel(EventDelegate.Callback del)
    {
        mFinishDel = del;
    }

    /// <summary>
    /// 添加动画组建
    /// </summary>
    /// <param name="go"></param>
    /// <param name="from"></param>
    /// <param name="to"></param>
    TweenPosition  AddTweenComponent(GameObject go, Vector3 from, Vector3 to, int  i, bool isAddFinshDel = false)
    {
       // An existing TweenPosition on the child is reused rather than duplicated.
       TweenPosition tween = BJUtility.AddComponentIfNull<TweenPosition>(go);
        tween.from = from;
        tween.to = to;
        tween.style = playStyle;
        tween.animationCurve = animationCurve;
        tween.duration = duration;
        // i starts at 1, so with delyAdd 0.05 the first child waits 0.05 s and the third 0.15 s.
        tween.delay = (1*i*delyAdd);
        tween.AddOnFinished(() =>
        {
            // Each tween destroys itself after finishing, which leaves the child at its layout
            // position.
            Destroy(tween);
        });
        if (isAddFinshDel&&mFinishDel != null)
        {
            tween.AddOnFinished(mFinishDel);
        }

        return tween;
    }
}
