/*
 * A panel listing ways to speed up a building's build or upgrade, with a progress bar and a
 * countdown. Create loads the prefab, and Init fills the header and builds one diamond row plus
 * one row per speed-up item type. Update polls the building state every frame. While the building
 * is being built or upgraded, it refreshes the bar, the timer and the diamond price. Once the
 * state becomes SpeedUp or Normal, it closes every row's dialog, shows a tip, may advance the
 * guide and closes the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildSpeedUpPanelController : MonoBehaviour
{
    private const string GUI_PATH = "GuiPrefab/Panel_BuildSpeedUp";
    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UILabel buildingName;
    [SerializeField]
    private UISlider timeSlider;
    [SerializeField]
    private UILabel timeLab;
    [SerializeField]
    private GameObject child;
    [SerializeField]
    private UIGrid grid;
    [SerializeField]
    private GameObject closeBtn;
    private BuildingInfo mInfo;
    /// <summary>
    /// Kept apart from items so Update can push the diamond price to it every frame.
    /// </summary>
    private BuildSpeedUpItem diamondItem;
    /// <summary>
    /// Holds every row, the diamond row included, so Update can close each row's dialog.
    /// </summary>
    private List<BuildSpeedUpItem> items = new List<BuildSpeedUpItem>();



    public static BuildSpeedUpPanelController Create(BuildingInfo info)
    {
        GameObject obj = GameObject.Instantiate(Resources.Load<GameObject>(GUI_PATH));
        BuildSpeedUpPanelController ctr = obj.GetComponent<BuildSpeedUpPanelController>();
        ctr.Init(info);
        return ctr;
    }

    void Init(BuildingInfo info)
    {
        mInfo = info;
        title.text = LanguageManager.GetInstance().GetText("build_speed_up_title");
        // Shows the level after the build or upgrade, e.g. level 4 is shown as Lv.5.
        buildingName.text = "Lv." + (info.level + 1) + "   " + info.config.name;
        UIEventListener.Get(closeBtn).onClick = OnCloseBtn;
        InitChild();
    }

    void Update()
    {
        // SpeedUp or Normal means the work is finished, so this branch closes the panel.
        if (mInfo.currentState == QuavaNixObjState.SpeedUp || mInfo.currentState == QuavaNixObjState.Normal)
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].CloseDlg();
            }
            WeakTip.CreateTip(LanguageManager.GetInstance().GetText("build_completed"));
            if (GuideManager.GetInstance().IsGuiding())
            {
                // Advances the guide only at that one guide task and step.
                if (GuideManager.GetInstance().GetCureentStep().taskId_ == 12 && GuideManager.GetInstance().GetCureentStep().step_ == 1)
                {
                    GuideManager.GetInstance()._NextStep();
                }
            }
            OnCloseBtn(null);
        }
        else if (mInfo.currentState == QuavaNixObjState.Build)
        {
            int maxTime = mInfo.GetBuildNeedTime();
            // A need time of 0 returns early so the slider below never divides by zero.
            if (maxTime == 0)
            {
                return;
            }
            int currentTime = mInfo.GetBuildEndTime() - (int)GameManager.GetInstance().GetCurrentTime();
            // Fraction done, e.g. 600 s total with 150 s left gives 450 / 600 = 0.75.
            timeSlider.value = (float)(maxTime - currentTime) / (float)maxTime;
            TimeSpan timeSpan = TimeSpan.FromSeconds(currentTime);
            timeLab.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours + timeSpan.Days * 24, timeSpan.Minutes, timeSpan.Seconds);
            // Charges one diamond per started time unit, e.g. 250 s left with a unit of 60 gives
            // 250 / 60 + 1 = 5.
            diamondItem.SetDiamond(currentTime / GlobalConfig.GetInstance().buildingSpeedUpBuildMoneyCostUnit + 1);
        }
        else if (mInfo.currentState == QuavaNixObjState.Upgrade)
        {
            int maxTime = mInfo.GetUpgradeNeedTime();
            if (maxTime == 0)
            {
                return;
            }
            int currentTime = mInfo.GetUpgradeEndTime() - (int)GameManager.GetInstance().GetCurrentTime();
            timeSlider.value = (float)(maxTime - currentTime) / (float)maxTime;
            TimeSpan timeSpan = TimeSpan.FromSeconds(currentTime);
            timeLab.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours + timeSpan.Days * 24, timeSpan.Minutes, timeSpan.Seconds);
            // Same price rule, using the upgrade cost unit.
            diamondItem.SetDiamond(currentTime / GlobalConfig.GetInstance().buildingSpeedUpUpgradeMoneyCostUnit + 1);
        }
    }

    void InitChild()
    {
        // Clears the old rows so a repeated InitChild does not stack them.
        NGUITools.DestroyChildren(grid.transform);
        items.Clear();
        // The diamond row is added first, so it sits at the top after Reposition.
        diamondItem = NGUITools.AddChild(grid.gameObject, child).GetComponent<BuildSpeedUpItem>();
        diamondItem.Init(KnapsackManager.GetInstance().GetItem(KnapsackType.Diamond), mInfo);
        items.Add(diamondItem);

        // Relies on BuildAccelerationG through BuildAccelerationO being contiguous in the enum;
        // every type in between gets a row.
        for (KnapsackType t = KnapsackType.BuildAccelerationG; t <= KnapsackType.BuildAccelerationO; t++)
        {
            BuildSpeedUpItem item = NGUITools.AddChild(grid.gameObject, child).GetComponent<BuildSpeedUpItem>();
            item.Init(KnapsackManager.GetInstance().GetItem(t), mInfo);
            items.Add(item);
        }
        grid.Reposition();
    }

    void OnCloseBtn(GameObject go)
    {
        GetComponent<UIComponent>().End();
    }
}
