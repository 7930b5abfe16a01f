/*
 * Shows details for one technology level. Create instantiates the panel under the UI anchor and
 * passes the config to Init. Init sets the name, an icon named by id, the level text and the
 * description, then lists the patients unlocked for that id and level. The grid is cleared and
 * refilled from Template each time, so calling Init again rebuilds the list instead of appending
 * to it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScienceInfoController : MonoBehaviour {
	public const string OBJ_PATH = "GuiPrefab/Panel_ScienceInfo";

	public UILabel titleNameLab;
	public UISprite iconSprite;
	public UILabel scienceLevel;
	public UILabel unlockLab;
	public UILabel scienceDesc;

	public GameObject Template;
	public UIGrid itemGrid;
	private TechnologyConfig curConfig;

	public static ScienceInfoController Create(TechnologyConfig config)
    {
        GameObject scienceInfoPanel = Instantiate(Resources.Load(OBJ_PATH) as GameObject);

        NGUIUtility.SetParent(scienceInfoPanel, UIManager.GetInstance().GetUIAnchor());

		ScienceInfoController bp = scienceInfoPanel.GetComponent<ScienceInfoController>();

		bp.Init(config);
        return bp;
	}

	public void Init(TechnologyConfig config){
		curConfig = config;
        titleNameLab.text = GlobalFormat.GetScienceName((int)curConfig.id);
		iconSprite.spriteName = ((int)curConfig.id).ToString();
        iconSprite.MakePixelPerfect();
        iconSprite.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        scienceLevel.text = string.Format(LanguageManager.GetInstance().GetText("science_level_tips"),curConfig.level);
		unlockLab.text = LanguageManager.GetInstance().GetText("science_unlock_ill");
		scienceDesc.text = GlobalFormat.GetScienceDesc((int)curConfig.id);
		List<int> unlockPatients = TechnologyManager.GetInstance().GetPatientIds(curConfig.id,curConfig.level);
        // Iterates from the last child down and keeps Template, which may sit inside the grid,
        // while destroying every other child.
        for (int c = itemGrid.transform.childCount - 1; c >= 0; c--)
        {
            GameObject child = itemGrid.transform.GetChild(c).gameObject;
            if (child != Template) NGUITools.Destroy(child);
        }
        for (int i = 0, cnt=unlockPatients.Count; i < cnt; i++)
        {
            // Clones copy Template's active state, so each one is activated explicitly before
            // Refresh fills it.
            var go = Instantiate(Template, itemGrid.transform);
            go.SetActive(true);
            go.GetComponent<ScienceDisaseaItem>().Refresh(unlockPatients[i]);
        }
        itemGrid.Reposition();
	}
}
