/*
 * Holds one arena battle log entry read from a JsonValue, with attacker (battle*) and defender
 * (target*) details exposed through read-only properties. The constructor reads 19 keys, and
 * ToJson writes 15 of them back under the same names, leaving out the two buff ids and the two VIP
 * levels. CompareTo orders entries by createdAt with the newest first, so sorting a list puts the
 * latest battle at index 0.
 */
using System;

public class ArenaLogsInfo : IComparable<ArenaLogsInfo>
{
    private string mId;
    private int mBattleRank;
    private string mBattleGpId;
    private string mBattleName;
    private int mBattleIcon;
    private int mBattleLevel;
    private int mTargetRank;
    private string mTargetGpId;
    private string mTargetName;
    private int mTargetIcon;
    private int mTargetLevel;
    /// <summary>
    /// Kept as the raw integer from the isWin key, not converted to a bool.
    /// </summary>
    private int mIsWin;
    private long mCreatedAt;
    /// <summary>
    /// Filled from the battleCombat key; mDefenderBattlePower below comes from targetCombat.
    /// </summary>
    private int mAttackerBattlePower;
    private int mDefenderBattlePower;
    private int mBattleBuffId;
    private int mBattleVip;
    private int mTargetBuffId;
    private int mTargetVip;

    public ArenaLogsInfo(JsonValue json)
    {
        // Each key is read with no presence check: the JSON is expected to carry all 19 keys, with
        // id, battleGpId, battleName, targetGpId and targetName as strings, createdAt as a long
        // and the rest as ints.
        mId = json.Get("id").GetString();
        mBattleRank = json.Get("battleRank").GetInt();
        mBattleGpId = json.Get("battleGpId").GetString();
        mBattleName = json.Get("battleName").GetString();
        mBattleIcon = json.Get("battleIcon").GetInt();
        mBattleLevel = json.Get("battleLevel").GetInt();
        mTargetRank = json.Get("targetRank").GetInt();
        mTargetGpId = json.Get("targetGpId").GetString();
        mTargetName = json.Get("targetName").GetString();
        mTargetIcon = json.Get("targetIcon").GetInt();
        mTargetLevel = json.Get("targetLevel").GetInt();
        mIsWin = json.Get("isWin").GetInt();
        mCreatedAt = json.Get("createdAt").GetLong();
        mAttackerBattlePower = json.Get("battleCombat").GetInt();
        mDefenderBattlePower = json.Get("targetCombat").GetInt();
        mBattleBuffId = json.Get("battleBuffId").GetInt();
        mBattleVip = json.Get("battleVipLevel").GetInt();
        mTargetBuffId = json.Get("targetBuffId").GetInt();
        mTargetVip = json.Get("targetVipLevel").GetInt();
    }


    public string id
    {
        get { return mId; }
    }

    public int battleBuffId
    {
        get { return mBattleBuffId; }
    }
    public int battleVip
    {
        get { return mBattleVip; }
    }
    public int targetBuffId
    {
        get { return mTargetBuffId; }
    }
    public int targetVip
    {
        get { return mTargetVip; }
    }

    public int battleRank
    {
        get { return mBattleRank; }
    }

    public string battleGpId
    {
        get { return mBattleGpId; }
    }

    public string battleName
    {
        get { return mBattleName; }
    }

    public int battleIcon
    {
        get { return mBattleIcon; }
    }

    public int battleLevel
    {
        get { return mBattleLevel; }
    }

    public int targetRank
    {
        get { return mTargetRank; }
    }

    public string targetGpId
    {
        get { return mTargetGpId; }
    }

    public string targetName
    {
        get { return mTargetName; }
    }

    public int targetIcon
    {
        get { return mTargetIcon; }
    }

    public int targetLevel
    {
        get { return mTargetLevel; }
    }

    public int isWin
    {
        get { return mIsWin; }
    }

    public long createdAt
    {
        get { return mCreatedAt; }
    }

    /// <summary>
    /// Widens the stored int to long; the JSON value itself is read with GetInt.
    /// </summary>
    public long attackPower
    {
        get { return mAttackerBattlePower; }
    }

    public long defendPower
    {
        get { return mDefenderBattlePower; }
    }

    /// <summary>
    /// Uses the same key names the constructor reads, for 15 of the 19 fields; battleBuffId,
    /// battleVipLevel, targetBuffId and targetVipLevel are not written.
    /// </summary>
    public JsonValue ToJson()
    {
        JsonValue json = new JsonValue();
        json.Add("id", mId);
        json.Add("battleRank", mBattleRank);
        json.Add("battleGpId", mBattleGpId);
        json.Add("battleName", mBattleName);
        json.Add("battleIcon", mBattleIcon);
        json.Add("battleLevel", mBattleLevel);
        json.Add("targetRank", mTargetRank);
        json.Add("targetGpId", mTargetGpId);
        json.Add("targetName", mTargetName);
        json.Add("targetIcon", mTargetIcon);
        json.Add("targetLevel", mTargetLevel);
        json.Add("isWin", mIsWin);
        json.Add("createdAt", mCreatedAt);
        json.Add("battleCombat", mAttackerBattlePower);
        json.Add("targetCombat", mDefenderBattlePower);

        return json;
    }

    /// <summary>
    /// Compares other's timestamp to this one's, reversing the natural order: with this.createdAt
    /// 100 and other.createdAt 200 the result is 200.CompareTo(100) = 1, so this sorts after other
    /// and newer logs come first. other must not be null, since its property is read directly.
    /// </summary>
    public int CompareTo(ArenaLogsInfo other)
    {
        return other.createdAt.CompareTo(createdAt);
    }
}
