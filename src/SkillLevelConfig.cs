/// <summary>
/// One row of the skill level table (GameConfigSkillLevel), from level 0. exp is the total skill
/// exp that reaches the level; rate is the percent chance that the skill adds ability on a cure,
/// and addAbilityRate the percent of ability it adds.
/// </summary>
public class SkillLevelConfig
{
    public int level { get; private set; }

    public int exp { get; private set; }

    public int rate { get; private set; }

    public int addAbilityRate { get; private set; }

    public SkillLevelConfig(JsonValue json)
    {
        level = json.Get("level").GetInt();
        exp = json.Get("exp").GetInt();
        rate = json.Get("rate").GetInt();
        addAbilityRate = json.Get("addAbilityRate").GetInt();
    }
}
