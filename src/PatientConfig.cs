/*
 * Builds one patient's settings from a JSON record. Scalar fields are read directly, and integer
 * flags become booleans. The list-valued fields arrive as JSON text and are parsed a second time
 * before use. Text is kept as language keys and looked up through LanguageManager only when it is
 * read, so name and dialog follow the current language. Nothing outside the class can change the
 * values after the constructor has set them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row of the patient tables (GameConfigPatient for level 1, GameConfigPatient2 for the
/// second-level patients). The id is the patient's QuavaNixObjType.
/// </summary>
public class PatientConfig
{
    public int id { get; private set; }

    /// <summary>
    /// The constructor casts the id into this value, so id and type always agree.
    /// </summary>
    public QuavaNixObjType type { get; private set; }

    //1 普通，2 第二关卡的病人
    public int level { get; private set; }

    //出现的玩家等级
    public int unLockLevel { get; private set; }

    //超过这个玩家等级就不再出现
    public int maxLevel { get; private set; }

    //在解锁等级经验的百分比处开始出现
    public int showRate { get; private set; }

    //随机权重
    public int weight { get; private set; }

    /// <summary>
    /// Read as stored in the record; nothing here adds up the weight fields to produce it.
    /// </summary>
    public int totalWeight { get; private set; }

    //治愈值
    public int value { get; private set; }

    public int coin { get; private set; }

    public int rubbishTime { get; private set; }

    public int deadTime { get; private set; }

    public int alarmTime { get; private set; }

    public int challengeDeadTime { get; private set; }

    public float emergencyTime { get; private set; }

    public int emergencyDesc { get; private set; }

    public float walkTimes { get; private set; }

    public float rewardRate { get; private set; }

    public bool isSpecial { get; private set; }

    public bool isLowEfficency { get; private set; }

    //不治疗会死
    public bool uncureDead { get; private set; }

    public AutoReduceData mood { get; private set; }

    public AutoReduceData warmth { get; private set; }

    public AutoReduceData water { get; private set; }

    public AutoReduceData bathroom { get; private set; }

    //治疗要经过的建筑
    public List<QuavaNixObjType> buildIds { get; private set; }

    public NeedTechonolgyInfo technologyInfo { get; private set; }

    public RewardInfo rewardInfo { get; private set; }

    public RewardInfo unlockReward { get; private set; }

    public List<PatientUnlockCondition> unlockConditions { get; private set; }

    /// <summary>
    /// A language key, not display text; name looks it up on each read.
    /// </summary>
    private string nameKey_;
    /// <summary>
    /// Starts empty so the constructor can append to it. It stays empty when the record has no
    /// dialog list, and GetRandomDialog checks for that.
    /// </summary>
    private List<string> dialogs_ = new List<string>();

    public string name
    {
        get { return LanguageManager.GetInstance().GetText(nameKey_); }
    }

    public PatientConfig(JsonValue json)
    {
        id = json.Get("id").GetInt();
        type = (QuavaNixObjType)id;
        nameKey_ = json.Get("name").GetString();
        level = json.Get("level").GetInt();
        unLockLevel = json.Get("unLockLevel").GetInt();
        maxLevel = json.Get("maxLevel").GetInt();
        showRate = json.Get("showRate").GetInt();
        weight = json.Get("weight").GetInt();
        totalWeight = json.Get("totalWeight").GetInt();
        value = json.Get("value").GetInt();
        coin = json.Get("coin").GetInt();
        rubbishTime = json.Get("rubbishTime").GetInt();
        deadTime = json.Get("deadTime").GetInt();
        alarmTime = json.Get("alarmTime").GetInt();
        challengeDeadTime = json.Get("challengeDeadTime").GetInt();
        emergencyTime = json.Get("emergencyTime").GetFloat();
        emergencyDesc = json.Get("emergencyDesc").GetInt();
        walkTimes = json.Get("walkTimes").GetFloat();
        rewardRate = json.Get("rewardRate").GetFloat();
        // The flags are stored as integers: only values above zero count as true, so 0 and
        // negative values are false.
        isSpecial = json.Get("isSpecial").GetInt() > 0;
        isLowEfficency = json.Get("isLowEfficency").GetInt() > 0;
        uncureDead = json.Get("uncureDead").GetInt() > 0;

        // Each state starts full; the patient's own copy is reduced while it waits.
        int max = json.Get("mood").GetInt();
        mood = new AutoReduceData(max, max, 0);
        max = json.Get("warmth").GetInt();
        warmth = new AutoReduceData(max, max, 0);
        max = json.Get("water").GetInt();
        water = new AutoReduceData(max, max, 0);
        max = json.Get("bathroom").GetInt();
        bathroom = new AutoReduceData(max, max, 0);

        // The list fields are JSON strings inside the record, as in the other tables.
        buildIds = new List<QuavaNixObjType>();
        // A null parse result skips the loop below and leaves buildIds empty; otherwise each
        // element is cast to QuavaNixObjType in table order.
        JsonValue list = JsonUtility.ToObjectFromJS(json.Get("buildIds").GetString());
        for (int i = 0; list != null && i < list.GetLength(); i++)
        {
            buildIds.Add((QuavaNixObjType)list.Get(i).GetInt());
        }

        list = JsonUtility.ToObjectFromJS(json.Get("technologyInfo").GetString());
        // When parsing yields null, an empty JSON array is passed instead, so technologyInfo is
        // never null.
        technologyInfo = new NeedTechonolgyInfo(list != null ? list : JsonValue.Array());

        rewardInfo = new RewardInfo();
        rewardInfo.InitRewardInfo(JsonUtility.ToObjectFromJS(json.Get("rewardInfo").GetString()));
        unlockReward = new RewardInfo();
        unlockReward.InitRewardInfo(JsonUtility.ToObjectFromJS(json.Get("unlockReward").GetString()));

        unlockConditions = new List<PatientUnlockCondition>();
        list = JsonUtility.ToObjectFromJS(json.Get("unlockConditions").GetString());
        for (int i = 0; list != null && i < list.GetLength(); i++)
        {
            // Each element becomes its own condition object, kept in table order.
            unlockConditions.Add(new PatientUnlockCondition(list.Get(i)));
        }

        // Dialog keys are read through LanguageManager.GetDialogText, which adds the "dialog_" prefix.
        list = JsonUtility.ToObjectFromJS(json.Get("dialog").GetString());
        for (int i = 0; list != null && i < list.GetLength(); i++)
        {
            dialogs_.Add(list.Get(i).GetString());
        }
    }

    /// <summary>
    /// One of the patient's lines at random, or an empty string when it has none.
    /// </summary>
    public string GetRandomDialog()
    {
        // Without this check, Random.Range(0, 0) would return 0 and indexing the empty list would
        // throw.
        if (dialogs_.Count == 0)
        {
            return string.Empty;
        }
        // The int overload of Random.Range excludes its upper bound. With three keys it returns 0,
        // 1 or 2, each a valid index, and the chosen key is then turned into text.
        return LanguageManager.GetInstance().GetDialogText(dialogs_[Random.Range(0, dialogs_.Count)]);
    }
}
