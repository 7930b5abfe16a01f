/// <summary>
/// One localization row, holding a lookup key and the text stored for it.
/// </summary>
public class LanguageEntity
{
    public LanguageEntity()
    {
    }

    public string key
    {
        get;
        set;
    }

    public string name
    {
        get;
        set;
    }

}
