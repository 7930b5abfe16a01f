/*
 * Represents one entry in a recent-login list. Create adds a child from a template and switches it
 * on, and Init stores the server record, fills the labels and binds the click. Each click is
 * passed to whatever handler has been set in actClick.
 */
using System;
using UnityEngine;

public class ServerRecentLoginItem : MonoBehaviour
{
	public UISprite mPlayerIcon;

	public UILabel mLevel;

	public UILabel mVipLevel;

	public UILabel mPropertyName;

	public UILabel mPropertyServer;

	public UILabel mPropertyServerLabel;

	public UISprite mPropertyServerState1;

	public UISprite mPropertyServerState2;

	public UISprite mPropertyServerState3;

	public UISprite mPropertyServerState4;

	private AreaServerInfo mRecentServerInfo;

	public Action<ServerRecentLoginItem> actClick;

	/// <summary>
	/// NGUITools.AddChild clones and parents the template. The template may be inactive, because
	/// the clone is switched on here.
	/// </summary>
	public static ServerRecentLoginItem Create(GameObject preItem, GameObject parent, AreaServerInfo recentServerInfo)
	{
		GameObject gameObject = NGUITools.AddChild(parent, preItem);
		gameObject.SetActive(true);
		ServerRecentLoginItem component = gameObject.GetComponent<ServerRecentLoginItem>();
		component.Init(recentServerInfo);
		return component;
	}

	private void Init(AreaServerInfo recentServerInfo)
	{
		this.mRecentServerInfo = recentServerInfo;
		this.Refresh(recentServerInfo);
		UIEventListener.Get(base.gameObject).onClick = new UIEventListener.VoidDelegate(this.OnItemClick);
	}

	/// <summary>
	/// The area label formats the title_xarea text with the order of the server found by ID in the
	/// session list, so that ID must exist there. Status checks run in order: recommended shows
	/// state 3, crowded or full shows state 1, and maintenance shows state 4. State 2 is never
	/// turned on here, and a server that matches none leaves the sprites as they were.
	/// </summary>
	public void Refresh(AreaServerInfo recentServerInfo)
	{
		this.mPlayerIcon.spriteName = recentServerInfo.GetIcon().ToString();
		this.mLevel.text = recentServerInfo.GetLevel().ToString();
		this.mVipLevel.text = recentServerInfo.GetVipLevel().ToString();
		this.mPropertyName.text = recentServerInfo.GetPlayerName();
		this.mPropertyServer.text = string.Format(LanguageManager.GetInstance().GetText(LanguageBasicKey.title_xarea.ToString()), SessionManager.GetInstance().GetServer(recentServerInfo.GetID()).GetOrder());
		this.mPropertyServerLabel.text = recentServerInfo.GetName();
		if (recentServerInfo.IsRecommend())
		{
			this.mPropertyServerState1.gameObject.SetActive(false);
			this.mPropertyServerState2.gameObject.SetActive(false);
			this.mPropertyServerState3.gameObject.SetActive(true);
			this.mPropertyServerState4.gameObject.SetActive(false);
		}
		else if (recentServerInfo.IsCrowd())
		{
			this.mPropertyServerState1.gameObject.SetActive(true);
			this.mPropertyServerState2.gameObject.SetActive(false);
			this.mPropertyServerState3.gameObject.SetActive(false);
			this.mPropertyServerState4.gameObject.SetActive(false);
		}
		else if (recentServerInfo.IsFull())
		{
			this.mPropertyServerState1.gameObject.SetActive(true);
			this.mPropertyServerState2.gameObject.SetActive(false);
			this.mPropertyServerState3.gameObject.SetActive(false);
			this.mPropertyServerState4.gameObject.SetActive(false);
		}
		else if (recentServerInfo.IsMaintain())
		{
			this.mPropertyServerState1.gameObject.SetActive(false);
			this.mPropertyServerState2.gameObject.SetActive(false);
			this.mPropertyServerState3.gameObject.SetActive(false);
			this.mPropertyServerState4.gameObject.SetActive(true);
		}
	}

	public AreaServerInfo recentServerInfo
	{
		get
		{
			return this.mRecentServerInfo;
		}
	}

	/// <summary>
	/// Does nothing when no handler is set in actClick.
	/// </summary>
	private void OnItemClick(GameObject go)
	{
		if (this.actClick != null)
		{
			this.actClick(this);
		}
	}
}
