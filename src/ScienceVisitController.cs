/*
 * Opens the science visit panel. Create instantiates it under the UI anchor and calls Init, which
 * sets the title and clones itemTemplate into the grid once for each key of the visit info's
 * config dictionary. Each clone gets that entry through ScienceVisitItem.Refresh, and the grid is
 * repositioned at the end.
 */
using UnityEngine;

/// <summary>
/// 科研院拜访页面控制器.
/// </summary>
public class ScienceVisitController : MonoBehaviour {
	public const string OBJ_PATH = "GuiPrefab/Panel_ScienceVisit";
	/// <summary>
	/// 标题Lab.
	/// </summary>
	public UILabel titlalab;
	/// <summary>
	/// 小项 预设.
	/// </summary>
	public GameObject itemTemplate;
	/// <summary>
	/// 小项 grid.
	/// </summary>
	public UIGrid itemGrid;

	/// <summary>
	/// 创建拜访面板.
	/// </summary>
	public static ScienceVisitController Create()
	{
		GameObject babyPanel = Instantiate(Resources.Load(OBJ_PATH) as GameObject);
		NGUIUtility.SetParent(babyPanel, UIManager.GetInstance().GetUIAnchor());
		ScienceVisitController bp = babyPanel.GetComponent<ScienceVisitController>();
		bp.Init();
		return bp;
	}

	/// <summary>
	/// 初始化.
	/// </summary>
	public void Init()
	{
		titlalab.text = LanguageManager.GetInstance().GetText("technology_research");
		TechnologyInfo info = TechnologyManager.GetInstance().mVisitInfo;
        // Nothing is cleared first, so each Init call adds another full set of items.
        foreach (var t in info.configDic.Keys)
        {
            var item = Instantiate(itemTemplate, itemGrid.transform);
            item.SetActive(true);
            item.GetComponent<ScienceVisitItem>().Refresh(info.configDic[t]);
        }
        itemGrid.Reposition();
	}
}
