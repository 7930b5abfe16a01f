/*
 * Fills the win view: clear time, best record and rank from ChallengeManager's current level, and
 * the reward item chosen by star count. When a reward-doubling activity is active, a coroutine
 * later shows the bonus percentage and the scaled count. The share button posts a formatted text
 * with rank, level id and clear time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChallengeSuccessControl : MonoBehaviour
{
    public UILabel finishTip;
    public UILabel finishTime;
    public GameObject FBBtn;
    public UILabel bestRecord;
    public UILabel ranking;
    public UILabel rewardTip;
    public GameObject rewardItem;

    public UILabel activityAddLab;

    ChallengeLevelInfo info;
    int mStarNum;
    string mCurClearTime;
    KnapsackItem configReward;

    public void Init(int starNum, int clearTime)
    {
        mStarNum = starNum;
        mCurClearTime = MyGUIUtility.ExchangeSecondsToLabelText(clearTime, true);

        info = ChallengeManager.GetInstance().GetCurLevel();

        finishTip.text = LanguageManager.GetInstance().GetText("complete_time");
        finishTime.text = mCurClearTime;

        string temp = MyGUIUtility.ExchangeSecondsToLabelText(info.bestRecord, true);
        bestRecord.text = string.Format(LanguageManager.GetInstance().GetText("best_record"), temp);
        ranking.text = string.Format(LanguageManager.GetInstance().GetText("challenge_ranking"), info.rank);

        rewardTip.text = LanguageManager.GetInstance().GetText("reward_tip");
        // Reward index is starNum - 1, so one star takes the first item; starNum must be at least
        // 1 and within the item count.
        configReward = ChallengeManager.GetInstance().curChallengeConfig.reward.GetItems()[starNum - 1];
        rewardItem.GetComponent<KnapsackItemController>().Refresh(configReward, 0, false, KnapsackItemController.NumMod.None, false);

        UIEventListener.Get(FBBtn).onClick = OnFBBtn;

        activityAddLab.gameObject.SetActive(false);
        if (ActivityManager.GetInstance().ContainActivity(ActivityEffectType.ChallengeRewardDouble))
        {
            StartCoroutine(ActivityAddAnim());
        }

    }

    IEnumerator ActivityAddAnim()
    {
        yield return new WaitForSeconds(0.5f);

        float val = ActivityManager.GetInstance().GetEffect(ActivityEffectType.ChallengeRewardDouble).effectValue;

        // e.g. effectValue 1.5 shows "+50%" and turns a reward of 5 into 7 (7.5 floored).
        activityAddLab.text = "+" + Mathf.FloorToInt((val - 1) * 100) + "%";
        rewardItem.GetComponent<KnapsackItemController>().Num.text = Mathf.FloorToInt(configReward.num * val).ToString();

        activityAddLab.gameObject.SetActive(true);
        activityAddLab.transform.localScale = Vector3.one;
        activityAddLab.alpha = 1;

        // Pulses the label twice, then the alpha tween fades it after a 2 s delay and hides it
        // when done.
        LeanTween.scale(activityAddLab.gameObject, new Vector3(1.2f, 1.2f, 1), 0.5f).setLoopPingPong(2);

        TweenAlpha ta = TweenAlpha.Begin(activityAddLab.gameObject, 1f, 0);
        ta.SetOnFinished(() => {
            activityAddLab.gameObject.SetActive(false);
        });
        ta.delay = 2f;
        ta.PlayForward();
    }

    void OnFBBtn(GameObject go)
    {
        string tipid = "fb_share_content_format";
        string des = string.Format(LanguageManager.GetInstance().GetText(tipid), info.rank, info.cId, mCurClearTime);
        SocialManager.GetInstance().ShareLink(des, info.cId.ToString());
    }
}
