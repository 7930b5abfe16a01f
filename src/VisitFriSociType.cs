/// <summary>
/// Visit types for FriendManager.Visit from chat: preview only fetches the details, invite visits.
/// </summary>
public static class VisitFriSociType
{
    public const int preview = 1;
    public const int invite = 2;
}
