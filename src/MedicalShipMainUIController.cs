/*
 * Drives the main-screen button for the current medical-ship task, showing its icon, its progress
 * and either a countdown or completion text. Create loads the prefab, parents it and calls Init,
 * which does a first refresh and hooks the click that opens MedicalShipPanelController.
 * RefreshItem then runs every frame from Update, and the public Refresh calls it as well. When
 * there is no current task, its config is missing or its end time has passed, nothing is rewritten
 * and the labels keep their last values.
 */
using UnityEngine;

public class MedicalShipMainUIController : MonoBehaviour {

    private const string MEDICAL_TASk_UI_PATH = "GuiPrefab/MedicalShip/Button_medical_task_bg";
    public GameObject MedicalTaskBtn;
    public UISprite medicalTaskSprite;
    public UISprite medicalTaskSpritePatient;
    public UILabel medicalTaskNumSLab;
    public UILabel medicalTaskSTimeLab;

    public static MedicalShipMainUIController Create(GameObject parent)
    {
        GameObject prefab = (GameObject)GameObject.Instantiate(Resources.Load(MEDICAL_TASk_UI_PATH));
        NGUIUtility.SetParent(prefab, parent);
        MedicalShipMainUIController com = prefab.GetComponent<MedicalShipMainUIController>();
        com.Init();
        return com;
    }

    private void Init()
    {
        RefreshItem();
        UIEventListener.Get(MedicalTaskBtn).onClick = OnMedicalTask;
    }

    /// <summary>
    /// 刷新控制类
    /// </summary>
    public void Refresh()
    {
        RefreshItem();
    }

    public void RefreshItem()
    {
        MedicakShipTaskInfo taskInfo = MedicalShipManager.GetInstance().GetMedicakShipTaskInfoNowOne();
        if (taskInfo != null)
        {
            MedicakShipConfig config = MedicalShipManager.GetInstance().GetMedicakShipConfigById(taskInfo.mTaskId);
            if (config == null)
            {
                return;
            }
            // Labels are only updated while the end time has not passed the current time.
            if (taskInfo.mEndTime >= GameManager.GetInstance().GetCurrentTime())
            {
                // Treat tasks count completion by mTreatCount and other types by mValue, both
                // against config.mNum; e.g. mNum 5 with a count of 5 shows the complete text.
                if (config.mType == (int)E_MEDICAL_TASK_TYPE.E_MEDICAL_TASK_TYPE_TREAT)
                {
                    if (taskInfo.mTreatCount >= config.mNum)
                    {
                        ShowComplete();
                    }
                    else
                    {
                        ShowNoComplete(taskInfo);
                    }
                }
                else
                {
                    if (taskInfo.mValue >= config.mNum)
                    {
                        ShowComplete();
                    }
                    else
                    {
                        ShowNoComplete(taskInfo);
                    }
                }

                int taskNum = MedicalShipManager.GetInstance().GetMedicakShipConfigById(taskInfo.mTaskId).mNum;
                // The format gets mValue as {0} and the config's mNum as {1} for every task type.
                medicalTaskNumSLab.text = string.Format(GetText("medical_task_main_ui_num_lab"), taskInfo.mValue, taskNum);
                RefreshSpr(medicalTaskSprite, medicalTaskSpritePatient, taskInfo);
            }
        }
    }

    /// <summary>
    /// 显示任务已完成
    /// </summary>
    void ShowComplete()
    {
        medicalTaskSTimeLab.text = GetText("main_ui_rw_compelete_lab");
    }

    /// <summary>
    /// 显示任务未完成
    /// </summary>
    void ShowNoComplete(MedicakShipTaskInfo info)
    {
        // Remaining time is end time minus current time; the caller has checked the end time
        // first, so it is not negative here, and CdOrOther decides how it is shown on the label.
        long deltaTime = info.mEndTime - GameManager.GetInstance().GetCurrentTime();
        MedicalShipManager.GetInstance().CdOrOther(medicalTaskSTimeLab, deltaTime);
    }

    /// <summary>
    /// 刷新小图标
    /// </summary>
    void RefreshSpr(UISprite spr1, UISprite spr2, MedicakShipTaskInfo Info)
    {
        // 治疗单独添加头像
        if (MedicalShipManager.GetInstance().GetMedicakShipConfigById(Info.mTaskId).mType == (int)E_MEDICAL_TASK_TYPE.E_MEDICAL_TASK_TYPE_TREAT ||
            MedicalShipManager.GetInstance().GetMedicakShipConfigById(Info.mTaskId).mType == (int)E_MEDICAL_TASK_TYPE.E_MEDICAL_TASK_TYPE_CALM)
        {
            // Treat and calm tasks use the patient sprite; other types use the plain task sprite,
            // and only one of the two is active.
            spr2.gameObject.SetActive(true);
            spr1.gameObject.SetActive(false);
            spr2.spriteName = MedicalShipManager.GetInstance().GetTaskSpriteName(Info.mTaskId);
            spr2.MakePixelPerfect();
            // The sprite is set to native size and then scaled by 0.35 on every axis, and because
            // RefreshItem runs every frame this resize runs every frame too.
            spr2.GetComponent<Transform>().localScale = new Vector3(spr2.GetComponent<Transform>().localScale.x * 0.35f,
                spr2.GetComponent<Transform>().localScale.y * 0.35f, spr2.GetComponent<Transform>().localScale.z * 0.35f);
        }
        else
        {
            spr2.gameObject.SetActive(false);
            spr1.gameObject.SetActive(true);
            spr1.spriteName = MedicalShipManager.GetInstance().GetTaskSpriteName(Info.mTaskId);
        }
    }

    /// <summary>
    /// Polling every frame keeps the countdown and the completion state current without any outside
    /// call.
    /// </summary>
    void Update()
    {
        RefreshItem();
    }

    /// <summary>
    /// 打开面板
    /// </summary>
    private void OnMedicalTask(GameObject go)
    {
        // The building tip for MedicalMatch is hidden before the task panel is opened.
        BuildingFuncTipController.instance.HideTip(FixBuildingType.MedicalMatch);
        MedicalShipPanelController.Create();
    }

    private string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}
