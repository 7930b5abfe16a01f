/*
 * A record of one staff hire or dismissal, filled from server JSON through Init or built from a
 * ClerkInfo through Create. CallFire turns it into a dismissal entry.
 */
using UnityEngine;

public class StaffChangeInfo {
    public string workerId_ { get; private set; }
    public ClerkType type_ { get; private set; }
    private int nameKey_;
    /// <summary>
    /// Resolved through GlobalFormat on every read from the stored name key, not stored as text.
    /// </summary>
    public string name_ {
        get {
            return GlobalFormat.GetClerkName(nameKey_);
        }
    }
    public int level_ { get; private set; }
    public ClerkStatus status_ { get; private set; }
    public long changeTime_ { get; private set; }
    public StaffChangeInfo(){}
    public StaffChangeInfo(JsonValue info){
        Init(info);
    }
    public void Init(JsonValue info) {
        workerId_ = info.Get("workerId").GetString();
        type_ = (ClerkType)(info.Get("type").GetInt());
        nameKey_ = info.Get("name").GetInt();
        changeTime_ = info.Get("time").GetLong();
        status_ = (ClerkStatus)(info.Get("status").GetInt());
        level_ = info.Get("level").GetInt();
    }
    /// <summary>
    /// Keeps the worker id, type and name key. It switches the status to Dismiss and records the
    /// given time and level.
    /// </summary>
    public void CallFire(long time,int oldLv) {
        status_ = ClerkStatus.Dismiss;
        changeTime_ = time;
        level_ = oldLv;
    }
    /// <summary>
    /// Builds an Enlist entry from the clerk's id, configured type and level, using the name key
    /// and enlist time passed in.
    /// </summary>
    public static StaffChangeInfo Create(ClerkInfo workData, int nameKey, long enlistTime) {
        StaffChangeInfo info = new StaffChangeInfo();
        info.workerId_ = workData.uId;
        info.type_ = workData.config.type;
        info.nameKey_ = nameKey;
        info.status_ = ClerkStatus.Enlist;
        info.level_ = workData.level;
        info.changeTime_ = enlistTime;
        return info;
    }
}
