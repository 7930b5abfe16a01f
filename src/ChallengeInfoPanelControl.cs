/*
 * Fills every label at creation from ChallengeManager's config and saved level record, while the
 * ranking comes later through a delayed socket request and fills its grid only in OnRankSuccess.
 * Pressing start does nothing locally beyond calling StartChallenge; the remaining steps live in
 * that call's callback. The progress panel then waits on a second callback from ClearAllPatient,
 * so it never appears before the hospital's patients are cleared.
 */
using UnityEngine;

/// <summary>
/// One challenge level's details before starting: pass conditions, star times, best record, the
/// level ranking (NetProtocol.GET_CHALLENGE_LEVEL_INFO), free attempts, and the start button. A
/// successful start closes this panel, runs the caller's delegate (which closes the map), puts the
/// manager in challenge mode, clears the hospital's patients and shows the challenge progress.
/// </summary>
public class ChallengeInfoPanelControl : MonoBehaviour
{
    private const string PREFAB_PATH = "GuiPrefab/Challenge/Panel_ChallengeInfo";

    public UILabel title;
    public UILabel condition1Desc;
    public UILabel condition2Desc;
    public UILabel starTimeLab;
    public UILabel bestRecord;
    public UILabel freeTimesLab;
    public UIGrid rankGrid;
    public GameObject rankItem;
    public GameObject startBtn;
    public GameObject closeBtn;

    /// <summary>
    /// Set in _Init and read by OnStart; mStartDel may be null, which OnStart checks before calling
    /// it.
    /// </summary>
    private ChallengeConfig mConfig;
    private SystemDelegate.VoidDelegate mStartDel;

    public static ChallengeInfoPanelControl Create(int id, SystemDelegate.VoidDelegate startDel)
    {
        GameObject obj = GameObject.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
        ChallengeInfoPanelControl controller = obj.GetComponent<ChallengeInfoPanelControl>();
        controller._Init(id, startDel);
        return controller;
    }

    private void _Init(int id, SystemDelegate.VoidDelegate startDel)
    {
        mStartDel = startDel;
        mConfig = ChallengeManager.GetInstance().GetChallengeConfigById(id);
        // Titles come from per-id language keys, e.g. id 3 reads "challenge_name_3".
        title.text = GetText("challenge_name_" + id);
        condition1Desc.text = GetConditionDesc(mConfig.condition1);
        condition2Desc.text = GetConditionDesc(mConfig.condition2);
        string times = string.Empty;
        // Star times are joined in table order with " / " between them, each as a formatted
        // duration, e.g. three thresholds give "t1 / t2 / t3".
        for (int i = 0; i < mConfig.starTime.Count; i++)
        {
            times += (i > 0 ? " / " : string.Empty) + MyGUIUtility.ExchangeSecondsToLabelText(mConfig.starTime[i], true);
        }
        starTimeLab.text = times;
        ChallengeLevelInfo levelInfo = ChallengeManager.GetInstance().GetChallengeLevelById(id);
        // With no saved record for this level, the best-record label is left empty instead of
        // showing a zero time.
        bestRecord.text = levelInfo == null ? string.Empty
            : string.Format(GetText("best_record"), MyGUIUtility.ExchangeSecondsToLabelText(levelInfo.bestRecord, true));
        freeTimesLab.text = ChallengeManager.GetInstance().GetCurFreeTimes().ToString();
        UIEventListener.Get(startBtn).onClick = OnStart;
        UIEventListener.Get(closeBtn).onClick = OnClose;

        // Sent through SocketDelayManager, so the rank grid stays unfilled until OnRankSuccess
        // runs; no error handler is given.
        SocketNetCommand command = new SocketNetCommand(NetProtocol.GET_CHALLENGE_LEVEL_INFO, OnRankSuccess, null);
        command.AddField("id", id);
        SocketDelayManager.Instance.SendDelay(command);
    }

    /// <summary>
    /// One row per entry of "rankList" ({name, clearTime}), in the server's order.
    /// </summary>
    private void OnRankSuccess(JsonValue json)
    {
        // Old rows are cleared first so a second reply does not stack rows; the template is active
        // only while it is cloned.
        NGUIUtility.ClearChildren(rankGrid.gameObject);
        rankItem.SetActive(true);
        JsonValue list = json.Get("rankList");
        for (int i = 0; i < list.GetLength(); i++)
        {
            NGUITools.AddChild(rankGrid.gameObject, rankItem).GetComponent<ChallengeRankingItem>().Init(
                list.Get(i).Get("name").GetString(), MyGUIUtility.ExchangeSecondsToLabelText(list.Get(i).Get("clearTime").GetInt(), true));
        }
        rankItem.SetActive(false);
        rankGrid.Reposition();
    }

    private string GetConditionDesc(ChallengePassCondition condition)
    {
        // Only the cure-rate condition gets a percent sign, e.g. a rate of 80 shows as "80%",
        // while counts show bare.
        string sign = condition.conditionType == ChallengeConditionType.CureRate ? "%" : string.Empty;
        return string.Format(GetText("challenge_pass_condition_" + (int)condition.conditionType), condition.num + sign);
    }

    private void OnStart(GameObject go)
    {
        // As a restart does: the hospital is cleared of patients, then the progress panel starts.
        ChallengeConfig config = mConfig;
        // Everything below runs only inside StartChallenge's callback, not at the moment the
        // button is pressed.
        ChallengeManager.GetInstance().StartChallenge(config, delegate ()
        {
            if (mStartDel != null)
            {
                mStartDel();
            }
            // Guards against the panel having been destroyed before the callback arrives; the mode
            // switch and clearing after it still run.
            if (this != null)
            {
                GetComponent<UIComponent>().End();
            }
            ChallengeManager.GetInstance().SetChallengeMode(true);
            // The progress panel is shown only in ClearAllPatient's callback, after the patients
            // are cleared, using the config captured in the local variable.
            VirtualHospitalManagerSystem.HospitalManagerSystem.instance.ClearAllPatient(delegate ()
            {
                MainUIController.instance.ShowChallengeProgress(config);
            });
        });
    }

    private void OnClose(GameObject go)
    {
        GetComponent<UIComponent>().End();
    }

    private string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}
