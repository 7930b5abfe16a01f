/// <summary>
/// Friend-system server commands, by the numbers in NetProtocol, and the two message types the
/// server pushes to friends (broadcast as "PROTOCOL_MSG_" + type, beside the ChatType ones).
/// </summary>
public enum JsonProtoc
{
    LoginMessage = NetProtocol.ON_LOGIN, //重新登录同步
    LikeHospital = NetProtocol.ON_LIKE_HOSPITAL, //点赞
    UpdateFriend = NetProtocol.ON_GET_RECOMMEND, //推荐好友
    AddFriend = NetProtocol.ON_ADD_FRIEND, //添加好友
    RemoveFriend = NetProtocol.ON_DELETE_FRIEND, //删除好友
    SendGift = NetProtocol.ON_SEND_FRIEND_GIFT, //送礼
    ReceiveGift = NetProtocol.ON_GET_FRIEND_GIFT, //收礼
    WaitAccpet = NetProtocol.ON_GET_EQUEST_LIST, //请求好友列表
    SendFriendMsg = 19, //好友关系变化消息
    SendGiftMsg = 20, //收到礼物消息
}
