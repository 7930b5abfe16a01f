/// <summary>
/// One entry of the config file list (GameConfigConfigFile, as the server's config sync sends
/// it): a table's name, the md5 of its content and the address it is downloaded from.
/// </summary>
public class ConfigFileItem
{
    private string configId_ = string.Empty;
    private string md5_ = string.Empty;
    private string url_ = string.Empty;

    public void Init(JsonValue json)
    {
        configId_ = json.Get("configId").GetString();
        md5_ = json.Get("md5").GetString();
        url_ = json.Get("url").GetString();
    }

    public string GetConfigId()
    {
        return configId_;
    }

    public string GetMD5()
    {
        return md5_;
    }

    public string GetUrl()
    {
        return url_;
    }
}
