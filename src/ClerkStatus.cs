/// <summary>
/// Clerk status codes start at 1, so 0 matches no member.
/// </summary>
public enum ClerkStatus
{
    Enlist = 1,
    Dismiss = 2,
}
