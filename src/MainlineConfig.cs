/*
 * Holds one main-line task row. Init reads the id, task id, target, reward, title and content text
 * keys, preId and isCount from a JSON row, and GetTitle and GetContent resolve the text keys
 * through LanguageManager on each call.
 */
using UnityEngine;
public class MainlineConfig
{
    public int mId { get; private set; }//mainlineConfigId
    public int mTaskId { get; private set; }//任务activeValue
    public int mTargetValue { get; private set; }//目标值0-99
    public RewardInfo mReward { get; private set; }//道具id
    /// <summary>
    /// preId links rows into a chain; the manager's preId lookup finds the row that follows a given
    /// task.
    /// </summary>
    public int mPreId { get; private set; }//taskId

    /// <summary>
    /// Read from isCount; it selects the title format in the panel.
    /// </summary>
    public int mCount { get; private set; }
    private string titleKey;
    private string contentKey;


    public void Init(JsonValue json)
    {
        mId = json.Get("id").GetInt();
        mTaskId = json.Get("taskId").GetInt();
        mTargetValue = json.Get("targetValue").GetInt();
        mReward = new RewardInfo();
        // rewardInfo arrives as a string and is parsed as JSON before the reward is built.
        mReward.InitRewardInfo((JsonUtility.ToObjectFromJS(json.Get("rewardInfo").GetString())));
        titleKey = json.Get("title").GetString();
        contentKey = json.Get("content").GetString();
        mPreId = json.Get("preId").GetInt();
        mCount = json.Get("isCount").GetInt();
    }

    /// <summary>
    /// 获取标题
    /// </summary>
    /// <returns></returns>
    public string GetTitle()
    {
        // The title may contain format placeholders, which the panel fills.
        return LanguageManager.GetInstance().GetText(titleKey);
    }

    /// <summary>
    /// 获取内容
    /// </summary>
    /// <returns></returns>
    public string GetContent()
    {
        return LanguageManager.GetInstance().GetText(contentKey);
    }
}
