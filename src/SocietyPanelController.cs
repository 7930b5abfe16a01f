/*
 * Drives the society window. Create checks the player level against the society building's open
 * level before instantiating the prefab, and Init shows either the no-society toggles or the
 * in-society toggles and selects a default. Every toggle change routes to TogEvent, which shows
 * the matching panel and initializes its controller. SeeMemberSociety opens the same prefab in a
 * check view with all toggles hidden.
 */
using System;
using UnityEngine;

public class SocietyPanelController : MonoBehaviour
{
    private const string PREFAB_PATH = "GuiPrefab/Society/Panel_Society";
    private bool NetEvening;
    /// <summary>
    /// Assigned only in Init, so a panel opened through SeeMemberSociety does not set it.
    /// </summary>
    public static SocietyPanelController Instance;
    public GameObject LogoPanel;
    public GameObject CheckPanel;
    public GameObject NotSocietyTogs;
    public UIToggle CreateTog;
    public GameObject CreatePanel;
    public UIToggle MyApplyTog;
    public GameObject MyApplyPanel;
    public UIToggle SearchTog;
    public GameObject SearchPanel;
    public GameObject HasSocietyTogs;
    public UIToggle MainTog;
    public GameObject MainPanel;
    public UIToggle AppTog;
    public GameObject AppPanel;
    public UIToggle EditTog;
    public GameObject EditPanel;
    /// <summary>
    /// Logo data of the player's society, reloaded in Init and RefreshSocietyPanel and passed to
    /// the create/edit panel.
    /// </summary>
    public LogoInfo info;
    /// <summary>
    /// Shown for create and edit, hidden for search, main, apply and my-apply.
    /// </summary>
    public GameObject mSearchHideObj;
    public GameObject mDisactiveObj;
    public GameObject mActiveObj;

    public static SocietyPanelController Create()
    {
        BuildingFuncTipController.instance.HideTip(FixBuildingType.Society);
        int openLevel = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.Society).openLevel_;
        // Example: with openLevel 10 and player level 9, only the tip is shown and null is
        // returned, so callers must handle a null result.
        if (PlayerInfo.GetInstance().GetLevel() < openLevel)
        {
            WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("building_level_not_enough"), openLevel, GlobalFormat.GetBuildingName(-4, false)));
            return null;
        }
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        // Parented under the UI anchor so the panel sits in the main NGUI hierarchy.
        NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
        SocietyPanelController ctrl = obj.GetComponent<SocietyPanelController>();
        ctrl.Init();
        return ctrl;
    }

    public static SocietyPanelController SeeMemberSociety(JsonValue json, string societyId)
    {
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
        SocietyPanelController ctrl = obj.GetComponent<SocietyPanelController>();
        ctrl.SeeSociety(json, societyId);
        return ctrl;
    }

    private void SeeSociety(JsonValue json, string societyId)
    {
        OtherPanelReset();
        HideAllTogs();
        CheckPanel.SetActive(true);
        // OnDestroy removes this listener; when the event carries true, hide turns off the create
        // and main panels.
        EventNotificationCenter.GetInstance().AddListener<bool>("hide_society_info_by_visit", hide);
        S_CheckPanelController checkCtrl = CheckPanel.GetComponent<S_CheckPanelController>();
        checkCtrl.Init(json, societyId);
    }

    private void HideAllTogs()
    {
        CreateTog.gameObject.SetActive(false);
        SearchTog.gameObject.SetActive(false);
        MyApplyTog.gameObject.SetActive(false);
        MainTog.gameObject.SetActive(false);
        AppTog.gameObject.SetActive(false);
        EditTog.gameObject.SetActive(false);
    }

    /// <summary>
    /// Forwards the expel request to the main panel's controller, which must be on MainPanel.
    /// </summary>
    internal void CallEXPEL(MemberInfo info)
    {
        MainPanel.GetComponent<S_MainPanelController>().CallEXPEL(info);
    }

    private void HideAllPanel()
    {
        MainPanel.SetActive(false);
        AppPanel.SetActive(false);
        EditPanel.SetActive(false);
        SearchPanel.SetActive(false);
        CreatePanel.SetActive(false);
        MyApplyPanel.SetActive(false);
    }

    private void OtherPanelReset()
    {
        LogoPanel.SetActive(false);
        CheckPanel.SetActive(false);
    }

    private void Init()
    {
        // Order matters: TogEvent is attached before OpenPanel sets the default toggle, so that
        // selection can reach TogEvent through onChange.
        Instance = this;
        OtherPanelReset();
        HideAllPanel();
        info = SocietyManager.GetInstance().GetSocietyInfo().logoInfo;
        InitTogsLab();
        AddTogsEvent();
        OpenPanel();
    }

    private void OnDestroy()
    {
        EventNotificationCenter.GetInstance().RemoveListener<bool>("hide_society_info_by_visit", hide);
    }

    private void hide(bool isVisit)
    {
        if (isVisit)
        {
            CreatePanel.SetActive(false);
            MainPanel.SetActive(false);
        }
    }

    private void InitTogsLab()
    {
        SetTogText(CreateTog, "society_create");
        SetTogText(SearchTog, "society_search");
        SetTogText(EditTog, "society_edit");
        SetTogText(MainTog, "society_main");
        SetTogText(AppTog, "society_apply");
        SetTogText(MyApplyTog, "society_my_apply");
    }

    private void SetTogText(UIToggle tog, string key)
    {
        // Inactive labels are included. The toggle needs at least two UILabel children, and the
        // first two get the same localized text.
        UILabel[] labels = tog.GetComponentsInChildren<UILabel>(true);
        string text = GetText(key);
        labels[1].text = text;
        labels[0].text = text;
    }

    private void OpenPanel()
    {
        // Society membership decides which toggle group is visible and whether Create or Main is
        // the default selection.
        NotSocietyTogs.SetActive(!SocietyManager.HasSociety());
        HasSocietyTogs.SetActive(SocietyManager.HasSociety());
        if (!SocietyManager.HasSociety())
        {
            CreateTog.value = true;
        }
        else
        {
            MainTog.value = true;
        }
        if (SocietyManager.HasSociety())
        {
            // Duty-based visibility applies only to in-society toggles, so it runs only when a
            // society exists.
            HideTogsByDuty();
        }
    }

    private void RemoveTogsEvent()
    {
        EventDelegate.Remove(CreateTog.onChange, TogEvent);
        EventDelegate.Remove(SearchTog.onChange, TogEvent);
        EventDelegate.Remove(MyApplyTog.onChange, TogEvent);
        EventDelegate.Remove(MainTog.onChange, TogEvent);
        EventDelegate.Remove(AppTog.onChange, TogEvent);
        EventDelegate.Remove(EditTog.onChange, TogEvent);
    }

    private void AddTogsEvent()
    {
        EventDelegate.Add(CreateTog.onChange, TogEvent);
        EventDelegate.Add(SearchTog.onChange, TogEvent);
        EventDelegate.Add(MyApplyTog.onChange, TogEvent);
        EventDelegate.Add(MainTog.onChange, TogEvent);
        EventDelegate.Add(AppTog.onChange, TogEvent);
        EventDelegate.Add(EditTog.onChange, TogEvent);
    }

    private void TogEvent()
    {
        // TogEvent recomputes every panel from the current toggle values, so it gives the same
        // result however many onChange calls one switch triggers. Each call re-initializes the
        // selected panel's controller.
        OtherPanelReset();
        mDisactiveObj.SetActive(false);
        mActiveObj.SetActive(true);
        // Create and edit both show CreatePanel and initialise its S_CreatePanelController.
        CreatePanel.SetActive(CreateTog.value || EditTog.value);
        SearchPanel.SetActive(SearchTog.value);
        MainPanel.SetActive(MainTog.value);
        AppPanel.SetActive(AppTog.value);
        MyApplyPanel.SetActive(MyApplyTog.value);
        // The first true toggle in this chain wins. If none is true, no controller is initialized
        // and mSearchHideObj keeps its state.
        if (CreateTog.value)
        {
            CreatePanel.GetComponent<S_CreatePanelController>().Init(info, true, this);
            mSearchHideObj.SetActive(true);
        }
        else if (SearchTog.value)
        {
            SearchPanel.GetComponent<S_SearchPanelController>().Init();
            mSearchHideObj.SetActive(false);
        }
        else if (EditTog.value)
        {
            CreatePanel.GetComponent<S_CreatePanelController>().Init(info, false, this);
            mSearchHideObj.SetActive(true);
        }
        else if (MainTog.value)
        {
            MainPanel.GetComponent<S_MainPanelController>().Init(this);
            mSearchHideObj.SetActive(false);
        }
        else if (AppTog.value)
        {
            AppPanel.GetComponent<S_ApplyPanelController>().Init();
            mSearchHideObj.SetActive(false);
        }
        else if (MyApplyTog.value)
        {
            MyApplyPanel.GetComponent<S_MyApplyPanelController>().Init();
            mSearchHideObj.SetActive(false);
        }
    }

    private void End()
    {
        // Closing goes through the prefab's UIComponent, which must be present on this object.
        gameObject.GetComponent<UIComponent>().End();
    }

    private string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }

    /// <summary>
    /// A lord sees edit and apply, a vice lord sees apply only, and a member sees neither. Missing
    /// member info or any other duty leaves the toggles as they are.
    /// </summary>
    private void HideTogsByDuty()
    {
        MemberInfo myInfo = SocietyManager.GetInstance().GetMyMemberInfo();
        if (myInfo == null)
        {
            return;
        }
        if (myInfo.duty_ == SocietyDuty.lord)
        {
            EditTog.gameObject.SetActive(true);
            AppTog.gameObject.SetActive(true);
        }
        else if (myInfo.duty_ == SocietyDuty.vice_lord)
        {
            EditTog.gameObject.SetActive(false);
            AppTog.gameObject.SetActive(true);
        }
        else if (myInfo.duty_ == SocietyDuty.member)
        {
            EditTog.gameObject.SetActive(false);
            AppTog.gameObject.SetActive(false);
        }
    }

    private void UnactivitedToggle()
    {
        // Clears every toggle; each change can reach TogEvent through onChange.
        CreateTog.value = false;
        SearchTog.value = false;
        MyApplyTog.value = false;
        MainTog.value = false;
        AppTog.value = false;
        EditTog.value = false;
    }

    /// <summary>
    /// Re-reads membership and logo data and reruns OpenPanel. TogEvent is then called explicitly,
    /// because a toggle that was already selected raises no change and its panel would otherwise
    /// not be re-initialized.
    /// </summary>
    public void RefreshSocietyPanel()
    {
        OtherPanelReset();
        HideAllPanel();
        info = SocietyManager.GetInstance().GetSocietyInfo().logoInfo;
        OpenPanel();
        TogEvent();
    }

    public void CallBackJoin()
    {
        // After joining, the panel switches in place to the in-society layout.
        RefreshSocietyPanel();
    }

    public void CallExist()
    {
        // Exiting closes the window rather than refreshing it.
        ClosePanel();
    }

    public void CallCreate()
    {
        ClosePanel();
    }

    public void ClosePanel()
    {
        End();
    }
}
