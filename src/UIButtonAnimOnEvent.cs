/*
 * Holds back the target's UIEventListener.onClick: HandleEvent stores and clears it, and
 * TriggerEventAfterAnim invokes it once with the target object and restores it.
 */
using UnityEngine;
using QuavaNix;

public class UIButtonAnimOnEvent:UIButtonAnim
{
    UIEventListener.VoidDelegate  mClickDel;
    void Start()
    {
        Init();
    }

    void OnClick()
    {   
        Click();
    }

    protected override void HandleEvent()
    {
        if(target.GetComponent<UIEventListener>() != null && target.GetComponent<UIEventListener>().onClick != null)
        {
            mClickDel = target.GetComponent<UIEventListener>().onClick;
            UIEventListener.Get(target.gameObject).onClick = null;
        }
    }

    protected override void TriggerEventAfterAnim()
    {

        if(mClickDel != null)
        {
            mClickDel(target.gameObject);
            UIEventListener.Get(target.gameObject).onClick = mClickDel;
             // Clearing the cache makes a repeated trigger without a new HandleEvent do nothing.
             mClickDel = null;
        }
    }
}
