/*
 * Shows one warehouse cell with a building's sprite, name and count, and clicking it recovers that
 * building and closes the UI. Create clones a template and sets the parent controller, as the temp
 * view's pool uses it; the three-argument _Init sets the parent for cells already added by the
 * panel.
 */
using UnityEngine;

public class BuildWarehouseItemController : MonoBehaviour {
	
	public UILabel nameLabel;
	public UISprite itemImage;
	public UILabel itemNum;

	BuildWarehouseController _parent;
	BuildingInfo _info;

	static public BuildWarehouseItemController Create(GameObject preItem, GameObject parent, BuildWarehouseController parentCtrl, BuildingInfo info, int num = -1)
	{
		GameObject go = GameObject.Instantiate(preItem);
		go.SetParent(parent);
		BuildWarehouseItemController ctrl = go.GetComponent<BuildWarehouseItemController>();
		ctrl._parent = parentCtrl;
		ctrl._Init(info, num);
		return ctrl;
	}

	public void _Init(BuildingInfo info, int num)
	{
		Refresh(info, num);
		UIEventListener.Get(gameObject).onClick = _OnClick;
	}
	public void _Init(BuildingInfo info, BuildWarehouseController parentCtrl, int num)
    {
		_parent = parentCtrl;
        _Init(info, num);
    }

	public void Refresh(BuildingInfo info, int num)
    {
        // A reused cell given the same non-null info returns early and keeps its current texts,
        // count included.
        if (info == _info && info != null)
        {
			return;
        }
		_info = info;
		// The sprite name is the building config id as text.
		itemImage.spriteName = _info.config.id.ToString();
		itemImage.MakePixelPerfect();
		itemImage.transform.localScale = new Vector3(0.5f, 0.5f, 1);
		// A count of 1 or less shows blank; e.g. 3 shows "3".
		itemNum.text = num <= 1 ? string.Empty : num.ToString();
		nameLabel.text = _info.config.name;
	}

	void _OnClick(GameObject obj)
	{
        // While the HUD is locked, only a tip is shown and nothing is recovered.
        if (QuavaNix.QuavaNixHUDManager.instance.locker)
        {
			BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("hud_locked"));
			return;
		}
		BuildingManager.GetInstance().RecoverWareHouseBuilding(_info);
		_parent.OnClose(null);
		UIManager.GetInstance().CloseAllUI();
	}
}
