/*
 * A singleton MonoBehaviour that holds the player's profile and the per-level table, and works out
 * the current level from the experience count. Awake stores the instance and subscribes three
 * events, and Init subscribes them again and loads the level table through ConfigInit. A
 * "fetch_player_info" event fills the profile fields from server JSON through NetLoadInfo and
 * RefreshData. An "exp_changed" event recomputes level_ from KnapsackManager's Exp item count.
 * Nearly every per-level getter reads _playerLevelDic at level_, so ConfigInit must run before
 * them: some return 0 on a missing level, others throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.UI;

public class PlayerInfo : MonoBehaviour , IBaseManager
{
    /// <summary>
    /// Name of the level table passed to BJUtility.LoadJsonConfig in ConfigInit.
    /// </summary>
    private const string LEVEL_CONFIG = "GameConfigPlayerLevel";
    /// <summary>
    /// Set by each Awake, so the most recently awakened component is the one GetInstance returns.
    /// </summary>
    protected static PlayerInfo instance_ = null;
    protected string gpId_ = string.Empty;
    protected string name_;
    protected int vipLevel_;
    /// <summary>
    /// Starts at 1. CheckLevelByTotalExp starts its upward scan from this value unless fromZero is
    /// set.
    /// </summary>
    protected int level_ = 1;
    /// <summary>
    /// The highest level key seen by ConfigInit. It stays 1 if the table is empty, and ConfigClear
    /// does not reset it.
    /// </summary>
    protected int maxLevel_ = 1;
    protected string icon_;
    protected long createTime_;
    protected int builderCount_;
    protected int likeCount_;
    protected int likedHospitalCount_;
    /// <summary>
    /// Ids read from the server's "plotsInfo" array. NetLoadInfo replaces the list, and UnlockId
    /// appends to it. GetUnlockArea returns this same list object, so callers see later appends.
    /// </summary>
    protected List<int> slotsInfo_ = new List<int>();
    protected int replaceEquipAttrFreeCounts_;  //每日免费刷新属性次数,客户端暂不进行扣取
    protected int letterOfThanksCount;
    protected bool canOpenTapPraise;
    public int examinerCount;
    /// <summary>
    /// Level number mapped to that level's config row. Later rows with the same level overwrite
    /// earlier ones.
    /// </summary>
    private Dictionary<int, PlayerLevelConfig> _playerLevelDic = new Dictionary<int, PlayerLevelConfig>();
    private void Awake()
    {
        instance_ = this;
        // Each handler is removed before it is added, here and again in Init. As long as
        // RemoveListener drops a matching handler, calling both leaves each handler registered
        // once.
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", NetLoadInfo);
        EventNotificationCenter.GetInstance().RemoveListener("exp_changed", OnExpChange);
        EventNotificationCenter.GetInstance().RemoveListener<int>("add_builder", OnAddBuilder);

        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", NetLoadInfo);
        EventNotificationCenter.GetInstance().AddListener("exp_changed", OnExpChange);
        EventNotificationCenter.GetInstance().AddListener<int>("add_builder", OnAddBuilder);
    }

    public static PlayerInfo GetInstance()
    {
        return instance_;
    }
    /// <summary>
    /// Resets only the id and the reset-check flag that RefreshData turns on. The name, level and
    /// counters keep their values.
    /// </summary>
    public void Clear()
    {
        gpId_ = string.Empty;
        GameManager.GetInstance().isStartResetCheck = false;
    }

    /// <summary>
    /// Coroutine that subscribes the handlers again, then loads the level table and yields once.
    /// Level lookups work only after this has run.
    /// </summary>
    public IEnumerator Init()
    {   
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", NetLoadInfo);
        EventNotificationCenter.GetInstance().RemoveListener("exp_changed", OnExpChange);
        EventNotificationCenter.GetInstance().RemoveListener<int>("add_builder", OnAddBuilder);

        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", NetLoadInfo);
        EventNotificationCenter.GetInstance().AddListener("exp_changed", OnExpChange);
        EventNotificationCenter.GetInstance().AddListener<int>("add_builder", OnAddBuilder);

        ConfigInit();

        yield return 1;
    }

    /// <summary>
    /// Only the add_builder handler is removed when the component is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        EventNotificationCenter.GetInstance().RemoveListener<int>("add_builder", OnAddBuilder);
    }

    /// <summary>
    /// Calls RefreshData first for the identity and reset-time fields, then copies the counters. It
    /// hands the same JSON on to SocialManager last.
    /// </summary>
    protected virtual void NetLoadInfo(JsonValue userJson)
    {
        RefreshData(userJson);
        vipLevel_ = userJson.Get("vipLevel").GetInt();
        replaceEquipAttrFreeCounts_ = userJson.Get("refreshedEquipAttrFreeCount").GetInt();
        builderCount_ = userJson.Get("builderCount").GetInt();
        likeCount_ = userJson.Get("likeCount").GetInt();
        likedHospitalCount_ = userJson.Get("likedHospitalCount").GetInt();
        // A fresh list each time, so ids added earlier through UnlockId are dropped unless the
        // server sends them again.
        slotsInfo_ = new List<int>();
        // When "plotsInfo" is absent or null, the list stays empty.
        if (!userJson.Get("plotsInfo").IsNull())
        {
            for (int i = 0; i < userJson.Get("plotsInfo").GetLength(); i++)
            {
                slotsInfo_.Add(userJson.Get("plotsInfo").Get(i).GetInt());
            }
        }
        letterOfThanksCount = userJson.Get("letterOfThanksCount").GetInt();
        // The flag is true only when the server reports markTimes as 0.
        canOpenTapPraise = userJson.Get("markTimes").GetInt() == 0;
        examinerCount = userJson.Get("examinerCount").GetInt();
        SocialManager.GetInstance().NetLoadInfo(userJson);
    }
    /// <summary>
    /// Copies the identity fields and the creation time, and passes the creation time on to
    /// SessionManager. It also sets GameManager's next reset time and turns on its reset check,
    /// which Clear turns off again.
    /// </summary>
    public void RefreshData(JsonValue userJson)
    {
        gpId_ = userJson.Get("gpId").GetString();
        name_ = userJson.Get("name").GetString();
        icon_ = userJson.Get("icon").GetString();
        createTime_ = userJson.Get("createdAt").GetLong();
        SessionManager.GetInstance().SetCreateTime(createTime_);
        GameManager.GetInstance().nextResetTime = userJson.Get("nextResetTime").GetInt();
        GameManager.GetInstance().isStartResetCheck = true;
    }

    /// <summary>
    /// Appends without checking for duplicates.
    /// </summary>
    public void UnlockId(int id)
    {
        slotsInfo_.Add(id);
    }
    public List<int> GetUnlockArea()
    {
        return slotsInfo_;
    }

    public int GetLetterOfThanksCount()
    {
        return letterOfThanksCount;
    }
    public void AddLetterOfThanksCount()
    {
        letterOfThanksCount++;
    }
    public void SetLetterOfThanksCount(int count)
    {
        letterOfThanksCount = count;
    }
    /// <summary>
    /// Recomputes the level from the total Exp count, starting the scan at the current level. On a
    /// change it reports the new level to MainLineManager and broadcasts "upgrade_level" and
    /// "exp_changed".
    /// </summary>
    public void OnExpChange()
    {
        int old = level_;
        level_ = CheckLevelByTotalExp(KnapsackManager.GetInstance().GetItemNum(KnapsackType.Exp));
        if (old != level_)
        {
            MainLineManager.GetInstance().AddMainLineValue(13, level_);
            EventNotificationCenter.GetInstance().Broadcast("upgrade_level");
            // This is the event this handler listens to, so it runs again at once. On that second
            // pass the level already matches, nothing is broadcast, and the loop ends after one
            // round.
            EventNotificationCenter.GetInstance().Broadcast("exp_changed");
        }
    }


    private void OnNewDay()
    {
        // Zeroes the daily free-refresh counter.
        replaceEquipAttrFreeCounts_ = 0;
    }

    private void OnAddBuilder(int num)
    {
        builderCount_ = num;
    }

    /// <summary>
    /// Turns each entry of the config's "root" array into a PlayerLevelConfig keyed by its level,
    /// and tracks the largest level. If the config is missing or null it returns early, leaving the
    /// table as it was.
    /// </summary>
    public void ConfigInit()
    {
        JsonValue json = BJUtility.LoadJsonConfig(LEVEL_CONFIG);
        if (null == json || json.IsNull())
        {
            return;
        }
        json = json.Get("root");
        for (int i = 0; i < json.GetLength(); i++)
        {
            JsonValue itemJson = json.Get(i);
            PlayerLevelConfig levelConf = new PlayerLevelConfig(itemJson);
            if (levelConf.level > maxLevel_)
            {
                maxLevel_ = levelConf.level;
            }
            _playerLevelDic[levelConf.level] = levelConf;
        }

        // RefreshCurrentExp runs only after every row is in the dictionary.
        foreach(PlayerLevelConfig level in _playerLevelDic.Values)
        {
            level.RefreshCurrentExp();
        }
    }

    public void ConfigClear()
    {
        _playerLevelDic.Clear();
    }

    public void ClearData()
    {
        level_ = 1;
    }

    public int GetTotalExpByLevel(int level)
    {
        if (!_playerLevelDic.ContainsKey(level))
        {
            return 0;
        }
        return _playerLevelDic[level].totalExp;
    }

    /// <summary>
    /// Walks up from the start level while the exp reaches each level's total, then returns the
    /// last level reached. For example, with totals 0, 100 and 250 for levels 1 to 3 and exp 120,
    /// it passes level 1 and level 2, stops at level 3 and returns 2. If exp is below the start
    /// level's own total, or that level has no row, it returns the start level minus one, which is
    /// 0 for an empty table.
    /// </summary>
    public int CheckLevelByTotalExp(int exp, bool fromZero = false)
    {
        int currentLevel = fromZero ? 1 : level_;
        int checkLevel = currentLevel;
        while (true)
        {
            // Running past the highest configured level stops the scan, so the result is capped at
            // the top row.
            if (!_playerLevelDic.ContainsKey(checkLevel))
            {
                return checkLevel - 1;
            }
            if (exp - _playerLevelDic[checkLevel].totalExp < 0)
            {
                return checkLevel - 1;
            }
            checkLevel++;
        }
    }

    /// <summary>
    /// Exp earned inside the current level is counted from the total of the current level. A level
    /// with no config returns 0.
    /// </summary>
    public int GetCurExp()
    {
        if (!_playerLevelDic.ContainsKey(level_))
        {
            return 0;
        }
        int exp = KnapsackManager.GetInstance().GetItemNum(KnapsackType.Exp);
        int expSub = _playerLevelDic[level_].totalExp;
        return exp - expSub;
    }

    /// <summary>
    /// Width of the current level in exp, taken as the next level's total minus this level's total.
    /// With totals 100 and 250 at level 2, that is 150. At the top level there is no next row, so
    /// it returns 0.
    /// </summary>
    public int GetCurTotalExp()
    {
        if (!_playerLevelDic.ContainsKey(level_ + 1))
        {
            return 0;
        }
        return _playerLevelDic[level_ + 1].totalExp - _playerLevelDic[level_].totalExp;
    }

    public int GetCurrentPatientSpaceTime()
    {
        if (!_playerLevelDic.ContainsKey(level_))
        {
            return 0;
        }
        return _playerLevelDic[level_].patientSpace;
    }

    public int GetCurrentMaxPatientNum()
    {
        if (!_playerLevelDic.ContainsKey(level_))
        {
            return 0;
        }
        return _playerLevelDic[level_].maxPatientNum;
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException when level_ has no row. This and the
    /// following indexer-based getters do not fall back to 0 the way GetCurrentMaxPatientNum does.
    /// </summary>
    public int GetCurrentPatientNumLimit()
    {
        return _playerLevelDic[level_].patientUpperLimit;
    }

    public int GetCurrentWorkerReward()
    {
        return _playerLevelDic[level_].workerReward;
    }

    public int GetBuilderCount()
    {
        return builderCount_;
    }

    /// <summary>
    /// As GetCurExp, but it throws if level_ has no config.
    /// </summary>
    public int GetCurrentStepExp()
    {
        return KnapsackManager.GetInstance().GetItemNum(KnapsackType.Exp) - _playerLevelDic[level_].totalExp;
    }

    public int GetCurrentMaxWorkerNum()
    {
        return _playerLevelDic[level_].maxWorkerNum;
    }
    
    public PlayerLevelConfig GetCurrentLevelConfig()
    {
        return _playerLevelDic[level_];
    }

    public PlayerLevelConfig GetLevelConfigByLevel(int level)
    {
        return _playerLevelDic[level];
    }

    public RewardInfo GetCurrentThankInfo()
    {
        return _playerLevelDic[level_].thankReward;
    }
    /// <summary>
    /// True when no row exists for the next level, which also holds for an empty table.
    /// </summary>
    public bool IsLevelMax()
    {
        return !_playerLevelDic.ContainsKey(level_ + 1);
    }
    
    public bool IsLikedHospitalCountMax()
    {
        // Compared against the daily like cap in GlobalConfig.
        return likedHospitalCount_ >= GlobalConfig.GetInstance().maxDailyLikeCount;
    }

    #region Get & Set

    public string GetGpId()
    {
        return gpId_;
    }

    public long GetCreateTime()
    {
        return createTime_;
    }

    public int GetLikeCount()
    {
        return likeCount_;
    }

    public int GetLikedHospitalCount()
    {
        return likedHospitalCount_;
    }

    public void SetLikedHospitalCount(int value)
    {
        likedHospitalCount_ = value;
    }

    public void SetCreateTime(long createTime)
    {
        createTime_ = createTime;
    }

    /// <summary>
    /// Any name containing a hyphen comes back empty.
    /// </summary>
    public string GetName()
    {
        if (name_.Contains ("-")) {
            return string.Empty;
        }
        return name_;
    }

    public int GetReplaceEquipAttrFreeCounts()
    {
        return replaceEquipAttrFreeCounts_;
    }

    public void setReplaceEquipAttrFreeCounts(int counts)
    {
        replaceEquipAttrFreeCounts_ = counts;
    }

    public void SetName(string newName)
    {
        // Also rewrites the bound name label, if one is set.
        name_ = newName;
        RefreshNameLab();
    }

    public int GetLevel()
    {
        return level_;
    }

    public int GetMaxLevel()
    {
        return maxLevel_;
    }

    public int GetVipLevel()
    {
        return vipLevel_;
    }

    public void SetVipLv(int vipLv)
    {
        vipLevel_ = vipLv;
    }

    public string GetIcon()
    {
        return icon_;
    }

    public void SetIcon(string newIcon)
    {
        icon_ = newIcon;
    }

    public void SetGpId(string newGpId)
    {
        gpId_ = newGpId;
    }

    public bool GetCanOpenTapPraise()
    {
        return canOpenTapPraise;
    }

    public void SetCanOpenTapPraise(bool b)
    {
        canOpenTapPraise = b;
    }
    #endregion

    #region SetNameHud
    /// <summary>
    /// Label bound by SetNameLab. Until it is set, RefreshNameLab does nothing.
    /// </summary>
    private Text mName;
    public void SetNameLab(Text label,string content = "")
    {
        mName = label;
        RefreshNameLab(content);
    }

    /// <summary>
    /// With content given, it shows an empty string when the id equals GetName() and the content
    /// otherwise. For example, a name "abc" equal to the id hides the content. Without content it
    /// shows GetName(), which is empty for hyphenated names.
    /// </summary>
    public void RefreshNameLab(string content = "" )
    {
        if (mName == null)
            return;
        if (!string.IsNullOrEmpty(content)) {
            mName.text = (GetGpId() == GetName())?string.Empty:content;
        }else
            mName.text = GetName();
    }
    #endregion
}
