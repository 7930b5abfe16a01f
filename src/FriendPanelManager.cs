/*
 * Keeps the local player's friend lists, Facebook friend entries, recommendations and gift
 * counters, and sends the friend and gift requests that change them. Init subscribes to the
 * player-info event and two server push messages, and Clear removes the same three listeners. When
 * player info arrives, GetFriendInfo rebuilds the FriendDic buckets and loads friends, then
 * Getrequest fetches pending requests into the request bucket. Callbacks and pushes move a gpId
 * between buckets by calling Remove on all buckets before AddInfo, and most finish with Refrash,
 * which raises OnChange for the UI.
 */
using System.Collections;
using System.Collections.Generic;
using QuavaNix;
using UnityEngine;

public class FriendPanelManager : BaseManager, IBaseManager
{

  #region 变量
  /// <summary>
  /// Filled from GlobalConfig.friendLimit in GetFriendInfo; AddFriend refuses once the friend
  /// bucket reaches it.
  /// </summary>
  public int FriendMax;

  /// <summary>
  /// Gifts sent, as last reported by the server; SendGift compares it to DailySendGiftMax before
  /// sending.
  /// </summary>
  public int SendGiftCount;

  private int GETGIFTMAX;

  private int DailySendGiftMax;

  private int RefrashLimit;

  /// <summary>
  /// Time of the last accepted recommendation refresh, in GetCurrentTime units, and 0 until then.
  /// </summary>
  private long RefrashTime;

  public int recvFriendGiftCount; //领取好友赠送

  public event SystemDelegate.VoidDelegate OnChange;


  /// <summary>
  /// Keyed by the keys of the SocialFriendInfo dictionary given to RefrashFriendInfo. Entries are
  /// only added there and are removed only by ClearData or ClearFBfriend.
  /// </summary>
  private Dictionary<string, FBFriendInfo> _FbFriendInfo = new Dictionary<string, FBFriendInfo>(); //fb好友详细信息

  /// <summary>
  /// One inner dictionary per FriendType, each keyed by gpId. It starts empty and ClearData empties
  /// it again. GetFriendCount, GetRequestCount, AddFriend, SetSendState, SetRevState and Getrequest
  /// index buckets directly, so they throw KeyNotFoundException until GetFriendInfo has run.
  /// </summary>
  private Dictionary<FriendType, Dictionary<string, FriendInfo>> FriendDic = new Dictionary<FriendType, Dictionary<string, FriendInfo>>() { 
    
  };

  private List<FriendRecordInfo> recordList = new List<FriendRecordInfo>();
  private Dictionary<string, FriendInfo> recommendDic = new Dictionary<string, FriendInfo>();
  #endregion

  #region 方法
  protected static FriendPanelManager instance;

  public FriendPanelManager()
  {

  }

  public static FriendPanelManager GetInstance()
  {
    if (instance == null)
    {
      instance = new FriendPanelManager();
    }
    return instance;
  }
  /// <summary>
  /// 方法Clear 的描述: 移除好友管理器注册的事件监听
  /// </summary>
  public override void Clear()
  {
    //清除回调
    EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", NetLoadInfo);
    // Each key joins the prefix with the numeric protocol value and must match the string Init
    // registered, or the removal finds nothing.
    EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("PROTOCOL_MSG_" + (short)JsonProtoc.SendFriendMsg, OnGetFriendMsg);
    EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("PROTOCOL_MSG_" + (short)JsonProtoc.SendGiftMsg, OnGetGiftMsg);


  }
  /// <summary>
  /// 方法ClearData 的描述: 清空好友管理器保存的用户数据
  /// </summary>
  public override void ClearData()
  {
    // Empties the data but leaves the event listeners registered; Clear removes those.
    _FbFriendInfo.Clear();
    recommendDic.Clear();
    FriendDic.Clear();
    recordList.Clear();
  }
  /// <summary>
  /// 方法Init 的描述: 初始化好友管理器：注册事件监听
  /// </summary>
  public override IEnumerator Init()
  {
    EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", NetLoadInfo);
    EventNotificationCenter.GetInstance().AddListener<JsonValue>("PROTOCOL_MSG_" + (short)JsonProtoc.SendFriendMsg, OnGetFriendMsg);
    EventNotificationCenter.GetInstance().AddListener<JsonValue>("PROTOCOL_MSG_" + (short)JsonProtoc.SendGiftMsg, OnGetGiftMsg);
    // Registration finishes before the first yield, so the listeners are active as soon as the
    // coroutine starts.
    yield return 0;
  }

  #endregion

  #region 网络通信方法

  private void NetLoadInfo(JsonValue data)
  {
    // Order matters: GetFriendInfo recreates the request bucket that Getrequest clears and
    // Addrequest fills.
    GetFriendInfo(data);
    Getrequest();
  }

  /// <summary>
  /// 方法GetFriendInfo 的描述: 获取朋友信息
  /// </summary>
  public void GetFriendInfo(JsonValue json)
  {
    // Clearing first makes each ContainsKey check below false, so all five buckets are recreated
    // empty on every call.
    FriendDic.Clear();
    if (!FriendDic.ContainsKey(FriendType.friend))
    {
      FriendDic.Add(FriendType.friend, new Dictionary<string, FriendInfo>());
    }
    if (!FriendDic.ContainsKey(FriendType.wait))
    {
      FriendDic.Add(FriendType.wait, new Dictionary<string, FriendInfo>());
    }
    if (!FriendDic.ContainsKey(FriendType.request))
    {
      FriendDic.Add(FriendType.request, new Dictionary<string, FriendInfo>());
    }
    if (!FriendDic.ContainsKey(FriendType.sendrequest))
    {
      FriendDic.Add(FriendType.sendrequest, new Dictionary<string, FriendInfo>());
    }
    if (!FriendDic.ContainsKey(FriendType.delete))
    {
      FriendDic.Add(FriendType.delete, new Dictionary<string, FriendInfo>());
    }
    FriendMax = GlobalConfig.GetInstance().friendLimit;
    DailySendGiftMax = GlobalConfig.GetInstance().dailyGiftMaxCount;
    SendGiftCount = json.Get("sentGiftCount").GetInt();
    recvFriendGiftCount = json.Get("recvFriendGiftCount").GetInt();
    JsonValue friendInfosJson = json.Get("friendInfo");
    // Without a friendInfo array the buckets stay empty, but the gift counters above are already
    // updated.
    if (friendInfosJson.IsNull())
    {
      BJDebug.LogWarning("缺少好友数据");
      return;
    }
    for (int i = 0; i < friendInfosJson.GetLength(); i++)
    {
      FriendInfo item = FriendInfo.Create(friendInfosJson.Get(i));
      // Dictionary.Add throws if the array holds the same gpId twice.
      FriendDic[FriendType.friend].Add(item.gpId, item);
    }
  }

  /// <summary>
  /// 方法OnGetFriendMsg 的描述: 服务器下发更改好友类型消息回调
  /// </summary>
  public void OnGetFriendMsg(JsonValue json)
  {
    int friendType = json.Get("friendType").GetInt();
    FriendInfo info = FriendInfo.Create(json.Get("friendInfo"));
    // Other friendType values, including wait and sendrequest, change nothing, but Refrash still
    // fires. A friend message removes the gpId from every bucket before adding it, so it ends up
    // only in friend. A request message adds without removing, so the same gpId can sit in two
    // buckets.
    switch (friendType)
    {
      case (int)FriendType.delete:
        Remove(info.gpId);
        break;
      case (int)FriendType.request:
        AddInfo(info, FriendType.request);
        break;
      case (int)FriendType.friend:
        Remove(info.gpId);
        AddInfo(info, FriendType.friend);
        break;
    }
    Refrash();
  }

  public void OnGetGiftMsg(JsonValue json)
  {
    // The gift push is matched by gpId only, so Facebook entries without a gpId are not marked
    // receivable.
    string gpId = json.Get("friendInfo").Get("gpId").GetString();
    SetRevState(gpId, (int)FriendInfoState.CanReceive);
    Refrash();
  }

  public void Refrash()
  {
    if (OnChange != null)
    {
      OnChange();
    }
  }
  public int GetFriendCount()
  {
    return FriendDic[FriendType.friend].Count;
  }

  public void SetSendState(string gpId, string fbId, int val)
  {
    // An entry matches on gpId or on Facebook id, and an empty stored id never matches. Every
    // matching entry in both collections is set, not only the first.
    foreach (string item in _FbFriendInfo.Keys)
    {
      string tempGpId = _FbFriendInfo[item].gpId;
      string tempFbId = _FbFriendInfo[item].fbId;
      if ((!string.IsNullOrEmpty(tempGpId) && tempGpId.Equals(gpId)) ||
        (!string.IsNullOrEmpty(tempFbId) && tempFbId.Equals(fbId)))
      {
        _FbFriendInfo[item].SendGift = val;
      }
    }
    foreach (string item in FriendDic[FriendType.friend].Keys)
    {
      string tempGpId = FriendDic[FriendType.friend][item].gpId;
      string tempFbId = FriendDic[FriendType.friend][item].fbId;
      if ((!string.IsNullOrEmpty(tempGpId) && tempGpId.Equals(gpId)) ||
        (!string.IsNullOrEmpty(tempFbId) && tempFbId.Equals(fbId)))
      {
        FriendDic[FriendType.friend][item].SendGift = val;
      }
    }
  }

  public void SetRevState(string gpId, int val)
  {
    foreach (string item in _FbFriendInfo.Keys)
    {
      string tempGpId = _FbFriendInfo[item].gpId;
      if (!string.IsNullOrEmpty(tempGpId) && tempGpId.Equals(gpId))
      {
        _FbFriendInfo[item].ReceiveGift = val;
      }
    }
    // Friend entries are compared by gpId only.
    foreach (string item in FriendDic[FriendType.friend].Keys)
    {
      if (FriendDic[FriendType.friend][item].gpId.Equals(gpId))
      {
        FriendDic[FriendType.friend][item].ReceiveGift = val;
      }
    }
  }

  public void AddFriend(string gpId, SystemDelegate.VoidDelegate OnAddSueess = null)
  {
    // Checks run in order: full friend list, then an outgoing request already pending. Either one
    // shows a tip and sends nothing.
    if (FriendDic[FriendType.friend].Count >= FriendMax)
    {
      WeakTip.CreateTip(LanguageManager.GetInstance().GetText("full_friend"));
      return;
    }
    if (IsSendQuest(gpId))
    {
      WeakTip.CreateTip(LanguageManager.GetInstance().GetText("already_add_friend"));
      return;
    }
    //cmd25404 加好友
    SocketNetCommand socketCommand = new SocketNetCommand((short)JsonProtoc.AddFriend, (JsonValue json) =>
    {
      FriendInfo info = FriendInfo.Create(json.Get("friendInfo"));
      // If the target had already sent a request to this player, success makes them a friend at
      // once. Otherwise the gpId moves to sendrequest and leaves the recommendations.
      if (IsInRequest(gpId))
      {
        Remove(info.gpId);
        AddInfo(info, FriendType.friend);
        Refrash();
      }
      else
      {
        WeakTip.CreateTip(LanguageManager.GetInstance().GetText("add_friend_tip"));
        Remove(info.gpId);
        AddInfo(info, FriendType.sendrequest);
        RemoveRecommend(info.gpId);
        Refrash();
      }
      if (OnAddSueess != null)
      {
        OnAddSueess();
      }
    }, OnAddFail);
    socketCommand.AddField("friendId", gpId);
    SocketManager.GetInstance().Send(socketCommand);
  }

  public void AddInfo(FriendInfo info, FriendType type)
  {
    if (!FriendDic.ContainsKey(type))
    {
      FriendDic.Add(type, new Dictionary<string, FriendInfo>());
    }
    // Adding a gpId already in the bucket keeps the old entry and drops the new info.
    if (!FriendDic[type].ContainsKey(info.gpId))
    {
      FriendDic[type].Add(info.gpId, info);
    }
  }

  public void OnAddFail(JsonValue json)
  {
    // The status code picks the message key; e.g. sc 12 shows the text for server_sc_12.
    int val = json.Get("sc").GetInt();
    ConfirmDlg.CreateTitleDlg(LanguageManager.GetInstance().GetText("wrong_lab"),
          LanguageManager.GetInstance().GetText("server_sc_" + val),
          null,
          null,
          string.Empty,
          string.Empty,
          false);
  }

  public void RemoveFriend(string gpId)
  {
    // IsFriend also accepts a gpId that is only in the request bucket, so pending requests can be
    // removed through here too.
    if (!IsFriend(gpId))
    {
      WeakTip.CreateTip(LanguageManager.GetInstance().GetText("is_not_friend"));
      return;
    }
    //25405 删除好友
    SocketNetCommand socketCommand = new SocketNetCommand((short)JsonProtoc.RemoveFriend, (JsonValue json) =>
    {
      Remove(gpId);
      Refrash();
    });
    socketCommand.AddField("friendId", gpId);
    SocketManager.GetInstance().Send(socketCommand);
  }

  /// <summary>
  /// 赠送礼物
  /// </summary>
  /// <param name="gpId"></param>
  /// <param name="isCheat"></param>
  /// <param name="OnSueessFun"></param>
  public void SendGift(string gpId, string fbId, bool isCheat = false, SystemDelegate.VoidDelegate OnSueessFun = null)
  {
    // The local count is checked first; on success the server's sentGiftCount replaces it.
    if (SendGiftCount >= DailySendGiftMax)
    {
      WeakTip.CreateTip(LanguageManager.GetInstance().GetText("lucky_not_enough"));
      return;
    }
    SocketNetCommand socketCommand = new SocketNetCommand((short)JsonProtoc.SendGift, (JsonValue json) =>
    {
      SendGiftCount = json.Get("sentGiftCount").GetInt();
      if (OnSueessFun != null)
      {
        OnSueessFun();
      }
      SetSendState(gpId, fbId, (int)FriendInfoState.Complete);
      Refrash();
    }, (JsonValue json) =>
    {
      // Failure also marks the entries Complete, leaving SendGiftCount unchanged and OnSueessFun
      // uncalled.
      SetSendState(gpId, fbId, (int)FriendInfoState.Complete);
      Refrash();
    });
    socketCommand.AddField("friendId", gpId);
    socketCommand.AddField("facebookId", fbId);
    socketCommand.AddField("cheat", isCheat ? 1 : 0);
    SocketManager.GetInstance().Send(socketCommand);
  }

  /// <summary>
  /// 领取好友赠送幸运券
  /// </summary>
  /// <param name="gpId"></param>
  /// <param name="isCheat"></param>
  /// <param name="OnSueessFun"></param>
  public void GetGift(string gpId, bool isCheat = false, SystemDelegate.VoidDelegate OnSueessFun = null)
  {
    // The limit is read from GlobalConfig on each call, and recvFriendGiftCount takes the server's
    // value after each success. This request has no failure callback.
    if (recvFriendGiftCount >= GlobalConfig.GetInstance().recvFriendGiftMaxCount)
    {
      WeakTip.CreateTip(LanguageManager.GetInstance().GetText("friend_gift_limit"));
      return;
    }
    SocketNetCommand socketCommand = new SocketNetCommand((short)JsonProtoc.ReceiveGift, (JsonValue json) =>
    {
      KnapsackManager.GetInstance().ProcessCurrency(json, true);
      if (OnSueessFun != null)
      {
        OnSueessFun();
      }
      SetRevState(gpId, (int)FriendInfoState.Complete);
      recvFriendGiftCount = json.Get("recvFriendGiftCount").GetInt();
      Refrash();
    });
    socketCommand.AddField("friendId", gpId);
    socketCommand.AddField("cheat", isCheat ? 1 : 0);
    SocketManager.GetInstance().Send(socketCommand);
  }

  public void GetRecommendFriend(SystemDelegate.VoidDelegate OnSuessFun = null)
  {
    // curTime is the time elapsed since the last refresh. Example: with a limit of 60 and 45
    // elapsed, the tip is formatted with 15 and no request is sent; exactly 60 still blocks
    // because the test is <=.
    long curTime = GameManager.GetInstance().GetCurrentTime() - RefrashTime;
    if (curTime <= GlobalConfig.GetInstance().friendRefrashLimit)
    {
      WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("friend_refrash_limit"), GlobalConfig.GetInstance().friendRefrashLimit - curTime));
      return;
    }
    // The timestamp is taken and the old recommendations dropped before sending, so a request that
    // fails still starts a new wait and leaves the list empty.
    RefrashTime = GameManager.GetInstance().GetCurrentTime();
    recommendDic.Clear();
    SocketNetCommand socketCommand = new SocketNetCommand((short)JsonProtoc.UpdateFriend, (JsonValue json) =>
    {
      AddRecommand(json);
      if (OnSuessFun != null)
      {
        OnSuessFun();
      }
      Refrash();
    });
    SocketManager.GetInstance().Send(socketCommand);
  }

  public void AddRecommand(JsonValue json)
  {
    JsonValue recommandInfo = json.Get("recommendList");
    for (int i = 0; i < recommandInfo.GetLength(); i++)
    {
      FriendInfo info = FriendInfo.Create(recommandInfo.Get(i));
      // A gpId repeated in recommendList keeps its first entry.
      if (!recommendDic.ContainsKey(info.gpId))
      {
        recommendDic.Add(info.gpId, info);
      }
    }
  }
  //获得好友请求列表
  public void Getrequest()
  {
    // Old requests are dropped before sending, so the bucket stays empty until the reply arrives;
    // Addrequest does not call Refrash.
    FriendDic[FriendType.request].Clear();
    SocketNetCommand socketCommand = new SocketNetCommand((short)JsonProtoc.WaitAccpet, Addrequest);
    SocketManager.GetInstance().Send(socketCommand);
  }

  public void Addrequest(JsonValue json)
  {
    JsonValue requestInfo = json.Get("friendInfo");
    for (int i = 0; i < requestInfo.GetLength(); i++)
    {
      FriendInfo info = FriendInfo.Create(requestInfo.Get(i));
      AddInfo(info, FriendType.request);
    }
  }

  public void ResetData(JsonValue json)
  {
    SendGiftCount = json.Get("sentGiftCount").GetInt();
    recvFriendGiftCount = json.Get("recvFriendGiftCount").GetInt();
  }

  public Dictionary<string, FriendInfo> GetRecommend()
  {
    return recommendDic;
  }

  public int GetRequestCount()
  {
    return FriendDic[FriendType.request].Count;
  }

  public bool IsSendQuest(string gpId)
  {
    return Contains(FriendType.sendrequest, gpId);
  }

  public void RemoveRecommend(string gpId)
  {
    if (recommendDic.ContainsKey(gpId))
    {
      recommendDic.Remove(gpId);
    }
  }

  public bool IsFriend(string gpId)
  {
    // A gpId in the request bucket counts as a friend here as well.
    return Contains(FriendType.friend, gpId) || Contains(FriendType.request, gpId);
  }

  public bool IsInRequest(string gpId)
  {
    return Contains(FriendType.request, gpId);
  }

  public void RefrashFriendInfo(Dictionary<string, SocialFriendInfo> friendDic)
  {
    foreach (string item in friendDic.Keys)
    {
      // Only new keys are added, and for each one its gpId is removed from every FriendDic bucket.
      // Entries for keys already present are not updated.
      if (!_FbFriendInfo.ContainsKey(item))
      {
        _FbFriendInfo.Add(item, FBFriendInfo.Create(friendDic[item]));
        Remove(friendDic[item].gpId);
      }
    }
    if (FriendController.instance != null)
    {
      FriendController.instance.Refrash();
    }
  }

  public bool Contains(FriendType type, string gpId)
  {
    if (!FriendDic.ContainsKey(type))
    {
      return false;
    }
    if (FriendDic[type].ContainsKey(gpId))
    {
      return true;
    }
    return false;
  }

  public void Remove(string gpId)
  {
    // Removing from the inner dictionaries while iterating the outer keys is allowed because the
    // outer dictionary itself is not modified.
    foreach (var item in FriendDic.Keys)
    {
      if (FriendDic[item].ContainsKey(gpId))
      {
        FriendDic[item].Remove(gpId);
      }
    }
  }

  public void RemoveInfo(FriendInfo info, FriendType type)
  {
    if (!FriendDic.ContainsKey(type))
    {
      return;
    }
    if (FriendDic[type].ContainsKey(info.gpId))
    {
      FriendDic[type].Remove(info.gpId);
    }
  }

  /// <summary>
  /// 获得
  /// </summary>
  /// <param name="gpId"></param>
  /// <returns></returns>
  public FriendInfo GetFriendInfo(string gpId)
  {
    return null;
  }

  /// <summary>
  /// Returns the live dictionary, not a copy, or null for a type with no bucket, so caller changes
  /// affect the manager.
  /// </summary>
  public Dictionary<string, FriendInfo> GetFriendDicByType(FriendType type)
  {
    if (!FriendDic.ContainsKey(type))
    {
      return null;
    }
    return FriendDic[type];
  }

  public Dictionary<string, FBFriendInfo> GetFriendInfoDic()
  {
    return _FbFriendInfo;
  }

  public void ClearFBfriend()
  {
    _FbFriendInfo.Clear();
  }

  public string GetText(string key)
  {
    return LanguageManager.GetInstance().GetText(key);
  }
  #endregion
}
