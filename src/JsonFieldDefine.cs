/// <summary>
/// Field names of the society (guild) replies.
/// </summary>
public class JsonFieldDefine
{
    /// <summary>
    /// Each value is spelled exactly as its constant's name, so renaming a constant keeps the key,
    /// but changing a value changes the key that every use reads from or writes to a reply.
    /// </summary>
    public const string sc = "sc";
    public const string type = "type";
    public const string name = "name";
    public const string desc = "desc";
    public const string language = "language";
    public const string joinLevel = "joinLevel";
    public const string logoInfo = "logoInfo";
    public const string lord = "lord";
    public const string viceLords = "viceLords";
    public const string isApply = "isApply";
    public const string memberCount = "memberCount";
    public const string memberInfo = "memberInfo";
    public const string minTaskScore = "minTaskScore";
    public const string impeachCdTime = "impeachCdTime";
    public const string applyInfo = "applyInfo";
    public const string applySocietyCount = "applySocietyCount";
    public const string societyId = "societyId";
    /// <summary>
    /// societyInfo and societyDetail are distinct keys; reading one will not find data sent under
    /// the other.
    /// </summary>
    public const string societyInfo = "societyInfo";
    public const string societyDetail = "societyDetail";
    public const string societyCoolDownTime = "societyCoolDownTime";
}
