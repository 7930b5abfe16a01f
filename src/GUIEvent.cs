/*
 * Per-window event hub that maps an event name to callbacks keyed by listener ID, and invokes them
 * with the GameObject given to SetGameObject. Listeners register and unregister by name and ID,
 * RemoveAllListener drops everything, and TrigerEvent dispatches one named event. The constants
 * are the event names used with it.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 界面事件
/// </summary>
public class GUIEvent
{
    public const string POST_INIT		 = "PostInit";
    public const string POST_START		 = "PostStart";
    public const string NEXT_FRAME		 = "NextFrame";
	public const string ON_RESUME        = "OnResume";
    public const string END              = "End";
    public const string DESTROY_IMPL     = "DestroyImpl";
    public const string ON_PRE_PAGE      = "OnPrePage";
    public const string ON_NEXT_PAGE     = "OnNextPage";
    public const string ACTIVE_TAB       = "ActiveTab";          
    public const string INACTIVE_TAB     = "InActiveTab";
    public const string PRE_CHANGE_TAB = "preChangeTab";

    public delegate void FrameDelegate(GameObject go);

    // 接收事件的对象
    private GameObject go_ = null;

    // 以事件名称作key,Callback作为value
    // 允许在一个界面中接收相同的事件
    private Dictionary<string, Dictionary<string, GUIEvent.FrameDelegate>> eventCache_ = new Dictionary<string, Dictionary<string, GUIEvent.FrameDelegate>>();

    //-------------------------------------------------------------------------------
    /// <summary>
    /// 设置发送事件的对象
    /// </summary>
    /// <param name="go"></param>
    public void SetGameObject(GameObject go)
    {
        this.go_ = go;
    }

    //-------------------------------------------------------------------------------
    /// <summary>
    /// 添加事件监听者
    /// </summary>
    public void AddEventListener(string eventName, GUIEvent.FrameDelegate func, string ID)
    {
        if (string.IsNullOrEmpty(eventName))
            return;
        // The inner table is created on first use of a name; a second registration with the same
        // ID under that name is ignored, so the first callback is kept.
        if (!this.eventCache_.ContainsKey(eventName))
            this.eventCache_.Add(eventName, new Dictionary<string, GUIEvent.FrameDelegate>());
        if (this.eventCache_[eventName].ContainsKey(ID))
            return;
        this.eventCache_[eventName].Add(ID, func);
    }

    //-------------------------------------------------------------------------------
    /// <summary>
    /// 删除事件监听者
    /// </summary>
    public void RemoveEventListener(string eventName,string ID)
	{		    
	    // Removing an unknown name or ID does nothing.
	    if (string.IsNullOrEmpty(eventName))
            return;
        if (this.eventCache_.ContainsKey(eventName) && this.eventCache_[eventName].ContainsKey(ID))
        {
            this.eventCache_[eventName].Remove(ID);
        }		
	}

    //-------------------------------------------------------------------------------
    /// <summary>
    /// 删除所有事件
    /// </summary>
    public void RemoveAllListener()
    {
        this.eventCache_.Clear();
    }

    //-------------------------------------------------------------------------------
    /// <summary>
    /// 产生事件
    /// </summary>
    /// <param name="eventName"></param>
    public void TrigerEvent(string eventName)
	{
		// An unregistered name is a no-op; a null name throws from Dictionary.ContainsKey.
		if (this.eventCache_.ContainsKey(eventName))
		{		
			Dictionary<string, GUIEvent.FrameDelegate> dic_ = this.eventCache_[eventName];
            if (dic_ != null)
			{
                // Callbacks are copied to an array first, so one that adds or removes listeners
                // for this event cannot break the loop; a listener removed during dispatch still
                // runs this time.
                GUIEvent.FrameDelegate[] list_ = new GUIEvent.FrameDelegate[dic_.Values.Count];

				dic_.Values.CopyTo(list_, 0);
                foreach (GUIEvent.FrameDelegate c in list_)
				{
					// Each callback receives go_, which is null if SetGameObject was never called.
					c.Invoke(this.go_);
				}
			}
		}		
	}
}
