/*
 * A singleton MonoBehaviour that keeps the locally saved login session, the server list and a
 * daily timestamp file. Awake stores the instance and runs Init, which reads the "UserData" JSON
 * file or falls back to Setup defaults. Setters change only fields in memory: Save writes them all
 * back, and ClearSession and ClearBattleSession reset state and then save. The server list arrives
 * as JSON through SetServers and is indexed both by id and in received order. The current server
 * chosen through SetCurrentServer drives the region checks and clears battle data when the server
 * changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Text;

public class SessionManager : MonoBehaviour
{
    /// <summary>
    /// File key read by Init and written by Save.
    /// </summary>
    protected const string CONFIG_PATH = "UserData";
    /// <summary>
    /// Used as both the file name and the key inside that file.
    /// </summary>
    protected const string CONFIG_DAY_PATH = "DayTime";
    /// <summary>
    /// Key of the array of {key, value} objects that Save writes and Init reads back into
    /// loginAccounts_.
    /// </summary>
    private const string JSON_USER_ACCOUNTS = "userAccounts";
    protected static SessionManager instance_ = null;

    protected int lastAreaId_;
    protected string loginId_;
    protected string loginName_;
    protected string thirdId_;
    protected int accountType_;
    protected bool isFirstLogin_;
    protected long createTime_;
    protected long donateLogTime_;
    protected bool isMusicOn_;
    protected bool isSoundOn_;
    protected bool isShowBuildLine_;
    protected string macAddr_;
    protected int configVersion_;
    protected string placardMD5;
	/// <summary>
	/// Free-form JSON bag behind AddData and GetData. It is reset to an empty value by
	/// ClearBattleSession and when the current server switches to a different id.
	/// </summary>
	protected JsonValue data_;

    /// <summary>
    /// Both collections hold the same AreaServerInfo objects built by SetServers, and ClearServers
    /// empties both.
    /// </summary>
    private Dictionary<int, AreaServerInfo> servers_ = new Dictionary<int, AreaServerInfo>();
    private List<AreaServerInfo> linkedServers_ = new List<AreaServerInfo>();
    private AreaServerInfo currentServer_;
    private AreaServerInfo recentServerNow_;
    private string notice_;
    private bool isShouldLoadServer_;
    private bool isForQA_;
    /// <summary>
    /// Account type mapped to the account string, with at most one entry per type.
    /// </summary>
    private Dictionary<int, string> loginAccounts_ = new Dictionary<int, string>();
    private int serverVersionCode;
    protected int lastLoginDay;
    private bool showpatientBuyFirst;

    public string type;
    public string openId;
    public string openKey;
    public string pf;
    public string pfkey;
    public string orderNo;

    /// <summary>
    /// Reset to false on each Init and never saved.
    /// </summary>
    public bool IsAutoLogin
    {
        get;
        set;
    }

    /// <summary>
    /// Init runs here, so the saved session is loaded as soon as the component wakes.
    /// </summary>
    void Awake()
    {
        instance_ = this;
        Init();
    }

    public void Clear()
    {
        
    }

    /// <summary>
    /// When the file is missing or null, it turns music and sound on and uses Setup defaults.
    /// Otherwise it reads each field, where a missing accountType becomes 0, a missing thirdId
    /// becomes empty, music and sound default to on, and the build line defaults to off.
    /// </summary>
    protected void Init()
    {
        IsAutoLogin = false;
        JsonValue jsonObj = BJUtility.ReadJsonFromFile(CONFIG_PATH);
        if (JsonUtility.IsNull(jsonObj))
        {
            isMusicOn_ = true;
            isSoundOn_ = true;
            Setup();
            return;
        }
        lastAreaId_ = jsonObj.Get("lastAreaId").GetInt();
        loginId_ = jsonObj.Get("loginId").GetString();
        accountType_ = JsonUtility.GetInt(jsonObj, "accountType", 0);
        thirdId_ = JsonUtility.GetString(jsonObj, "thirdId", string.Empty);
        // 在获取不到thirID的情况下，如果游戏只配置了一种支付方式，这里需要注意拿到thirdID
        if (string.IsNullOrEmpty(thirdId_) && GamePlatform.GetInstance().IsSingleGamePlatform())
        {
            // The generated id and account type 105 replace the stored values only when no thirdId
            // was saved.
            QuickPlayerBuilder quickPlayerBuilder = new QuickPlayerBuilder();
            thirdId_ = quickPlayerBuilder.GetID();
            accountType_ = 105;
        }
        loginName_ = jsonObj.Get("loginName").GetString();
        createTime_ = jsonObj.Get("createTime").GetLong();
        donateLogTime_ = jsonObj.Get("donateLogTime").GetLong();
        macAddr_ = jsonObj.Get("macAddr").GetString();
        isMusicOn_ = JsonUtility.GetBoolean(jsonObj, "isMusicOn", true);
        SetSoundOn(JsonUtility.GetBoolean(jsonObj, "isSoundOn", true));
        isShowBuildLine_ = JsonUtility.GetBoolean(jsonObj, "isShowBuildLine", false);
        configVersion_ = jsonObj.Get("configVersion").GetInt();
        lastLoginDay = jsonObj.Get("lastLoginDay").GetInt();
        showpatientBuyFirst = jsonObj.Get("showpatientBuyFirst").GetBoolean();
        placardMD5 = jsonObj.Get("placardMD5").GetString();
        data_ = jsonObj.Get("data");
        // A missing "data" entry becomes an empty JsonValue, so AddData and GetData calls have an
        // object to work on.
        if (data_.IsNull())
        {
            data_ = new JsonValue();
        }
        // Each saved pair is re-added by type, so a repeated type keeps its last value.
        JsonValue userAccounts = jsonObj.Get(JSON_USER_ACCOUNTS);
        for (int i = 0; i < userAccounts.GetLength(); i++)
        {
            AddLoginAccount(userAccounts.Get(i).Get("value").GetString(), userAccounts.Get(i).Get("key").GetInt());
        }
    }

    /// <summary>
    /// Resets every persisted field except the music, sound and build-line settings. ClearSession
    /// therefore keeps those preferences.
    /// </summary>
    protected void Setup()
    {
        lastAreaId_ = 0;
        loginId_ = string.Empty;
        loginName_ = string.Empty;
        isFirstLogin_ = false;
        thirdId_ = string.Empty;
        accountType_ = 0;
        createTime_ = 0;
        donateLogTime_ = 0;
        macAddr_ = string.Empty;
        configVersion_ = 0;
        lastLoginDay = 0;
        showpatientBuyFirst = false;

        data_ = new JsonValue();
        loginAccounts_.Clear();
        placardMD5 = string.Empty;
        if (GamePlatform.GetInstance().IsSingleGamePlatform())
        {
            QuickPlayerBuilder quickPlayerBuilder = new QuickPlayerBuilder();
            thirdId_ = quickPlayerBuilder.GetID();
            accountType_ = 105;
        }
    }

    /// <summary>
    /// Writes every field that Init reads back, using the same keys. isFirstLogin_ is not written,
    /// so it lasts only for the running session.
    /// </summary>
    public void Save()
    {
        JsonValue jsonObj = new JsonValue();
        jsonObj.Add("lastAreaId", lastAreaId_);
        jsonObj.Add("loginId", loginId_);
        jsonObj.Add("loginName", loginName_);
        jsonObj.Add("macAddr", macAddr_);
        jsonObj.Add("thirdId", thirdId_);
        jsonObj.Add("accountType", accountType_);
        jsonObj.Add("createTime", createTime_);
        jsonObj.Add("donateLogTime", donateLogTime_);
        jsonObj.Add("isMusicOn", isMusicOn_);
        jsonObj.Add("isSoundOn", isSoundOn_);
        jsonObj.Add("isShowBuildLine", isShowBuildLine_);
        jsonObj.Add("data", data_);
        jsonObj.Add("configVersion", configVersion_);
        jsonObj.Add("lastLoginDay", lastLoginDay);
        jsonObj.Add("showpatientBuyFirst", showpatientBuyFirst);
        jsonObj.Add("placardMD5", placardMD5);

        if (data_ != null && !data_.IsNull())
        {
            JsonValue jsonObject = data_.Get("battle");
        }

        // Accounts are written as an array of {key, value} objects because the map's keys are
        // integers.
        JsonValue loginAccountJson = JsonValue.Array();
        foreach (KeyValuePair<int, string> kv in loginAccounts_)
        {
            JsonValue loginObj = JsonValue.Object();
			loginObj.Add("key", kv.Key);
            loginObj.Add("value", kv.Value);
            loginAccountJson.Add(loginObj);
        }
        jsonObj.Add(JSON_USER_ACCOUNTS, loginAccountJson);
        BJUtility.WriteJsonToFile(jsonObj, CONFIG_PATH);
    }

    /// <summary>
    /// Resets and then saves immediately, so the file matches the cleared state.
    /// </summary>
    public void ClearSession()
    {
        Setup();
        Save();
    }

    public void ClearBattleSession()
    {
        data_ = new JsonValue();
        Save();
    }

    public static SessionManager GetInstance()
    {
        return instance_;
    }

    #region 服务器

    /// <summary>
    /// TryGetValue leaves the result null when the id is not in the list, for example before
    /// SetServers runs or while lastAreaId_ is 0.
    /// </summary>
    public AreaServerInfo GetLastLoginServer()
    {
        AreaServerInfo lastServer;
        servers_.TryGetValue(lastAreaId_, out lastServer);
        return lastServer;
    }

    /// <summary>
    /// Returns the first server, in received order, whose GetIsAudit() is 0, or null if none is.
    /// </summary>
    public AreaServerInfo GetFirstServer()
    {
        if (linkedServers_.Count == 0)
        {
            return null;
        }
        for (int i = 0; i < linkedServers_.Count; i++)
        {
            if (linkedServers_[i].GetIsAudit() == 0)
                return linkedServers_[i];
        }
        return null;
    }

    public void ClearServers()
    {
        servers_.Clear();
        linkedServers_.Clear();
    }

    public bool HasServers()
    {
        return servers_.Count > 0;
    }

    public AreaServerInfo GetServer(int key)
    {
        AreaServerInfo server;
        servers_.TryGetValue(key, out server);
        return server;
    }

    /// <summary>
    /// A null payload leaves the current lists untouched. Otherwise both lists are rebuilt, and
    /// non-China servers are skipped when onlyDisplayChineseServer is set. A repeated id appears
    /// twice in the list, while the dictionary keeps the last one.
    /// </summary>
    public void SetServers(JsonValue jsonData)
    {
        if (jsonData.IsNull())
        {
            return;
        }
        ClearServers();
        for (int i = 0; i < jsonData.GetLength(); i++)
        {
            AreaServerInfo server = new AreaServerInfo();
            server.Init(jsonData.Get(i));
            if (PlatformMetaData.Instance.onlyDisplayChineseServer && !server.IsChinaServer())
            {
                continue;
            }
            linkedServers_.Add(server);
            servers_[server.GetID()] = server;
        }
    }

    /// <summary>
    /// Compares the server time "tc" with the time stored in the DayTime file. If at least one
    /// whole day has passed, it stores "tc" with Boo 1. If it is the same day and setBoo is true,
    /// it stores "tc" with Boo 0. Otherwise it writes nothing. With no file at all, it stores "tc"
    /// with Boo 1.
    /// </summary>
    public void SetDayTime(JsonValue jsonData, bool setBoo = false)
    {
        if (jsonData.IsNull())
        {
            return;
        }
        JsonValue dayTime = BJUtility.ReadJsonFromFile(CONFIG_DAY_PATH);
        if (null != dayTime)
        {
            DateTime dayStart = BJUtility.ConvertToTimeSec((jsonData.Get("tc")).ToString());
            DateTime dayEnd;
            if (!dayTime.Get(CONFIG_DAY_PATH).IsNull())
            {
                dayEnd = BJUtility.ConvertToTimeSec((dayTime.Get(CONFIG_DAY_PATH)).ToString());
            }
            else
            {
                dayEnd = BJUtility.ConvertToTimeSec("0");
            }
            TimeSpan ts = dayStart.Subtract(dayEnd);
            // TimeSpan.Days counts whole days and truncates, so a 30-hour gap gives 1 and a
            // 23-hour gap gives 0. An earlier "tc" gives a negative value and leads to no write.
            long day1 = ts.Days;
            if (day1 >= 1)
            {
                JsonValue dataDayJson = new JsonValue();
                dataDayJson.Add(CONFIG_DAY_PATH, jsonData.Get("tc"));
                dataDayJson.Add("Boo",1);
                BJUtility.WriteJsonToFile(dataDayJson, CONFIG_DAY_PATH);
            }
            else if (day1 == 0 && setBoo == true)
            {
                JsonValue dataDayJson = new JsonValue();
                dataDayJson.Add(CONFIG_DAY_PATH, jsonData.Get("tc"));
                dataDayJson.Add("Boo", 0);
                BJUtility.WriteJsonToFile(dataDayJson, CONFIG_DAY_PATH);
            }

        }
        else if (null == dayTime)
        {
            JsonValue dataDayJson = new JsonValue();
            dataDayJson.Add(CONFIG_DAY_PATH, jsonData.Get("tc"));
            dataDayJson.Add("Boo", 1);
            BJUtility.WriteJsonToFile(dataDayJson, CONFIG_DAY_PATH);
        }
    }

    /// <summary>
    /// Overwrites the stored time with 0 and sets Boo to 1, but only when the DayTime file already
    /// exists.
    /// </summary>
    public void SetDayTimeNull()
    {
        JsonValue dayTime = BJUtility.ReadJsonFromFile(CONFIG_DAY_PATH);
        if (null != dayTime)
        {
            JsonValue dataDayJson = new JsonValue();
            dataDayJson.Add(CONFIG_DAY_PATH, 0);
            dataDayJson.Add("Boo", 1);
            BJUtility.WriteJsonToFile(dataDayJson, CONFIG_DAY_PATH);
        }
    }

    public List<AreaServerInfo> GetServers()
    {
        return linkedServers_;
    }

    /// <summary>
    /// Passing null clears the current server and keeps the battle data. Switching from one server
    /// to a different id clears the battle data and saves. Setting a server when none was current
    /// keeps the data.
    /// </summary>
    public void SetCurrentServer(AreaServerInfo server)
    {
        if (server == null)
        {
            currentServer_ = server;
            return;
        }
        if (currentServer_ != null &&  currentServer_.GetID() != server.GetID())
        {
            ClearBattleSession();
        }
        BJDebug.Log("set the server name " + server.GetName());
        currentServer_ = server;
    }

    public string GetCurrentServerName()
    {
        if (currentServer_ == null)
        {
            // With no current server, the localized "null_server" text is returned instead of a
            // name.
            return LanguageManager.GetInstance().GetText("null_server");
        }
        return currentServer_.GetName();
    }

    public bool HasCurrentServer()
    {
        return null != currentServer_;
    }

    public AreaServerInfo GetCurrentServer()
    {
        return currentServer_;
    }

    public bool IsChinaServer()
    {
        AreaServerInfo server = GetCurrentServer();
        if (null == server)
        {
            return false;
        }
        return server.IsChinaServer();
    }

    public bool IsTWServer()
    {
        AreaServerInfo server = GetCurrentServer();
        if (null == server)
        {
            return false;
        }
        return server.IsTWServer();
    }

    public bool IsUSAServer()
    {
        AreaServerInfo server = GetCurrentServer();
        if (null == server)
        {
            return false;
        }
        return server.IsUSAServer();
    }

    /// <summary>
    /// Third-party pay is open unless the current server is the China, TW or USA one. With no
    /// current server all three checks are false, so this returns true.
    /// </summary>
    public bool IsOpenThirdPayServer()
    {
        if (IsChinaServer() || IsTWServer() || IsUSAServer())
        {
            return false;
        }
        return true;
    }

    public int GetCurrentServerId()
    {
        if (currentServer_ == null)
        {
            return 0;
        }
        return currentServer_.GetID();
    }

    public int GetCurrentOrder()
    {
        if (currentServer_ == null)
        {
            return 0;
        }
        return currentServer_.GetOrder();
    }

    public void SetNotice(string val)
    {
        notice_ = val;
    }

    public string GetNotice()
    {
        // The stored text is unescaped on every read, not when it is stored.
        return JsonUtility.UnEscapeJavascriptString(notice_);
    }

    #endregion

    public string GetLoginId()
    {
        return loginId_;
    }

    public string GetLoginName()
    {
        return loginName_;
    }

    public bool GetIsFirstLogin()
    {
        return isFirstLogin_;
    }

    public void SetPlacardMD5(string MD5)
    {
        placardMD5 = MD5;
    }

    public string GetPlacardMD5()
    {
        return placardMD5;
    }

    public long GetCreateTime()
    {
        return createTime_;
    }

    public long GetDonateLogTime()
    {
        return donateLogTime_;
    }

    public bool GetIsMusicOn()
    {
        return isMusicOn_;
    }

    public bool GetIsSoundOn()
    {
        return isSoundOn_;
    }

    public bool GetIsShowBuildLine()
    {
        return isShowBuildLine_;
    }

    public void SetLastAreaId(int val)
    {
        lastAreaId_ = val;
    }

    public int GetLastAreaId()
    {
        return lastAreaId_;
    }

    public bool HasLastAreaId()
    {
        // Ids of 0 or below count as no saved area, and Setup leaves the value at 0.
        return lastAreaId_ > 0;
    }

    public void SetLoginId(string loginId)
    {
        loginId_ = loginId;
    }

    public bool HasLoginId()
    {
        return !string.IsNullOrEmpty(loginId_);
    }

    public void SetLoginName(string loginName)
    {
        loginName_ = loginName;
    }

    public void SetIsFirstLogin(bool isFirstLogin)
    {
        isFirstLogin_ = isFirstLogin;
    }

    public void SetThirdId(string id)
    {
        thirdId_ = id;
    }

    public string GetThirdId()
    {
        return thirdId_;
    }

    public bool HasThirdId()
    {
        // A value made only of whitespace counts as no third-party id.
        return !string.IsNullOrEmpty(thirdId_) && !string.IsNullOrEmpty(thirdId_.Trim());
    }

    public void SetAccountType(int type)
    {
        accountType_ = type;
    }

    public int GetAccountType()
    {
        return accountType_;
    }

    public void SetCreateTime(long createTime)
    {
        createTime_ = createTime;
    }

    public void SetDonateLogTime(long donateLogTime)
    {
        donateLogTime_ = donateLogTime;
    }

    public void SetMusicOn(bool isMusicOn)
    {
        isMusicOn_ = isMusicOn;
    }

    public void SetSoundOn(bool isSoundOn)
    {
        isSoundOn_ = isSoundOn;
    }

    public void SetShowBuildLine(bool isShowBuildLine)
    {
        isShowBuildLine_ = isShowBuildLine;
    }

    public void SetMacAddr(string val)
    {
        macAddr_ = val;
    }

    public string GetMacAddr()
    {
        // When empty, the value is filled from ApplicationManager's unique id. It is written to
        // disk only on the next Save.
        if (string.IsNullOrEmpty(macAddr_))
        {
            macAddr_ = ApplicationManager.GetInstance().GetUniqueId();
        }
        return macAddr_;
    }

    public void SetShouldLoadServer(bool val)
    {
        isShouldLoadServer_ = val;
    }

    public bool IsShouldLoadServer()
    {
        return isShouldLoadServer_;
    }

    public bool IsForQA()
    {
        return isForQA_;
    }

    public void SetForQA(bool val)
    {
        isForQA_ = val;
    }

    /// <summary>
    /// Returns the larger of the app's own version code and the server-reported one. For example,
    /// 12 and 15 give 15.
    /// </summary>
    public int GetServerConfigVersion()
    {
        if(PlatformMetaData.Instance.versionCode > serverVersionCode)
        {
            return PlatformMetaData.Instance.versionCode;
        }
        return serverVersionCode;
    }

    public void SetServerConfigVersion(int versionCode)
    {
        serverVersionCode = versionCode;
    }

    public int GetConfigVersion()
    {
        return configVersion_;
    }

    public void SetConfigVersion(int configVersion)
    {
        configVersion_ = configVersion;
    }

    /// <summary>
    /// These overloads write into data_, which reaches disk only when Save runs.
    /// </summary>
    public void AddData(string key, int value)
    {
        data_.Add(key, value);
    }

    public void AddData(string key, long value)
    {
        data_.Add(key, value);
    }

    public void AddData(string key, string value)
    {
        data_.Add(key, value);
    }

    public void AddData(string key, JsonValue value)
    {
        data_.Add(key, value);
    }

    public string GetDataStr(string key)
    {
        return data_.Get(key).GetString();
    }

    public long GetDataLong(string key)
    {
        return data_.Get(key).GetLong();
    }

    public int GetDataInt(string key)
    {
        return data_.Get(key).GetInt();
    }

    public JsonValue GetDataJson(string key)
    {
        return data_.Get(key);
    }
    //更新account信息
    public void SetUserAccount(JsonValue jsonData)
    {
        if (!jsonData.Get("loginAccounts").IsNull())
        {
            loginAccounts_.Clear();
            JsonValue account = jsonData.Get("loginAccounts");
            for (int i = 0; i < account.GetLength();i++)
            {
                JsonValue tmp = account.Get(i);
                loginAccounts_[tmp.Get("accountType").GetInt()] = tmp.Get("account").GetString();
            }
        }
    }

    public int GetLoginAccountNumber()
    {
        return loginAccounts_.Count;
    }

    public bool HasLoginAccount(string account, int accountType)
    {
        // A type with no entry yields the empty string, so an account of "" matches it.
        string accountTmp = GetLoginAccount(accountType);
        return accountTmp.Equals(account);
    }
    public string GetLoginAccount(int accountType)
    {
        string account = string.Empty;
        // A failed TryGetValue sets the out value to null, so the empty string is assigned again
        // to keep the result non-null.
        if (!loginAccounts_.TryGetValue(accountType, out account))
        {
            account = string.Empty;
        }
        return account;
    }

    public void AddLoginAccount(string account, int accountType)
    {
        // Overwrites any account already stored for this type.
        loginAccounts_[accountType] = account;
    }

    public int GetLastLoginDay()
    {
        return lastLoginDay;
    }

    public void SetLastLoginDay(int day_)
    {
        lastLoginDay = day_;
    }

    public bool GetShowpatientBuyFirst()
    {
        return showpatientBuyFirst;
    }

    public void SetShowpatientBuyFirst(bool showpatientBuy)
    {
        showpatientBuyFirst = showpatientBuy;
    }
}
