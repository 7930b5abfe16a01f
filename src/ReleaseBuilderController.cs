/*
 * Shows a confirmation popup to finish a building's construction or upgrade early for diamonds.
 * Init computes the cost once from the remaining time. The confirm button checks diamonds and
 * remaining time before switching the building to SpeedUp and closing.
 */
using UnityEngine;

public class ReleaseBuilderController : MonoBehaviour
{
	public const string OBJ_PATH = "GuiPrefab/Panel_ReleaseBuillder";
    public UILabel title;
    public UILabel message;
    public GameObject confirmBtn;
    public UISprite sprite;
    public UILabel costNum;
    private BuildingInfo _info;
    private int cost;
    public static ReleaseBuilderController Create(BuildingInfo info)
    {
        GameObject go = GameObject.Instantiate(Resources.Load(OBJ_PATH)) as GameObject;
        ReleaseBuilderController controller = go.GetComponent<ReleaseBuilderController>();
        controller.Init(info);
        return controller;
    }

    void Init(BuildingInfo info)
    {
        Debug.Log(info.config.name);
        _info = info;
        title.text = LanguageManager.GetInstance().GetText("release_builder_title");
        message.text = LanguageManager.GetInstance().GetText("release_builder_info");
        // Construction and upgrade use separate end times and separate cost units.
        if (info.currentState == QuavaNixObjState.Build)
        {
            // Remaining time divided by the per-unit cost, rounded down, plus 1. Example: 125 left
            // with a unit of 60 gives 125/60 = 2, so the cost is 3; the +1 keeps the cost at least
            // 1 while time remains.
            cost = (info.GetBuildEndTime() - (int)GameManager.GetInstance().GetCurrentTime()) / GlobalConfig.GetInstance().buildingSpeedUpBuildMoneyCostUnit + 1;
        }
        else
        {
            cost = (info.GetUpgradeEndTime() - (int)GameManager.GetInstance().GetCurrentTime()) / GlobalConfig.GetInstance().buildingSpeedUpUpgradeMoneyCostUnit + 1;
        }
        costNum.text = cost.ToString();

        UIEventListener.Get(confirmBtn).onClick = OnFinish;
    }

    void OnFinish(GameObject go)
    {
        // Remaining time is computed again on click, but the diamond check uses the cost stored by
        // Init.
        int restTime = 0;
        if (_info.currentState == QuavaNixObjState.Build)
        {
            restTime = _info.GetBuildEndTime() - (int)GameManager.GetInstance().GetCurrentTime();

        }
        else
        {
            restTime = _info.GetUpgradeEndTime() - (int)GameManager.GetInstance().GetCurrentTime();
        }

        // Checks run in order: too few diamonds first, then 5 or less remaining shows a finishing
        // tip. In both cases the popup stays open.
        if (!KnapsackManager.GetInstance().IsItemEnough(KnapsackType.Diamond, cost, true, null))
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("build_cost_not_enough"), true);
        }else if (restTime <= 5)
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("build_become_finish"), true);
        }
        else
        {
            // A building already in Normal state is left unchanged and the popup stays open.
            if (_info.currentState != QuavaNixObjState.Normal) 
            {                
                _info.UpdateState(QuavaNixObjState.SpeedUp);
                Close();
            }
        }
    }

    public void Close()
    {
        GetComponent<UIComponent>().End();
    }
}
