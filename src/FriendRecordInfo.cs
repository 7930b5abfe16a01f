/*
 * Parses a friend record of name, level, gpId and time from JSON and writes it back with the same
 * keys. It also shows one record in a clickable list item that visits that player.
 */
using QuavaNix;
using UnityEngine;

public abstract class FriendBaseRecordInfo
{
  protected FriendBaseRecordInfo()
  {

  }

  public string gpId { get; protected set; }

  public int Level { get; protected set; }

  public string Name { get; protected set; }

  /// <summary>
  /// 上次拜访时间
  /// </summary>
  public long UpdateTime { get; protected set; }
}

public class FriendRecordInfo : FriendBaseRecordInfo
{
  /// <summary>
  /// 解析Json数据
  /// </summary>
  /// <param name="json"></param>
  public FriendRecordInfo(JsonValue json)
  {
    Name = json.Get("name").GetString();
    Level = json.Get("level").GetInt();
    gpId = json.Get("gpId").GetString();
    UpdateTime = json.Get("time").GetLong();
  }
  /// <summary>
  /// Json数据字段转换
  /// </summary>
  /// <returns></returns>
  public JsonValue ToJson()
  {
    // Uses the same keys the constructor reads, including time for UpdateTime, so a record
    // survives a round trip.
    JsonValue json = new JsonValue();
    json.Add("gpId", gpId);
    json.Add("name", Name);
    json.Add("level", Level);
    json.Add("time", UpdateTime);
    return json;
  }
}


public class FriendRecordItem : MonoBehaviour
{

  public UILabel level;
  public UILabel Name;
  private FriendRecordInfo curInfo;

  // Use this for initialization
  void Start()
  {

    // Refresh must have run before a click, since OnVisit reads curInfo.
    UIEventListener.Get(gameObject).onClick = OnVisit;
  }

  public void Refresh(FriendRecordInfo info)
  {
    Name.text = info.Name;
    level.text = info.Level.ToString();
    curInfo = info;
  }

  public void OnVisit(GameObject ob)
  {
    // Passes 2 as the second argument, where the friend panel's info button passes 1, and gives no
    // callback.
    FriendManager.Visit(curInfo.gpId, 2);
  }
}
