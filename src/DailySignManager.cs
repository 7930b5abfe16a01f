/*
 * Singleton that loads the sign-in calendar config, grouped by month, and keeps the player's
 * sign-in state. Init loads the config and subscribes NetInit to "fetch_player_info".
 * DailySignItem also calls SetSignData after a sign-in, and SetSignData broadcasts the new count.
 */
using System.Collections;
using System.Collections.Generic;

public class DailySignManager : BaseManager, IBaseManager
{
    private const string DAILY_SIGN_CONFIG = "GameConfigSignIn";

    /// <summary>
    /// Maps a month number to that month's day configs, kept in file order.
    /// </summary>
    private Dictionary<int, List<DailySignConfig>> mDailySignConfigDic = new Dictionary<int,List<DailySignConfig>>();

    private static DailySignManager instance_;

    public bool isSigned
    {
        get;
        private set;
    }

    public int signInCount
    {
        get;
        private set;
    }

    public static DailySignManager GetInstance()
    {
        if (instance_ == null)
        {
            instance_ = new DailySignManager();
        }
        return instance_;
    }

    public override IEnumerator Init()
    {
        InitConfig();
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", NetInit);
        yield return 1;
    }

    public override void Clear()
    {
        mDailySignConfigDic.Clear();
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", NetInit);
    }

    public override void ClearData()
    {
        
    }

    void InitConfig()
    {
        mDailySignConfigDic.Clear();
        JsonValue json = BJUtility.LoadJsonConfig(DAILY_SIGN_CONFIG);
        if (json == null || json.IsNull())
        {
            return;
        }
        json = json.Get("root");
        // Entries sit in a "root" array; each one is added to its month's list, and the list is
        // created the first time a month appears.
        for (int i = 0, imax = json.GetLength(); i < imax; i++)
        {
            DailySignConfig config = new DailySignConfig(json.Get(i));
            if (mDailySignConfigDic.ContainsKey(config.month))
            {
                mDailySignConfigDic[config.month].Add(config);
            }
            else
            {
                List<DailySignConfig> tempList = new List<DailySignConfig>();
                tempList.Add(config);
                mDailySignConfigDic[config.month] = tempList;
            }
        }
    }

    public void NetInit(JsonValue json)
    {
        SetSignData(json);
    }

    public List<DailySignConfig> GetDailySignConfigByMonth(int month)
    {
        // Indexes the dictionary directly, so a month with no config entries throws
        // KeyNotFoundException.
        return mDailySignConfigDic[month];
    }

    public void SetSignData(JsonValue json)
    {
        // Any nonzero isSigned value counts as signed.
        isSigned = json.Get("isSigned").GetInt() == 0 ? false : true;
        signInCount = json.Get("signInCount").GetInt();
        EventNotificationCenter.GetInstance().Broadcast<int>("daily_sign_count_change", signInCount);
        // The brand object is refreshed only when an instance exists.
        if (QuavaNix.Brand.instance != null)
        {
            QuavaNix.Brand.instance.Refresh(isSigned);
        }
    }
}
