/*
 * Keeps the player's bag as one KnapsackItem per KnapsackType. The bag is filled once from the
 * profile JSON delivered with the "fetch_player_info" event that Init subscribes to. After that,
 * purchases (BuySuccess), rewards (AddItem, ProcessCurrency) and costs (CostItem) keep it current.
 * Changes to coins, diamonds and experience are broadcast through EventNotificationCenter, and the
 * cost checks can open the diamond shop, the coin shop or a needed-items dialog for a shortfall.
 * ClearData empties the bag and re-arms the one-time profile load, which also stores the mission
 * JSON for later readers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KnapsackManager : MonoBehaviour, IBaseManager
{   

	private static KnapsackManager _instance;
	
	public KnapsackManager() {}

	public static KnapsackManager GetInstance()
	{
		return _instance;
	}

	/// <summary>
	/// A second Awake only logs an error and then replaces the stored instance; DontDestroyOnLoad
	/// keeps the object alive across scene loads.
	/// </summary>
	public void Awake(){
		if(_instance)
		{
			Debug.LogError("Constructor twice!!!");
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public IEnumerator Init()
	{
		// Init has to run before the profile is broadcast, or the bag is never filled from it.
		EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", LoadNetInfo);
		yield return 0;
	}

	public void Clear()
	{

	}
	/// <summary>
	/// Re-arming _isNeedNetInit lets the next "fetch_player_info" profile repopulate the emptied
	/// bag; Clear above leaves the data alone.
	/// </summary>
	public void ClearData()
	{
		_mItem.Clear();
		_isNeedNetInit = true;
	}

	/// <summary>
	/// Holds at most one entry per type, and the entries are the item objects themselves, so
	/// changing an item returned by GetItem changes the bag.
	/// </summary>
	private Dictionary<KnapsackType, KnapsackItem> _mItem = new Dictionary<KnapsackType, KnapsackItem>(new FastEnumIntEqualityComparer<KnapsackType>());

	/// <summary>
	/// True until a profile load starts, so LoadNetInfo does its work once per ClearData.
	/// </summary>
	private bool _isNeedNetInit = true;

	public void LoadNetInfo(JsonValue profileJson)
	{
		if (_isNeedNetInit == false) {
			return;
		}
		// The flag is cleared before bagInfo is checked, so a profile without bagInfo still uses
		// up the one load and returns before the mission JSON is stored or the MedicalShipManager
		// call is made.
		_isNeedNetInit = false;
		JsonValue info = profileJson.Get("bagInfo");
		if(info == null || info.IsNull()) {
			return;
		}
		for(int i=0; i<info.GetLength(); i++) {
			JsonValue j = info.Get(i);
			KnapsackItem item = new KnapsackItem();
			// Each entry carries an absolute count, so _RefreshItem overwrites held counts rather
			// than adding to them.
			item.Init((KnapsackType)j.Get("type").GetInt(), j.Get("num").GetInt());
			_RefreshItem(item);
		}
		
		// These back GetGateIdJson and GetGateInfoJson, which return null until a load gets this
		// far.
		gateIdJson = profileJson.Get("missionId");
        gateInfoJson = profileJson.Get("missionInfo");

		MedicalShipManager.GetInstance().CoinAddListener();
    }
    JsonValue gateIdJson;
    JsonValue gateInfoJson;
    public JsonValue GetGateIdJson()
    {
        if (gateIdJson != null)
        {
            return gateIdJson;
        }
        return null;
    }
    public JsonValue GetGateInfoJson()
    {
        if (gateInfoJson != null)
        {
            return gateInfoJson;
        }
        return null;
    }

	//for buy something
	public void BuySuccess(JsonValue profileJson)
	{
		// Parses bagInfo the same way as LoadNetInfo but without the one-time flag, so each
		// purchase response overwrites the counts it lists.
		JsonValue info = profileJson.Get("bagInfo");
		if(info == null || info.IsNull()) {
			return;
		}
		for(int i=0; i<info.GetLength(); i++) {
			JsonValue j = info.Get(i);
			KnapsackItem item = new KnapsackItem();
			item.Init((KnapsackType)j.Get("type").GetInt(), j.Get("num").GetInt());
			_RefreshItem(item);
		}
	}
	
	/// <summary>
	/// A held type goes through SetNum so the events carry the difference; a new type is stored as
	/// the given object and its whole count is broadcast, coin_add included.
	/// </summary>
	void _RefreshItem(KnapsackItem k) 
	{
		if(HasItem(k.type)) {
			SetNum(k.type, k.num);
		}else{
			_mItem.Add(k.type, k);
			if(k.type == KnapsackType.Coin) {
				EventNotificationCenter.GetInstance().Broadcast<int>("coin_changed", k.num);
				EventNotificationCenter.GetInstance().Broadcast<int>("coin_add", k.num);
			}
			if(k.type == KnapsackType.Diamond) {
				EventNotificationCenter.GetInstance().Broadcast<int>("diamond_changed", k.num);
			}
			if(k.type == KnapsackType.Exp) {
				EventNotificationCenter.GetInstance().Broadcast("exp_changed");
			}
		}
	}
    
	/// <summary>
	/// Sets an absolute count, and box is the change: 100 coins set to 150 gives box 50, so
	/// coin_changed 150 and coin_add 50; 30 diamonds set to 10 gives box -20, so diamond_changed 10
	/// and diamond_desc 20. A zero count removes the entry, and a type not held is ignored.
	/// </summary>
	public void SetNum(KnapsackType type,int num)
	{
		if(HasItem(type)) {
			int box = 0;
			if (num == 0) {
				box = -GetItem(type).num;
				_mItem.Remove(type);
			} else {
				KnapsackItem k = GetItem(type);
				box = num - k.num;
				k.SetNum(num);
			}
			if(type == KnapsackType.Coin) {
				EventNotificationCenter.GetInstance().Broadcast<int>("coin_changed", num);
				if (box> 0) {
					EventNotificationCenter.GetInstance().Broadcast<int>("coin_add", box);
				}
            }
			if(type == KnapsackType.Diamond) {
				EventNotificationCenter.GetInstance().Broadcast<int>("diamond_changed", num);
				if (box < 0) {
					EventNotificationCenter.GetInstance().Broadcast<int>("diamond_desc", -box);
				}
			}
			if(type == KnapsackType.Exp) {
				EventNotificationCenter.GetInstance().Broadcast("exp_changed");
			}
		}
	}

    public string GetItemName(KnapsackType type){
        // The key is built from the enum's integer value; a key with no translation comes back as
        // the key itself.
        return LanguageManager.GetInstance().GetText("knapsack_item_name_" + (int)type);
    }
	
	/// <summary>
	/// Without buyTip it only checks every cost item. With buyTip, a diamond shortfall opens the
	/// diamond shop for the missing amount (cost 50, held 20 opens it with 30), then a coin
	/// shortfall opens the coin shop, and then any remaining shortfall goes to a needed-items
	/// dialog. onSuccess is called with null only when true is returned.
	/// </summary>
	public bool IsCostInfoEnough(RewardInfo rewardInfo, bool buyTip = false, UIEventListener.VoidDelegate onSuccess = null)
	{
		if (!buyTip) {
			for(int i = 0;i<rewardInfo.GetCostItems().Count;i++){
				if(!IsItemEnough(rewardInfo.GetCostItems()[i])){
					return false;
				}
			}
		}else{
			if(rewardInfo.HasCost(KnapsackType.Diamond)){
				if(!IsItemEnough(rewardInfo.GetCost(KnapsackType.Diamond))){
					int cost_num = rewardInfo.GetCost(KnapsackType.Diamond).num;       
					int num = cost_num - KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond);
					KnapsackItem knap = new KnapsackItem(KnapsackType.Diamond, num);
					DiamondShopController.Create(true, knap, onSuccess);
					return false;
				}
			}
			if(rewardInfo.HasCost(KnapsackType.Coin)){
				if(!IsItemEnough(rewardInfo.GetCost(KnapsackType.Coin))){
					CoinShopController.Create(true);
					return false;
				}
			}
			// This call without buyTip re-checks all costs once the diamond and coin checks have
			// passed.
			if(!IsCostInfoEnough(rewardInfo)){
				RewardInfo ri = new RewardInfo();
				for(int i=0;i<rewardInfo.GetCostItems().Count;i++){	
					KnapsackItem t = rewardInfo.GetCostItems()[i];
		            int num = KnapsackManager.GetInstance().GetItemNum(t.type);
		            num = t.num - num;
		            // Only items that are actually short are listed, each with its missing amount
		            // rather than the full cost.
		            if(num > 0){
		                KnapsackItem knap = new KnapsackItem(t.type, num);
		                ri.AddRewardItem(knap);
		            }
				}
				if (ri.GetItems().Count > 0) {
			        ConfirmDlg.CreateNeedItem(ri, onSuccess);
			        return false;
			    }
			}
		}
		if (onSuccess != null) {
            onSuccess(null);
        }
		return true;
	}
	/// <summary>
	/// With buyTip, a shortfall n equal to cost minus held opens the diamond shop with n, the coin
	/// shop, or the needed-items dialog for any other type, and then returns false; onSuccess runs
	/// with null only on success.
	/// </summary>
	public bool IsItemEnough(KnapsackItem costItem, bool buyTip = false, UIEventListener.VoidDelegate onSuccess = null)
	{
		int num = GetItemNum(costItem.type);
		if (!buyTip){
	        if(costItem.num > num){
	            return false;
	        }
		}else{
			RewardInfo ri = new RewardInfo();
			int n = costItem.num-num;
			if (n>0) {
				if(costItem.type == KnapsackType.Diamond){
					KnapsackItem knap = new KnapsackItem(KnapsackType.Diamond, n);
					DiamondShopController.Create(true, knap, onSuccess);
				} else if (costItem.type == KnapsackType.Coin){
					CoinShopController.Create(true);
				} else {
					KnapsackItem knap = new KnapsackItem(costItem.type, n);
					if (n>0) {
						ri.AddRewardItem(knap);
					}
					ConfirmDlg.CreateNeedItem(ri, onSuccess);
				}
            	return false;
			}
		}
        if (onSuccess != null) {
            onSuccess(null);
        }
        return true;
	}

    public bool IsItemEnough(KnapsackType type, int num, bool buyTip = false, UIEventListener.VoidDelegate onSuccess = null)
    {
        KnapsackItem costItem = new KnapsackItem();
        costItem.Init(type, num);
        return IsItemEnough(costItem, buyTip, onSuccess);
    }

	/// <summary>
	/// Also true for an id that EquipManager reports as equipment, even when the bag has no entry
	/// for it.
	/// </summary>
	public bool HasItem(int typeId)
	{
		return HasItem((KnapsackType)typeId) || EquipManager.GetInstance().HasEquip(typeId);
	}

	public bool HasItem(KnapsackType type)
	{
		return _mItem.ContainsKey(type) || EquipManager.GetInstance().HasEquip((int)type);
	}

	/// <summary>
	/// Returns a new list of the stored objects, keeping only types that have a goods config and a
	/// positive count.
	/// </summary>
	public List<KnapsackItem> GetItems()
	{
		List<KnapsackItem> k = new List<KnapsackItem>();
		foreach(KnapsackItem item in _mItem.Values) {
			if (GoodsManager.GetInstance().GetGoodsConfigOfId((int)item.type) != null && item.num > 0) {
				k.Add(item);
			}
		}
		return k;
	}

	public KnapsackItem GetItem(int typeId)
	{
		return GetItem((KnapsackType)typeId);
	}

	/// <summary>
	/// A missing type yields a fresh zero-count item that is not added to the bag, so changes to it
	/// do not reach the bag.
	/// </summary>
	public KnapsackItem GetItem(KnapsackType type)
	{
		if(_mItem.ContainsKey(type)) {
			return _mItem[type];
		}
		return new KnapsackItem(type, 0);
	}

	public int GetItemNum(int typeId)
	{
		return GetItemNum((KnapsackType)typeId);
	}

	/// <summary>
	/// Unlike HasItem, this reads only the bag and ignores equipment.
	/// </summary>
	public int GetItemNum(KnapsackType type)
	{
		if(_mItem.ContainsKey(type)) {
			return _mItem[type].num;
		}
		return 0;
	}

	//扣除道具
	public void CostItem(KnapsackItem costItem)
	{
		// A type for which HasItem is false is ignored.
		if (HasItem(costItem.type)) {
			KnapsackItem knap = GetItem(costItem.type);
			knap.DecNum(costItem.num);
			int num = costItem.num;
			// When the count ends at or below zero, adding it back to num gives the amount
			// actually taken: if DecNum subtracts, 5 diamonds against a cost of 8 leaves -3, num
			// becomes 5, the count is reset to 0 and the entry is removed, and diamond_desc
			// reports 5. Coins get no coin_add here.
			if (knap.num <= 0) {
		       	num += knap.num;
		       	knap.SetNum(0);
				_mItem.Remove(knap.type);
			}
			if(knap.type == KnapsackType.Coin) {
				EventNotificationCenter.GetInstance().Broadcast<int>("coin_changed", knap.num);
			}
			if(knap.type == KnapsackType.Diamond) {
				EventNotificationCenter.GetInstance().Broadcast<int>("diamond_changed", knap.num);
				EventNotificationCenter.GetInstance().Broadcast<int>("diamond_desc", num);
			}
			if(knap.type == KnapsackType.Exp) {
				EventNotificationCenter.GetInstance().Broadcast("exp_changed");
			}
		}
	}

	public void CostItem(KnapsackType type, int num)
	{
		KnapsackItem costItem = new KnapsackItem();
		costItem.Init(type, num);
		CostItem(costItem);
	}
	/// <summary>
	/// Adds to an existing entry or stores a copy of the given item as the new entry, so a reward
	/// taken from a config keeps its own count.
	/// </summary>
	public void AddItem(KnapsackItem rewardItem)
	{
		// Events report the new total, and for coins coin_add reports only the amount added.
		if(HasItem(rewardItem.type)) {
	       	KnapsackItem knap = GetItem(rewardItem.type);
	       	knap.AddNum(rewardItem.num);
			if(knap.type == KnapsackType.Coin) {
				EventNotificationCenter.GetInstance().Broadcast<int>("coin_changed", knap.num);
				EventNotificationCenter.GetInstance().Broadcast<int>("coin_add", rewardItem.num);
			}
			if(knap.type == KnapsackType.Diamond) {
				EventNotificationCenter.GetInstance().Broadcast<int>("diamond_changed", knap.num);
			}
			if(knap.type == KnapsackType.Exp) {
				EventNotificationCenter.GetInstance().Broadcast("exp_changed");
			}
		}else{
			_mItem.Add(rewardItem.type, new KnapsackItem(rewardItem.type, rewardItem.num));
			if(rewardItem.type == KnapsackType.Coin) {
				EventNotificationCenter.GetInstance().Broadcast<int>("coin_changed", rewardItem.num);
				EventNotificationCenter.GetInstance().Broadcast<int>("coin_add", rewardItem.num);
			}
			if(rewardItem.type == KnapsackType.Diamond) {
				EventNotificationCenter.GetInstance().Broadcast<int>("diamond_changed", rewardItem.num);
			}
			if(rewardItem.type == KnapsackType.Exp) {
				EventNotificationCenter.GetInstance().Broadcast("exp_changed");
			}
		}
	}

	public void AddItem(KnapsackType type, int num)
	{
		KnapsackItem rewardItem = new KnapsackItem();
		rewardItem.Init(type, num);
		AddItem(rewardItem);
	}

	public void ProcessCurrency(RewardInfo reward, bool isTip = false)
	{
        // Equipment rewards are skipped here; the JSON overload passes them to EquipManager.
        List<KnapsackItem> items = reward.GetItems();
		for(int i = 0;i<items.Count;i++) {
			if (!KnapsackTools.isEquip(items[i].type)) {
				KnapsackManager.GetInstance().AddItem(items[i]);
			}
		}
        if(isTip) 
        {
            // The tip is built from the whole RewardInfo before any cost is deducted.
            WeakTip.CreateRewardAndCostTip(reward);
        }
		// Costs are applied after rewards, so a cost can be paid from what was just granted.
		for(int i = 0;i<reward.GetCostItems().Count;i++) {
			KnapsackManager.GetInstance().CostItem(reward.GetCostItems()[i]);
		}
	}

	/// <summary>
	/// Parses the combined reward and cost JSON, applies the bag changes, hands the same JSON to
	/// EquipManager, and returns the parsed reward.
	/// </summary>
	public RewardInfo ProcessCurrency(JsonValue json, bool isTip= false){

		RewardInfo reward = new RewardInfo();
		reward.InitTotalInfo(json);
		ProcessCurrency(reward,isTip);
		EquipManager.GetInstance().NetAboutEquip(json, isTip);
		return reward;
	}
}
