/*
 * Opens the daily-task panel and keeps its cards in step with the shared DailyTaskInfo. Create
 * shows a tip and returns null while the player is below the building's unlock level; otherwise it
 * instantiates the prefab under the UI anchor and calls Init. Init subscribes OnRefresh to the
 * three progress events, and each refresh reinitializes every card with the manager's current
 * data. Closing the panel unsubscribes and broadcasts overview_complete.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyPanelController : MonoBehaviour {

    private const string PREFAB_PATH = "GuiPrefab/Daily/DailyPanel";

    public List<DailyItemController> mDailyItems;// 初始化项的设置

    public UILabel mTitle;

    private DailyTaskInfo mTaskData;

    /// <summary>
    /// Callers must handle a null return when the player level is below openLevel_.
    /// </summary>
    public static DailyPanelController Create() {
        BuildingFuncTipController.instance.HideTip(FixBuildingType.DayLine);
        int openLevel = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.DayLine).openLevel_;
        if (PlayerInfo.GetInstance().GetLevel() < openLevel) {
            WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("building_level_not_enough"), openLevel, GlobalFormat.GetBuildingName(-9, false)));
            return null;
        }
        GameObject canvas = (GameObject)Instantiate(Resources.Load(PREFAB_PATH));
        NGUIUtility.SetParent(canvas, UIManager.GetInstance().GetUIAnchor());
        DailyPanelController script = canvas.GetComponent<DailyPanelController>();
        script.Init();
        return script;
    }

    void Init() {
        // Removing before adding keeps a second Init from doubling the handlers.
        EventNotificationCenter.GetInstance().RemoveListener<QuavaNix.QuavaNixPatient>("overview_cure_success", OnRefresh);
        EventNotificationCenter.GetInstance().RemoveListener<int>("cure_income", OnRefresh);
        EventNotificationCenter.GetInstance().RemoveListener<QuavaNix.QuavaNixPatient>("overview_visit", OnRefresh);

        EventNotificationCenter.GetInstance().AddListener<QuavaNix.QuavaNixPatient>("overview_cure_success", OnRefresh);
        EventNotificationCenter.GetInstance().AddListener<int>("cure_income", OnRefresh);
        EventNotificationCenter.GetInstance().AddListener<QuavaNix.QuavaNixPatient>("overview_visit", OnRefresh);

        mTitle.text = LanguageManager.GetInstance().GetText("daily_title");
        // The int overload is used here only to run the first refresh; its argument is ignored.
        OnRefresh(0);
    }

    // 三个刷新
    void OnRefresh(QuavaNix.QuavaNixPatient configId) {
        OnRefresh();
    }
    void OnRefresh(int configId) {
        OnRefresh();
    }

    void OnRefresh() {
        mTaskData = DailyManager.GetDailyTaskInfo();
        for (int i = 0; i < mDailyItems.Count; i++) {
            mDailyItems[i].Init(mTaskData);
        }
    }


    void OnDestroy() {
        EventNotificationCenter.GetInstance().RemoveListener<QuavaNix.QuavaNixPatient>("overview_cure_success", OnRefresh);
        EventNotificationCenter.GetInstance().RemoveListener<int>("cure_income", OnRefresh);
        EventNotificationCenter.GetInstance().RemoveListener<QuavaNix.QuavaNixPatient>("overview_visit", OnRefresh);
        // Broadcasting on close makes the remaining listeners recount and redraw once the panel is
        // gone.
        EventNotificationCenter.GetInstance().Broadcast("overview_complete");
    }

    // 新的一天的刷新
    void OnNewDay() {
        WeakTip.CreateTip(GetText("new_day_refresh"));
    }

    private string GetText(string key) {
        return LanguageManager.GetInstance().GetText(key);
    }
}
