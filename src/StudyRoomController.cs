using System.Collections.Generic;
using UnityEngine;
using QuavaNix;
using BehaviorTree;

/// <summary>
/// Panel shown when a clerk is dropped into a study room (or asked to study again from the result
/// panel): the player picks one of the clerk's masteries and a study length, pays its cost, and
/// the clerk starts studying. Closing it sends the clerk away instead.
/// </summary>
public class StudyRoomController : MonoBehaviour
{
    const string PREFAB_PATH = "GuiPrefab/panel_StudyRoom";

    public UILabel titleLab;
    public UILabel desLab;
    public UIGrid masteryGrid;
    public GameObject masteryItem;
    public List<UIToggle> hourToggles = new List<UIToggle>();
    public List<UILabel> hourLabs = new List<UILabel>();
    public List<UILabel> hourCostLabs = new List<UILabel>();
    public GameObject startBnt;
    public UILabel startBntLab;
    public GameObject closeBnt;

    ClerkInfo mClerkInfo;
    /// <summary>
    /// The room the clerk was dropped on; null when the clerk already studies there and goes on.
    /// </summary>
    QuavaNixUsefulBuilding mBuilding;
    QuavaNixClerk mQuavaNixClerk;
    BuildingConfig mSelectConfig;
    int mHourIndex;

    public static StudyRoomController Create(ClerkInfo clerkInfo, QuavaNixUsefulBuilding building, QuavaNixClerk obj)
    {
        GameObject res = UnityEngine.Object.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(res, UIManager.GetInstance().GetUIAnchor());
        StudyRoomController controller = res.GetComponent<StudyRoomController>();
        controller.mClerkInfo = clerkInfo;
        controller.mBuilding = building;
        controller.mQuavaNixClerk = obj;
        controller.Init();
        return controller;
    }

    void Init()
    {
        titleLab.text = LanguageManager.GetInstance().GetText("study_room");
        startBntLab.text = LanguageManager.GetInstance().GetText("start_study");
        desLab.text = string.Empty;
        InitMastery();
        InitHour();
        UIEventListener.Get(startBnt).onClick = OnEventStartStudy;
        UIEventListener.Get(closeBnt).onClick = OnEventClose;
    }

    /// <summary>
    /// One icon for each mastery the clerk has.
    /// </summary>
    void InitMastery()
    {
        NGUIUtility.ClearChildren(masteryGrid.gameObject);
        List<MasteryItem> masterys = mClerkInfo.skillInfo.GetMasteryInfoIsArr();
        for (int i = 0; i < masterys.Count; i++)
        {
            GameObject go = NGUITools.AddChild(masteryGrid.gameObject, masteryItem);
            go.SetActive(true);
            go.GetComponent<MasteryIconItem>().Init(BuildingManager.GetInstance().GetBuildingConfig(masterys[i].buildId), this);
        }
        masteryGrid.Reposition();
    }

    /// <summary>
    /// One toggle for each configured study length; the first is chosen to start with.
    /// </summary>
    void InitHour()
    {
        List<StudyInfoConfig> hours = ClerkManager.GetInstance().GetSkillStudyHourConfig();
        for (int i = 0; i < hourToggles.Count; i++)
        {
            bool isUse = i < hours.Count;
            hourToggles[i].gameObject.SetActive(isUse);
            if (!isUse)
            {
                continue;
            }
            int index = i;
            hourLabs[i].text = string.Format(LanguageManager.GetInstance().GetText("study_hour"), hours[i].hour);
            List<KnapsackItem> costs = hours[i].costInfo.GetCostItems();
            hourCostLabs[i].text = costs.Count > 0 ? costs[0].num.ToString() : "0";
            hourToggles[i].value = i == 0;
            UIEventListener.Get(hourToggles[i].gameObject).onClick = delegate (GameObject go)
            {
                mHourIndex = index;
            };
        }
        mHourIndex = 0;
    }

    /// <summary>
    /// Called by a mastery icon when it is chosen.
    /// </summary>
    public void SelectBuild(BuildingConfig config)
    {
        mSelectConfig = config;
        desLab.text = string.Format(LanguageManager.GetInstance().GetText("study_room_des"), config.name);
    }

    void OnEventStartStudy(GameObject go)
    {
        if (mSelectConfig == null)
        {
            WeakTip.CreateTip(LanguageManager.GetInstance().GetText("study_choose_mastery"));
            return;
        }
        List<MasteryItem> masterys = mClerkInfo.skillInfo.GetMasteryInfoIsArr();
        int index = masterys.FindIndex(item => item.buildId == mSelectConfig.type);
        List<StudyInfoConfig> hours = ClerkManager.GetInstance().GetSkillStudyHourConfig();
        if (index < 0 || mHourIndex >= hours.Count)
        {
            return;
        }
        StudyInfoConfig hour = hours[mHourIndex];
        if (!KnapsackManager.GetInstance().IsCostInfoEnough(hour.costInfo, true))
        {
            return;
        }
        KnapsackManager.GetInstance().ProcessCurrency(hour.costInfo, true);
        int studyTime = hour.hour * 3600;
        if (mBuilding != null)
        {
            mQuavaNixClerk.StartStudy(mBuilding, index, studyTime);
        }
        else
        {
            // Already in the room: the new study restarts its study step there.
            mClerkInfo.SetAlreadyStudyTime(0);
            mClerkInfo.SetStudyIndex(index);
            mClerkInfo.SetStudyTime(studyTime);
            BehaviorMessageCenter.instance.SendMessage(mQuavaNixClerk, new BehaviorMessageData(BehaviorMsgType.DOWN_TO_BUILDING, mQuavaNixClerk.mBuilding), false);
        }
        ClosePanel();
    }

    /// <summary>
    /// A clerk dropped on the room is set down beside it; one already inside walks out.
    /// </summary>
    void OnEventClose(GameObject go)
    {
        if (mBuilding != null)
        {
            mQuavaNixClerk.CancelStudy(mBuilding);
        }
        else
        {
            BehaviorMessageCenter.instance.SendMessage(mQuavaNixClerk, new BehaviorMessageData(BehaviorMsgType.YOU_BUILDING_UP), false);
        }
        ClosePanel();
    }

    void ClosePanel()
    {
        gameObject.GetComponent<UIComponent>().End();
    }
}
