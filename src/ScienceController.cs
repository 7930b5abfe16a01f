/*
 * Builds the science panel. Create hides the building's floating tip, instantiates the prefab
 * under the UI anchor and calls ScienceInit, which sets the title, hides every slot, wires the
 * close button and fills slots. CreateTtems walks the technology types from TechnologyManager in
 * dictionary order. It gives each type the next sciItems slot and refreshes that slot with the
 * type's current config.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScienceController : MonoBehaviour {

	public const string OBJ_PATH = "GuiPrefab/Panel_Science";
	public GameObject[] sciItems;

	/// <summary>
	/// WipeOffItems deactivates every object here before filling, so an object stays hidden unless
	/// CreateTtems activates it through sciItems.
	/// </summary>
	public GameObject[] allSciItem = new GameObject[8];
	public Dictionary<ScienceType,Dictionary<int,TechnologyConfig>> technologyDic; //科技列表：类型：列表<等级：数据>

	public UILabel titleLab; //title

	public GameObject xBtn;

    public static ScienceController Create()
    {
        BuildingFuncTipController.instance.HideTip(FixBuildingType.Science);
        GameObject go = Instantiate(Resources.Load(OBJ_PATH) as GameObject);
        NGUIUtility.SetParent(go, UIManager.GetInstance().GetUIAnchor());
        ScienceController sc = go.GetComponent<ScienceController>();
        sc.ScienceInit();
        return sc;
    }

    public void ScienceInit(){
        titleLab.text = LanguageManager.GetInstance().GetText("building_name_-2");
        WipeOffItems(); //初始化逻辑清除页面对象:因为理论对象不存在不一定比sciItems少

        UIEventListener.Get(xBtn).onClick = OnGoBackPanelClick;

        CreateTtems();
    }

    void WipeOffItems(){
        for(int i = 0 ; i < allSciItem.Length ; i++){
            allSciItem[i].SetActive(false);
        }
    }

    void CreateTtems(){
        int i = 0;
        TechnologyConfig toConfig;
        ScienceItemController _item;
        technologyDic = TechnologyManager.GetInstance().GetDicData();
        foreach(var scType in  technologyDic.Keys){
            // Types beyond the number of slots are dropped; for example, 9 types and 8 slots shows
            // only the first 8 in enumeration order.
            if(i >= sciItems.Length)
                break;
            _item = sciItems[i].GetComponent<ScienceItemController>();
            
            toConfig = TechnologyManager.GetInstance().GetCurTechConfig(scType);
            // The slot is activated before Refrash because Refrash deactivates it again when the
            // player is below the technology's unlock level.
            _item.gameObject.SetActive(true);
            _item.Refrash(toConfig);
            i++;
        }
    }

    private void OnGoBackPanelClick(GameObject go)
    {
        var comp = GetComponent<UIComponent>();
        comp.End();
    }
}
