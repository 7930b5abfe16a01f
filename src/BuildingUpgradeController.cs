/*
 * Shows the upgrade panel for a building: the current level, the next level's cost and build time,
 * and stat rows pairing each current value with its change at the next level. For a maxed
 * building, Init grays the confirm button and exits early. Otherwise it fills the next-level data,
 * then grays or enables the confirm button depending on whether level+1 is unlocked. OnUpgrade
 * runs its checks in order (builder availability, max level, cost, unlock), and only when all pass
 * does it switch the building to the Upgrade state and close the panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuavaNix;

public class BuildingUpgradeController : MonoBehaviour
{
    public const string OBJ_PATH = "GuiPrefab/Panel_UpgradeBuild";

    public UILabel buildName;
    public UILabel levelLabel;
    public UILabel level;
    public UISprite buildingSprite;
    public GameObject closeBtn;

    BuildingInfo data;
    public UIGrid increaseGrid;
    public GameObject increaseGo;
    #region 治疗相关
    string solveTimeIncreaseNum;
    string solveEarnIncreaseNum;
    string solveExpIncreaseNum;
    string abilityIncreaseNum;
    #endregion

    #region 客厅相关
    string moodUpSpeedINC;
    string eneryUpSpeedINC;
    #endregion

    string skillUpINC;

    public UILabel needMoneyLabel;
    public GameObject confirmBtn;
    public UILabel needTimeLabel;
    public GameObject useTimeGo;
    public UILabel noCanUp;
    public GameObject noCanGo;

    public UISprite sprite;

    public GameObject activiteEffectObj;
    public UILabel accelerateLab;
    public UILabel originTimeLab;

    public static BuildingUpgradeController Create(BuildingInfo _data)
    {
        GameObject obj = (GameObject)Instantiate((GameObject)Resources.Load(OBJ_PATH));
        BuildingUpgradeController script = obj.GetComponent<BuildingUpgradeController>();

        script.Init(_data);
        return script;
    }

    //init gui button,etc
    void Init(BuildingInfo _data)
    {
        // data is kept for OnUpgrade, which reads its level, config and next-level cost.
        data = _data;
        levelLabel.text = LanguageManager.GetInstance().GetText("current_level");
        level.text = data.level.ToString();
        buildingSprite.spriteName = data.config.id.ToString();
        buildingSprite.MakePixelPerfect();
        buildingSprite.transform.localScale = Vector3.one * 0.85f;

        UIEventListener.Get(closeBtn).onClick = OnEnd;

        // The max-level path grays the button and disables its collider. It then returns before
        // the unlock check and before the confirm click handler is registered.
        if (BuildingManager.GetInstance().IsBuildingLevelMax(data))
        {
            useTimeGo.SetActive(false);
            noCanGo.SetActive(true);
            confirmBtn.GetComponent<UISprite>().atlas = Resources.Load<UIAtlas>("Atlas/GUI/GrayImage/GrayImageGrayAtlas");
            needMoneyLabel.effectColor = new Color(0.4f, 0.4f, 0.4f);
            needMoneyLabel.color = new Color(1, 1, 1);
            confirmBtn.GetComponent<BoxCollider>().enabled = false;

            sprite.atlas = Resources.Load<UIAtlas>("Atlas/GUI/GrayImage/GrayImageGrayAtlas");
            noCanUp.text = LanguageManager.GetInstance().GetText("tip_level_max");
            increaseGo.SetActive(false);
            return;
        }
        else
        {
            UIAtlas curr = null;
            curr = Resources.Load<UIAtlas>("Atlas/GUI/resource/resourceAtlas");
            // When no next-level config is returned, no title, time, cost or rows are filled, but
            // the unlock check below still runs.
            BuildingLevelConfig next = data.GetNextLevelConfig();

            if (next != null)
            {
                // The title and the locked-level message are format strings. The title is filled
                // with the building name and next level, and the message with the next level's
                // unlockLevel.
                buildName.text = string.Format(LanguageManager.GetInstance().GetText("upgrade_building_title"), data.config.name, data.GetNextLevelConfig().level);
                noCanUp.text = string.Format(LanguageManager.GetInstance().GetText("upgrade_building_need_level"), data.GetNextLevelConfig().unlockLevel);


                if (ActivityManager.GetInstance().ContainActivity(ActivityEffectType.BuidlingAccelerate))
                {
                    // During the acceleration activity, the plain time label gives way to the
                    // activity block. That block shows the unaccelerated next-level time and the
                    // speed-up: an effectValue of 0.8 gives (1 - 0.8) * 100 = 20, shown as +20%.
                    needTimeLabel.gameObject.SetActive(false);
                    activiteEffectObj.SetActive(true);
                    originTimeLab.text = Timer.GetFormatTime(next.costTime);
                    accelerateLab.text = "+" + Mathf.RoundToInt((1.0f - ActivityManager.GetInstance().GetEffect(ActivityEffectType.BuidlingAccelerate).effectValue) * 100.0f) + "%";
               
                }
                else
                {
                    
                    needTimeLabel.gameObject.SetActive(true);
                    activiteEffectObj.SetActive(false);
                    needTimeLabel.text = Timer.GetFormatTime(next.costTime);

                }
                //需要星币
                needMoneyLabel.text = next.costInfo.GetCostItems()[0].num.ToString();

                // Each row shows the current value and passes the next-level minus current
                // difference as incNum, so BuildingIncreseItem prefixes gains with a plus. A cure
                // time of 60 going to 50 shows 60 with -10, and 40 going to 55 shows +15. Savior
                // buildings get only the cure time row.
                if (data.config.IsSavior())
                {


                    string currentValue = "+0";
                    solveTimeIncreaseNum = data.GetCureNeedTime().ToString();
                    currentValue = (next.solveTime - data.GetCureNeedTime())+ string.Empty;

                    BuildingIncreseItem.Create(increaseGo, increaseGrid.gameObject, LanguageManager.GetInstance().GetText("solve_time_inc"), "icon-2", solveTimeIncreaseNum,currentValue,atlas:null,type:0);
                }
                else
                {

                    //治疗项目
                    if (next.solveTime != 0)
                    {
                        // Unlike the info panel, rows here are gated by the next level's values. A
                        // stat that becomes non-zero only at the next level still gets a row.
                        string currentValue = "+0";
                        solveTimeIncreaseNum = data.GetCureNeedTime().ToString();
                        currentValue = (next.solveTime - data.GetCureNeedTime()).ToString();

                        BuildingIncreseItem.Create(increaseGo, increaseGrid.gameObject, LanguageManager.GetInstance().GetText("solve_time_inc"), "icon-2", solveTimeIncreaseNum, currentValue, atlas: null, type: 0);
                        solveEarnIncreaseNum = data.GetCureNeedEarn().ToString();
                        currentValue = (next.solveEarn - data.GetCureNeedEarn()).ToString();
                        BuildingIncreseItem.Create(increaseGo, increaseGrid.gameObject, LanguageManager.GetInstance().GetText("solve_earn_inc"), "s101", solveEarnIncreaseNum, currentValue, atlas: curr, type: 0);

                        // The first value of the exp row is the gain over the initial level
                        // config, while the change is measured from the raw current exp.
                        solveExpIncreaseNum = (data.GetCureGetExp()-data.GetInitLevelConfig().solveExp).ToString();
                        currentValue = (next.solveExp - data.GetCureGetExp()).ToString();
                        BuildingIncreseItem.Create(increaseGo, increaseGrid.gameObject, LanguageManager.GetInstance().GetText("sove_exp_inc"), "EXP", solveExpIncreaseNum, currentValue, atlas: curr, type: 0);

                        if (next.ability != 0)
                        {
                            abilityIncreaseNum = data.GetCureAbility().ToString();
                            currentValue = (next.ability - data.GetCureAbility()).ToString();
                            BuildingIncreseItem.Create(increaseGo, increaseGrid.gameObject, LanguageManager.GetInstance().GetText("ability_inc"), "GY-Cure rate", abilityIncreaseNum, currentValue, atlas: null, type: 0);

                        }

                    }

                    //心情提高速度和体力
                    if (next.moodUpSpeed != 0)
                    {

                        // Mood and energy rows use the per-unit-of-seconds format. Because this
                        // block sits in the else branch, they appear only for buildings for which
                        // IsSavior is false.
                        string currentValue = "+0";
                        moodUpSpeedINC = (data.GetCureMoodSpeed()).ToString();
                        currentValue = (next.moodUpSpeed - data.GetCureMoodSpeed()).ToString();
                        BuildingIncreseItem.Create(increaseGo, increaseGrid.gameObject, LanguageManager.GetInstance().GetText("mood_up_inc"), "mood", moodUpSpeedINC, currentValue, atlas: null, type: 1);

                        eneryUpSpeedINC = (data.GetCureEnergyUpSpeed()).ToString();
                        currentValue = (next.energyUpSpeed - data.GetCureEnergyUpSpeed()).ToString();
                        BuildingIncreseItem.Create(increaseGo, increaseGrid.gameObject, LanguageManager.GetInstance().GetText("energy_inc"), "physical-strength", eneryUpSpeedINC, currentValue, atlas: null, type: 1);
                    }

                    //提高技能速度
                    if (next.skillExpSpeed != 0)
                    {
                        string currentValue = "0";
                        skillUpINC = data.GetSkillUp().ToString();
                        currentValue = (next.skillExpSpeed - data.GetSkillUp()).ToString();
                        BuildingIncreseItem.Create(increaseGo, increaseGrid.gameObject, LanguageManager.GetInstance().GetText("skill_up_inc"), "GY-Learn", skillUpINC, currentValue,atlas:null,type:2);
                    }

                }
            }

        }



        // When the next level is locked, the confirm button and sprite switch to the gray atlas,
        // the collider is disabled and the noCanGo message replaces the time block.
        if (BuildingManager.GetInstance().IsBuildingLevelUnlocked(data.config, data.level + 1) == false)
        {
            noCanGo.SetActive(true);
            useTimeGo.SetActive(false);
            confirmBtn.GetComponent<UISprite>().atlas = Resources.Load<UIAtlas>("Atlas/GUI/GrayImage/GrayImageGrayAtlas");
            needMoneyLabel.effectColor = new Color(0.4f, 0.4f, 0.4f);
            needMoneyLabel.color = new Color(1, 1, 1);
            confirmBtn.GetComponent<BoxCollider>().enabled = false;

            sprite.atlas = Resources.Load<UIAtlas>("Atlas/GUI/GrayImage/GrayImageGrayAtlas");
        }
        else
        {

            // When it is unlocked, the normal atlas, an active collider and green cost text are
            // restored, so the button works again.
            confirmBtn.GetComponent<UISprite>().atlas = Resources.Load<UIAtlas>("Atlas/GUI/GrayImage/GrayImageAtlas");
            confirmBtn.GetComponent<BoxCollider>().enabled = true;
            needMoneyLabel.effectColor = new Color(0, 0.5254902f, 0.03529412f);
            needMoneyLabel.color = new Color(0, 1, 0);
            useTimeGo.SetActive(true);
            noCanGo.SetActive(false);
            sprite.atlas = Resources.Load<UIAtlas>("Atlas/GUI/GrayImage/GrayImageAtlas");
        }

        increaseGo.SetActive(false);
        increaseGrid.Reposition();

        // The confirm handler is set on every path that reaches here, including a locked level.
        // With the collider disabled, the button takes no clicks.
        UIEventListener.Get(confirmBtn).onClick = OnUpgrade;
    }

    void OnUpgrade(GameObject go)
    {
        // A builder is needed only when the next level's costTime is non-zero. Free builders are
        // the player's builder count minus currenPorcessBuilding, so 2 builders with 2 busy leaves
        // 0 and blocks the upgrade.
        if (PlayerInfo.GetInstance().GetBuilderCount() - QuavaNixDataManager.instance.currenPorcessBuilding <= 0 && data.config.levelConfig[data.level + 1].costTime != 0)
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("builder_not_enough"), true);
            if (PlayerInfo.GetInstance().GetBuilderCount() - QuavaNixDataManager.instance.currenPorcessBuilding <= 0)
            {
                BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("builder_not_enough"), true);

                // To offer a builder release, the buildings in progress are sorted by seconds
                // left. The sort uses the build end time for buildings still in Build state and
                // the upgrade end time otherwise.
                List<QuavaNixBuilding> temp_sort_list_ = QuavaNixDataManager.instance.currentPorcessBuildingList;
                temp_sort_list_.Sort((QuavaNixBuilding a, QuavaNixBuilding b) =>
                {
                    int valueA = 0;
                    int valueB = 0;

                    if (a.data.currentState == QuavaNixObjState.Build)
                    {
                        valueA = a.data.GetBuildEndTime() - (int)GameManager.GetInstance().GetCurrentTime();
                    }
                    else
                    {
                        valueA = a.data.GetUpgradeEndTime() - (int)GameManager.GetInstance().GetCurrentTime();
                    }
                    if (b.data.currentState == QuavaNixObjState.Build)
                    {
                        valueB = b.data.GetBuildEndTime() - (int)GameManager.GetInstance().GetCurrentTime();
                    }
                    else
                    {
                        valueB = b.data.GetUpgradeEndTime() - (int)GameManager.GetInstance().GetCurrentTime();
                    }
                    // Returning valueA - valueB sorts in ascending order. A with 120 seconds left
                    // and B with 30 gives 90, so B comes first and index 0 is the building that
                    // finishes soonest.
                    return valueA - valueB;
                });


                // ReleaseBuilderController is opened for that soonest-finishing building, and the
                // upgrade does not start on this click.
                ReleaseBuilderController.Create(temp_sort_list_[0].data);
                return;
            }

            return;
        }
        //没配置当前等级配置文件
        if (BuildingManager.GetInstance().IsBuildingLevelMax(data))
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("building_level_max"), true);
            return;
        }
        //检查星币足够
        if (!KnapsackManager.GetInstance().IsCostInfoEnough(data.GetNextLevelConfig().costInfo))
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("build_upgrade_cost_not_enough"), true);
            return;
        }

        //检查等级限制
        if (!BuildingManager.GetInstance().IsBuildingLevelUnlocked(data.config, data.level + 1))
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("building_level_no_enough"), true);
            return;
        }

        // The building enters the Upgrade state only after every check passes. The panel then
        // closes itself through OnEnd, which ignores its argument.
        data.UpdateState(QuavaNixObjState.Upgrade);
        OnEnd(null);
    }

    void OnEnd(GameObject go)
    {
        GetComponent<UIComponent>().End();
    }
}
