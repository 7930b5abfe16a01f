using UnityEngine;

/// <summary>
/// Implementations are ordered by SortWeight; other members are paired load, ready-check and show
/// calls.
/// </summary>
public interface IAdsHelper
{
    /// <summary>
    /// 初始化
    /// </summary>
    void Init();

    /// <summary>
    /// 获得name
    /// </summary>
    /// <returns></returns>
    string GetName();

    /// <summary>
    /// 显示视频
    /// </summary>
    void ShowVideo(System.Action handleFinished);

    /// <summary>
    /// 显示奖励视频
    /// </summary>
    void ShowRewardedVideo(System.Action handleFinished);

    /// <summary>
    /// 是否有视频缓存
    /// </summary>
    /// <returns></returns>
    bool IsVideoReady();
     
    /// <summary>
    /// 是否有奖励视频缓存
    /// </summary>
    /// <returns></returns>
    bool IsRewardVideoReady();

    /// <summary>
    /// 加载视频
    /// </summary>
    void LoadVideo();

    /// <summary>
    /// 加载奖励视频
    /// </summary>
    void LoadRewardedVideo();

    /// <summary>
    /// 当应用程序暂停
    /// </summary>
    /// <param name="pauseStatus"></param>
    void OnApplicationPause(bool pauseStatus);

    /// <summary>
    /// 清除
    /// </summary>
    void Clear();

    /// <summary>
    /// 权重
    /// </summary>
    int SortWeight { get; set; }
}
