/*
 * Holds one social-network friend: Create fills what the SDK friend list gives (picture URL,
 * social name and uid) with level 1 and an empty gpId, and SetUserInfo later adds game-side data
 * from the server reply.
 */
using UnityEngine;

public class SocialFriendInfo {
    public string ImageUrl { get; protected set; }
    public string SocialName { get; protected set; }
    public string Uid { get; protected set; }
    public string Name { get; protected set; }
    public string gpId { get; protected set; }
    public int Level { get; protected set; }
    public int SendGift { get; protected set; }
    public int ReceiveGift { get; protected set; }

    /// <summary>
    /// 创建好友信息（自己用的）
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="imageUrl">图片url.</param>
    /// <param name="uid">Uid.</param>
    public static SocialFriendInfo Create(string name, string imageUrl, string uid) {
        return new SocialFriendInfo()
        {
            SocialName=name,
            ImageUrl=imageUrl,
            Uid=uid,
            gpId=string.Empty,
            Level=1
        };
    }

    /// <summary>
    /// 通过服务器发的数据填充详细信息
    /// </summary>
    /// <param name="json">Json.</param>
    public void SetUserInfo(JsonValue json) {
        // Overwrites gpId, level, gift counts and the in-game Name, while SocialName and ImageUrl
        // from Create stay as they were; the server key is sentGift, not sendGift.
        gpId = json.Get("gpId").GetString();
        Level = json.Get("level").GetInt();
        SendGift = json.Get("sentGift").GetInt();
        ReceiveGift = json.Get("receiveGift").GetInt();
        Name = json.Get("name").GetString();
    }
}
