/*
 * Shows a detail panel for one patient and keeps it in step with that patient. Create instantiates
 * the prefab, records it in the static instance, stores the PatientInfo and runs _Init. _Init
 * fills labels and the building-step rows, registers change listeners on the info and the patient,
 * wires the buttons, then calls each listener once to paint the current values. After that, the
 * listeners update bars and step states. Update closes the panel once the patient is gone, its
 * cure has succeeded or failed, or its health shows dead; it also swaps the queue buttons when the
 * patient enters or leaves a waiting building. OnDestroy removes the same listeners and calls
 * closeDel.
 */
using System.Collections.Generic;
using UnityEngine;
using QuavaNix;

public class PatientInfoPanelController : MonoBehaviour
{
    /// <summary>
    /// Set by Create to the most recently created panel.
    /// </summary>
    public static PatientInfoPanelController instance { get; private set; }

    public const string GUI_PATH = "GuiPrefab/Panel_PatientInfo";

    public UILabel patientLabel;
    public UILabel patientName;
    public GameObject illustratedBtn;
    public GameObject observeBtn;
    public GameObject queueBtn;
    public UILabel queueBtnLabel;
    public GameObject queueGrayBtn;
    public UILabel queueGrayBtnLabel;
    public GameObject kickOutBtn;
    public UILabel kickOutBtnLabel;
    public GameObject rayArea;

    public UISprite personImage;
    public GameObject secondTypeIcon;
    public UILabel personDialog;

    public UIProgressBar mood;
    public UILabel moodValue;
    public UIProgressBar warmth;
    public UILabel warmthValue;
    public UIProgressBar water;
    public UILabel waterValue;
    public UIProgressBar cure;
    public UILabel cureValue;

    public GameObject progressDesGo;
    public GameObject progressDesBnt;
    bool isOpenProgressDes;
    public UILabel progressDesTitleLab;
    public UILabel progressDesDesLab;

    public GameObject stateHelpBtn;

    public GameObject moodWarmGo;
    public GameObject moodWarmBnt;
    bool isOpenMoodWarm;
    public UILabel moodTitleLab;
    public UILabel moodDesLab;
    public UILabel warmTitleLab;
    public UILabel warmDesLab;
    public UILabel waterTitleLab;
    public UILabel waterDesLab;

    public GameObject processHelpBtn;

    public GameObject preItem;
    public UISprite preItemPersonImage;
    public UIGrid uiGrid;

    public GameObject normalPatient;
    public GameObject specialPatient;
    public GameObject explainObj;
    public GameObject rewardBox;
    public UILabel boxLevel;


    public UIGrid buffParent;
    public GameObject buffPre;

    /// <summary>
    /// One row per building step after the first entry of config.buildIds, in the same order;
    /// _OnCureProcessChange indexes into it.
    /// </summary>
    List<PatientInfoItemController> _itemCache = new List<PatientInfoItemController>();
    private PatientInfo _info;
    /// <summary>
    /// Called from OnDestroy, so it fires whichever path closes the panel.
    /// </summary>
    public SystemDelegate.VoidDelegate closeDel;

    /// <summary>
    /// Whether the observe button currently has the camera following this patient; each click flips
    /// it.
    /// </summary>
    private bool obClick = false;
    /// <summary>
    /// Starts true, so the first Update refreshes the queue buttons only if the patient has no
    /// waiting building.
    /// </summary>
    private bool curQueueState = true; // 等待区显示

    // 创建面板
    public static PatientInfoPanelController Create(PatientInfo info)
    {
        // Loads the prefab from Resources; its root must carry this component for the next line to
        // find it.
        GameObject obj = Instantiate(Resources.Load(GUI_PATH)) as GameObject;
        PatientInfoPanelController ret = obj.GetComponent<PatientInfoPanelController>();
        instance = ret;
        ret._info = info;
        // _info must be assigned before _Init, since every init step reads it.
        ret._Init();
        return ret;
    }

    void Update()
    {
        // Checked every frame, so patients that finish, die or disappear while the panel is open
        // close it without any other call.
        if (_info == null ||
            _info.patient == null ||
            _info.currentState == QuavaNixObjState.CureFailed || _info.currentState == QuavaNixObjState.CureSuccess
            || (_info.healthInfo != null && _info.healthInfo.currentState == QuavaNixObjState.Dead))
        {
            OnClose();
            return;
        }

        // Compared with the cached state so the buttons change only on a transition.
        if (curQueueState != (_info.patient.mWaitBuilding != null))
        {
            curQueueState = _info.patient.mWaitBuilding != null;
            SetQueueBtn();
        }
    }

    void _Init()
    {
        // Order matters: listeners and the step rows must exist before _InitDynamicPart calls the
        // handlers to fill in current values.
        _InitStaticPart();
        _BindEvent();
        _InitDynamicPart();
    }

    void _InitStaticPart()
    {
        moodWarmGo.SetActive(false);
        progressDesGo.SetActive(false);
        // A non-null _specialInfo selects the special layout with the reward box and buffs.
        bool isSpecialPatient = _info._specialInfo != null;

        normalPatient.SetActive(!isSpecialPatient);
        specialPatient.SetActive(isSpecialPatient);
        if (isSpecialPatient)
        {
            boxLevel.text =_info._specialInfo.rewardLevel_ + string.Empty;
            foreach (PatientBuffConfig item in _info._specialInfo.buffConfig.Values)
            {
                GameObject Obj = NGUITools.AddChild(buffParent.gameObject, buffPre);
                // Every buff item gets the same explainObj, so the buffs and the reward box share
                // one tooltip.
                Obj.GetComponent<PatientBuffItem>().Init(item, explainObj);
            }
            UIEventListener.Get(rewardBox).onClick = OnClickRewardBox;
            
        }

        patientLabel.text = LanguageManager.GetInstance().GetText("disease_label");
        patientName.text = _info.config.name;
        queueBtnLabel.text = LanguageManager.GetInstance().GetText("queue_btn_label");
        queueGrayBtnLabel.text = LanguageManager.GetInstance().GetText("queue_btn_label");
        kickOutBtnLabel.text = LanguageManager.GetInstance().GetText("kick_out_btn_label");

        // Each registration here is matched by a removal in OnDestroy; any listener added here
        // needs a removal there too.
        _info.AddMoodListener(_OnMoodChange);
        _info.AddProcessListener(_OnProcessChange);
        _info.patient.AddProcessChanger(_OnCureProcessChange);
        _info.AddWarmthListener(_OnWarmthChange);
        _info.AddWaterListener(_OnWaterChange);

        moodTitleLab.text = LanguageManager.GetInstance().GetText("mood");
        moodDesLab.text = LanguageManager.GetInstance().GetText("patient_mood_des");
        warmTitleLab.text = LanguageManager.GetInstance().GetText("warm");
        warmDesLab.text = LanguageManager.GetInstance().GetText("warm_des");
        waterTitleLab.text = LanguageManager.GetInstance().GetText("water");
        waterDesLab.text = LanguageManager.GetInstance().GetText("water_des");
        progressDesTitleLab.text = LanguageManager.GetInstance().GetText("cure_progress");
        progressDesDesLab.text = LanguageManager.GetInstance().GetText("cure_progress_des");

        personImage.spriteName = _info.config.id.ToString();
        personImage.MakePixelPerfect();
        // The second-type marker shows only for level 2 configs.
        secondTypeIcon.SetActive(_info.config.level == 2);

        preItemPersonImage.spriteName = _info.config.id.ToString();
        preItemPersonImage.MakePixelPerfect();
        // The template row image is reduced to 45% scale for the step list.
        preItemPersonImage.transform.localScale = new Vector3(0.45f, 0.45f, 1);

        personDialog.text = _info.config.GetRandomDialog();

        // Starts at 1, so the first building id gets no row; with four buildIds, three rows are
        // made.
        for (int i = 1; i < _info.config.buildIds.Count; ++i)
        {
            _itemCache.Add(PatientInfoItemController.Create(preItem, uiGrid.gameObject, _info.config.buildIds[i]));
        }

        uiGrid.repositionNow = true;
    }

    void _BindEvent()
    {
        UIEventListener.Get(illustratedBtn).onClick = _OnIllustratedClick;
        UIEventListener.Get(observeBtn).onClick = _OnObserveClick;
        UIEventListener.Get(queueBtn).onClick = _OnQueueClick;
        UIEventListener.Get(kickOutBtn).onClick = _OnKickOutClick;        
        UIEventListener.Get(moodWarmBnt).onClick = _OnStateHelp;
        UIEventListener.Get(stateHelpBtn).onClick = _OnStateHelp;

        UIEventListener.Get(progressDesBnt).onClick = _OnProcessHelp;
        UIEventListener.Get(processHelpBtn).onClick = _OnProcessHelp;

        UIEventListener.Get(rayArea).onClick = _RayShoot;
    }


    void _InitDynamicPart()
    {
        _OnMoodChange();
        _OnProcessChange();
        // Needs _itemCache, which _InitStaticPart has already filled.
        _OnCureProcessChange();
        _OnWarmthChange();
        _OnWaterChange();
    }

    void OnDestroy()
    {
        _info.RemoveMoodListener(_OnMoodChange);
        _info.RemoveProcessListener(_OnProcessChange);
        // The patient is null-checked because Update also closes the panel when the patient has
        // disappeared.
        if (_info.patient != null)
        {
            _info.patient.RemoveProcessChanger(_OnCureProcessChange);
        }
        _info.RemoveWarmthListener(_OnWarmthChange);
        _info.RemoveWaterListener(_OnWaterChange);

        if (QuavaNixObjManager.instance != null)
        {
            // Stops any camera follow that the observe button started.
            QuavaNixObjManager.instance.ReleaseFollowTarget();
        }

        if (closeDel != null)
        {
            closeDel();
        }
    }

    void OnClickRewardBox(GameObject go)
    {
        explainObj.GetComponentInChildren<UILabel>().text = LanguageManager.GetInstance().GetText("special_patient_box_tip");
        // Moved to the box's world position, then raised 66 local units so the tip sits above it.
        explainObj.transform.position = rewardBox.transform.position;
        explainObj.transform.localPosition += Vector3.up * 66;
        explainObj.SetActive(true);
    }

    void _OnIllustratedClick(GameObject noUse)
    {
        PatientMapController.Create(_info);
    }

    void _OnObserveClick(GameObject noUse)
    {
        if (!obClick)
        {
            obClick = true;
            QuavaNixObjManager.instance.RegisterFollowTarget(_info.patient);
        }
        else
        {
            obClick = false;
            QuavaNixObjManager.instance.ReleaseFollowTarget();
        }
    }


    void _OnQueueClick(GameObject noUse)
    {
        // The queue view opens only while the patient waits at a building; otherwise the click
        // does nothing.
        if (_info.patient.mWaitBuilding != null)
        {
            PatientQueueController.Create(_info);
        }
    }

    void _OnKickOutClick(GameObject noUse)
    {
        _info.patient.BeKickOut();
        // Closes at once instead of waiting for Update to notice the change.
        OnClose();
    }

    void _OnStateHelp(GameObject noUse)
    {
        // moodWarmBnt and stateHelpBtn both toggle this same popup; the flag tracks which way the
        // next click goes.
        if (isOpenMoodWarm)
        {
            moodWarmGo.SetActive(false);
            isOpenMoodWarm = false;
        }
        else
        {
            moodWarmGo.SetActive(true);
            isOpenMoodWarm = true;
        }
    }

    void _OnProcessHelp(GameObject noUse)
    {
        if (isOpenProgressDes)
        {
            progressDesGo.SetActive(false);
            isOpenProgressDes = false;
        }
        else
        {
            progressDesGo.SetActive(true);
            isOpenProgressDes = true;
        }
    }

    void _OnMoodChange()
    {
        // The max includes extraMax: current 30, max 80 and extraMax 20 give 30/100 and a bar at
        // 0.3.
        moodValue.text = (int)_info.mood.current + "/" + ((int)_info.mood.max + _info.mood.extraMax);
        mood.value = _info.mood.current / (_info.mood.max + _info.mood.extraMax);
    }

    void _OnProcessChange()
    {
        cureValue.text = _info.cureProcess + "/" + _info.value;
        // The casts make this a float ratio: a cureProcess of 3 against a value of 12 fills a
        // quarter of the bar.
        cure.value = (float)_info.cureProcess / (float)_info.value;
    }

    void _OnCureProcessChange()
    {
        for (int i = 0; i < _itemCache.Count; i++)
        {
            // _currentProcess is 1-based while rows are 0-based: at 3, rows 0 and 1 show complete,
            // row 2 shows running and later rows show remaining.
            if (_info.patient._currentProcess - 1 > i)
            {
                _itemCache[i].ChangeState(PatientInfoItemController.State.AreadyComplete);
            }
            else if (_info.patient._currentProcess - 1 == i)
            {
                _itemCache[i].ChangeState(PatientInfoItemController.State.Running);
            }
            else
            {
                _itemCache[i].ChangeState(PatientInfoItemController.State.Remain);
            }
        }
    }

    void _OnWarmthChange()
    {
        warmthValue.text = (int)_info.warmth.current + "/" + (int)_info.warmth.max;
        warmth.value = _info.warmth.current / _info.warmth.max;
    }

    void _OnWaterChange()
    {
        waterValue.text = (int)_info.water.current + "/" + (int)_info.water.max;
        water.value = _info.water.current / _info.water.max;
    }

    void _RayShoot(GameObject noUse)
    {
        // A click on the ray area is passed through to the world: a ray from the map camera
        // through the pointer finds the first collider it hits.
        Ray ray = QuavaNixObjManager.instance.mapCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            var click = hit.transform.GetComponent<QuavaNix.QuavaNixCustomClick>();
            if (click != null)
            {
                // A hit carrying QuavaNixCustomClick receives the click and the panel stays open;
                // any other hit, or a miss, closes the panel.
                click.OnEventClick(null);
                return;
            }
        }
        OnClose();        
    }

    public void OnClose()
    {
        // Clears the check flag on the shared speed-up item before the panel ends.
        if (QuavaNix.PersonHudController.speedUpItem != null)
        {
            QuavaNix.PersonHudController.speedUpItem.isSpeedUpCheck = false;
        }
        GetComponent<UIComponent>().End();
    }

    void SetQueueBtn()
    {
        // The buttons are hidden by scaling them to zero, so their GameObjects stay active.
        if (curQueueState)
        {
            queueBtn.transform.localScale = new Vector3(1, 1, 1);
            queueGrayBtn.transform.localScale = new Vector3(0, 0, 0);
        }
        else
        {
            queueBtn.transform.localScale = new Vector3(0, 0, 0);
            queueGrayBtn.transform.localScale = new Vector3(1, 1, 1);
        }
    }
}
