/// <summary>
/// One row of the help table (GameConfigHelp): a question and its answer, both language keys,
/// grouped by type.
/// </summary>
public class HelpConfig
{
    public int type { get; private set; }

    public string question { get; private set; }

    public string answer { get; private set; }

    public HelpConfig(JsonValue json)
    {
        type = json.Get("type").GetInt();
        question = json.Get("question").GetString();
        answer = json.Get("answer").GetString();
    }
}
