/// <summary>
/// Gift state of a friend entry, as the server sends sentGift/receiveGift: 0 none, 1 done, 2 can receive.
/// </summary>
public enum FriendInfoState
{
    None = 0, //没有
    Complete = 1, //已接收/已赠送
    CanReceive = 2, //可接收
}
