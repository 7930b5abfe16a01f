/*
 * Shows the player's bag as three tabbed lists (all entries, equipment, other goods) and a detail
 * area for one selected entry, with sale, source, use and batch-sale buttons. Create loads the
 * prefab and runs Init, which localizes labels, wires the buttons, fills the lists through
 * InitChild and hooks the tab toggles. InitChild reloads data and resizes each MyWrapContent,
 * whose row callbacks bind rows and auto-select first rows, remembering them in obj1–obj4 and
 * item1–item4 so a tab switch can restore a selection. Every selection change goes through
 * RefreshSelect, which sets the buttons and then calls RefreshView to show or hide the empty
 * placeholder.
 */
using UnityEngine;
using System.Collections.Generic;

public class BagPanelController : MonoBehaviour {

	const string PREFAB_PATH = "GuiPrefab/Bag/Panel_Bag";

	/// <summary>
	/// Tab index 0 shows all entries, 1 equipment and 2 other goods; RefreshView and InitTogEvent
	/// rely on this order.
	/// </summary>
	public UIToggle[] mTogs = new UIToggle[3];

	public KnapsackItemController mSelectItemControl;
	public GameObject mChild;
	public MyWrapContent mTotalContent;
	public MyWrapContent mEquipContent;
	public MyWrapContent mOtherContent;

	public GameObject mSaleBtn;
	public GameObject mFromBtn;
	public GameObject mUseBtn;
	public GameObject mSaleAllBtn;
	public UILabel mSaleAllLabel;
	public GameObject mNoSelect;
	public KnapsackItemController mSaleReward;

	public UILabel mEmptyBagLab;
	public UILabel mSaleAllLab;



	/// <summary>
	/// Reloaded by InitChild; list rows index into it by walking Values, so row n is the nth value
	/// in enumeration order.
	/// </summary>
	Dictionary<string, EquipInfo> mEquipData = new Dictionary<string, EquipInfo> ();
	List<KnapsackItem> mOtherData = new List<KnapsackItem>();


	/// <summary>
	/// At most one of mSelectItem and mSelectEquip is non-null, because each OnSelect overload sets
	/// one and clears the other.
	/// </summary>
	KnapsackItem mSelectItem;
	EquipInfo mSelectEquip;
	GameObject mSelectObj;
	/// <summary>
	/// Scale for list row icons; the detail view uses 0.5f in RefreshSelect.
	/// </summary>
	float ItemScale = 0.4f;

	/// <summary>
	/// Remembered first rows: obj1/item1 is the total list's first row when it is goods, obj2/item2
	/// when it is equipment, obj3/item3 the equipment list's and obj4/item4 the goods list's; the
	/// tab handlers reselect them.
	/// </summary>
	GameObject obj1;
	GameObject obj2;
	GameObject obj3;
	GameObject obj4;

	public GameObject mNullObj;

	KnapsackItem item1;
	KnapsackItemController item2;
	KnapsackItemController item3;
	KnapsackItem item4;

	/// <summary>
	/// The prefab must carry this component, and Init has to run before the panel is used.
	/// </summary>
	public static BagPanelController Create()
	{
		GameObject go = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;		
		NGUIUtility.SetParent(go, UIManager.GetInstance().GetUIAnchor());

		BagPanelController control = go.GetComponent<BagPanelController> ();
		control.Init ();
		return control;
	}

	/// <summary>
	/// Tab 0 is switched on before InitTogEvent adds its onChange handlers, so that first change
	/// does not run the tab handler.
	/// </summary>
	void Init()
	{
		mChild.transform.parent.gameObject.SetActive (false);
		mEmptyBagLab.text = LanguageManager.GetInstance ().GetText ("bag_empty");
		mSaleAllLab.text = LanguageManager.GetInstance ().GetText ("batch_sale");
		mSaleBtn.GetComponentInChildren<UILabel> ().text = GetText ("sale_lab");
		mUseBtn.GetComponentInChildren<UILabel> ().text = GetText ("use_lab");

		// Each tab gets the same text on its labels at index 0 and 1, so each needs at least two
		// UILabel children; the true argument includes inactive ones.
		UILabel[] t1 = mTogs [0].GetComponentsInChildren<UILabel> (true);
		UILabel[] t2 = mTogs [1].GetComponentsInChildren<UILabel> (true);
		UILabel[] t3 = mTogs [2].GetComponentsInChildren<UILabel> (true);

		t1 [0].text = t1 [1].text = GetText ("total_lab");
		t2 [0].text = t2 [1].text = GetText ("equip");
		t3 [0].text = t3 [1].text = GetText ("other");

		UIEventListener.Get (mSaleBtn).onClick = OnSale;
		UIEventListener.Get (mFromBtn).onClick = OnFrom;
		UIEventListener.Get (mUseBtn).onClick = OnUse;
		UIEventListener.Get (mSaleAllBtn).onClick = OnSaleKnap;

		mTogs [0].value = true;

		mNullObj.SetActive (false);
		InitChild ();
		InitTogEvent ();

		// Removed again in OnDestroy.
		EventNotificationCenter.GetInstance ().AddListener("sale_refresh",SaleRefresh);
	}

	void OnSaleKnap(GameObject go)
	{
		SalePanelController.Create ();
	}

	/// <summary>
	/// Goods pass the numeric value of their type and equipment its configId; KnapFromController
	/// then tells the two apart from that id.
	/// </summary>
	void OnFrom(GameObject go)
	{
		if (mSelectItem != null) {
			KnapFromController.Create((int)mSelectItem.type);
		} else if(mSelectEquip != null) {
			KnapFromController.Create(mSelectEquip.configId);
		} else {
			BJDebug.LogWarning("no select");
		}
	}

	/// <summary>
	/// Only goods can be used; RefreshSelect hides the use button whenever equipment is selected.
	/// </summary>
	void OnUse(GameObject go)
	{
		if (mSelectItem != null) {
			GoodsConfig config = GoodsManager.GetInstance().GetGoodsConfigOfId((int)mSelectItem.type);
			_OnUseRune(config);

		} else {
			BJDebug.LogWarning("no select");
		}
	}

	void OnSale(GameObject go)
	{
		if (mSelectEquip != null) {
			SalePanelController.Create (mSelectEquip);
		} else if(mSelectItem != null) {
			SalePanelController.Create (mSelectItem);
		}
	}

	/// <summary>
	/// After a sale the lists are rebuilt, then the detail area and every button are hidden, and
	/// RefreshView decides on the placeholder for the active tab.
	/// </summary>
	public void SaleRefresh()
	{
		InitChild ();
		mNoSelect.SetActive (false);
		mSelectItemControl.RefreshEmpty ();
		mSaleBtn.SetActive (false);
		mFromBtn.SetActive (false);
		mUseBtn.SetActive (false);
		mSaleAllBtn.SetActive (false);

		RefreshView ();
	}



	/// <summary>
	/// The placeholder shows when the active tab's list is empty; tab 0 needs both collections
	/// empty. Example: 0 equipment, 3 goods and tab 1 active gives the first check false, the
	/// second true, so the placeholder stays visible.
	/// </summary>
	public void RefreshView()
	{
		if (mEquipData.Count == 0 && mOtherData.Count == 0 && mTogs[0].value ) {
			mNullObj.SetActive (true);
			return;
		}

		mNullObj.SetActive (false);

		if (mEquipData.Count == 0 && mTogs[1].value ) {
			mNullObj.SetActive (true);
			return;
		}

		mNullObj.SetActive (false);

		if (mOtherData.Count == 0 && mTogs[2].value ) {
			mNullObj.SetActive (true);
			return;
		}

		mNullObj.SetActive (false);
	}


	/// <summary>
	/// Remembered rows and the selection are cleared first so rows from the old data cannot be
	/// reselected; RefreshSelect(false) empties the detail area without showing the placeholder.
	/// </summary>
	void InitChild()
	{
		obj1 = null;
		item1 = null;
		obj2 = null;
		item2 = null;
		obj3 = null;
		item3 = null;
		obj4 = null;
		item4 = null;

		mSelectEquip = null;
		mSelectItem = null;
		RefreshSelect (false);

		mOtherData = KnapsackManager.GetInstance().GetItems();
		mEquipData = EquipManager.GetEquipInfos ();

		// Callbacks are assigned before Resize so rows are bound with the new handlers; the total
		// list puts goods first and equipment after them.
		mTotalContent.onInitializeItem = OnInitAllItem;
		mTotalContent.Resize(mOtherData.Count + mEquipData.Count);

		mEquipContent.onInitializeItem = OnInitEquipItem;
		mEquipContent.Resize(mEquipData.Count);

		mOtherContent.onInitializeItem = OnInitOtherItem;
		mOtherContent.Resize(mOtherData.Count);

		RefreshSelect (true);
	}

	/// <summary>
	/// Each handler acts only when its tab turns on: it reselects that list's remembered first row,
	/// or clears the selection with isLast true so RefreshSelect can show the placeholder.
	/// </summary>
	void InitTogEvent()
	{
		EventDelegate.Add (mTogs [0].onChange, delegate {
			if(mTogs[0].value) {
				if(obj1 != null && item1 != null) {
					OnSelect(obj1, item1, true);
				} else if(obj2 != null && item2 != null) {
					OnSelect(obj2, item2.mEquip, true);
				} else {
					mSelectEquip = null;
					mSelectItem = null;
					RefreshSelect(true);
				}

			}
		});
		EventDelegate.Add (mTogs [1].onChange, delegate {
			if(mTogs[1].value) {
			 	if(obj3 != null && item3 != null) {
					OnSelect(obj3, item3.mEquip, true);
				} else {
					mSelectEquip = null;
					mSelectItem = null;
					RefreshSelect(true);
				}
			}
		});
		EventDelegate.Add (mTogs [2].onChange, delegate {
			if(mTogs[2].value) {
				if(obj4 != null && item4 != null) {
					OnSelect(obj4, item4, true);
				} else {
					mSelectEquip = null;
					mSelectItem = null;
					RefreshSelect(true);
				}
			}
		});
		RefreshView ();
	}

	/// <summary>
	/// Indexes below the goods count map straight into mOtherData; the rest map into equipment.
	/// Example: 3 goods and 2 equipment, realIndex 4 gives index 1, the second equipment value.
	/// </summary>
	public void OnInitAllItem(GameObject go, int wrapIndex, int realIndex)
	{
		if (realIndex < mOtherData.Count) {
			KnapsackItem item = mOtherData[realIndex];
			KnapsackItemController control = go.GetComponent<KnapsackItemController>();
			control.Refresh(item, ItemScale, false, KnapsackItemController.NumMod.None, false);
			// Reassigning onClick replaces the previous handler when a recycled row object is
			// rebound to another index.
			UIEventListener.Get(go).onClick = delegate(GameObject g) {
				OnSelect(g, item);
			};

			if(realIndex == 0) {
				OnSelect(go, item);
				obj1 = go;
				item1 = item;
			}

		} else {
			int index = realIndex - mOtherData.Count;
			int i = 0;
			foreach(EquipInfo info in mEquipData.Values) {
				if(index == i) {
					KnapsackItemController control = go.GetComponent<KnapsackItemController>();
					control.Refresh(info, false, KnapsackItemController.NumMod.None);
					UIEventListener.Get(go).onClick = delegate(GameObject g) {
						OnSelect(g, control.mEquip);
					};

					// Equipment sits at realIndex 0 only when there are no goods, so it is
					// auto-selected only then and only if no goods item is selected.
					if(realIndex == 0 && mSelectItem == null) {
						OnSelect(go, control.mEquip);
						obj2 = go;
						item2 = control;
					}

				}
				i++;
			}
		}
		
		// Row name and drag target are set for every row so dragging a row scrolls the list that
		// holds it.
		go.name = realIndex.ToString();
		go.GetComponent<UIDragScrollView> ().scrollView = mTotalContent.transform.parent.GetComponent<UIScrollView> ();
	}

	/// <summary>
	/// Binds equipment row realIndex by walking Values until the counter matches; the cost grows
	/// with the number of equipment entries.
	/// </summary>
	public void OnInitEquipItem(GameObject go, int wrapIndex, int realIndex)
	{
		int i = 0;
		foreach(EquipInfo info in mEquipData.Values) {
			if(realIndex == i) {
				KnapsackItemController control = go.GetComponent<KnapsackItemController>();
				control.Refresh(info, false, KnapsackItemController.NumMod.None);
				UIEventListener.Get(go).onClick = delegate(GameObject g) {
					OnSelect(g, control.mEquip);
				};

				// The first row is remembered as obj3/item3 even when a goods item keeps the
				// selection, so switching to tab 1 can select it later.
				if(realIndex ==0) {
					if(mSelectItem == null) OnSelect(go, control.mEquip);
					obj3 = go;
					item3 = control;
				}

			}
			i++;
		}

		go.name = realIndex.ToString ();
		go.GetComponent<UIDragScrollView> ().scrollView = mEquipContent.transform.parent.GetComponent<UIScrollView> ();
	}

	/// <summary>
	/// Row realIndex binds mOtherData[realIndex]; row 0 is selected and remembered as obj4/item4.
	/// </summary>
	public void OnInitOtherItem(GameObject go, int wrapIndex, int realIndex)
	{
		for(int i = 0; i < mOtherData.Count; i++) {
			KnapsackItem item = mOtherData[realIndex];
			KnapsackItemController control = go.GetComponent<KnapsackItemController>();
			control.Refresh(item, ItemScale, false, KnapsackItemController.NumMod.None, false);
			UIEventListener.Get(go).onClick = delegate(GameObject g) {
				OnSelect(g, item);
			};

			if(realIndex == 0) {
				OnSelect(go, item);
				obj4 = go;
				item4 = item;
			}
		}

		go.name = realIndex.ToString ();
		go.GetComponent<UIDragScrollView> ().scrollView = mOtherContent.transform.parent.GetComponent<UIScrollView> ();
	}

	/// <summary>
	/// Checks the row's toggle, makes the goods item the only selection and passes isLast on to
	/// decide the placeholder.
	/// </summary>
	void OnSelect(GameObject go, KnapsackItem item_, bool isLast = false){
		go.GetComponent<UIToggle> ().value = true;

		mSelectObj = go;
		mSelectEquip = null;
		mSelectItem = item_;
		RefreshSelect (isLast);
	}

	void OnSelect(GameObject go, EquipInfo item_, bool isLast = false){
		go.GetComponent<UIToggle> ().value = true;
		mSelectObj = go;
		mSelectEquip = item_;
		mSelectItem = null;
		RefreshSelect (isLast);
	}

	/// <summary>
	/// Equipment shows sale, source and batch-sale; goods show sale and either use or source. The
	/// sale reward shows the first entry of the price list, so each selected config needs a
	/// non-empty price.
	/// </summary>
	void RefreshSelect(bool isLast = false)
	{
		float itemScale = 0.5f;

		if (mSelectEquip != null) {
			mNoSelect.SetActive (true);
			mSaleBtn.SetActive (true);
			mFromBtn.SetActive (true);
			mUseBtn.SetActive (false);
			mSaleAllBtn.SetActive (true);
			mSelectItemControl.Refresh(mSelectEquip,false);
			EquipConfig econfig = EquipManager.GetEquipConfig(mSelectEquip.configId);
			mSaleReward.Refresh(econfig.price_.GetItems()[0], 0, true, KnapsackItemController.NumMod.None);
			mSaleBtn.transform.localPosition = new Vector3(319, 15, 0);

			if(isLast) mNullObj.SetActive(false);
		} else if(mSelectItem != null) {
			mNoSelect.SetActive (true);
			mSaleBtn.SetActive (true);
			mSelectItemControl.Refresh(mSelectItem, itemScale, false, KnapsackItemController.NumMod.None, false);
			GoodsConfig cfg = GoodsManager.GetInstance().GetGoodsConfigOfId((int)mSelectItem.type);
			// An effectType of -1 means the item has no use effect, so the source button replaces
			// the use button.
			bool isUse = cfg.effectType != (GoodsEffectType)(-1);
			mFromBtn.SetActive (!isUse);
			mUseBtn.SetActive (isUse);
			mSaleAllBtn.SetActive (false);
			mSaleReward.Refresh(cfg.price_.GetItems()[0], 0, true, KnapsackItemController.NumMod.None, false);

			if(isUse) {
				mSaleBtn.transform.localPosition = new Vector3(319, 15, 0);
			} else {
				// Without the use button the sale button sits at x 419 instead of 319.
				mSaleBtn.transform.localPosition = new Vector3(419, 15, 0);
			}
			if(isLast) mNullObj.SetActive(false);
		} else {
			mNoSelect.SetActive (false);
			mSelectItemControl.RefreshEmpty ();
			mSaleBtn.SetActive (false);
			mFromBtn.SetActive (false);
			mUseBtn.SetActive (false);
			mSaleAllBtn.SetActive (false);

			// With any equipment present, an empty selection does not show the placeholder here.
			if(mEquipData.Count != 0 ) isLast = false;
			if(isLast) mNullObj.SetActive(true);
		}

		RefreshView ();
	}

	string GetText(string key)
	{		
		return LanguageManager.GetInstance().GetText(key);
	}

	/// <summary>
	/// Sends the command with the goods id through SocketDelayManager; the reply callback updates
	/// currency, adds the rune and ends this panel, so nothing changes locally before the reply.
	/// </summary>
	private void _OnUseRune(GoodsConfig config)
	{
		SocketNetCommand cmd  = new SocketNetCommand(23001, delegate(JsonValue json) {
			KnapsackManager.GetInstance().ProcessCurrency(json);
			MainLineManager.GetInstance().AddMainLineValue(16);
			RuneManager.instance.AddARune(config);
			this.gameObject.GetComponent<UIComponent>().End();
		}, null);
		cmd.AddField("type", config.id);
		SocketDelayManager.Instance.SendDelay(cmd);
	}

	void OnDestroy()
	{
		EventNotificationCenter.GetInstance ().RemoveListener ("sale_refresh",SaleRefresh);
	}

}
