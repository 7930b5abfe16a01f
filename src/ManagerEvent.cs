/// <summary>
/// Manager事件
/// </summary>
public class ManagerEvent{
    /// <summary>
    /// Each constant is a plain string key; two constants with the same text could not be told
    /// apart, so every value must stay unique.
    /// </summary>
    public const string GUIDE_MANAGER_INIT = "Guide_Manager_Init"; //【已废弃】
    
    /// <summary>
    /// Uses different text from GUIDE_MANAGER_INIT, so both keys can be registered side by side.
    /// </summary>
    public const string GUIDE_MANAGER_INIT2 = "Guide_Manager_Init2"; //【使用中】
    
    public const string ACTIVITY_MANAGER_FIRST_PAY = "Activity_Manager_First_pay";
    
    public const string MANAGER_INIT = "Manager_Init";
	
	/// <summary>
	/// Paired with MANAGER_INIT as the opposite event for the same managers.
	/// </summary>
	public const string MANAGER_CLEAR = "Manager_Clear";
    
    public const string MANAGER_ALL_INIT_COMPLETE = "Manager_All_Init_Complete";

    public const string NAVIGATION_DATA_MANAGER_EVENT = "NavigationDataEvent";

    public const string NAVIGATION_DATA_EVENT="NavigationDataStoryEnoughEvent";
    public const string MANAGER_TIP_EVENT = "Manager_Tip_Event";//谨慎引用，不会堆栈。

}
