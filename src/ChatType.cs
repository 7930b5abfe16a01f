/// <summary>
/// None takes the default 0, and the other chat kinds carry explicit codes that are not contiguous.
/// </summary>
public enum ChatType
{
	None,
	WorldChat = 2,
	PrivateChat = 3,
	BuyMsg = 11,
    NewGift = 14,
    Festival = 15,
    SocietyJoin = 16,
    SocietyChat = 17,
    MainlineMsg = 18,
    Tricky = 22,
    NewLord = 23,
    BeImpeached = 24,
}
