using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIAniAction : MonoBehaviour
{

    /// <summary>
    /// 动画执行延迟时间
    /// </summary>
    public float delayTime;


    /// <summary>
    /// 动画执行完成时间
    /// </summary>
    public float finishTime;
    /// <summary>
    /// 动作执行完成时的回调
    /// </summary>
    public List<EventDelegate> onFinish = new List<EventDelegate>();

    /// <summary>
    /// 动作是否执行完成
    /// </summary>
    protected bool isFinish_ = true;

    /// <summary>
    /// 动作被加入UIComponent时面板开始的时候执行
    /// </summary>
    public virtual void OnPanelStart() { }


    /// <summary>
    /// 动画执行协程
    /// 延迟delayTime后执行ExecuteImpl
    /// </summary>
    /// <returns></returns>
    public IEnumerator Execute()
    {
        // IsFinish reports false for the whole delay as well as the animation.
        isFinish_ = false;
        yield return new WaitForSeconds(delayTime);
        // StartCoroutine cannot run on an inactive object. In that case the animation is skipped
        // but onFinish still runs.
        if (gameObject.activeInHierarchy == true)
        {
            yield return StartCoroutine(ExecuteImpl());
           
        }
        // This is set before onFinish, so callbacks see the action as finished.
        isFinish_ = true;

        if (onFinish != null && onFinish.Count > 0)
        {
            for (int i = 0; i < onFinish.Count; ++i)
            {
                onFinish[i].Execute();
            }
        }
    }

    /// <summary>
    /// 如果只有简单的动画操作，不需要重写
    /// </summary>
    /// <returns></returns>
    public virtual IEnumerator ExecuteImpl() { yield return 0; }

    /// <summary>
    /// 动作是否执行完成
    /// </summary>
    /// <returns></returns>
    public virtual bool IsFinish() { return isFinish_; }
}
