/// <summary>
/// A condition for passing a challenge level: a count of the given kind to reach (cures, cure
/// rate, profit) or to stay within (deaths, patients leaving).
/// </summary>
public class ChallengePassCondition
{
    public ChallengeConditionType conditionType { get; private set; }

    public int num { get; private set; }

    public ChallengePassCondition(JsonValue json)
    {
        conditionType = (ChallengeConditionType)json.Get("conditionType").GetInt();
        num = json.Get("num").GetInt();
    }
}
