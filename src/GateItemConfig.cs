/// <summary>
/// 关卡子项中的任务
/// </summary>
public class GateItemConfig
{
  public GateItemConfig()
  {
  }

  /// <summary>
  /// 任务Id，自己表随便填
  /// </summary>
  public int mId { get; private set; }

  /// <summary>
  /// 任务ID，跟随主线系统
  /// </summary>
  public int mTaskId { get; private set; }

  /// <summary>
  /// 任务类型，跟随主线系统
  /// </summary>
  public int mTaskType { get; private set; }

  /// <summary>
  /// 目标值
  /// </summary>
  public int mTargetValue { get; private set; }

  /// <summary>
  /// 是否累计，1为累计，1以外无视
  /// </summary>
  public int mCount { get; private set; }

  /// <summary>
  /// Init the specified json.
  /// </summary>
  /// <param name="json">Json.</param>
  public void Init(JsonValue json)
  {
    // All fields come straight from a single config row; a missing key gives whatever GetInt
    // returns for it.
    mId = json.Get("id").GetInt();
    mTaskId = json.Get("taskId").GetInt();
    mTaskType = json.Get("taskType").GetInt();
    mTargetValue = json.Get("targetValue").GetInt();
    // Only 1 means cumulative; every other value counts as not cumulative.
    mCount = json.Get("isCount").GetInt();
  }

}
