/*
 * Shows what unlocking a map area costs and lets the player buy missing materials with diamonds or
 * unlock the area. Create stores the lock object and runs Init with the area's config, which fills
 * three parallel rows, one per cost item, through Refresh. Buying a material refreshes only its
 * row. Unlocking sends the area id to the server. A successful reply records the unlock, processes
 * the spent items, refreshes the lock object and closes the panel.
 */
using UnityEngine;

public class UnlockMapController : MonoBehaviour {

	const string PREFAB_PATH = "GuiPrefab/Panel_UnlockMap";

	QuavaNix.LockObj _lockObj;

	public GameObject closeBtn;
	public GameObject UpdateBtn;
	public UILabel Title;

	public GameObject[] BtnEnough;
	public UILabel[] enoughLabel;

	//升级材料图标
	public UISprite[] CostItems = new UISprite[3];

	//是否已经有这些升级材料
	public UILabel[] CostLimit = new UILabel[3];

	public KnapsackItemController[] Diamonds = new KnapsackItemController[3];

	public GameObject[] BuyBtns = new GameObject[3];

	/// <summary>
	/// Shortfall per row: how many of that material the player still lacks, or 0 when they have
	/// enough.
	/// </summary>
	int[] Span = new int[3];
	BuildingAreaConfig mConfig;

	/// <summary>
	/// 创建升级地图解锁界面
	/// </summary>
	/// <returns>The create.</returns>
	public static UnlockMapController Create(BuildingAreaConfig config, QuavaNix.LockObj lockObj)
	{
		GameObject obj = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
		NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
		UnlockMapController controller = obj.GetComponent<UnlockMapController>();
		// Set before Init, so the lock object is ready for the success callback.
		controller._lockObj = lockObj;
		controller.Init(config);
		
		return controller;
	}

	void Init(BuildingAreaConfig config)
	{
		//从buildingareaconfig.excel中找到要解锁岛屿的信息
		mConfig = config;

		Title.text = GetText("unlock_map_title");
		UpdateBtn.GetComponentInChildren<UILabel>().text = GetText("unlock_lab");

		//3种材料的id
		KnapsackItem k1 = mConfig.costInfo.GetCostItems()[0];
		// Cost items 0, 1 and 2 feed rows 0, 1 and 2 of the widget arrays, so the cost list must
		// hold at least three items.
		KnapsackItem k2 = mConfig.costInfo.GetCostItems()[1];
		KnapsackItem k3 = mConfig.costInfo.GetCostItems()[2];
		//设置三种材料的资源id
		CostItems[0].spriteName = GlobalFormat.GetKnapSprName( (int)k1.type );
		CostItems[1].spriteName = GlobalFormat.GetKnapSprName( (int)k2.type );
		CostItems[2].spriteName = GlobalFormat.GetKnapSprName( (int)k3.type );

		string tmpString = GetText("card_enough_tip");
		enoughLabel[2].text = tmpString;
		enoughLabel[1].text = tmpString;
		enoughLabel[0].text = tmpString;
		//刷新3列材料对应与玩家拥有这些材料个数的显示
		Refresh(0);
		Refresh(1);
		Refresh(2);

		//拥有材料的个数
		int own = 0;
		own = KnapsackManager.GetInstance().GetItem( (int)k1.type ).num;
		// Each buy button passes a fixed row index to BuyItem.
		UIEventListener.Get (BuyBtns[0]).onClick=(GameObject go) => {BuyItem(0);};
		UIEventListener.Get (BuyBtns[1]).onClick=(GameObject go) => {BuyItem(1);};
		UIEventListener.Get (BuyBtns[2]).onClick=(GameObject go) => {BuyItem(2);};
		UIEventListener.Get (UpdateBtn).onClick=OnUpground;
		UIEventListener.Get (closeBtn).onClick=OnClose;
	}

	void OnClose(GameObject go)
	{
		gameObject.GetComponent<UIComponent>().End();
	}

	/// <summary>
	/// 解锁按钮
	/// </summary>
	/// <param name="go">Go.</param>
	void OnUpground(GameObject go)
	{
		//材料够，调购买协议
		KnapsackManager.GetInstance().IsCostInfoEnough( mConfig.costInfo, true, (GameObject g)=>
		                                               {
			// The unlock request is sent from the callback handed to the cost check, using the
			// area id from the config.
			CallBuyItem(mConfig.id);
			});
	}

	/// <summary>
	/// Refresh the specified index.
	/// </summary>
	/// <param name="index">Index.针对一共有三个不同的材料也,i要卡一次下标</param>
	void Refresh(int index)
	{
		//第i次材料id
		KnapsackItem k = mConfig.costInfo.GetCostItems()[index];
		//设置资源id
		CostItems[index].spriteName = GlobalFormat.GetKnapSprName( (int)k.type );
		int tmpItemNumByType = KnapsackManager.GetInstance().GetItem( (int)k.type ).num;
		CostLimit[index].text = GlobalFormat.GetComparison( tmpItemNumByType, k.num ) ;
		Span [index] = 0;


		// With enough of the material, the row shows the "enough" marker in place of the buy
		// button.
		if(tmpItemNumByType >= k.num )
		{
			BuyBtns[index].SetActive(false); //若所有材料都够，则不隐藏“解锁”按钮，“钻石购买”那一小块会自动增大覆盖解锁按钮
			BtnEnough[index].SetActive(true);
		}
		else
		{
			KnapsackItem diaItem = new KnapsackItem();//创建第i个钻石
			// The diamond price is the material's buyMoney times the shortfall: need 5 and own 2
			// gives a shortfall of 3, and a buyMoney of 10 makes 30 diamonds.
			Span[index] = k.num - tmpItemNumByType;//将材料与第i个不够的数量
			diaItem.Init( KnapsackType.Diamond, GoodsManager.GetInstance().GetGoodsConfigOfId( k.type ).buyMoney * Span[index] );
			Diamonds[index].Refresh(diaItem, 0, true, KnapsackItemController.NumMod.None, false);//刷新购买材料所需金钱
			BuyBtns[index].SetActive(true);
			BtnEnough[index].SetActive(false);//材料不够时，隐藏“够”的图，同时显示“钻石购买”btn
		}    
		BuyBtns[index].GetComponent<UISprite>().MakePixelPerfect();
	}

	//购买材料
	void BuyItem(int index)
	{
		//材料需求
		int id = mConfig.costInfo.GetCostItems()[index].num;
		//材料id
		int type = (int)mConfig.costInfo.GetCostItems()[index].type;
		// Builds an item from this row's material type and required count; the callback passed
		// with it refreshes only this row.
		if( KnapsackManager.GetInstance().IsItemEnough( new KnapsackItem( type, id ) , true, (GameObject g)=>{
			
			Refresh(index);
			
			} ) )
		{
		}
	}
	
	string GetText(string key){return LanguageManager.GetInstance().GetText(key);}

	//静默购买解锁
	void CallBuyItem(int id)
	{
		// Sent through SocketDelayManager with the area id as plotId; the reply goes to
		// CallSuccess or CallFail.
		SocketNetCommand s = new SocketNetCommand((short)NetProtocol.UNLOCK_MAP, CallSuccess, CallFail);
		s.AddField("plotId",id);
		SocketDelayManager.Instance.SendDelay(s, true);
	}

	//成功购买解锁后回调
	void CallSuccess(JsonValue json)
	{
		// Records progress and the unlocked id, processes the spent items from the reply, and
		// refreshes the map lock before the panel closes.
		MainLineManager.GetInstance().AddMainLineValue(24); //24-升级地图
		PlayerInfo.GetInstance().UnlockId(mConfig.id);//成功升级后，增加玩家对应mConfig的id
		//花费道具
		KnapsackManager.GetInstance().ProcessCurrency(json, false);
		_lockObj.Refresh();
		gameObject.GetComponent<UIComponent>().End();
	}

	void CallFail(JsonValue json)
	{
		WeakTip.CreateTip(
			LanguageManager.GetInstance().GetText("goods_lack")
		);
	}
}
