/*
 * Singleton holding the challenge config table, the player's per-level records and the live
 * counters of the running challenge, and sending the start, complete, quit and restart requests.
 * Init loads the config and listens for player info, whose handler sets free attempts and level
 * records. A start rebuilds the patient counters, asks for payment when no free attempt remains,
 * and then sends the request. Completing a challenge sends the condition values and merges the
 * server result into the level records. Quit and restart both clear patients first and report
 * through CompleteChallenge without a result panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeManager : BaseManager, IBaseManager
{
    public const string CONFIG_PATH = "GameConfigChallangeTask";

    private static ChallengeManager instance_ = null;

    // 挑战模式配置表
    private Dictionary<int, ChallengeConfig> challengeConfDic = new Dictionary<int, ChallengeConfig>();

    /// <summary>
    /// Only SetChallengeMode sets this to true; Init and ClearData reset it to false.
    /// _ChallengeQuit acts only while it is true.
    /// </summary>
    public bool isChallenging { get; private set; }

    public long startTime { get; private set; }

    public ChallengeConfig curChallengeConfig { get; private set; }

    /// <summary>
    /// These are public counters for the running challenge. InitChallengeInfo zeroes them; in this
    /// class only patientTotalCount (from the config) and totalProfit (from RefreshCurrentTaskInfo)
    /// are assigned otherwise.
    /// </summary>
    public int patientTotalCount;
    public int patientTotalCureCount;
    public int patientTotalDeathCount;
    public int patientTotalLeaveCount;
    public int totalProfit;

    /// <summary>
    /// Records of cleared levels, keyed by level id. The presence of a key is what
    /// IsClearPreviousGate treats as cleared.
    /// </summary>
    private Dictionary<int, ChallengeLevelInfo> challengeLevelDic = new Dictionary<int, ChallengeLevelInfo>();
    /// <summary>
    /// Per-patient-type counts for the current challenge, keyed by patient id. curPatientType lists
    /// the same ids in first-seen order and shrinks through RemoveCurPatientById, while the
    /// dictionary keeps its entries.
    /// </summary>
    private Dictionary<int, ChallengeInfo> challengeInfoDic = new Dictionary<int, ChallengeInfo>();

    private List<int> curPatientType = new List<int>();

    /// <summary>
    /// Starts at 4 until the player-info handler or SetChallengeTaskCount overwrites it.
    /// </summary>
    private int curFreeTimes = 4;

    public static ChallengeManager GetInstance()
    {
        if (instance_ == null)
        {
            instance_ = new ChallengeManager();
        }
        return instance_;
    }

    /// <summary>
    /// Clear removes the listener and the config table. ClearData only drops player records and
    /// challenge flags and keeps the config.
    /// </summary>
    public override void Clear()
    {
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", NetLoadInfo);
        challengeConfDic.Clear();
    }

    public override void ClearData()
    {
        challengeLevelDic.Clear();
        isChallenging = false;
        PatientManager.banPatientSpawn = false;
    }

    public override System.Collections.IEnumerator Init()
    {
        // The listener is added before the config loads. The counters are zeroed and
        // curChallengeConfig is nulled, so no challenge is active after Init.
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", NetLoadInfo);

        InitConfig();
        curChallengeConfig = null;
        InitChallengeInfo();
        isChallenging = false;

        yield return 1;
    }

    private void InitConfig()
    {
        JsonValue json = BJUtility.LoadJsonConfig(CONFIG_PATH);
        // A missing config leaves the table empty, so GetMapCount returns 0 and no map pages are
        // built.
        if (json == null || json.IsNull())
        {
            return;
        }
        json = json.Get("root");
        for (int i = 0; i < json.GetLength(); ++i)
        {
            ChallengeConfig config = new ChallengeConfig(json.Get(i));
            // When ids repeat, the first entry wins.
            if (!challengeConfDic.ContainsKey(config.cId))
            {
                challengeConfDic.Add(config.cId, config);
            }
        }
    }

    private void InitChallengeInfo()
    {
        patientTotalCount = 0;
        patientTotalCureCount = 0;
        patientTotalDeathCount = 0;
        patientTotalLeaveCount = 0;
        totalProfit = 0;
        challengeInfoDic.Clear();
        curPatientType.Clear();
    }

    private void NetLoadInfo(JsonValue userJson)
    {
        int challengeTaskCount = 0;
        if (userJson.HasKey("challangeTaskCount"))
        {
            challengeTaskCount = userJson.Get("challangeTaskCount").GetInt();
        }
        // Free attempts are the daily free count minus the used count, e.g. 3 daily with 1 used
        // gives 2. A missing key counts as 0 used. Unlike DecCurFreeTimes, this step does not
        // clamp to zero.
        curFreeTimes = GlobalConfig.GetInstance().dailyChallangeFreeCount - challengeTaskCount;
        if (userJson.HasKey("challangeTaskInfo"))
        {
            RefreshChallengeTaskInfo(userJson.Get("challangeTaskInfo"));
        }
    }

    public void RefreshChallengeTaskInfo(JsonValue challengeJson)
    {
        // The dictionary is rebuilt from scratch; a later entry with the same id overwrites an
        // earlier one.
        challengeLevelDic.Clear();
        // 挑战关卡信息
        for (int i = 0; i < challengeJson.GetLength(); ++i)
        {
            ChallengeLevelInfo info = new ChallengeLevelInfo(challengeJson.Get(i));
            challengeLevelDic[info.cId] = info;
        }
    }

    public void SetChallengeTaskCount(int count)
    {
        curFreeTimes = GlobalConfig.GetInstance().dailyChallangeFreeCount - count;
    }

    public Dictionary<int, ChallengeConfig> GetChallengeConfig()
    {
        return challengeConfDic;
    }

    public ChallengeConfig GetChallengeConfigById(int id)
    {
        if (challengeConfDic.ContainsKey(id))
        {
            return challengeConfDic[id];
        }
        return null;
    }

    public ChallengeLevelInfo GetChallengeLevelById(int id)
    {
        if (challengeLevelDic.ContainsKey(id))
        {
            return challengeLevelDic[id];
        }
        return null;
    }

    /// <summary>
    /// Expects curChallengeConfig to be set. ChallengeSuccess uses a null result to decide whether
    /// to add a new record.
    /// </summary>
    public ChallengeLevelInfo GetCurLevel()
    {
        if(challengeLevelDic.ContainsKey(curChallengeConfig.cId))
        {
            return challengeLevelDic[curChallengeConfig.cId];
        }
        return null;
    }

    public bool IsClearPreviousGate(int id)
    {
        // Level 1 always passes; level n needs a record for n-1, e.g. id 4 needs key 3.
        return id == 1 || challengeLevelDic.ContainsKey(id - 1);
    }

    public int GetCurFreeTimes()
    {
        return curFreeTimes;
    }

    public void DecCurFreeTimes()
    {
        // Clamped so that repeated decrements stop at 0.
        curFreeTimes--;
        if (curFreeTimes < 0)
        {
            curFreeTimes = 0;
        }
    }

    public long SetChallengeStartTime()
    {
        startTime = GameManager.GetInstance().GetCurrentTime();
        return startTime;
    }

    public void SetChallengeMode(bool isChallenge)
    {
        // Leaving challenge mode also lifts the patient spawn ban and resets the helicopter;
        // entering it changes only the flag.
        isChallenging = isChallenge;

        if (!isChallenge)
        {
            PatientManager.banPatientSpawn = false;
            QuavaNix.Helicopter.instance.ResetHelicopterAction();
        }
    }

    public void SetCurChallengeConfig(ChallengeConfig config)
    {
        curChallengeConfig = config;
        if (curChallengeConfig != null)
        {
            // Counters and patient lists are reset before the rebuild, so calling this again with
            // the same config, as _ChallengeRestartSuccess does, starts from zero.
            InitChallengeInfo();

            foreach (var item in curChallengeConfig.patients)
            {
                ChallengeInfo info = new ChallengeInfo(item.Key, item.Value);
                // Each entry adds its count to the total. An entry whose patient id is already
                // present adds to that ChallengeInfo instead of taking a new slot.
                patientTotalCount += item.Value;
                if (!challengeInfoDic.ContainsKey(info.patientId))
                {
                    challengeInfoDic.Add(info.patientId, info);
                    curPatientType.Add(info.patientId);
                }
                else
                {
                    challengeInfoDic[info.patientId].addTotalCount(info.totalCount);
                }
            }
        }
    }

    /// <summary>
    /// index addresses curPatientType, so it follows first-seen order and shifts after
    /// RemoveCurPatientById.
    /// </summary>
    public ChallengeInfo GetCurChallengeInfoByIndex(int index)
    {
        if (challengeInfoDic.ContainsKey(curPatientType[index]))
        {
            return challengeInfoDic[curPatientType[index]];
        }
        return null;
    }

    public List<int> GetCurPatientType()
    {
        return curPatientType;
    }

    public void RemoveCurPatientById(int patientId)
    {
        curPatientType.Remove(patientId);
    }

    /// <summary>
    /// Cure count and profit must reach num, while deaths and leavers must stay at or below it.
    /// Cure rate compares the percentage from GetCureRate. Unknown types never pass.
    /// </summary>
    public bool isAchieveCondition(ChallengePassCondition condition)
    {
        switch (condition.conditionType)
        {
            case ChallengeConditionType.PatientCureNum:
                return patientTotalCureCount >= condition.num;
            case ChallengeConditionType.DeathToll:
                return patientTotalDeathCount <= condition.num;
            case ChallengeConditionType.LeavingNum:
                return patientTotalLeaveCount <= condition.num;
            case ChallengeConditionType.CureRate:
                return GetCureRate() >= condition.num;
            case ChallengeConditionType.EarnProfit:
                return totalProfit >= condition.num;
            default:
                return false;
        }
    }

    /// <summary>
    /// Returns the raw value each condition compares; CompleteChallenge sends these values to the
    /// server.
    /// </summary>
    public int GetCurConditionNum(ChallengePassCondition condition)
    {
        switch (condition.conditionType)
        {
            case ChallengeConditionType.PatientCureNum:
                return patientTotalCureCount;
            case ChallengeConditionType.DeathToll:
                return patientTotalDeathCount;
            case ChallengeConditionType.LeavingNum:
                return patientTotalLeaveCount;
            case ChallengeConditionType.CureRate:
                return GetCureRate();
            case ChallengeConditionType.EarnProfit:
                return totalProfit;
            default:
                return 0;
        }
    }

    public int GetCureRate()
    {
        int num = patientTotalCureCount + patientTotalDeathCount + patientTotalLeaveCount;
        // When no patients have finished, the result is 0 rather than a division by zero.
        if (num == 0)
        {
            return 0;
        }
        // Cures as a truncated whole percentage of finished patients, e.g. 2 cured, 1 died and 0
        // left gives 2/3*100 = 66.
        return (int)(1f * patientTotalCureCount / num * 100);
    }

    #region 开始挑战

    /// <summary>
    /// StartSuccess runs this stored callback after the server replies.
    /// </summary>
    private SystemDelegate.VoidDelegate _startSuccessDel;
    private SystemDelegate.VoidDelegate _clearCompleteDel;

    /// <summary>
    /// 开始挑战
    /// </summary>
    public void StartChallenge(ChallengeConfig config, SystemDelegate.VoidDelegate startSuccessDel = null)
    {
        // The callback and config are stored before any dialog, so a paid start still uses them
        // once payment goes through.
        _startSuccessDel = startSuccessDel;
        SetCurChallengeConfig(config);

        // With no free attempt left, the request waits behind the purchase dialog. If the player
        // declines, nothing is sent, but the config is already set.
        if (curFreeTimes < 1)
        {
            CreateConfirmDlg(_StartChallenge);
        }
        else
        {
            _StartChallenge();
        }
    }

    /// <summary>
    /// Shows a diamond cost dialog. On confirm, startDel runs from the callback given to
    /// KnapsackManager.IsCostInfoEnough; StartChallenge and ChallengeRestart share this path.
    /// </summary>
    private void CreateConfirmDlg(SystemDelegate.VoidDelegate startDel)
    {
        string title = LanguageManager.GetInstance().GetText("non_times");
        int cost = GlobalConfig.GetInstance().buyChallangeCountMoneyCost;
        string context = string.Format(LanguageManager.GetInstance().GetText("get_times"), cost);
        KnapsackItem item = new KnapsackItem(KnapsackType.Diamond, cost);
        RewardInfo c = new RewardInfo();
        c.AddCostItem(item);
        ConfirmDlg.CreateTitleCostDlg(title, context, item, (go) => 
        {
            KnapsackManager.GetInstance().IsCostInfoEnough(c, true, (obj) =>
            {
                startDel();
            });
        }, string.Empty); 
    }

    private void _StartChallenge()
    {
        // Request 25000 carries the level id, and its reply goes to StartSuccess or StartFail.
        SocketNetCommand req = new SocketNetCommand((short)25000, StartSuccess, StartFail);
        req.AddField("id", curChallengeConfig.cId);
        SocketDelayManager.Instance.SendDelay(req, true);
    }

    private void StartSuccess(JsonValue json)
    {
        // Currency in the reply is applied first, then the caller's callback runs, then the
        // challenge music starts.
        if (json != null)
        {
            KnapsackManager.GetInstance().ProcessCurrency(json, true);
        }
        TipManager.GetInstance().StopLogTip();
        if (_startSuccessDel != null)
        {
            _startSuccessDel();
        }
        Audio2DManager.instance.PlayBGM(new List<Audio2DData>() {
            new Audio2DData(Resources.Load<AudioClip>("Audio/music/challenge1"), true, false)}, true);
    }

    private void StartFail(JsonValue json)
    {
        // A failed start goes through _ChallengeQuit, which acts only if isChallenging is already
        // true.
        _ChallengeQuit();
    }
    #endregion

    #region 挑战完成
    private bool isShowChallengeResult;
    private SystemDelegate.VoidDelegate _completeDel;

    public void CompleteChallenge(bool isShow = true, SystemDelegate.VoidDelegate CallDel = null)
    {
        // isShow decides both whether challenge patients are cleared now and whether a result
        // panel opens on reply; quit and restart pass false.
        isShowChallengeResult = isShow;
        _completeDel = CallDel;

        if (isShow)
        {
            VirtualHospitalManagerSystem.HospitalManagerSystem.instance.ClearAllChallengePatient();
        }

        // Sends both condition values and the time. The reply carries clear time, stars and rank.
        SocketNetCommand req = new SocketNetCommand((short)25006, ChallengeSuccess, ChallengeFail);
        req.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
        req.AddField("value1", GetCurConditionNum(curChallengeConfig.condition1));
        req.AddField("value2", GetCurConditionNum(curChallengeConfig.condition2));
        SocketDelayManager.Instance.SendDelay(req, true);
    }

    private void ChallengeSuccess(JsonValue json)
    {
        int time = json.Get("clearTime").GetInt();
        int star = json.Get("stars").GetInt();
        int rank = json.Get("rank").GetInt();

        // A first clear adds a record, which also opens the next level through
        // IsClearPreviousGate. A repeat clear updates rank and time on the existing record.
        ChallengeLevelInfo levelInfo = GetCurLevel();
        if (levelInfo == null)
        {
            challengeLevelDic.Add(curChallengeConfig.cId, new ChallengeLevelInfo(curChallengeConfig.cId, time, rank));
        }
        else
        {
            levelInfo.RefreshRank(rank);
            levelInfo.RefreshRecord(time);
        }

        // The completion callback runs before currency and progress updates. For quit it is
        // _ChallengeQuit; for restart it is _ChallengeRestartSuccess.
        if (_completeDel != null)
        {
            _completeDel();
        }
        KnapsackManager.GetInstance().ProcessCurrency(json, true);

        // Three or more stars credit gate value 5 and a per-level value of id plus 2000, e.g.
        // level 4 gives 2004.
        if (star >= 3)
        {
            GateManager.GetInstance().AddGateValue(5);
            GateManager.GetInstance().AddGateValue(curChallengeConfig.cId + 2000);
        }

        MainLineManager.GetInstance().AddMainLineValue(22);

        MedicalShipManager.GetInstance().AddMedicalShipTask(MedicalShipTaskAllType.challange, curChallengeConfig.cId, star);

        if (isShowChallengeResult)
        {
            ChallengeResultPanelControl.CreateSuccess(star, time);
        }
    }

    private void ChallengeFail(JsonValue json)
    {
        // Failure still runs the completion callback, so quit and restart continue when the server
        // rejects the result.
        if (_completeDel != null)
        {
            _completeDel();
        }

        if (isShowChallengeResult)
        {
            ChallengeResultPanelControl.CreateFail(json.Get("patientInfo"));
        }
    }
    #endregion

    #region 退出挑战
    /// <summary>
    /// quitDel runs at once, and the rest waits until all patients are cleared. With isNeedSend,
    /// the result is reported first and _ChallengeQuit runs as its callback on either reply;
    /// without it, _ChallengeQuit runs directly.
    /// </summary>
    public void ChallengeQuit(SystemDelegate.VoidDelegate quitDel = null, bool isNeedSend = true)
    {
        if (quitDel != null)
        {
            quitDel();
        }
        VirtualHospitalManagerSystem.HospitalManagerSystem.instance.ClearAllPatient(() =>
        {
            if (isNeedSend)
            {
                CompleteChallenge(false, _ChallengeQuit);
            }
            else
            {
                _ChallengeQuit();
            }
        });
    }

    private void _ChallengeQuit()
    {
        // Restores the main music, leaves challenge mode and reopens the menu. SetChallengeMode
        // must come first because ChallengeModeMainControl.Create refuses while isChallenging is
        // true.
        if (isChallenging)
        {
            Audio2DManager.instance.PlayBGM(new List<Audio2DData>() {
            new Audio2DData(Resources.Load<AudioClip>("Audio/music/mainScene1"), true, false)}, false);
            SetChallengeMode(false);
            ChallengeModeMainControl.Create();
        }
    }
    #endregion

    #region 重新挑战

    private SystemDelegate.VoidDelegate _restartDel;

    /// <summary>
    /// Like StartChallenge, this falls back to the paid dialog when no free attempt remains.
    /// </summary>
    public void ChallengeRestart(SystemDelegate.VoidDelegate restartDel = null)
    {
        _restartDel = restartDel;
        if (curFreeTimes < 1)
        {
            CreateConfirmDlg(_ChallengeRestart);
        }
        else
        {
            _ChallengeRestart();
        }
    }

    /// <summary>
    /// The restart order is: caller callback, clear patients, hide progress, report the current run
    /// without a result panel, then _ChallengeRestartSuccess starts the same level again.
    /// </summary>
    private void _ChallengeRestart()
    {
        if (_restartDel != null)
        {
            _restartDel();
        }

        VirtualHospitalManagerSystem.HospitalManagerSystem.instance.ClearAllPatient(() =>
        {
            MainUIController.instance.HideChallengeProgress();
            CompleteChallenge(false, _ChallengeRestartSuccess);
        });
    }

    private void _ChallengeRestartSuccess()
    {
        // Replaces any earlier start callback, so the restart's start reply shows the progress
        // display for the same config.
        _startSuccessDel = () =>
        {
            MainUIController.instance.ShowChallengeProgress(curChallengeConfig);
        };
        SetCurChallengeConfig(curChallengeConfig);
        _StartChallenge();
    }
    #endregion

    public int GetMapCount()
    {
        // Counts maps of seven levels, rounded up, e.g. 15 configs gives 2 + 1 = 3. This matches
        // the seven-per-page split in ChallengeModeMainControl.InitLevelItems.
        return challengeConfDic.Count / 7 + ((challengeConfDic.Count % 7 > 0) ? 1 : 0);
    }

    #region 作弊接口    
    /// <summary>
    /// Adds a record for level 1 only if none exists, which lets level 2 pass IsClearPreviousGate.
    /// </summary>
    public void setCheatLevelInfo()
    {
        if (!challengeLevelDic.ContainsKey(1))
        {
            challengeLevelDic.Add(1, new ChallengeLevelInfo(1, 75, 2));
        }
    }
    #endregion

    #region 挑战实时信息同步
    public void RefreshCurrentTaskInfo(JsonValue json)
    {
        // Overwrites start time and profit from the server, and updates the shown start time when
        // the main UI exists.
        startTime = json.Get("beginTime").GetLong();
        totalProfit = json.Get("income").GetInt();
        if (MainUIController.instance != null)
        {
            MainUIController.instance.RefreshChallengeStartTime(startTime);
        }
    }
    #endregion

    /// <summary>
    /// ChallengeModeMainControl.Create sets this; level items call AddBackground through it.
    /// </summary>
    public ChallengeModeMainControl mainUICtr;

    /// <summary>
    /// Read by ReturnToBeforeAddBackground; while it is true, the extra background stays after the
    /// spring finishes.
    /// </summary>
    public bool isInfoPanelExist;
}
