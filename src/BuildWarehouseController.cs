/*
 * Drives a warehouse panel with two tabs: a fixed list of every stored building group and a temp
 * view where four category buttons each open one shared item container beneath them. Create loads
 * the prefab and calls _Init, which sets labels, binds clicks, picks the tab, fills the stored
 * list and may reopen a category. The temp view reuses item controllers from _itemCache, with
 * _cacheIndex counting how many the current fill has used; leftover items are hidden.
 * lastSelectType is static, so the chosen category carries over to the next panel opened with
 * isShowTemp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BuildWarehouseController : MonoBehaviour
{
	public const string GUI_PATH = "GuiPrefab/Panel_Warehouse";

	public GameObject toggles;
	public UIToggle toggle1;
	public UIToggle toggle2;
	public UITable table;
	public UIGrid warehouseGrid;
	public UIScrollView tempScrollView;
	public UIScrollView warehouseScroll;
	public GameObject itemContainer;
	public GameObject preItem;
	public UIGrid itemGrid;
	public GameObject diagnoseBtn;
	public UILabel diagnoseLab;
	public GameObject diagnoseArrow;
	public GameObject treatmentBtn;
	public UILabel treatmentLab;
	public GameObject treatmentArrow;
	public GameObject facilityBtn;
	public UILabel facilityLab;
	public GameObject facilityArrow;
	public GameObject commodityBtn;
	public UILabel commodityLab;
	public GameObject commodityArrow;
	public GameObject plusBtn;
	public UILabel capacityTipLabel;
	public UILabel capacityVal;
	public GameObject closeBtn;

	/// <summary>
	/// Static, so it outlives this panel; _Init reads it to reopen the same category, and
	/// _InitTempDynamicPart writes it on every expand.
	/// </summary>
	static public BuildGroupType lastSelectType;
	/// <summary>
	/// None means no category is expanded; each click handler compares against this to decide
	/// between collapsing and expanding.
	/// </summary>
	BuildGroupType curType;
	/// <summary>
	/// The arrow currently mirrored (x scale -1) to mark the open category; it is reset to
	/// Vector3.one when another category opens or this one closes.
	/// </summary>
	GameObject curArrow;

	/// <summary>
	/// Pooled item cells for the temp view; entries below _cacheIndex are in use for the current
	/// category and the rest are hidden.
	/// </summary>
	List<BuildWarehouseItemController> _itemCache = new List<BuildWarehouseItemController>();
	int _cacheIndex = 0;

	static public BuildWarehouseController Create(bool isShowTemp=false)
	{
		GameObject go = (GameObject)GameObject.Instantiate(Resources.Load(GUI_PATH)) ;
		BuildWarehouseController ctrl = go.GetComponent<BuildWarehouseController>();
		ctrl._Init(isShowTemp);
		return ctrl;
	}

	private void _Init(bool isShowTemp)
    {
		_InitStaticPart();
		_BindEvent();
		// Selecting a toggle here also fires the onChange bound just above, which schedules a
		// scroll reset.
		if (isShowTemp) {
            toggle2.value = true;
        }
        else
        {
			toggle1.value = true;
		}

        // Starts with nothing expanded, so the first category click always expands.
        curType = BuildGroupType.None;
		itemContainer.SetActive(false);
		table.Reposition();
		RefreshCapacityLab();
		InitWarehouse();
		// The tab toggles are shown only when temp buildings exist; otherwise only the stored list
		// is reachable.
		toggles.SetActive(BuildingManager.GetInstance().hasTempBuilding);
		StartCoroutine(NextFrameResetPos());
        // When the remembered category has no temp content, the first other non-None type in enum
        // order that has content is expanded; if none has content, nothing expands.
        if (isShowTemp && lastSelectType != BuildGroupType.None)
        {
            if (!BuildingManager.GetInstance().HasTempWarehouseContent(lastSelectType))
            {
                foreach (BuildGroupType type in System.Enum.GetValues(typeof(BuildGroupType)))
                {
                    if (type == BuildGroupType.None || type == lastSelectType)
                    {
                        continue;
                    }
                    if (BuildingManager.GetInstance().HasTempWarehouseContent(type))
                    {
                        _InitTempDynamicPart(type);
                        break;
                    }
                }
            }
            else
            {
				_InitTempDynamicPart(lastSelectType);
            }
        }
	}

	void _InitStaticPart()
	{
		diagnoseLab.text = GetText("diagnosis_room");
		treatmentLab.text = GetText("treatment_room");
		facilityLab.text = GetText("ancillary_facilities");
		commodityLab.text = GetText("warehouse_commodity");
		capacityTipLabel.text = GetText("limit") + "：";
	}

	string GetText(string key)
	{
		return LanguageManager.GetInstance().GetText(key);
	}

	void _BindEvent()
	{
		UIEventListener.Get(diagnoseBtn).onClick = OnDiagnoseClick;
		UIEventListener.Get(treatmentBtn).onClick = OnTreatmentClick;
		UIEventListener.Get(facilityBtn).onClick = OnFacilityClick;
		UIEventListener.Get(commodityBtn).onClick = OnCommodityClick;
		UIEventListener.Get(plusBtn).onClick = _OnPlus;
		UIEventListener.Get(closeBtn).onClick = OnClose;
		EventDelegate.Add(toggle1.onChange, () => { StartCoroutine(NextFrameResetPos()); });
	}

	/// <summary>
	/// Yielding waits one frame so the tab change has applied before resetting whichever scroll
	/// view is now visible.
	/// </summary>
	IEnumerator NextFrameResetPos()
    {
        yield return 1;
		if (toggle1.value)
        {
			warehouseScroll.ResetPosition();
        }
        else
        {
			tempScrollView.ResetPosition();
        }
	}

	/// <summary>
	/// Each inner list is one group of matching buildings: its first entry stands for the group and
	/// its Count becomes the shown number, so every inner list is expected to be non-empty.
	/// </summary>
	void InitWarehouse()
	{
		List<List<BuildingInfo>> list = BuildingManager.GetInstance().GetWarehouseContent(BuildGroupType.None, false);
		warehouseGrid.transform.DestroyChildren();
		if (list == null)
			return;

		// Set on the template before cloning so each clone drags the stored-list scroll view.
		preItem.GetComponent<UIDragScrollView>().scrollView = warehouseScroll;
		for (int i = 0; i < list.Count; i++)
        {
			GameObject go = NGUITools.AddChild(warehouseGrid.gameObject, preItem);
			go.GetComponent<BuildWarehouseItemController>()._Init(list[i][0], this, list[i].Count);
		}
		warehouseGrid.repositionNow = true;
	}
	/// <summary>
	/// Fills the shared container for one category, moves it under that category's button and sizes
	/// it; an empty category just hides the container.
	/// </summary>
	void _InitTempDynamicPart(BuildGroupType type)
    {
		curType = type;
		lastSelectType = type;
		// Restarts pool use from the first cached cell, so earlier cells are refreshed before any
		// new ones are created.
		_cacheIndex = 0;
		List<List<BuildingInfo>> list = BuildingManager.GetInstance().GetWarehouseContent(curType, true);
		if (list == null || list.Count <= 0)
        {
			itemContainer.SetActive(false);
			table.Reposition();
        }
        else
        {
			itemContainer.SetActive(true);
			preItem.GetComponent<UIDragScrollView>().scrollView = tempScrollView;
			for (int i = 0; i < list.Count; i++)
			{
				_CreateAndGetCacheItem(list[i][0], list[i].Count);
			}
            _HideUselessItem();
			itemGrid.Reposition();
			// Reparenting under the clicked button and zeroing the local position makes the
			// container appear at that button; table.Reposition then reflows the buttons below it.
			itemContainer.transform.SetParent(GetItemContainerParent(curType));
			itemContainer.transform.localPosition = Vector3.zero;
			// Height is 47 plus one cellHeight per row of three; for 7 items (7-1)/3+1 = 3 rows,
			// so 47 + 3 × cellHeight.
			itemContainer.GetComponent<UISprite>().height = 47 + (int)itemGrid.cellHeight * ((list.Count - 1) / 3 + 1);
			table.Reposition();
		}
	}

	/// <summary>
	/// Takes the next pooled cell and refreshes it, or creates one when the pool is used up; either
	/// way _cacheIndex advances by one.
	/// </summary>
	BuildWarehouseItemController _CreateAndGetCacheItem(BuildingInfo info, int num = -1)
    {
		BuildWarehouseItemController ctrl;
        if (_cacheIndex < _itemCache.Count)
        {
			ctrl = _itemCache[_cacheIndex];
			ctrl.Refresh(info, num);
			_cacheIndex++;
        }
        else
        {
            ctrl = BuildWarehouseItemController.Create(preItem, itemGrid.gameObject, this, info, num);
			_itemCache.Add(ctrl);
			_cacheIndex++;
		}
		ctrl.gameObject.SetActive(true);
		return ctrl;
    }
	/// <summary>
	/// Hides pooled cells beyond those used in this fill, so fewer items than last time leaves no
	/// stale cells.
	/// </summary>
	void _HideUselessItem()
    {
        for (int i = _cacheIndex; i < _itemCache.Count; i++)
        {
            _itemCache[i].gameObject.SetActive(false);
        }
    }

	public void OnClose(GameObject go)
	{
		GetComponent<UIComponent>().End();
	}

	/// <summary>
	/// Clicking the open category collapses it and clears curArrow; clicking another expands it,
	/// resets the previous arrow and mirrors this one. The other three handlers follow the same
	/// pattern.
	/// </summary>
	void OnDiagnoseClick(GameObject go)
	{
		if (curType == BuildGroupType.DiagnosisRoom)
		{
			itemContainer.SetActive(false);
			table.Reposition();
			curType = BuildGroupType.None;
			curArrow = null;
			diagnoseArrow.transform.localScale = Vector3.one;
		}
		else
		{
			_InitTempDynamicPart(BuildGroupType.DiagnosisRoom);
			if (curArrow != null)
			{
				curArrow.transform.localScale = Vector3.one;
			}
			diagnoseArrow.transform.localScale = new Vector3(-1, 1, 1);
			curArrow = diagnoseArrow;
		}
	}

	void OnTreatmentClick(GameObject go)
	{
		if (curType == BuildGroupType.TreatmentRoom)
		{
			itemContainer.SetActive(false);
			table.Reposition();
			curType = BuildGroupType.None;
			curArrow = null;
			treatmentArrow.transform.localScale = Vector3.one;
		}
		else
		{
			_InitTempDynamicPart(BuildGroupType.TreatmentRoom);
			if (curArrow != null)
			{
				curArrow.transform.localScale = Vector3.one;
			}
			treatmentArrow.transform.localScale = new Vector3(-1, 1, 1);
			curArrow = treatmentArrow;
		}
	}

	void OnFacilityClick(GameObject go)
	{
		if (curType == BuildGroupType.AncillaryFacilities)
		{
			itemContainer.SetActive(false);
			table.Reposition();
			curType = BuildGroupType.None;
			curArrow = null;
			facilityArrow.transform.localScale = Vector3.one;
		}
		else
		{
			_InitTempDynamicPart(BuildGroupType.AncillaryFacilities);
			if (curArrow != null)
			{
				curArrow.transform.localScale = Vector3.one;
			}
			facilityArrow.transform.localScale = new Vector3(-1, 1, 1);
			curArrow = facilityArrow;
		}
	}

	void OnCommodityClick(GameObject go)
	{
		if (curType == BuildGroupType.Commodity)
		{
			itemContainer.SetActive(false);
			table.Reposition();
			curType = BuildGroupType.None;
			curArrow = null;
			commodityArrow.transform.localScale = Vector3.one;
		}
		else
		{
			_InitTempDynamicPart(BuildGroupType.Commodity);
			if (curArrow != null)
			{
				curArrow.transform.localScale = Vector3.one;
			}
			commodityArrow.transform.localScale = new Vector3(-1, 1, 1);
			curArrow = commodityArrow;
		}
	}

	/// <summary>
	/// At or above the configured maximum size only a tip appears; otherwise a confirm dialog shows
	/// the current diamond cost.
	/// </summary>
	void _OnPlus(GameObject go)
	{
		if (BuildingManager.GetInstance().warehouseSize >= GlobalConfig.GetInstance().warehouseMaxCapacity)
		{
			WeakTip.CreateTip(GetText("warehouse_max_capacity_tip"));
			return;
		}
		int diamondCost = BuildingManager.GetInstance().GetCurrentWarehousePlusCost();
		BasicWidgetFactory.GetInstance().CreateConfirmDlg(_OnPlusConfirm, null, string.Format(LanguageManager.GetInstance().GetText("cost_diamond_to_plus_warehouse_check"), diamondCost));
	}

	/// <summary>
	/// Diamonds are checked again when confirmed, using the cost at that moment; on success the
	/// size increase runs with RefreshCapacityLab as its callback.
	/// </summary>
	void _OnPlusConfirm(GameObject go)
	{
		if (!KnapsackManager.GetInstance().IsItemEnough(KnapsackType.Diamond, BuildingManager.GetInstance().GetCurrentWarehousePlusCost(), false, null))
		{
			BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("building_warehouse_size_plus_cost_not_enough"));
			return;
		}
		BuildingManager.GetInstance().OnWarehouseSizePlus(RefreshCapacityLab);
	}

	/// <summary>
	/// Shows group count over warehouse size, e.g. 4 groups in size 10 gives "4/10".
	/// </summary>
	void RefreshCapacityLab()
	{
		capacityVal.text = BuildingManager.GetInstance().GetWarehouseContent(BuildGroupType.None, false).Count + "/" + BuildingManager.GetInstance().warehouseSize;
	}

	/// <summary>
	/// Returns null for None or any type outside the four categories.
	/// </summary>
	Transform GetItemContainerParent(BuildGroupType type)
	{
		switch (type)
		{
			case BuildGroupType.DiagnosisRoom:
				return diagnoseBtn.transform;
			case BuildGroupType.TreatmentRoom:
				return treatmentBtn.transform;
			case BuildGroupType.AncillaryFacilities:
				return facilityBtn.transform;
			case BuildGroupType.Commodity:
				return commodityBtn.transform;
		}
		return null;
	}
}
