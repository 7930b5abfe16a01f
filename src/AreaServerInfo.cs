/// <summary>
/// One game server (area) from the server list, with the player's role on it when there is one.
/// state: 1 recommended, 2 crowded, 3 full, 4 in maintenance. region: 1 China, 2 Taiwan, 3 USA,
/// other values elsewhere; the area label is the text key "server_loc_" + region.
/// </summary>
public class AreaServerInfo
{
    private const int STATE_RECOMMEND = 1;
    private const int STATE_CROWD = 2;
    private const int STATE_FULL = 3;
    private const int STATE_MAINTAIN = 4;
    private const int REGION_CHINA = 1;
    private const int REGION_TW = 2;
    private const int REGION_USA = 3;

    private int id_;
    private int order_;
    private string name_;
    private string host_;
    private int port_;
    private string slbHost_;
    private int slbPort_;
    private int state_;
    private bool isNew_;
    private int isAudit_;
    private int region_;
    private string icon_;
    private int level_;
    private int vipLevel_;
    private string playerName_;

    /// <summary>
    /// Init overwrites every field from the server-list entry, so an object can be filled again
    /// from newer data; before the first call the getters return 0, null or false.
    /// </summary>
    public void Init(JsonValue json)
    {
        id_ = json.Get("id").GetInt();
        order_ = json.Get("order").GetInt();
        name_ = json.Get("name").GetString();
        host_ = json.Get("host").GetString();
        port_ = json.Get("port").GetInt();
        slbHost_ = json.Get("slbHost").GetString();
        slbPort_ = json.Get("slbPort").GetInt();
        state_ = json.Get("state").GetInt();
        // Only the exact value 1 counts as new; 0, 2 or any other number gives false.
        isNew_ = json.Get("isNew").GetInt() == 1;
        // The audit flag stays a raw number, so callers compare it themselves instead of getting a
        // bool.
        isAudit_ = json.Get("isAudit").GetInt();
        region_ = json.Get("region").GetInt();
        icon_ = json.Get("icon").GetString();
        level_ = json.Get("level").GetInt();
        vipLevel_ = json.Get("vipLevel").GetInt();
        playerName_ = json.Get("playerName").GetString();
    }

    public int GetID() { return id_; }
    public int GetOrder() { return order_; }
    public string GetName() { return name_; }
    public string GetHost() { return host_; }
    public int GetPort() { return port_; }
    public string GetSLBHost() { return slbHost_; }
    public int GetSLBPort() { return slbPort_; }
    public int GetIsAudit() { return isAudit_; }
    public string GetIcon() { return icon_; }
    public int GetLevel() { return level_; }
    public int GetVipLevel() { return vipLevel_; }
    public string GetPlayerName() { return playerName_; }
    /// <summary>
    /// Builds the text key from the region number as it stands, so region 2 gives "server_loc_2"
    /// and an unlisted region such as 7 still yields "server_loc_7".
    /// </summary>
    public string GetServerLoc() { return "server_loc_" + region_; }

    public bool IsNew() { return isNew_; }
    /// <summary>
    /// The four state checks each test one exact value, so at most one is true; a state outside 1
    /// to 4 makes all of them false.
    /// </summary>
    public bool IsRecommend() { return state_ == STATE_RECOMMEND; }
    public bool IsCrowd() { return state_ == STATE_CROWD; }
    public bool IsFull() { return state_ == STATE_FULL; }
    public bool IsMaintain() { return state_ == STATE_MAINTAIN; }
    /// <summary>
    /// As with state, a region other than 1, 2 or 3 makes all three region checks false.
    /// </summary>
    public bool IsChinaServer() { return region_ == REGION_CHINA; }
    public bool IsTWServer() { return region_ == REGION_TW; }
    public bool IsUSAServer() { return region_ == REGION_USA; }
}
