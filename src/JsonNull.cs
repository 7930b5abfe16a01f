/// <summary>
/// The null JSON value, handed out where a reply could not be read.
/// </summary>
public class JsonNull : JsonValue
{
    /// <summary>A fresh null value (fresh, so an Add on it changes no one else's value).</summary>
    public static JsonValue GetInstance()
    {
        return new JsonNull();
    }
}
