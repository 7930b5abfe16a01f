/// <summary>
/// Friend tab selectors use codes 1 to 4, and 0 has no name.
/// </summary>
public enum CurType
{
	FBFriendTab = 1,
	FriendTab = 2,
	Recommend = 3,
	Request = 4
}
