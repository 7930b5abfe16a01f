/*
 * Represents one row in the server list. Create clones a template, links it to the owning
 * LoginManager and fills it from a server record. A click makes the row the only selected one and
 * sets it as the session's current server.
 */
using System;
using UnityEngine;

public class ServerItemController : MonoBehaviour
{
	public UILabel serverName;

	public UILabel myArea;

	public UISprite bg;

	public GameObject selectTip;

	public GameObject newTipGo;

	private LoginManager _parentCtrl;

	private AreaServerInfo _info;

	/// <summary>
	/// preItem must carry a ServerItemController, or GetComponent finds none and the next line
	/// throws.
	/// </summary>
	public static ServerItemController Create(GameObject preItem, GameObject parent, LoginManager parentCtrl, AreaServerInfo info)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(preItem);
		NGUIUtility.SetParent(gameObject, parent);
		ServerItemController component = gameObject.GetComponent<ServerItemController>();
		component._parentCtrl = parentCtrl;
		component._Refresh(info);
		component._BindEvent();
		return component;
	}

	private void _BindEvent()
	{
		UIEventListener.Get(base.gameObject).onClick = new UIEventListener.VoidDelegate(this._OnClick);
	}

	private void _Refresh(AreaServerInfo info)
	{
		this._info = info;
		this.newTipGo.SetActive(info.IsNew());
		this.serverName.text = this._info.GetName();
		this.myArea.text = LanguageManager.GetInstance().GetText(info.GetServerLoc());
	}

	public void SetSelectState(bool isSet = true)
	{
		this.bg.spriteName = (isSet ? "XZFWQ-floor-blue2" : "XZFWQ-floor-blue1");
		this.selectTip.SetActive(isSet);
	}

	/// <summary>
	/// Deselects the row held in LoginManager.currentItem before selecting this one, so at most one
	/// row stays highlighted. Clicking the row that is already selected simply selects it again.
	/// </summary>
	public void _OnClick(GameObject noUse)
	{
		if (this._parentCtrl.currentItem != null)
		{
			this._parentCtrl.currentItem.SetSelectState(false);
		}
		this.SetSelectState(true);
		this._parentCtrl.currentItem = this;
		SessionManager.GetInstance().SetCurrentServer(this._info);
	}
}
