/*
 * Holds back a target UIButton's onClick delegates and fires them later: HandleEvent moves them
 * into mClickDels and empties the button's list, and TriggerEventAfterAnim executes them once and
 * puts them back on the button.
 */
using UnityEngine;
using System.Collections.Generic;
using QuavaNix;

public class UIButtonAnimOnClick:UIButtonAnim
{
    private List<EventDelegate> mClickDels = new List<EventDelegate>();
    void Start()
    {
        Init();
    }

    /// <summary>
    /// NGUI sends the OnClick message to the clicked object; the work is passed on to the inherited
    /// Click.
    /// </summary>
    void OnClick()
    {   
        Click();
    }

    protected override void HandleEvent()
    {
        if(target.GetComponent<UIButton>() == null)
        {
            return;
        }
        // A second HandleEvent before the trigger finds the button's list already empty, so no
        // delegate is captured twice.
        if(target.GetComponent<UIButton>().onClick.Count > 0)
        {
            foreach(var del in target.GetComponent<UIButton>().onClick)
            {
                mClickDels.Add(del);
            }
            target.GetComponent<UIButton>().onClick.Clear();
        }
    }

    protected override void TriggerEventAfterAnim()
    {
        if(target.GetComponent<UIButton>() == null)
        {
            return;
        }
        if(mClickDels.Count > 0)
        {
            EventDelegate.Execute(mClickDels);
            foreach(var del in mClickDels)
            {
                target.GetComponent<UIButton>().onClick.Add(del);
            }
            mClickDels.Clear();
        }
    }
}
