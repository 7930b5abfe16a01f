/*
 * One entry in the wallpaper panel. Refresh puts it in one of three states: the building's current
 * wallpaper (toggle on), owned but unused (selectable), or locked (price shown, taps routed to the
 * background collider). Unlocking runs an item-sufficiency check, then a second-click
 * confirmation, then a purchase request whose reply records ownership and refreshes the entry.
 * Choosing an owned wallpaper sends a replace request whose reply updates the building, closes the
 * panel and shows a tip.
 */
using UnityEngine;

public class WallpaperItem : MonoBehaviour {

	public UIToggle toggle;
	public UISprite wallpaperIcon;
	public GameObject lockGo;
	public UISprite lockedIcon;
	public UILabel moneyNul;
	public GameObject unlockedBnt;
    public GameObject colliderBg;
	/// <summary>
	/// NetReplaceWallpaper closes the panel through this reference, so it has to point at the
	/// owning panel.
	/// </summary>
	public WallpaperController panel;

	private WallpaperConfig mConfig;
	private BuildingInfo mBuildingInfo;
	private int mKickOutClickCounts = 0;//防止一个快速点击弹出好几次
	
	void Awake()
	{
        // Listeners are attached in Awake, which runs when the active template is cloned, before
        // Create calls Refresh.
        UIEventListener.Get(unlockedBnt).onClick = OnEventUnlock;
        UIEventListener.Get(colliderBg).onClick = OnEventNotWallpaper;
        EventDelegate.Add(toggle.onChange, OnChangeToggle);
	}
	
	public static WallpaperItem Create(GameObject prefabItem, GameObject parent, WallpaperConfig tConfig, BuildingInfo tBuildingInfo)
	{
		GameObject item = NGUITools.AddChild(parent, prefabItem);
		WallpaperItem ins = item.GetComponent<WallpaperItem>();
		ins.mConfig = tConfig;
		ins.mBuildingInfo = tBuildingInfo;
		ins.Refresh();
		return ins;
	}
	
	private void Refresh()
	{
		wallpaperIcon.spriteName = "wallpaper_" + mConfig.id;
		wallpaperIcon.MakePixelPerfect();
		// The current wallpaper takes priority over the ownership check.
		if (mConfig.id == mBuildingInfo.wallpaper)
		{
			// OnChangeToggle returns early for the current wallpaper, so switching the toggle on
			// here sends no request.
			toggle.Set(true, true);
			lockGo.SetActive(false);
            toggle.GetComponent<BoxCollider>().enabled = true;
            colliderBg.GetComponent<BoxCollider>().enabled = false;
        }
		else if (BuildingManager.GetInstance().isExistWallpaperOfId(mConfig.id))
		{
			lockGo.SetActive(false);
            toggle.GetComponent<BoxCollider>().enabled = true;
            colliderBg.GetComponent<BoxCollider>().enabled = false;
        }
		else
		{
			lockGo.SetActive(true);
            // Locked items swap colliders, so the toggle cannot be clicked and taps reach
            // colliderBg, which prompts the player to buy.
            toggle.GetComponent<BoxCollider>().enabled = false;
            colliderBg.GetComponent<BoxCollider>().enabled = true;
            // Only the first cost item's amount is shown, and only that item is checked when
            // unlocking.
            moneyNul.text = mConfig.rewardInfo.GetCostItems()[0].num + "";
		}
	}
	
	private void OnEventUnlock(GameObject go)
	{
		// Purchasing starts only for wallpapers not yet owned; IsItemEnough receives LockWallpaper
		// as its callback.
		if (!BuildingManager.GetInstance().isExistWallpaperOfId(mConfig.id))
		{
            KnapsackManager.GetInstance().IsItemEnough(
                new KnapsackItem(mConfig.rewardInfo.GetCostItems()[0].type, mConfig.rewardInfo.GetCostItems()[0].num),
                true, LockWallpaper);
		}
	}

    private void LockWallpaper(GameObject go)
    {
        // The first call only shows a click-again tip; because the counter is never reset, every
        // later call on this item sends the purchase request, whose reply goes to NetBuyWallpaper.
        if (mKickOutClickCounts < 1)
        {
            WeakTip.CreateTip(TipOffset.Center, GlobalFormat.GetAgainClickTips("buy_item_info"));
            mKickOutClickCounts++;
        }
        else
        {
            var command = new SocketNetCommand(22012, NetBuyWallpaper);
            command.AddField("paperId", mConfig.id);
            SocketDelayManager.Instance.SendDelay(command, true);  
        }
    }
    private void NetBuyWallpaper(JsonValue json)
    {
        // Applies the currency change from the reply and records ownership; Refresh then unlocks
        // this entry.
        KnapsackManager.GetInstance().ProcessCurrency(json, false);
        BuildingManager.GetInstance().addWallpaperOfId(mConfig.id);
        Refresh();
    }

	private void OnChangeToggle()
	{
		// Only switching on matters; switching off sends nothing.
		if (toggle.value)
		{
			if (mConfig.id == mBuildingInfo.wallpaper)
			{
				return;
			}
			// Unowned wallpapers send nothing here, since their toggle collider is disabled and
			// buying goes through the unlock button.
			if (BuildingManager.GetInstance().isExistWallpaperOfId(mConfig.id))
			{
				var command = new SocketNetCommand(22018, NetReplaceWallpaper);
                command.AddField("buildId", mBuildingInfo.uid);
				command.AddField("paperId", mConfig.id);
				SocketDelayManager.Instance.SendDelay(command, true);
			}
		}
	}
    private void OnEventNotWallpaper(GameObject go)
    {
        if (!BuildingManager.GetInstance().isExistWallpaperOfId(mConfig.id))
        {
            WeakTip.CreateTip(TipOffset.Center, LanguageManager.GetInstance().GetText("please_buy_wallpaper"));
        }
    }
    private void NetReplaceWallpaper(JsonValue json)
    {
		// The cast throws if the building is not a QuavaNixWallBuilding; the scene object and the
		// stored info are updated before the panel closes.
		var building = (QuavaNix.QuavaNixWallBuilding)mBuildingInfo.building;
        building.SetWallpaperOfId(mConfig.id);
        mBuildingInfo.SetBuildingWallpaper(mConfig.id);		
		panel.ClosePanel();
		WeakTip.CreateTip(TipOffset.Center, LanguageManager.GetInstance().GetText("replace_wallpaper_succeed"));
    }
}
