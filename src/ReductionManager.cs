//主要是還原客戶端上一次的狀態
//1.還原導航退出時，回到上次導航的地區 
public class ReductionManager
{
    private static ReductionManager mInstance = null;

    private JsonValue mPath;

    private int mLastGuideId = -1;

    /// <summary>
    /// Private, so the single instance comes from GetInstance; creating it subscribes StartNewScene
    /// and Logout to the scene-load and logout events.
    /// </summary>
    private ReductionManager()
    {
        EventNotificationCenter.GetInstance().AddListener("scene_load_finish",StartNewScene);
        EventNotificationCenter.GetInstance().AddListener("logout", Logout);
    }

    public static ReductionManager GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new ReductionManager();
        }
        return mInstance;
    }

    public void OnTp()
    {
    }

    /// <summary>
    /// The path is kept only in memory; Logout and ClearPath set it back to null.
    /// </summary>
    public void SetReductNaviPath(JsonValue path)
    {
        mPath = path;
    }

    public void RecoveryUIContext()
    {
        UIManager.GetInstance().RecoveryMainSceneUI();
    }

    public void Logout()
    {
        ClearPath();
    }

    public void ClearPath()
    {
        mPath = null;
    }

    public void SetLastGuideId(int lastGuideId)
    {
        mLastGuideId = lastGuideId;
    }

    public int GetLastGuideId()
    {
        return mLastGuideId;
    }

    public bool IsLastGuideAvailable()
    {
        // Only positive ids count, so the initial -1 and 0 both mean no guide.
        return mLastGuideId > 0;
    }

    public void StartNewScene()
    {
        // Returns at once unless the current scene is MainScene, and also when no path is stored.
        if (HTSceneManager.GetInstance().GetCurrentScene().GetName()!="MainScene")
        {
            return;
        }

        if (mPath == null)
        {
            return;
        }
    }

}
