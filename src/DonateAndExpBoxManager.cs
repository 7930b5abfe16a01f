/*
 * Keeps the client's copy of two idle production boxes, one holding coins and one holding
 * experience, and recomputes their stored amounts from elapsed time. Init loads per-level config
 * rows into two tables split by type, and registers for the fetched player info. Each server
 * payload then resets a box's level, stored amount and last-produce time through the Update
 * methods. The Calculate methods are called from outside on a timer: they add the whole production
 * units earned since the last produce time, cap the result at the level's limit and broadcast it.
 * The "donate_value" and "exp_box_value" broadcasts are how panels learn of every change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class DonateExpManager : BaseManager, IBaseManager
{

    const string CONFIG_FILE_NAME = "GameConfigDonateBox";


    /// <summary>
    /// Config rows keyed by box level. If the file repeats a level, the row read last wins.
    /// </summary>
    private Dictionary<int, DonateExpConfig> _donateBoxConfig = new Dictionary<int, DonateExpConfig>();
    private Dictionary<int, DonateExpConfig> _expBoxConfig = new Dictionary<int, DonateExpConfig>();

    #region
    //exp box info
    private int _curExpTotalNum;
    private int _curExpBoxLevel;
    /// <summary>
    /// Amount the server reported at _lastProduceExpTime. CalculateExpBox adds accrual to this base
    /// and writes the sum to _curExpTotalNum, so the base itself changes only when the server sends
    /// new data.
    /// </summary>
    private int _curExpBoxExtra;
    private long _lastProduceExpTime;

    //donate box info
    private int _curDonateLevel;
    private int _curDonateTotalNum;
    /// <summary>
    /// Base for CalculateDonate, with the same role as _curExpBoxExtra for the exp box.
    /// </summary>
    private int _curDonateExtra;
    private long _lastProduceCoinTime;
    #endregion

    //steal money
    private long _nextStealTime;

    public DonateExpManager()
    {
    }


    protected static DonateExpManager instance;

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <returns>The instance.</returns>
	public static DonateExpManager GetInstance()
    {
        // Built lazily. Clear nulls the field, so the next call builds a fresh object with empty
        // tables.
        if (instance == null)
        {
            instance = new DonateExpManager();
        }
        return instance;
    }

    public void InitNetData()
    {
        // Removing before adding stops a repeated InitNetData from registering NetLoadInfo twice.
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", NetLoadInfo);
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", NetLoadInfo);
    }


    private void NetLoadInfo(JsonValue userJson)
    {
        JsonValue value = userJson.Get("donateCoinBoxInfo");
        UpdateDonateData(value);

        value = userJson.Get("donateExpBoxInfo");
        UpdateExpBoxData(value);
    }

    //update local data when the server refresh the data
    public void UpdateDonateData(JsonValue json)
    {
        _curDonateLevel = json.Get("level").GetInt();
        _curDonateTotalNum = json.Get("produceCoin").GetInt();
        // Total and base both start from the same server count, and later calculations add onto
        // the base.
        _curDonateExtra = json.Get("produceCoin").GetInt();
        _lastProduceCoinTime = json.Get("lastProduceCoinTime").GetLong();
        _nextStealTime = json.Get("nextStealTime").GetLong();

        // Listeners get the server value at once, without waiting for the next timed
        // recalculation.
        EventNotificationCenter.GetInstance().Broadcast<int>("donate_value", _curDonateTotalNum);
    }

    public void UpdateExpBoxData(JsonValue json)
    {
        _curExpBoxLevel = json.Get("level").GetInt();
        _curExpTotalNum = json.Get("produceExp").GetInt();
        _curExpBoxExtra = json.Get("produceExp").GetInt();
        _lastProduceExpTime = json.Get("lastProduceExpTime").GetLong();

        EventNotificationCenter.GetInstance().Broadcast<int>("exp_box_value", _curExpTotalNum);
    }

    public void CalculateDonate()
    {
        DonateExpConfig config = GetDonateBoxConfig(_curDonateLevel);
        // With no config for this level, for example when the file failed to load, the total is
        // left as it was and nothing is broadcast.
        if (config == null) return;
        long cacBase = GameManager.GetInstance().GetCurrentTime() - _lastProduceCoinTime;
        // Integer division keeps only whole units. Example: elapsed 125, produceUnit 60,
        // produceSpeed 5 gives 2 units, so 10 produced; the leftover 5 counts only once a unit
        // completes.
        int cacNum = Mathf.FloorToInt(cacBase / config.produceUnit) * config.produceSpeed;
        // Example: base 95, produced 10, limit 100; 105 exceeds the limit, so the total becomes
        // 100. A base already over the limit is also clamped down to it.
        if (cacNum + _curDonateExtra > config.produceLimit)
        {
            _curDonateTotalNum = config.produceLimit;
        }
        else
        {
            _curDonateTotalNum = _curDonateExtra + cacNum;
        }
        EventNotificationCenter.GetInstance().Broadcast<int>("donate_value", _curDonateTotalNum);

    }

    public void CalculateExpBox()
    {
        // Same computation as CalculateDonate, applied to the exp box fields and config table.
        DonateExpConfig config = GetExpBoxConfig(_curExpBoxLevel);
        if (config == null) return;
        long cacBase = GameManager.GetInstance().GetCurrentTime() - _lastProduceExpTime;
        int cacNum = Mathf.FloorToInt(cacBase / config.produceUnit) * config.produceSpeed;
        if (cacNum + _curExpBoxExtra > config.produceLimit)
        {
            _curExpTotalNum = config.produceLimit;
        }
        else
        {
            _curExpTotalNum = _curExpBoxExtra + cacNum;
        }
        EventNotificationCenter.GetInstance().Broadcast<int>("exp_box_value", _curExpTotalNum);

    }

    public override IEnumerator Init()
    {
        // The boxes' state arrives with the player's data, as every manager's does.
        InitNetData();
        // If the file can't be loaded, both tables stay empty and every config lookup returns
        // null.
        var json = BJUtility.LoadJsonConfig(CONFIG_FILE_NAME);
        if (json == null || json.IsNull())
        {
            yield break;
        }

        json = json.Get("root");
        for (int i = 0; i < json.GetLength(); i++)
        {
            var subjson = json.Get(i);
            DonateExpConfig data = new DonateExpConfig(subjson);
            // Type 1 rows go to the coin box and type 2 rows to the exp box; any other type is
            // ignored.
            if (data.type == 1)
            {
                _donateBoxConfig[data.level] = data;
            }
            else if (data.type == 2)
            {
                _expBoxConfig[data.level] = data;
            }
        }

        yield return 0;
    }

    #region ExpBox

    public DonateExpConfig GetExpBoxConfig(int level)
    {
        if (_expBoxConfig.ContainsKey(level))
        {
            return _expBoxConfig[level];
        }

        // Logs and returns null. Callers that read produceLimit directly need the level to be
        // present.
        BJDebug.Log("the config'file don't have the key contain!");
        return null;
    }

    public int GetCurExpBoxExps()
    {
        return _curExpTotalNum;
    }

    public int GetCurExpBoxLevel()
    {
        return _curExpBoxLevel;
    }

    #endregion

    #region DonateBox

    public DonateExpConfig GetDonateBoxConfig(int level)
    {
        if (_donateBoxConfig.ContainsKey(level))
        {
            return _donateBoxConfig[level];
        }

        BJDebug.Log("the config'file don't have the key contain!");
        return null;
    }

    public int GetCurDonateLevel()
    {
        return _curDonateLevel;
    }

    public int GetCurDonateExps()
    {
        return _curDonateTotalNum;
    }

    #endregion

    /// <summary>
    /// Drops the singleton so the next GetInstance starts fresh; the config tables stay empty until
    /// Init runs again.
    /// </summary>
    public override void Clear()
    {
        instance = null;
        _expBoxConfig.Clear();
        _donateBoxConfig.Clear();
    }

    public override void ClearData()
    {
    }
}
/// <summary>
/// One steal record: when it happened, its type and the StealInfo. It is built either from server
/// JSON or from separate parts.
/// </summary>
public class DonateMsgRecordItem
{
    public long stealTime { get; private set; }

    public int type { get; private set; }

    public StealInfo stealInfo { get; private set; }

    public DonateMsgRecordItem(JsonValue json)
    {
        stealTime = json.Get("stealTime").GetLong();
        type = json.Get("type").GetInt();
        stealInfo = new StealInfo(json.Get("stealInfo"));
    }


    public DonateMsgRecordItem(long stealTimeTemp,int typeTemp, string gpIdTemp, string nameTemp, RewardInfo rewardInfoTemp)
    {
        stealTime = stealTimeTemp;
        type = typeTemp;
        stealInfo = new StealInfo(gpIdTemp,nameTemp,rewardInfoTemp);
    }
      
    /// <summary>
    /// Writes the same three keys that the JSON constructor reads.
    /// </summary>
    public JsonValue ToJson()
    {
        JsonValue value = new JsonValue();
        value.Add("stealTime", stealTime);
        value.Add("type", type);
        value.Add("stealInfo",stealInfo.ToJson());
        return value;
    }
}
