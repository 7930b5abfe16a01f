/*
 * Plays the Animation under each child row of this object in sequence. StartAnim first resets each
 * row's animPoint child to startPos and startScale. After commonDelay plus addOffset, it plays the
 * rows in groups of rowLimit, waiting between groups with a delay that is multiplied by
 * itemDelayReduc each time. Finally it unpauses GuideManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// UI 序列动画播放
/// </summary>
public class UIListAnim : MonoBehaviour {

    public float commonDelay;//出现的延迟时间
    public float itemDelay;//当前出现的延时时间
    public int performCount;//执行次数，仅仅针对左右两侧各色，这个值是左右两侧的数量同时播放
    public int rowLimit = 1;//执行一行有多少个
    public float itemDelayReduc = 1;//延迟时间
    public Vector3 startPos = Vector3.zero;
    public Vector3 startScale = Vector3.one;
    public Transform animPoint;
    public UIListAnim()
    {

    }

    
    /// <summary>
    /// 播放动画 addOffset额外的延迟
    /// </summary>
    /// <param name="addOffset"></param>
    public void StartAnim(float addOffset = 0)
    {
        ResetStatus();
        StartCoroutine(_PlayAnim(addOffset));
    }

    /// <summary>
    /// 重置列表状态
    /// </summary>
    void ResetStatus()
    {
        //将所有的列表调回到起始位置
        int childCount = transform.childCount;
        // performCount limits the leading children that take part only when it is between 1 and
        // the child count.
        if (performCount > 0 && performCount < childCount)
        {
            childCount = performCount;
        }
        for (int i = 0; i < childCount; ++i)
        {
            Transform row = transform.GetChild(i);
            // Stops at the first inactive row; each active row needs an Animation and a child
            // named like animPoint.
            if (row.gameObject.activeInHierarchy == false)
                break;
            row.GetComponentInChildren<Animation>().Stop();
            Transform item = row.Find(animPoint.name);
            item.localPosition = startPos;
            item.localScale = startScale;
        }
    }

    IEnumerator _PlayAnim(float addOffset)
    {
        yield return new WaitForSeconds(commonDelay+addOffset);
        List<Transform> childList = new List<Transform>();
        int childCount = this.transform.childCount;
        if (performCount > 0 && performCount < childCount)
        {
            childCount = performCount;
        }

        for (int i = 0; i < childCount; ++i)
        {
            childList.Add(this.transform.GetChild(i));
        }
        float delay = itemDelay;
        for (int i = 0; i < childList.Count; ++i)
        {
            Transform child = childList[i];
            if(child == null)
                break;

            if(child.GetComponentInChildren<Animation>() != null)
                child.GetComponentInChildren<Animation>().Play();
            // Example: with itemDelay 0.1, itemDelayReduc 0.8 and rowLimit 2, rows 0–1 play and
            // then it waits 0.1 s; rows 2–3 play and then it waits 0.08 s.
            if ((i + 1) % rowLimit == 0)
            {
                if(delay > 0)
                    yield return new WaitForSeconds(delay);
                delay*=itemDelayReduc;
            }
        }
        
        GuideManager.GetInstance().isPause = false;
    }
}
