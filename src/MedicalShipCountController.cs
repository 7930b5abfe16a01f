/*
 * Opens a panel that lists per-player medical-task statistics from a server JSON payload. Create
 * instantiates the panel prefab under the UI anchor and calls Init, which builds the rows and
 * wires the close button. Each element of "matchStatisticsInfo" becomes one MedicalShipCountItem
 * whose rank is its array index, so the rows keep the order the JSON gives.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 医疗任务排行读议程controller
/// </summary>
public class MedicalShipCountController : MonoBehaviour
{
    private const string PREFAB_PATH = "GuiPrefab/MedicalShip/Panel_Medical_Count";
    public UILabel mTitle;
    public GameObject closeBnt;
    public GameObject prefabItem;
    public GameObject mUIGrid;
    Dictionary<long, MedicakShipCountInfo> mPlayerData = new Dictionary<long, MedicakShipCountInfo>();

    public static MedicalShipCountController Create(JsonValue json)
    {
        GameObject prefab = (GameObject)GameObject.Instantiate(Resources.Load(PREFAB_PATH));
        NGUIUtility.SetParent(prefab, UIManager.GetInstance().GetUIAnchor());
        MedicalShipCountController com = prefab.GetComponent<MedicalShipCountController>();
        com.Init(json);
        return com;
    }

    private void Init(JsonValue json)
    {
        InitItem(json);
        UIEventListener.Get(closeBnt).onClick = OnEventColse;
    }

    private void InitItem(JsonValue json)
    {
        mTitle.text = GetText("medical_ship_count_title");
        // Stays 0 when "maxSocietyTaskCount" is null, so each row then shows a total of 0.
        int taskTotalCount = 0;
        if (!json.Get("maxSocietyTaskCount").IsNull())
        {
            taskTotalCount = json.Get("maxSocietyTaskCount").GetInt();
        }
        if (!json.Get("matchStatisticsInfo").IsNull())
        {
            var array = json.Get("matchStatisticsInfo");
            for(var i = 0; i < array.GetLength(); i++)
            {
                JsonValue info = array.Get(i);
                MedicakShipCountInfo playerInfo = new MedicakShipCountInfo();
                playerInfo.Init(info);
                // The array index i is the zero-based rank, and every row gets the same total.
                MedicalShipCountItem.Create(prefabItem, mUIGrid, playerInfo,i,taskTotalCount);
            }
            // The grid is laid out once, after all rows exist; with no statistics array no rows
            // are added and no layout is done.
            mUIGrid.GetComponent<UIGrid>().Reposition();
        }
    }

    /// <summary>
    /// 点击返回按钮
    /// </summary>
    private void OnEventColse(GameObject go)
    {
        // Closing is left to the UIComponent on the panel's own object.
        this.gameObject.GetComponent<UIComponent>().End();
    }

    private string GetText(string str)
    {
        return LanguageManager.GetInstance().GetText(str);
    }
}
