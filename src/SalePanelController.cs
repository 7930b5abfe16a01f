/*
 * Runs the sale dialog in one of three modes, chosen by the Create overload. The modes are a bag
 * item with a chosen quantity, a single equipment piece, or a batch sale of all equipment in the
 * ticked qualities. Each Create loads the prefab under the UI anchor and then runs Init, InitKnap
 * or InitBatchSale. That method shows either the single or the batch section, fills the texts and
 * hooks the confirm button to OnSale, OnSaleKnap or OnBatchSale. Every request shares SaleSuccess
 * and Fail. On success the response's currency is processed, batch mode removes the sold equipment
 * locally, "sale_refresh" is broadcast and the panel closes.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;

public class SalePanelController : MonoBehaviour {

	#region const

	private const string PREFAB_PATH = "GuiPrefab/Bag/Panel_Sale";

	#endregion

	#region public UI

	public GameObject mReduceBtn;
	public GameObject mAddBtn;
	public GameObject mMaxBtn;
	public UIInput mInput;
	public UILabel mInputLabel;

	/// <summary>
	/// In item mode this is the chosen quantity, kept between 1 and mMaxValue. In equipment mode it
	/// is fixed at 1. In batch mode it is the running total price of the ticked qualities.
	/// </summary>
	private int mCurrentValue;
	private int mMaxValue;
	/// <summary>
	/// The unit price, read from the first entry of the config's price list.
	/// </summary>
	private int mValue;

	public GameObject mConfirmBtn;
	public UILabel mConfirmLab;

	public UILabel mDesc;
	public UILabel mTitle;

	public UILabel mSingleValue;
	public UILabel mTotalValue;
	public UILabel mSingleValueLab;
	public UILabel mTotalValueLab;

	public GameObject mSingel;
	public GameObject mBatch;

	private KnapsackItem mItem;
	private EquipInfo mInfo;

	public GameObject mNormal;
	public GameObject mExcellent;
	public GameObject mSuperior;
	public GameObject mPare;

	public GameObject mNormalTick;
	public GameObject mExcellentTick;
	public GameObject mSuperiorTick;
	public GameObject mPareTick;

	public UILabel mKnapTitle;
	public UILabel mKnapDesc;
	public UILabel mNorLab;
	public UILabel mExceLab;
	public UILabel mSuperLab;
	public UILabel mRareLab;

	public UILabel mKnapCountLab;
	public UILabel mKnapTotalLab;

	public UILabel mKnapCount;
	public UILabel mKnapTotalValue;

	/// <summary>
	/// Set only by InitBatchSale. SaleSuccess reads it to decide whether to remove equipment
	/// locally.
	/// </summary>
	private bool isBatch = false;

	/// <summary>
	/// The ticked qualities, in the order they were ticked. Each entry is removed again when its
	/// box is unticked.
	/// </summary>
	List<Quality> mChoose;

	/// <summary>
	/// The number of equipment pieces in the ticked qualities, as counted at each tick or untick.
	/// </summary>
	private int mCurrentCount;
	private int mCurrentKnapValue;

	#endregion

	public static SalePanelController Create(KnapsackItem item) {
		GameObject prefeb = Resources.Load(PREFAB_PATH) as GameObject;
		GameObject obj = GameObject.Instantiate(prefeb) as GameObject;
		NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
		SalePanelController ctr = obj.GetComponent<SalePanelController>();
		ctr.Init(item);
		return ctr;
	}

	public static SalePanelController Create(EquipInfo info) {
		GameObject prefeb = Resources.Load(PREFAB_PATH) as GameObject;
		GameObject obj = GameObject.Instantiate(prefeb) as GameObject;
		NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
		SalePanelController ctr = obj.GetComponent<SalePanelController>();
		ctr.InitKnap(info);
		return ctr;
	}

	public static SalePanelController Create() {
		GameObject prefeb = Resources.Load(PREFAB_PATH) as GameObject;
		GameObject obj = GameObject.Instantiate(prefeb) as GameObject;
		NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
		SalePanelController ctr = obj.GetComponent<SalePanelController>();
		ctr.InitBatchSale();
		return ctr;
	}

	private void InitBatchSale() {
		this.isBatch = true;
		this.mChoose = new List<Quality>();
		mSingel.SetActive(false);
		mBatch.SetActive(true);
		this.mKnapDesc.text = LanguageManager.GetInstance().GetText("sale_knap_desc");
		this.mKnapTitle.text = LanguageManager.GetInstance().GetText("sale_knap_title");
		mNorLab.text = LanguageManager.GetInstance().GetText("equip_quality_1");
		mExceLab.text = LanguageManager.GetInstance().GetText("equip_quality_2");
		mSuperLab.text = LanguageManager.GetInstance().GetText("equip_quality_3");
		mRareLab.text = LanguageManager.GetInstance().GetText("equip_quality_4");
		this.mKnapCountLab.text = LanguageManager.GetInstance().GetText("sale_knap_count");
		mKnapTotalLab.text = LanguageManager.GetInstance().GetText("sale_total");
		mCurrentCount = 0;
		this.mKnapCount.text = mCurrentCount.ToString();
		// The total label starts from mCurrentCount, which is 0, matching mCurrentValue on a fresh
		// instance.
		this.mKnapTotalValue.text = mCurrentCount.ToString();
		UIEventListener.Get(mNormal).onClick = this.OnTick;
		UIEventListener.Get(mExcellent).onClick = this.OnTick;
		UIEventListener.Get(mSuperior).onClick = this.OnTick;
		UIEventListener.Get(mPare).onClick = this.OnTick;
		UIEventListener.Get(mConfirmBtn).onClick = this.OnBatchSale;
	}

	/// <summary>
	/// Flips the clicked box's tick and passes the new state on. Normal maps to D, Excellent to C,
	/// Superior to B and Pare to A.
	/// </summary>
	private void OnTick(GameObject go) {
		if (go == mNormal) {
			mNormalTick.SetActive(!mNormalTick.activeSelf);
			RefreshBatch(Quality.D, mNormalTick.activeSelf);
		} else if (go == mExcellent) {
			mExcellentTick.SetActive(!mExcellentTick.activeSelf);
			RefreshBatch(Quality.C, mExcellentTick.activeSelf);
		}else if (go == mSuperior) {
			mSuperiorTick.SetActive(!mSuperiorTick.activeSelf);
			RefreshBatch(Quality.B, mSuperiorTick.activeSelf);
		}else if (go == mPare) {
			mPareTick.SetActive(!mPareTick.activeSelf);
			RefreshBatch(Quality.A, mPareTick.activeSelf);
		}
	}

	/// <summary>
	/// Adds or subtracts the quality's current piece count and price total. For example, ticking D
	/// with 3 pieces priced 10 each shows count 3 and value 30, and unticking it returns both to 0.
	/// </summary>
	private void RefreshBatch(Quality quality, bool activeSelf) {
		List<EquipInfo> infos = EquipManager.GetEquipInfosByQuality(quality);
		if (activeSelf) {
			this.mCurrentCount += infos.Count;
			this.mCurrentValue += GetTotalValue(infos);
			this.mChoose.Add(quality);
		}else {
			this.mCurrentCount -= infos.Count;
			this.mCurrentValue -= GetTotalValue(infos);
			this.mChoose.Remove(quality);
		}
		this.mKnapCount.text = mCurrentCount.ToString();
		this.mKnapTotalValue.text = this.mCurrentValue.ToString();
	}

	private int GetTotalValue(List<EquipInfo> infos) {
		int value = 0;
		for (int i = 0; i < infos.Count; i++) {
			EquipConfig config = EquipManager.GetEquipConfig(infos[i].configId);
			// Only the first price entry of each piece is summed.
			value += config.price_.GetItems()[0].num;
		}
		return value;
	}

	private void InitKnap(EquipInfo info) {
		this.mInfo = info;
		mSingel.SetActive(true);
		mBatch.SetActive(false);
		mSingel.GetComponent<KnapsackItemController>().Refresh(info);
		EquipConfig config = EquipManager.GetEquipConfig(info.configId);
		// Equipment mode always sells exactly one piece, so the total shown equals the unit price.
		// The quantity buttons and input are not hooked in this mode.
		this.mCurrentValue = 1;
		this.mValue = config.price_.GetItems()[0].num;
		this.mSingleValue.text = this.mValue.ToString();
		this.mTotalValue.text = (this.mCurrentValue * this.mValue).ToString();
		this.mDesc.text = LanguageManager.GetInstance().GetText("sale_desc");
		this.mTitle.text = LanguageManager.GetInstance().GetText("sale_title");
		this.mSingleValueLab.text = LanguageManager.GetInstance().GetText("sale_single");
		this.mTotalValueLab.text = LanguageManager.GetInstance().GetText("sale_total");
		this.mConfirmLab.text = LanguageManager.GetInstance().GetText("sale_lab");
		UIEventListener.Get(mConfirmBtn).onClick = this.OnSaleKnap;
	}

	private void Init(KnapsackItem item) {
		this.mItem = item;
		mSingel.SetActive(true);
		mBatch.SetActive(false);
		mSingel.GetComponent<KnapsackItemController>().Refresh(item);
		this.mCurrentValue = 1;
		// The maximum is the stack count read from the item controller after Refresh has run.
		this.mMaxValue = mSingel.GetComponent<KnapsackItemController>().mItem.num;
		this.mInput.value = mCurrentValue.ToString();
		this.mDesc.text = LanguageManager.GetInstance().GetText("sale_desc");
		this.mTitle.text = LanguageManager.GetInstance().GetText("sale_title");
		this.mSingleValueLab.text = LanguageManager.GetInstance().GetText("sale_single");
		this.mTotalValueLab.text = LanguageManager.GetInstance().GetText("sale_total");
		this.mConfirmLab.text = LanguageManager.GetInstance().GetText("sale_lab");
		GoodsConfig config = GoodsManager.GetInstance().GetGoodsConfigOfId(item.type);
		this.mValue = config.price_.GetItems()[0].num;
		this.mSingleValue.text = this.mValue.ToString();
		this.mTotalValue.text = (this.mCurrentValue * this.mValue).ToString();
		// Typed values are clamped here. For example, 50 with a maximum of 12 becomes 12, 0 or a
		// negative number becomes 1, and empty input restores the current value.
		EventDelegate.Add(this.mInput.onChange, OnCheckBtn);
		UIEventListener.Get(mReduceBtn).onClick = this.OnChanged;
		UIEventListener.Get(mAddBtn).onClick = this.OnChanged;
		UIEventListener.Get(mMaxBtn).onClick = this.OnChanged;
		UIEventListener.Get(mConfirmBtn).onClick = this.OnSale;
	}

	private void OnCheckBtn() {
		string inputValue = mInput.value;
		if (string.IsNullOrEmpty(inputValue)) {
			Refresh();
			return;
		}
		// The typed text is parsed as an int and then clamped to the range 1..mMaxValue.
		int value = int.Parse(mInput.value);
		if (value > mMaxValue) {
			this.mCurrentValue = this.mMaxValue;
			Refresh();
		}else if (value < 1) {
			this.mCurrentValue = 1;
			Refresh();
		}else {
			this.mCurrentValue = value;
			Refresh();
		}
	}

	/// <summary>
	/// Writes the current quantity back into the input and recomputes the total. For example, 4 at
	/// a unit price of 25 shows 100.
	/// </summary>
	private void Refresh() {
		this.mInput.value = mCurrentValue.ToString();
		this.mTotalValue.text = (this.mCurrentValue * this.mValue).ToString();
	}

	/// <summary>
	/// Reduce stops at 1, add stops at mMaxValue, and max jumps straight to the stack count.
	/// </summary>
	private void OnChanged(GameObject go) {
		if (go == mReduceBtn) {
			if (this.mCurrentValue != 1) {
				this.mCurrentValue--;
				Refresh();
			}
		}else if (go == mAddBtn) {
			if (this.mCurrentValue != this.mMaxValue) {
				this.mCurrentValue++;
				Refresh();
			}
		}else if (go == mMaxBtn) {
			this.mCurrentValue = this.mMaxValue;
			Refresh();
		}
	}

	private void OnSale(GameObject go) {
		SocketNetCommand command = new SocketNetCommand((short)NetProtocol.SALE_ITEM, SaleSuccess, Fail);
		command.AddField("resourceId", (int)this.mItem.type);
		// Sends the item's type as its resource id along with the chosen quantity.
		command.AddField("num", mCurrentValue);
		SocketDelayManager.Instance.SendDelay(command);
	}

	private void OnSaleKnap(GameObject go) {
		SocketNetCommand command = new SocketNetCommand((short)NetProtocol.ON_SALE_EQUIP, SaleSuccess, Fail);
		// Sends only the equipment id, since equipment mode always sells one piece.
		command.AddField("equipId", this.mInfo.equipId);
		SocketDelayManager.Instance.SendDelay(command);
	}

	private void OnBatchSale(GameObject go) {
		// If no quality is ticked, a tip is shown and nothing is sent.
		if (this.mChoose.Count == 0) {
			WeakTip.CreateTip(TipOffset.Bottom, LanguageManager.GetInstance().GetText("choose_sale_quality"));
			return;
		}
		// Counts the pieces that exist now in the ticked qualities. If there are none, a tip is
		// shown and no request is sent.
		int count = 0;
		for (int i = 0; i < this.mChoose.Count; i++) {
			List<EquipInfo> infos = EquipManager.GetEquipInfosByQuality(mChoose[i]);
			if (infos.Count != 0) {
				count += infos.Count;
			}
		}
		if (count == 0) {
			WeakTip.CreateTip(TipOffset.Bottom, LanguageManager.GetInstance().GetText("sale_no_knap"));
			return;
		}
		// Sends one command per ticked quality, passing the quality's enum value as an int.
		for (int i = 0; i < this.mChoose.Count; i++) {
			SocketNetCommand command = new SocketNetCommand((short)NetProtocol.ON_BATCH_SALE_EQUIP, SaleSuccess, Fail);
			command.AddField("quality", (int)mChoose[i]);
			SocketDelayManager.Instance.SendDelay(command);
		}
	}

	private void Fail(JsonValue json) {
		// Maps the server status code to the localized text "server_sc_" plus the code, shown
		// under the error title.
		int sc = json.Get("sc").GetInt();
		ConfirmDlg.CreateTitleDlg(LanguageManager.GetInstance().GetText("wrong_lab"), LanguageManager.GetInstance().GetText("server_sc_"+sc));
	}

	private void SaleSuccess(JsonValue json) {
		// The response's currency is processed before any local equipment changes or the refresh
		// broadcast.
		KnapsackManager.GetInstance().ProcessCurrency(json);
		if (this.isBatch) {
			for (int i = 0; i < this.mChoose.Count; i++) {
				// Re-reads each ticked quality's current equipment list and passes it to
				// SaleQualityEquip.
				List<EquipInfo> infos = EquipManager.GetEquipInfosByQuality(mChoose[i]);
				EquipManager.GetInstance().SaleQualityEquip(infos);
			}
		}
		// Other panels listening for "sale_refresh" update before this panel closes itself.
		EventNotificationCenter.GetInstance().Broadcast("sale_refresh");
		this.GetComponent<UIComponent>().End();
	}
	
}
