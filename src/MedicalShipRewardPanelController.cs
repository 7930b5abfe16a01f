/*
 * Runs the score-milestone reward panel. Refresh(stat) sets the countdown mode and the texts,
 * subscribes to the choice event and loads the stage data and thresholds from MedicalShipManager.
 * It then builds one MedicalShipRewardInfo row per threshold through RefreshItem. Player choices
 * arrive through the event into rewardSelect, keyed by threshold score. GetReward sends one claim
 * request per chosen, reached and unclaimed milestone and starts that row's animation. Success
 * then locks the claimed rows, applies the currencies and equipment from the reply and resets the
 * selections. The listener added in Refresh is removed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using SmileUtil;

public class MedicalShipRewardPanelController : MonoBehaviour
{
    public UILabel messageLabel;
    public GameObject getRewardBtn;
    public UILabel finishLabel;
    public UILabel getRewardLabel;
    public GameObject getRewardGrayBtn;
    public UILabel getGrayLab;

    public UILabel mRewardTimeLab;
    public UILabel mRewardScoreLab;
    public UILabel mRewardNumLab;

    public GameObject rewardItem;
    public UIGrid rewardItemGird;

    /// <summary>
    /// Stage data keyed by milestone score. RefreshItem and GetReward index it with the scores from
    /// the manager, so each score needs an entry or the lookup throws.
    /// </summary>
    Dictionary<int, StageRewardInfo> stageInfoDic;

    /// <summary>
    /// Number of milestones that are reached and not yet chosen. It comes from the rows' Init
    /// results and drops by one for each claim sent.
    /// </summary>
    int canGetRewardNum;

    /// <summary>
    /// Milestone scores in display order. Position i here matches the row in items[i] and progress
    /// i+1 in claim requests.
    /// </summary>
    List<int> rewardDic;
    List<GameObject> items = new List<GameObject>();
    Dictionary<int, MedicalShipRewardInfo> rewardItemInfo = new Dictionary<int, MedicalShipRewardInfo>();
    /// <summary>
    /// Chosen item type per milestone score. It is cleared on every rebuild and after every
    /// successful claim.
    /// </summary>
    Dictionary<int, int> rewardSelect = new Dictionary<int, int>();

    /// <summary>
    /// Set to false in the first-day state so that Update stops overwriting the "reward ended" text
    /// with a countdown.
    /// </summary>
    bool isRefreshTime = true;

    public void Refresh(int stat)
    {
        if (stat == (int)enOpenStatus.firstDayCurrentTime)
        {
            isRefreshTime = false;
            mRewardTimeLab.text = GetText("medical_ship_reward_is_end");
        }
        else if (stat == (int)enOpenStatus.currentTime)
        {
        }
        else if (stat == (int)enOpenStatus.closeTime)
        {
        }
        this.gameObject.SetActive(true);
        messageLabel.text = LanguageManager.GetInstance().GetText("medicalship_reward_message");
        finishLabel.text = getGrayLab.text = LanguageManager.GetInstance().GetText("week_month_get_lab");
       
        // Assigning onClick replaces any earlier handler, so calling Refresh again does not stack
        // GetReward.
        UIEventListener.Get(getRewardBtn).onClick = GetReward;

        stageInfoDic = MedicalShipManager.GetInstance().GetStageRewardInfo();
        EventNotificationCenter.GetInstance().AddListener<int, int>("get_reward_select_info", GetSelectInfo);
        rewardDic = MedicalShipManager.GetInstance().GetProcessScore();
        RefreshItem();



    }

    void GetSelectInfo(int process, int type)
    {
        // Stores or overwrites the choice for that milestone, so the last click wins. It then
        // updates the "chosen/claimable" counter on the button.
        if (rewardSelect != null)
        {
            if (!rewardSelect.ContainsKey(process))
            {
                rewardSelect[process] = type;
            }
            if (rewardSelect[process] != type)
            {
                rewardSelect[process] = type;
            }
            Refresh();
        }
        else
        {
            BJDebug.LogError("rewardSelect is null");
        }
    }

    void OnDestroy()
    {
        EventNotificationCenter.GetInstance().RemoveListener<int, int>("get_reward_select_info", GetSelectInfo);
    }

    void GetReward(GameObject go)
    {
        int wrongNum = 0;
        // Walks the milestones in order and stops at the first one the score has not reached.
        // Milestones the player has already claimed or has not chosen are skipped.
        for (int i = 0; i < MedicalShipManager.GetInstance().GetRewardCount(); i++)
        {
            int tmpScore = MedicalShipManager.GetInstance().GetProcessScore()[i];
            if (MedicalShipManager.GetInstance().GetScore() < tmpScore)
            {
                break;
            }

            if (MedicalShipManager.GetInstance().isGotRewardValue(i))
            {
                continue;
            }

            if (!rewardSelect.ContainsKey(tmpScore))
            {
               continue;
            }
          
            // wrongNum counts the claims actually sent. If it stays zero, a tip says that nothing
            // was selected.
            ++wrongNum;
            SocketNetCommand cmd = new SocketNetCommand(NetProtocol.ON_GET_MEDICAL_SCHEDULE_REV, Success, null);
            // The server's progress is 1-based, so the first milestone is sent as 1.
            cmd.AddField("progress", i + 1);
            cmd.AddField("type", rewardSelect[tmpScore]);
            SocketDelayManager.Instance.SendDelay(cmd);
            // Stores the choice on the stage data before the animation starts, so the Init call
            // inside the animation draws the chosen state.
            stageInfoDic[tmpScore].SetType(rewardSelect[tmpScore]);
            rewardItemInfo[tmpScore].PlayGetAnim();
            EventNotificationCenter.GetInstance().Broadcast<int>("medicalship_isget_value", i);
            canGetRewardNum--;
        }
        if (wrongNum == 0)
        {
            WeakTip.CreateTip(LanguageManager.GetInstance().GetText("medicalship_reward_no_select"));
        }


    }
    void Success(JsonValue json)
    {
        for (int i = 0; i < MedicalShipManager.GetInstance().GetRewardCount(); i++)
        {
            // Turns off every collider on rows the manager marks as claimed. This relies on items
            // being indexed the same way as the manager's milestones.
            if (MedicalShipManager.GetInstance().GetGetRewardValue().Contains(i))
            {
                BoxCollider[] box_collider = items[i].GetComponentsInChildren<BoxCollider>();
                foreach (BoxCollider col in box_collider)
                {
                    col.enabled = false;
                }
            }
        }

        MainLineManager.GetInstance().AddMainLineNewEquip(json); 
        KnapsackManager.GetInstance().ProcessCurrency(json, false);

        // Clearing the selections resets the button text to "0/n", where n is the remaining
        // claimable count.
        rewardSelect.Clear();
        Refresh();
    }

    public void RefreshItem()
    {
        int rewardScoreShow = 0;
        canGetRewardNum = 0;
        // Destroys the old rows and clears both lookups before rebuilding, so that
        // rewardItemInfo.Add does not fail on duplicate scores.
        NGUITools.DestroyChildren(rewardItemGird.transform);
        rewardItemInfo.Clear();
        items.Clear();
        int score = MedicalShipManager.GetInstance().GetScore();
        for (int i = 0; i < rewardDic.Count; i++)
        {
            int tmpScore = rewardDic[i];
            // Keeps the last threshold strictly below the current score. With thresholds [100,
            // 200, 300] and a score of 250 it shows 200, but a score of exactly 200 shows 100.
            if (tmpScore < score)
            {
                rewardScoreShow = tmpScore;
            }
            GameObject info = Instantiate(rewardItem, rewardItemGird.transform);
            info.SetActive(true);
            items.Add(info);
            MedicalShipRewardInfo medicalInfo = info.GetComponent<MedicalShipRewardInfo>();
            rewardItemInfo.Add(tmpScore, medicalInfo);
            if (medicalInfo.Init(stageInfoDic[tmpScore]))
            {
                canGetRewardNum++;
            }
        }
        rewardItemGird.Reposition();

        mRewardScoreLab.text = MedicalShipManager.GetInstance().GetScore().ToString();
        mRewardNumLab.text = rewardScoreShow.ToString();
        rewardSelect.Clear();
        Refresh();
    }

    private void Refresh()
    {
        // With nothing claimable the grey button replaces the active one. Otherwise the label
        // shows chosen over claimable, for example "1/3".
        if (canGetRewardNum <= 0)
        {
            getRewardGrayBtn.SetActive(true);
            getRewardBtn.SetActive(false);
        }
        else
        {
            getRewardGrayBtn.SetActive(false);
            getRewardBtn.SetActive(true);
            getRewardLabel.text = rewardSelect.Count + "/" + canGetRewardNum;
        }

    }

    void Update()
    {
        // Same countdown as the ranking panel, skipped once isRefreshTime has been turned off.
        long left = MedicalShipManager.GetInstance().GetTime() - GameManager.GetInstance().GetCurrentTime();
        if (isRefreshTime && MedicalShipManager.GetInstance().IsNeedUpdate(left) && left > 0)
        {
            MedicalShipManager.GetInstance().CdOrOther(mRewardTimeLab, left);           
        }
    }

    private string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}
