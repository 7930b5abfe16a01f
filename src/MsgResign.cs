/*
 * Shows the resignation dialog for one clerk. Create loads it from a prefab and parents it to the
 * UI anchor. Init fills the texts and binds the fire, bonus and close buttons. Firing asks for
 * confirmation first. A successful fire or bonus broadcasts "msg_center_destroy" with the
 * resignation key and the clerk's uId, then closes the dialog, while the close button just ends it
 * without broadcasting.
 */
using UnityEngine;

public class MsgResign : MonoBehaviour
{
	
	private const string PREFAB_PATH = "GuiPrefab/MsgCenter/MsgResign";
	
	public ClerkInfoControl infoControl;
	
	public UILabel mTitle;
	
	public UILabel mContent;
	
	public GameObject mFireBtn;
	
	public GameObject mPrizeBtn;
	
	public GameObject closeBtn;
	
	private string mKey;
	
	private int mConfigId;
	
	private ClerkInfo clerkInfo;
	
	/// <summary>
	/// Init must run right after instantiation, because the texts and the button handlers are set
	/// there.
	/// </summary>
	public static MsgResign Create(ClerkInfo info)
	{
		GameObject obj = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
		NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
		
		MsgResign item = obj.GetComponent<MsgResign>();
		item.Init(info);
		return item;
	}
		
	private void Init(ClerkInfo info)
	{
		clerkInfo = info;
		mKey = MsgEvent.Resignaction;
		mConfigId = info.config.id;
		
		mTitle.text = GetText("msg_resign_title");
		mContent.text = string.Format(GetText("msg_resign_content"), info.name);
		infoControl.Init(info);
		
		mFireBtn.GetComponentInChildren<UILabel>().text = GetText("kick_out");
		mPrizeBtn.GetComponentInChildren<UILabel>().text = GetText("give_bonus");
		
		
		UIEventListener.Get(mFireBtn).onClick = OnFire;
		UIEventListener.Get (closeBtn).onClick = OnClose;
		UIEventListener.Get(mPrizeBtn).onClick = OnPrize;
	}
	
	/// <summary>
	/// Acts only when the given clerk has the same uId as the one shown. Both callers here pass
	/// clerkInfo itself.
	/// </summary>
	private void ProcessingEnd(ClerkInfo info)
	{
		if(clerkInfo.uId == info.uId)
		{
			EventNotificationCenter.GetInstance().Broadcast("msg_center_destroy", mKey, clerkInfo.uId);
			OnEnd();
		}
	}
	
	private void OnClose(GameObject go)
	{
		GetComponent<UIComponent>().End();
	}
	
	private void OnEnd()
	{
		gameObject.GetComponent<UIComponent>().End();
	}
	
	private string GetText(string key)
	{
		return LanguageManager.GetInstance().GetText(key);
	}

	void OnFire(GameObject go)
	{
		ConfirmDlg.CreateConfirmAndCancel(LanguageManager.GetInstance().GetText("cant_back"), 
			delegate(GameObject clickgo)
			{
				ClerkManager.GetInstance().FireClerk(clerkInfo);
				ProcessingEnd(clerkInfo);
			});
	}
	
	void OnPrize(GameObject go)
	{
		// PrizeClerk's return value decides whether the dialog closes. On false it stays open.
		if(ClerkManager.GetInstance().PrizeClerk(clerkInfo))
		{
			ProcessingEnd(clerkInfo);
		}
	}
}
