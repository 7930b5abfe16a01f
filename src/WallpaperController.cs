/*
 * Builds the wallpaper selection panel: Create instantiates the prefab under the UI anchor, stores
 * the target building and runs Init, which clones the template item once per wallpaper config into
 * the grid and then lays the grid out.
 */
using UnityEngine;

public class WallpaperController : MonoBehaviour {

    private const string PREFAB_PATH = "GuiPrefab/panel_wallpaper"; //prefab文件路径

    public GameObject prefabItem;
    public UIGrid grid;
    private BuildingInfo mBuildingInfo;

    public static WallpaperController Create(BuildingInfo info)
    {
        GameObject prefabItem = (GameObject)Instantiate(Resources.Load(PREFAB_PATH));
        NGUIUtility.SetParent(prefabItem, UIManager.GetInstance().GetUIAnchor());
        WallpaperController panel = prefabItem.GetComponent<WallpaperController>();
        panel.mBuildingInfo = info;
        panel.Init();
        return panel;
    }
    private void Init()
    {
        prefabItem.SetActive(true);
        var dict = BuildingManager.GetInstance().GetWallpaperDic();
        // Ids are probed as 1..Count, so configs keyed outside that range are skipped; the
        // template is active only while it is being cloned.
        for (int i = 1; i <= dict.Count; i++)
        {
            if (dict.ContainsKey(i))
            {
                var item = WallpaperItem.Create(prefabItem, grid.gameObject, dict[i], mBuildingInfo);
            }
        }
        prefabItem.SetActive(false);
        // Repositions once, after every item has been added.
        grid.Reposition();
    }

    public void ClosePanel()
    {
        this.gameObject.GetComponent<UIComponent>().End();
    }
}
