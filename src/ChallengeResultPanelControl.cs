/*
 * Builds the end-of-challenge panel from a prefab, either as a success with stars and clear time
 * or as a failure with patient data. Each factory sets fields, then runs InitSuccess or InitFail,
 * which activate one child view and end in InitModel to show stars and wire quit and restart. Both
 * buttons close the panel through UIComponent.End inside ChallengeManager callbacks; restart then
 * clears hospital patients and reopens the progress HUD with the same config.
 */
using UnityEngine;


public class ChallengeResultPanelControl : MonoBehaviour
{
    public const string GUI_PATH = "GuiPrefab/ChallengeMode/Panel_ChallengeResult";

    public UILabel title;

    public GameObject win;
    public GameObject fail;

    public GameObject quitBtn;
    public UILabel quitBtnLabel;
    public GameObject restartBtn;
    public UILabel restartBtnLabel;

    public GameObject[] stars;

    int starNum;

    int mClearTime;

    JsonValue mPatientJson;
    ChallengeConfig mConfig;

    /// <summary>
    /// starNum and mClearTime must be set before InitSuccess reads them.
    /// </summary>
    public static ChallengeResultPanelControl CreateSuccess(int stars, int clearTime)
    {
        GameObject go = Instantiate(Resources.Load(GUI_PATH)) as GameObject;
        ChallengeResultPanelControl controler = go.GetComponent<ChallengeResultPanelControl>();
        controler.starNum = stars;
        controler.mClearTime = clearTime;
        controler.InitSuccess();

        return controler;
    }

    public static ChallengeResultPanelControl CreateFail(JsonValue patientJson)
    {
        GameObject go = Instantiate(Resources.Load(GUI_PATH)) as GameObject;
        ChallengeResultPanelControl controler = go.GetComponent<ChallengeResultPanelControl>();
        controler.mPatientJson = patientJson;
        controler.InitFail();

        return controler;
    }

    void InitSuccess()
    {
        title.text = LanguageManager.GetInstance().GetText("challenge_name_" + ChallengeManager.GetInstance().curChallengeConfig.cId);
        win.SetActive(true);
        fail.SetActive(false);
        win.GetComponent<ChallengeSuccessControl>().Init(starNum, mClearTime);
        InitModel();
    }
    
    void InitFail()
    {
        title.text = LanguageManager.GetInstance().GetText("challenge_fail");
        // Zero stars makes InitModel hide every star object.
        starNum = 0;
        win.SetActive(false);
        fail.SetActive(true);

        fail.GetComponent<ChallengeFailControl>().Init(mPatientJson);
        InitModel();
    }

    void InitModel()
    {
        mConfig = ChallengeManager.GetInstance().curChallengeConfig;

        // e.g. starNum 2 shows stars 0 and 1 and hides star 2; the array is expected to hold three
        // objects.
        for (int i = 0; i < starNum; i++)
        {
            stars[i].SetActive(true);
        }

        for (int i = starNum; i < 3; i++)
        {
            stars[i].SetActive(false);
        }

        quitBtnLabel.text = LanguageManager.GetInstance().GetText("quit_stage");
        restartBtnLabel.text = LanguageManager.GetInstance().GetText("restart");

        UIEventListener.Get(quitBtn).onClick = OnQuit;
        UIEventListener.Get(restartBtn).onClick = OnRestart;
    }

    void OnQuit(GameObject go)
    {
        // Outside the domestic platform, or on the Haoyou platform, a three-star win first opens
        // the share dialog and quits only from its callback; every other case quits directly.
        if (!GamePlatform.GetInstance().IsDomesticPlayform() || GamePlatform.GetInstance().IsHaoyou())
        {
            if (starNum == 3)
            {
                FBShareController.Create(ShareType.Chanllenge, delegate
                {
                    ChallengeManager.GetInstance().ChallengeQuit(delegate
                    {
                        OnEnd();
                        MainUIController.instance.HideChallengeProgress();
                    }, false);
                });

                return;
            }
        }

        ChallengeManager.GetInstance().ChallengeQuit(delegate
        {
            OnEnd();
            MainUIController.instance.HideChallengeProgress();
        }, false);
    }

    void OnRestart(GameObject go)
    {
        // mConfig was captured in InitModel, so the same challenge is started again.
        ChallengeManager.GetInstance().StartChallenge(mConfig, delegate
        {
            OnEnd();
            VirtualHospitalManagerSystem.HospitalManagerSystem.instance.ClearAllPatient(ClearComplete);
        });
    }

  void OnEnd()
  {
        GetComponent<UIComponent>().End();
  }
    /// <summary>
    /// Runs after all hospital patients are cleared, so the progress HUD opens on an empty
    /// hospital.
    /// </summary>
    void ClearComplete()
    {                
        MainUIController.instance.ShowChallengeProgress(mConfig);       
    }
}
