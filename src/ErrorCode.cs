/// <summary>
/// Status codes of the society replies that the panels test by name.
/// </summary>
public static class ErrorCode
{
    /// <summary>
    /// The society takes no join requests.
    /// </summary>
    public const int forbidJoinSociety = 2001;
}
