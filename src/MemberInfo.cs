/// <summary>
/// 社团成员数据
/// </summary>
public class MemberInfo {
    public int level_ { get; private set; }
    public string gpid_ { get; private set; }
    public string name_ { get; private set; }
    public SocietyDuty duty_ { get; private set; }
    public float count_ { get; private set; }
    public long lastOnlineTime_ { get; private set; }

    /// <summary>
    /// Builds a member with only a duty set; the other properties keep their defaults (null
    /// strings, zero numbers).
    /// </summary>
    public MemberInfo(SocietyDuty duty) {
        SetDuty(duty);
    }

    public MemberInfo(JsonValue json) {
        InitInfo(json);
    }

    /// <summary>
    /// Overwrites all six properties from the server JSON, whose keys are gpId, lastUpdatedAt and
    /// score rather than the property names.
    /// </summary>
    public void InitInfo(JsonValue json) {
        level_ = json.Get("level").GetInt();
        gpid_ = json.Get("gpId").GetString();
        name_ = json.Get("name").GetString();
        duty_ = (SocietyDuty)json.Get("duty").GetInt();
        lastOnlineTime_ = json.Get("lastUpdatedAt").GetLong();
        // An empty score string is read as 0; otherwise the value is read as an int and stored in
        // the float count_.
        if (json.Get("score").GetString() == string.Empty) {
            count_ = 0;
        }
        else {
            count_ = json.Get("score").GetInt();
        }
    }

    /// <summary>
    /// Copies five properties; lastOnlineTime_ is not copied and keeps this instance's value.
    /// </summary>
    public void CopyInfo(MemberInfo info) {
        level_ = info.level_;
        gpid_ = info.gpid_;
        name_ = info.name_;
        duty_ = info.duty_;
        count_ = info.count_;
    }
    /// <summary>
    /// 同意加入社团的玩家
    /// </summary>
    public void AgreeMember(bool agree, int index) {
 
    }
    /// <summary>
    /// 设置职位
    /// </summary>
    public void SetDuty(SocietyDuty duty) {
        this.duty_ = duty;
    }
    /// <summary>
    /// 任命社团领袖
    /// </summary>
    public void CallLord() {
        // Each Call method sets duty_ to one fixed SocietyDuty value, just as SetDuty does.
        duty_ = SocietyDuty.lord;
    }
    /// <summary>
    /// 任命副领袖
    /// </summary>
    public void CallViceLord() {
        duty_ = SocietyDuty.vice_lord;
    }
    /// <summary>
    /// 任命普通社员
    /// </summary>
    public void CallMember() {
        duty_ = SocietyDuty.member;
    }
}
