/*
 * Shows a read-only info panel for a placed building: its name, level, group and worker type, a
 * grid of stat rows and the icons of patients it can treat. Init builds each stat row with
 * BuildingIncreseItem from the increaseGo template, then hides that template and repositions the
 * grid. Patient icons are cloned the same way from patientSprite. A queue button leads to the
 * patient queue for buildings outside the ancillary and commodity groups while the player is not
 * visiting a friend, and the close button ends the panel through its UIComponent.
 */
using UnityEngine;

public class BuildingMessageController : MonoBehaviour
{
    public const string OBJ_PATH = "GuiPrefab/Panel_BuildMessage";

    public UILabel buildName;
    public UILabel levelLabel;
    public UILabel level;
    public UISprite buildingSprite;

    public UILabel buildingType;
    public UILabel buildingTypeName;

    public UILabel workerType;
    public UILabel workerTypeName;

    public UILabel canTreatmentLabel;
    public GameObject patientSprite;
    public UIGrid patientGrid;
    public GameObject closeBtn;

    /// <summary>
    /// This is the building the panel shows. It is kept so the queue button can reach its building
    /// and pass it to PatientQueueController.
    /// </summary>
    BuildingInfo data;

    public UIGrid increaseGrid;
    public GameObject increaseGo;

    public GameObject queueBtn;

    public UILabel queueBtnLabel;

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


    public static BuildingMessageController Create(BuildingInfo _data)
    {
        GameObject obj = (GameObject)Instantiate((GameObject)Resources.Load(OBJ_PATH));
        BuildingMessageController script = obj.GetComponent<BuildingMessageController>();

        script.Init(_data);
        return script;
    }

    //init gui button,etc
    void Init(BuildingInfo _data)
    {
        data = _data;

        levelLabel.text = LanguageManager.GetInstance().GetText("current_level");

        buildingType.text = LanguageManager.GetInstance().GetText("builder_type");
        workerType.text = LanguageManager.GetInstance().GetText("builder_worker");
        canTreatmentLabel.text = LanguageManager.GetInstance().GetText("building_can_treatment");
        queueBtnLabel.text = LanguageManager.GetInstance().GetText("queue_btn_label");

        //加工种类
        workerTypeName.text = data.config.GetWorkerValue();
        // An empty worker value hides the workerType caption object.
        if (workerTypeName.text == string.Empty)
        {
            workerType.gameObject.SetActive(false);
        }

        buildingTypeName.text = data.config.GetGroupTypeValue();

        buildName.text = data.config.name;
        level.text = data.level.ToString();
        buildingSprite.spriteName = data.config.id.ToString();
        buildingSprite.MakePixelPerfect();
        buildingSprite.transform.localScale = Vector3.one * 0.9f;

        UIAtlas curr = null;
        // The resource atlas holds the earn and EXP icons. The other rows pass null and keep the
        // template's atlas.
        curr = Resources.Load<UIAtlas>("Atlas/GUI/resource/resourceAtlas");

        // Buildings for which IsSavior is true get only the cure time row. Other buildings get the
        // time, earn, exp and ability rows, but only when their cure time is non-zero.
        if (data.config.IsSavior())
        {
            solveTimeIncreaseNum = data.GetCureNeedTime().ToString();
            BuildingIncreseItem.Create(increaseGo, increaseGrid.gameObject, LanguageManager.GetInstance().GetText("solve_time_inc"), "icon-2", solveTimeIncreaseNum,atlas:null,type:0);

        }
        else
        {
            //治疗项目
            if (data.GetCureNeedTime() != 0)
            {
                solveTimeIncreaseNum = data.GetCureNeedTime().ToString();
                BuildingIncreseItem.Create(increaseGo, increaseGrid.gameObject, LanguageManager.GetInstance().GetText("solve_time_inc"), "icon-2", solveTimeIncreaseNum, atlas: null, type: 0);

                solveEarnIncreaseNum = data.GetCureNeedEarn().ToString();
                BuildingIncreseItem.Create(increaseGo, increaseGrid.gameObject, LanguageManager.GetInstance().GetText("solve_earn_inc"), "s101", solveEarnIncreaseNum, atlas: curr, type: 0);

                // The exp row shows the gain over the building's initial level config, not the raw
                // value. A current exp of 30 with an initial solveExp of 10 shows 20.
                solveExpIncreaseNum = (data.GetCureGetExp() - data.GetInitLevelConfig().solveExp).ToString();
                BuildingIncreseItem.Create(increaseGo, increaseGrid.gameObject, LanguageManager.GetInstance().GetText("sove_exp_inc"), "EXP", solveExpIncreaseNum, atlas: curr, type: 0);

                if (data.GetCureAbility() != 0)
                {
                    abilityIncreaseNum = data.GetCureAbility().ToString();
                    BuildingIncreseItem.Create(increaseGo, increaseGrid.gameObject, LanguageManager.GetInstance().GetText("ability_inc"), "GY-Cure rate", abilityIncreaseNum, atlas: null, type: 0);
                }

            }
        }

        //心情提高速度和体力
        if (data.GetCureMoodSpeed() != 0)
        {

            // This check sits outside the savior branch, so any building with a non-zero mood
            // speed gets the mood and energy rows. Both use the per-unit-of-seconds format (type
            // 1).
            moodUpSpeedINC = (data.GetCureMoodSpeed()).ToString();
            BuildingIncreseItem.Create(increaseGo, increaseGrid.gameObject, LanguageManager.GetInstance().GetText("mood_up_inc"), "mood", moodUpSpeedINC, atlas: null, type: 1);

            eneryUpSpeedINC = (data.GetCureEnergyUpSpeed()).ToString();
            BuildingIncreseItem.Create(increaseGo, increaseGrid.gameObject, LanguageManager.GetInstance().GetText("energy_inc"), "physical-strength", eneryUpSpeedINC, atlas: null, type: 1);
        }

        //提高技能速度
        if (data.GetSkillUp() != 0)
        {
            skillUpINC = data.GetSkillUp().ToString();
            BuildingIncreseItem.Create(increaseGo, increaseGrid.gameObject, LanguageManager.GetInstance().GetText("skill_up_inc"), "GY-Learn", skillUpINC,atlas:null,type:2);
        }

        // The template is hidden only after all rows are cloned from it. Reposition runs last so
        // the grid lays out every new row in creation order.
        increaseGo.SetActive(false);
        increaseGrid.Reposition();

        if (data.config.patientList != null)
        {
            // Old children are cleared first, then one icon is added per patient id, named after
            // the id and scaled to 70 percent.
            NGUIUtility.ClearChildren(patientGrid.gameObject);

            for (int i = 0; i < data.config.patientList.Count; i++)
            {
                GameObject m_script = NGUITools.AddChild(patientGrid.gameObject, patientSprite);
                m_script.GetComponent<UISprite>().spriteName = data.config.patientList[i].ToString();
                m_script.GetComponent<UISprite>().MakePixelPerfect();
                m_script.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            }
            patientSprite.SetActive(false);
        }
        else
        {
            // Without a patient list, the caption for treatable patients is hidden along with the
            // template.
            patientSprite.SetActive(false);
            canTreatmentLabel.gameObject.SetActive(false);
        }
        patientGrid.Reposition();
        // patientSprite is hidden on every path because it only serves as the clone template.
        patientSprite.SetActive(false);

        // The queue button is shown only when all three conditions hold. Otherwise it stays hidden
        // and gets no click handler.
        if (QuavaNix.FriendManager.instance.IsVisiting() == false && data.config.groupType != BuildGroupType.AncillaryFacilities && data.config.groupType != BuildGroupType.Commodity)
        {
            queueBtn.SetActive(true);
            UIEventListener.Get(queueBtn).onClick = OnQueueBtn;
        }
        else
        {
            queueBtn.SetActive(false);
        }

        UIEventListener.Get(closeBtn).onClick = OnEnd;
    }

    void OnQueueBtn(GameObject go)
    {
        // The cast assumes data.building is a QuavaNixUsefulBuilding, which the button conditions
        // above are meant to ensure. An empty queue shows a tip instead of opening the queue
        // panel.
        if (((QuavaNix.QuavaNixUsefulBuilding)data.building).GetWaiterCount() <= 0)
        {
            WeakTip.CreateTip(LanguageManager.GetInstance().GetText("building_no_waiter"));
            return;
        }
        PatientQueueController.Create(data);
    }

    void OnEnd(GameObject go)
    {
        GetComponent<UIComponent>().End();
    }
}
