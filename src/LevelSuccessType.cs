/// <summary>
/// Visit types for FriendManager.Visit: 1 only fetches the player's details, 2 loads the visit scene.
/// </summary>
public static class LevelSuccessType
{
    public const int VisitByOthreInSameScene = 2;
}
