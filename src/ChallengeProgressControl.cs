/*
 * Runs the in-level challenge HUD. Init fills the static labels, hooks the buttons and the
 * "overview_visit" counter, and resets the stars and progress bar. Then delayShow waits 1.5 s,
 * fires the initial death events and lands the helicopter before StartChallengeTime records a
 * start time and sends it to the server. Only the server reply (_StartTimeSuccess) starts the
 * patient spawner and the per-frame Refresh. Refresh compares elapsed time with the star
 * thresholds and reports completion through ChallengeManager. isCanHide is shared by the menu and
 * the hide/show buttons so a slide tween is not interrupted.
 */
using UnityEngine;
using DG.Tweening;

public class ChallengeProgressControl : MonoBehaviour
{
    /// <summary>
    /// Resources paths of the two atlases; a star is shown as lost by switching its sprite from the
    /// first atlas to the second.
    /// </summary>
    public const string NORMAL_ATLAS = "Atlas/GUI/GrayImage/GrayImageAtlas";
    public const string GRAY_ATLAS = "Atlas/GUI/GrayImage/GrayImageGrayAtlas";

    public UILabel title;
    public UILabel time;

    public UILabel condition1Desc;
    public UILabel condition1Arrive;
    public UILabel condition1Max;

    public GameObject condition1Point;

    public UILabel condition2Desc;
    public UILabel condition2Arrive;
    public UILabel condition2Max;

    public GameObject condition2Point;

    public UIProgressBar progressBar;
    public UISprite[] stars;

    public GameObject XBtn;
    public GameObject HideBtn;

    public GameObject content;
    public GameObject ShowBtn;

    public GameObject menu;
    public GameObject continueBtn;
    public UILabel continueBtnLabel;
    public GameObject restartBtn;
    public UILabel restartBtnLabel;
    public GameObject quitBtn;
    public UILabel quitBtnLabel;
    public GameObject menuCloseZone;

    ChallengeConfig mConfig;

    /// <summary>
    /// Subtracted from GameManager's current time in Refresh, and the result is treated as seconds
    /// by TimeSpan.FromSeconds.
    /// </summary>
    private long startTime;
    /// <summary>
    /// Taken from starTime[0]; it is the full length of the progress bar and puts that star at the
    /// bar's 368 end.
    /// </summary>
    private int maxTime;
    /// <summary>
    /// False while a slide tween runs or the menu is open; OnHideBtn does nothing until it is true
    /// again.
    /// </summary>
    private bool isCanHide = true;
    /// <summary>
    /// Stars still kept, starting at starTime.Count and counting down; index curStarNum - 1 is the
    /// next star to lose.
    /// </summary>
    private int curStarNum;
    private UIAtlas grayAtlas;

    private string cond1Sign;
    private string cond2Sign;

    private bool isQuit;

    /// <summary>
    /// Incremented once per "overview_visit" event and compared with patientTotalCount in Refresh.
    /// </summary>
    private int comChallengePatientNum;
    ChallengeManager challengeInstance;

    /// <summary>
    /// mConfig and challengeInstance must be set before InitStaticPart and InitProgress read them;
    /// the delayed start is launched last.
    /// </summary>
    public void Init(ChallengeConfig config_)
    {
        mConfig = config_;
        comChallengePatientNum = 0;
        challengeInstance = ChallengeManager.GetInstance();
        InitStaticPart();
        InitProgress();

        StartCoroutine(delayShow());
    }

    public void InitPos()
    {
        content.transform.localPosition = new Vector3(0, 60);
    }

    void InitStaticPart()
    {
        title.text = LanguageManager.GetInstance().GetText("challenge_name_" + mConfig.cId);

        string desc1 = LanguageManager.GetInstance().GetText("challenge_pass_condition_" + (int)mConfig.condition1.conditionType);
        string desc2 = LanguageManager.GetInstance().GetText("challenge_pass_condition_" + (int)mConfig.condition2.conditionType);
        cond1Sign = mConfig.condition1.conditionType == ChallengeConditionType.CureRate ? "%" : string.Empty;
        cond2Sign = mConfig.condition2.conditionType == ChallengeConditionType.CureRate ? "%" : string.Empty;

        condition1Desc.text = string.Format(desc1, mConfig.condition1.num + cond1Sign);
        condition2Desc.text = string.Format(desc2, mConfig.condition2.num + cond2Sign);
        condition1Max.text = string.Empty + mConfig.condition1.num + cond1Sign;
        condition2Max.text = string.Empty + mConfig.condition2.num + cond2Sign;

        continueBtnLabel.text = LanguageManager.GetInstance().GetText("continue_game");
        restartBtnLabel.text = LanguageManager.GetInstance().GetText("restart");
        quitBtnLabel.text = LanguageManager.GetInstance().GetText("quit_stage");

        UIEventListener.Get(XBtn).onClick = OnXBtn;
        UIEventListener.Get(continueBtn).onClick = OnContinueBtn;
        UIEventListener.Get(menuCloseZone).onClick = OnContinueBtn;
        UIEventListener.Get(restartBtn).onClick = OnRestartBtn;
        UIEventListener.Get(quitBtn).onClick = OnQuitBtn;
        UIEventListener.Get(HideBtn).onClick = OnHideBtn;
        UIEventListener.Get(ShowBtn).onClick = OnShowBtn;

        // Removing before adding means a repeated Init does not stack a second AddCompleteNum
        // handler.
        EventNotificationCenter.GetInstance().RemoveListener<QuavaNix.QuavaNixPatient>("overview_visit", AddCompleteNum);
        EventNotificationCenter.GetInstance().AddListener<QuavaNix.QuavaNixPatient>("overview_visit", AddCompleteNum);
    }

    /// <summary>
    /// Each frame this checks, in order: star timeout, patient count, then conditions. Any end
    /// calls CompleteChallenge(true) and StopAllCoroutines, which also halts
    /// CreateChallengePatient.
    /// </summary>
    System.Collections.IEnumerator Refresh()
    {
        while (true) 
        {
            yield return 1;

            condition1Arrive.text = challengeInstance.GetCurConditionNum(mConfig.condition1) + cond1Sign;
            condition2Arrive.text = challengeInstance.GetCurConditionNum(mConfig.condition2) + cond2Sign;
            long usedTime = GameManager.GetInstance().GetCurrentTime() - startTime;
            // Elapsed fraction of the first star time, e.g. usedTime 150 with maxTime 600 gives
            // 0.25.
            progressBar.value = (float)((float)usedTime / (float)maxTime);

            System.TimeSpan span = System.TimeSpan.FromSeconds((float)usedTime);

            // e.g. usedTime 3725 shows 01:02:05.
            time.text = string.Format("{0:D2}:{1:D2}:{2:D2}", span.Hours, span.Minutes, span.Seconds);

            // With starTime {600, 400, 200} and curStarNum 3, at usedTime 200 star 2 turns gray
            // and the next threshold becomes starTime[1]; at most one star is lost per frame, and
            // losing the last one completes the challenge.
            if (usedTime >= mConfig.starTime[curStarNum - 1])
            {
                stars[curStarNum - 1].atlas = grayAtlas;
                curStarNum--;
                if (curStarNum < 1)
                {
                    challengeInstance.CompleteChallenge(true);
                    StopAllCoroutines();
                    break;
                }
            }

             // Completes once as many patients have been counted as the challenge holds in total.
             if (comChallengePatientNum >= challengeInstance.patientTotalCount)
            {
                challengeInstance.CompleteChallenge(true);
                StopAllCoroutines();
                break;
            }

            bool isAchieveCond1 = challengeInstance.isAchieveCondition(mConfig.condition1);
            bool isAchieveCond2 = challengeInstance.isAchieveCondition(mConfig.condition2);

            condition1Point.SetActive(isAchieveCond1);
            condition2Point.SetActive(isAchieveCond2);

            // Completes when both conditions are achieved, or as soon as a DeathToll or LeavingNum
            // condition reports not achieved.
            if (isAchieveCond1 && isAchieveCond2
                || !isAchieveCond1 && (mConfig.condition1.conditionType == ChallengeConditionType.DeathToll || mConfig.condition1.conditionType == ChallengeConditionType.LeavingNum)
                || !isAchieveCond2 && (mConfig.condition2.conditionType == ChallengeConditionType.DeathToll || mConfig.condition2.conditionType == ChallengeConditionType.LeavingNum))
            {
                challengeInstance.CompleteChallenge(true);
                StopAllCoroutines();
                break;
            }
        }
    }

    /// <summary>
    /// Resets per-run state: menu closed, condition markers hidden, hiding allowed and every star
    /// back on the normal atlas.
    /// </summary>
    void InitProgress()
    {
        isQuit = false;
        menu.SetActive(false);
        condition1Point.SetActive(false);
        condition2Point.SetActive(false);
        isCanHide = true;

        UIAtlas normalAtlas = Resources.Load<UIAtlas>(NORMAL_ATLAS);
        grayAtlas = Resources.Load<UIAtlas>(GRAY_ATLAS);

        maxTime = mConfig.starTime[0];


        curStarNum = mConfig.starTime.Count;
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].atlas = normalAtlas;

            // Stars sit along a 368-unit bar in proportion to their time; starTime {600, 400, 200}
            // gives x = 368, 245.3, 122.7. starTime needs at least as many entries as stars.
            stars[i].transform.localPosition = new Vector3((float)mConfig.starTime[i] / (float)maxTime * 368.0f, 0);
        }
    }

    /// <summary>
    /// Opening the menu blocks hiding until continue closes it; the three button scales are reset
    /// to 1 first.
    /// </summary>
    void OnXBtn(GameObject go)
    {
        continueBtn.transform.localScale = new Vector3(1, 1, 1);
        restartBtn.transform.localScale = new Vector3(1, 1, 1);
        quitBtn.transform.localScale = new Vector3(1, 1, 1);
        
        menu.SetActive(true);
        isCanHide = false;
    }

    /// <summary>
    /// Also bound to menuCloseZone, so tapping outside the menu closes it the same way.
    /// </summary>
    void OnContinueBtn(GameObject go)
    {
        menu.SetActive(false);
        isCanHide = true;
    }

    void OnRestartBtn(GameObject go)
    {
        // Coroutines are stopped in the restart callback so the old Refresh and spawner do not
        // keep acting on the new run.
        challengeInstance.ChallengeRestart(delegate()
        {
            StopAllCoroutines();
        });
    }

    void OnQuitBtn(GameObject go)
    {
        challengeInstance.ChallengeQuit(delegate()
        {
            StopAllCoroutines();
            gameObject.SetActive(false);
        }, true);
    }

    /// <summary>
    /// Slides content to y = 60, the same off-screen spot used by InitPos and delayShow, over one
    /// second; hiding is allowed again only when the tween completes.
    /// </summary>
    void OnHideBtn(GameObject go)
    {
        if (isCanHide)
        {
            isCanHide = false;
            menu.SetActive(false);
            content.transform.DOLocalMove(new Vector3(0, 60), 1).OnComplete(()=> 
            {
                isCanHide = true;
            });
        }
    }

    /// <summary>
    /// Parks the panel and helicopter first, waits 1.5 s, then fires initReaperCount death events;
    /// the timer starts only after the landing animation finishes.
    /// </summary>
    System.Collections.IEnumerator delayShow()
    {
        content.transform.localPosition = new Vector3(0, 60);
        QuavaNix.Helicopter.instance.SetHidePos();

        yield return new WaitForSeconds(1.5f);

        for (int i = 0; i < mConfig.initReaperCount; i++)
        {
            PatientManager.GetInstance().deathState._DeathComing(false);
        }
        QuavaNix.Helicopter.instance.PlayLandAnim(delegate()
        {
            StartChallengeTime();
        });
    }

    void StartChallengeTime()
    {
        // The local start time is both kept for Refresh and sent to the server as "operaTime".
        startTime = challengeInstance.SetChallengeStartTime();

        SocketNetCommand cmd = new SocketNetCommand((short)NetProtocol.START_CHALLENGE_TIME,
            new SystemDelegate.NetDelegate(_StartTimeSuccess));
        cmd.AddField("operaTime", startTime);
        SocketDelayManager.Instance.SendDelay(cmd, true);
    }

    /// <summary>
    /// Free tries are decremented only after the server accepts the start; then spawning and
    /// refresh begin and the panel slides in.
    /// </summary>
    void _StartTimeSuccess(JsonValue json)
    {
        ChallengeManager.GetInstance().DecCurFreeTimes();

        StartCoroutine(CreateChallengePatient());
        StartCoroutine(Refresh());

        OnShowBtn(null);
    }

    /// <summary>
    /// Slides content to y = -54 over one second, blocking hide until the tween ends.
    /// </summary>
    void OnShowBtn(GameObject go)
    {
        isCanHide = false;
        content.transform.DOLocalMove(new Vector3(0, -54), 1).OnComplete(() =>
        {
            isCanHide = true;
        });
    }

    /// <summary>
    /// Picks a random pool entry, spawns one patient of its type and waits intervalTime. Exhausted
    /// entries are removed and another pick is made at once; the loop ends when the pool is empty.
    /// </summary>
    System.Collections.IEnumerator CreateChallengePatient()
    {
        while (true)
        {
            int maxRandom = challengeInstance.GetCurPatientType().Count;
            if (maxRandom <= 0)
            {
                break;
            }

            // Integer Range excludes its maximum, so index runs from 0 to maxRandom - 1.
            int index = UnityEngine.Random.Range(0, maxRandom);
            ChallengeInfo info = challengeInstance.GetCurChallengeInfoByIndex(index);

            if (info != null)
            {
                if (info.restCount <= 0)
                {
                    challengeInstance.RemoveCurPatientById(info.patientId);
                    continue;
                }

                PatientManager.GetInstance().CreateChallengePatient((QuavaNixObjType)info.patientId);

                info.restCount--;

                yield return new WaitForSeconds(mConfig.intervalTime);
            }
        }
    }

    void AddCompleteNum(QuavaNix.QuavaNixPatient patient)
    {
        comChallengePatientNum++;
    }

    void OnDestroy()
    {
        EventNotificationCenter.GetInstance().RemoveListener<QuavaNix.QuavaNixPatient>("overview_visit", AddCompleteNum);
    }

    /// <summary>
    /// Replaces the reference time Refresh subtracts from the current time.
    /// </summary>
    public void SetStartTime(long time)
    {
        startTime = time;
    }
}
